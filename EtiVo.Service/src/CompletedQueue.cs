using System.Collections;

using EtiVo.Lib;
using EtiVo.Service.Addin;

namespace EtiVo.Service {
	/// <summary>
	/// Completed Queue. Holds items whose processing has finished, successfully or not.
	/// Successful items are also passed on to the notification queue.
	/// </summary>
	internal class CompletedQueue : Queue	{
		/// <summary>
		/// Uses an empty id because this queue never starts a worker thread.
		/// </summary>
		internal CompletedQueue() : base(""){
		}

		/// <summary>
		/// No worker thread runs here; completed items are only held.
		/// </summary>
		internal override void Start() {
		}

		/// <summary>
		/// Counters and the notification hand-off happen before the base duplicate check. Only
		/// successful items are passed to the notification queue.
		/// </summary>
		internal override bool Enqueue(QueueItem queueItem) {
			if (queueItem.Status == Status.Success) {
				Manager.IncreaseSuccessful();
				Manager.NotificationQueue.Enqueue(queueItem);
			} else {
				Manager.IncreaseFailed();
			}
			return base.Enqueue(queueItem);
		}


		protected override bool ItemOwner {
			get {
				return true;
			}
		}
	}
}

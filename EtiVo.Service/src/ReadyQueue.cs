namespace EtiVo.Service
{
	/// <summary>
	/// This class handles the ready items. Since the user can delete them at will, this
	/// class just provides a safe storage for a couple minutes, so the client app has time
	/// to fetch the shows.
	/// </summary>
	internal class ReadyQueue : Queue
	{
		internal ReadyQueue() : base(QueueManager.QueueID.Ready.ToString())
		{		
		}

		internal override void Start()
		{
			// no thread... just enqueues.
		}

		/// <summary>
		/// Returns false, meaning this queue does not own the items it stores.
		/// </summary>
		protected override bool ItemOwner
		{
			get { return false; }
		}
	}
}

namespace EtiVo.Service
{
	/// <summary>
	/// Each video source has its own pending queue. Its items wait here, Pending, until the source
	/// can fetch, and are then fetched one at a time through the source.
	/// </summary>
	internal class PendingQueue : Queue
	{
		private Addin.VideoSource m_source;

		internal PendingQueue(Addin.VideoSource source)
			: base("Pending")
		{
			m_source = source;
		}

		internal override bool Enqueue(QueueItem queueItem)
		{
			queueItem.SetPending();
			return base.Enqueue(queueItem);
		}

		/// <summary>
		/// When the source is busy the item stays; the queue runs again on its next wake-up.
		/// </summary>
		protected override void RunQueuedItem(QueueItem item)
		{
			if (!m_source.CanFetch)
				return;

			Dequeue(item);
			m_source.Fetch(item);
		}

		protected override bool IsAbortable
		{
			get { return true; }
		}
	}
}

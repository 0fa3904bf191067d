namespace EtiVo.Service
{
	/// <summary>
	/// Makes the preview images of an encoded (or untranscoded) show, cleans it up and hands the
	/// finished show on to the ready and notification queues.
	/// </summary>
	internal class PreviewGeneratorQueue : Queue
	{
		internal PreviewGeneratorQueue()
			: base(QueueManager.QueueID.PreviewGenerator.ToString())
		{
		}

		protected override void RunQueuedItem(QueueItem item)
		{
			try
			{
				item.SetGeneratingPreviews();
				WmvImageGenerator generator = new WmvImageGenerator(item);
				generator.ImagesPerFile = Config.ImagesPerFile;
				generator.SecondsBetweenImages = Config.SecondsBetweenImages;
				generator.GeneratePictures();
			}
			catch (System.Exception e)
			{
				// a show without previews is still a finished show
				Logger.Log(LogType.Warning, "Could not generate previews for {0}: {1}", item.Signature, e.Message);
			}

			item.Cleanup();
			MoveToQueue(Manager.ReadyQueue, item);
			Manager.NotificationQueue.Enqueue(item);
		}
	}
}

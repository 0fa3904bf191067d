/*
 * Runs the fetch for each queued item and records any exception as the item's failure. It then
 * routes the item to the fetched queue or straight to preview generation, and adds its size and
 * time to the download stats.
 */
using System;
namespace EtiVo.Service
{
    internal class FetchingQueue : Queue
    {
        internal FetchingQueue()
            :base("Fetching")
        {
        }

        internal bool CanEnqueue
        {
            get { return IsQueueEmpty;  }
        }

        protected override void RunQueuedItem(QueueItem item)
        {
            base.RunQueuedItem(item);

            bool sizeUpdated = false;

            try
            {
                // this is where the magic happens...
                sizeUpdated = item.Fetch();
            }
            catch (Exception e)
            {
                item.SetFailure(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Could not run fetcher. Error: {0}", e.Message));
            }

            // we can skip Encoding here by overriding the setting in the showinfo
            string skipString = item.ShowInfo.ReadRuntimeSetting("SkipEncoding");
            bool skipEncodingCache = item.Source.SkipTranscoding;
            // A non-empty SkipEncoding setting overrides the source, compared case-insensitively:
            // "TRUE" skips encoding, while "yes" or "false" do not.
            if (!Utils.IsNullOrEmpty(skipString))
                skipEncodingCache = (string.Compare(skipString, bool.TrueString, true) == 0);

            // Routing and stats happen even when Fetch threw, with sizeUpdated then left false.
            if (!skipEncodingCache)
                MoveToQueue(Manager.FetchedQueue, item, sizeUpdated);   
            else
                MoveToQueue(Manager.PreviewGeneratorQueue, item, sizeUpdated);

            // update the total download stats
            Manager.AddFetchedStat(item.FetchSize, item.FetchTime);
        }
    }
}

/*
 * Holds fetched items and, once the base class has run one, hands it to a free encoding queue; its
 * items may be aborted.
 */
using Microsoft.Win32;
using System.Collections;
using EtiVo.Interop;

namespace EtiVo.Service
{
    internal class FetchedQueue : Queue
    {
        internal FetchedQueue()
            :base(QueueManager.QueueID.Fetched.ToString())
        {}



        /// <summary>
        /// finds a free slot for the fetched item ...
        /// </summary>
        /// <param name="item"></param>
        protected override void RunQueuedItem(QueueItem item)
        {
            base.RunQueuedItem (item);
            EncodingQueue q= Manager.GetFreeEncoder ();
            // When no encoder is free, no move is made here.
            if (q != null)
            {
                MoveToQueue (q,item);
            }
        }


        protected override bool IsAbortable
        {
            get { return true; }
        }

    }
}

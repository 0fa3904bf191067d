/*
 * Parses the server's queue listing from an XML reader positioned on its container element, either
 * collecting ShowQueueItem entries or handing each to a callback. Paging figures come from the
 * container's attributes, and the kept items can then be reached by position, by show name, or
 * with foreach.
 */
using System.Collections;
using System.Globalization;
using System.Xml;

namespace EtiVo.Service.Api
{
    /// <summary> The list of queued shows read from the server reply </summary>
    public class QueueListResult : Result, IEnumerable
    {
        #region Private member variables
        private ArrayList m_list = new ArrayList();
        private int m_count = 0;
        /// <summary>
        /// TotalCount and Offset stay -1 when the attribute is absent, which HasTotalCount and
        /// HasOffset test; Count starts at zero.
        /// </summary>
        private int m_totalCount = -1;
        private int m_offset = -1;
        #endregion
        #region Constructors
        public QueueListResult()
        {
        }
        #endregion
        #region Reading
        /// <summary> Reads every queue item into the list </summary>
        public override void Read()
        {
            Read((QueueItemReadyCallback)null);
        }
        public int TotalCount
        {
            get { return m_totalCount; }
        }
        public bool HasTotalCount
        {
            get { return m_totalCount > -1; }
        }
        public int Offset
        {
            get { return m_offset; }
        }
        public bool HasOffset
        {
            get { return m_offset > -1; }
        }
        public int Count
        {
            get { return m_count; }
        }
        /// <summary> Reads the queue items, handing each to the callback when one is given;
        /// the callback returns false to stop reading</summary>
        public void Read(QueueItemReadyCallback callback)
        {
            // The container's name marks where reading stops; its attributes are read first, while
            // the reader is still positioned on that element.
            string startElement = Reader.Name;

            string val = Reader.GetAttribute("Count");
            if (val != null)
                m_count = int.Parse(val, CultureInfo.InvariantCulture);

            val = Reader.GetAttribute("TotalCount");
            if (val != null)
                m_totalCount = int.Parse(val, CultureInfo.InvariantCulture);

            val = Reader.GetAttribute("Offset");
            if (val != null)
                m_offset = int.Parse(val, CultureInfo.InvariantCulture);

            while (Reader.Read())
            {
                switch (Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (Reader.Name == "ShowQueueItem")
                        {
                            ShowQueueItem item = new ShowQueueItem();
                            item.Init(Reader);
                            item.Read();
                            // With a callback, items go to it and are not kept, so List and the
                            // indexers stay empty.
                            if (callback == null)
                                m_list.Add(item);
                            else if (!callback(item))
                            {
                                // A false return from the callback ends reading early, calling
                                // FinishReading before leaving.
                                FinishReading();
                                return;
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Returns on the container's end tag, which skips the assignment below, so
                        // Count keeps the value from the attribute.
                        if (Reader.Name == startElement)
                            return;
                        break;
                }
            }

            // Reached only when the reader runs out of nodes first; Count then becomes the number
            // of items kept.
            m_count = m_list.Count;
        }
        #endregion
        #region enumerator
        public ArrayList List
        {
            get { return m_list; }
        }
        public ShowQueueItem this[int index]
        {
            get { return (ShowQueueItem)m_list[index]; }
        }
        public ShowQueueItem this[string signature]
        {
            get 
            { 
                foreach(ShowQueueItem q in this)
                {
                    // Linear scan comparing ShowName exactly; the first match wins and null means
                    // no match.
                    if (q.ShowName == signature)
                        return q;
                }

                return null;
            }
        }
        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
        #endregion
    }
}

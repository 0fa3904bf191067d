/*
 * Models one address for a show as a protocol name plus its URI text, and a list of them that can
 * be looked up by position or by protocol.
 */
using System;
using System.Collections;

namespace EtiVo.Service.Api
{
	/// <summary>
	/// Summary description for ShowUri.
	/// </summary>
    public class ShowUri
    {
        private string m_uri;
        public string Uri
        {
            get { return m_uri; }
            set { m_uri = value; }
        }

        private string m_protocol;
        public string Protocol
        {
            get { return m_protocol; }
            set { m_protocol = value; }
        }

    }

    public class ShowUriCollection
    {
        private ArrayList m_list = new ArrayList();

        public void Add(ShowUri item)
        {
            m_list.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        public ShowUri this[int index]
        {
            get { return (ShowUri)m_list[index]; }
        }

        /// <summary>
        /// Compares protocols ignoring case, so "HTTP" finds an entry stored as "http". The first
        /// match in insertion order is returned, or null if none matches.
        /// </summary>
        public ShowUri this[string protocol]
        {
            get
            {
                foreach (ShowUri uri in m_list)
                {
                    if (String.Compare(protocol, uri.Protocol, true) == 0)
                    {
                        return uri;
                    }
                }

                return null;
            }
        }
    }
}

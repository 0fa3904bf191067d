/*
 * Collects the video source entries from an XML reply into a list, then offers them by position,
 * by name ignoring case, and by enumeration. Read must be called while the base reader sits on the
 * list's start element. It records that element's name and turns the Name, Type, Progress and
 * SourceStatus attributes of each VideoSource element into a VideoSourceItem. It stops at the
 * matching end element. The accessors then read the filled list.
 */
using System;
using System.Collections;
using System.Xml;

///////////////////////////////////////////////////////////////////////////////

namespace EtiVo.Service.Api
{
    /////////////////////////////////////////////////////////////////////////////

    public class VideoSourceListResult : Result, IEnumerable
    {
        /////////////////////////////////////////////////////////////////////////
        // Members

        // the VideoSourceItem objects in this result object
        private ArrayList m_list = new ArrayList();

        /////////////////////////////////////////////////////////////////////////
        // Methods

        public VideoSourceListResult()
        {
        }

        public override void Read()
		{
			// This name is kept so the loop stops at the closing tag of this same element and does
			// not read on through the rest of the document.
			string sVideoSourceListName = base.Reader.Name;

			while (base.Reader.Read())
			{
				switch (base.Reader.NodeType)
				{
					case XmlNodeType.Element:
						// Elements with any other name are skipped. An attribute missing from a
						// VideoSource element comes back from GetAttribute as null and is stored
						// as null.
						if (base.Reader.Name == EtiVo.Lib.XmlStrings.Session.VideoSource) {
							string name = base.Reader.GetAttribute(EtiVo.Lib.XmlStrings.Session.Name);
							string type = base.Reader.GetAttribute(EtiVo.Lib.XmlStrings.Session.Type);
							string progress = base.Reader.GetAttribute(EtiVo.Lib.XmlStrings.Session.Progress);
							string sourceStatus = base.Reader.GetAttribute(EtiVo.Lib.XmlStrings.Session.SourceStatus);

							VideoSourceItem item = new VideoSourceItem();
							item.Name = name;
							item.Type = type;
							item.SourceStatusString = sourceStatus;
							item.Progress = progress;
							m_list.Add(item);
						}
						break;
					case XmlNodeType.EndElement:
						// If this end element never appears, the loop runs until Read returns
						// false at the end of the input.
						if (base.Reader.Name == sVideoSourceListName) {
							return;
						}
						break;
				}
			}
		}

        // Gets the internal list
        public ArrayList List
        {
            get
            {
                return m_list;
            }
        }

        // Gets the count of items in this result object
        public int Count
        {
            get
            {
                return m_list.Count;
            }
        }

        // Gets an item indexed by position
        public VideoSourceItem this[int i]
        {
            get
            {
                // ArrayList throws ArgumentOutOfRangeException for a position outside 0 to
                // Count-1.
                return (VideoSourceItem) m_list[i];
            }
        }

        // Gets an item indexed by name
        public VideoSourceItem this[string name]
        {
            get
            {
                // A linear search that returns the first match ignoring case, so "living room"
                // finds "Living Room". It returns null when nothing matches.
                foreach (VideoSourceItem item in this)
                {
                    if (String.Compare(item.Name, name, true) == 0)
                    {
                        return item;
                    }
                }

                return null;
            }
        }

        // Implements the interface method on the concrete class
        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }
}

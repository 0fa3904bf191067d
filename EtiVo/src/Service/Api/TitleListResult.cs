/*
 * Collects the Title elements under the reader's current element into a list of TitleItem objects,
 * which callers can reach by index, by enumeration or through the list itself.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Xml;

namespace EtiVo.Service.Api
{
	/// <summary>
	/// Summary description for TitleListResult.
	/// </summary>
	public class TitleListResult : Result, IEnumerable
	{
		private ArrayList m_list = new ArrayList();

		public TitleListResult()
		{

		}

        /// <summary>
        /// Walks nodes until the end tag named like the starting element. Elements other than Title
        /// are passed over, but their children are still visited.
        /// </summary>
        public override void Read()
        {
            String rootName = Reader.Name;

            while (Reader.Read())
            {
                switch (Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            if (Reader.Name == "Title")
                            {

                                string totalCount = Reader.GetAttribute("TotalCount");
                                string showType = Reader.GetAttribute("ShowType");
                                // ReadString stops on the end tag, so the next Read in the loop
                                // starts at the following node.
                                string title = Reader.ReadString();
                                TitleItem titleItem = new TitleItem();
                                titleItem.Title = title;
                                // The ShowType attribute is applied only when it is present and
                                // non-empty, so ShowTypeString otherwise stays null.
                                if (!Utils.IsNullOrEmpty(showType))
                                {
                                    titleItem.ShowTypeString = showType;
                                }
                                try
                                {
                                    // The count is parsed with the current culture; a missing
                                    // attribute or non-numeric text throws, and the catch leaves
                                    // Count at 0.
                                    titleItem.Count = Int32.Parse(totalCount, CultureInfo.CurrentCulture);
                                }
                                catch
                                {
                                    // nothing to do - just use default of zero
                                }
                                m_list.Add(titleItem);
                            }
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            if (Reader.Name == rootName)
                                return;
                            break;
                        }
                }
            }
        }

		public ArrayList List
		{
			// Returns the internal list itself, so changes made through it show up in Count, the
			// indexer and enumeration.
			get { return m_list; }
		}

		public int Count
		{
			get { return m_list.Count; }
		}

		public TitleItem this[int index]
		{
			get { return (TitleItem)m_list[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}
	}
}

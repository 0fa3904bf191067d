/*
 * Holds a title with its count and show type; setting the show-type text also parses it into the
 * ShowType enum.
 */
using System;
using EtiVo.Lib;
namespace EtiVo.Service.Api
{
	/// <summary>
	/// Summary description for TitleItem.
	/// </summary>
	public class TitleItem
	{
		private string m_title = string.Empty;
		private int m_count;
		private ShowType m_showType;
		private string m_showTypeString;

		public TitleItem()
		{
		}

		public string Title
		{
			get
			{
				return m_title;
			}
			set
			{
				m_title = value;
			}
		}

		public int Count
		{
			get 
			{
				return m_count;
			}
			set
			{
				m_count = value;
			}
		}

		public ShowType ShowType
		{
			get { return m_showType; }
		}

		public string ShowTypeString
		{
			get { return m_showTypeString; }
			set
			{
				m_showTypeString = value;
                try
                {
                    // Parsing ignores case. When the text is null or is not an enum name, the
                    // exception is swallowed and ShowType keeps its earlier value, which before
                    // any successful parse is the enum's zero value.
                    m_showType = (ShowType)Enum.Parse(typeof(ShowType), m_showTypeString, true);
                }
                catch
                {
                    // swallow
                }
			}
		}
	}
}

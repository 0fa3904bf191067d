using System;
using System.Xml;
using System.Globalization;

namespace EtiVo.Service.Management
{
	#region RemoteEncoderSettings
	/// <summary>
	/// Wraps one remote encoder element; every setter marks the writer dirty.
	/// </summary>
	public class RemoteEncoderSettings
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;

		internal RemoteEncoderSettings(ConfigWriter writer, XmlElement element)
		{
			m_writer = writer;
			m_xmlElement = element;
		}

		internal XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		internal void SetElement(XmlElement el)
		{
			m_xmlElement = el;
		}

		public string Name
		{
			get { return m_xmlElement.GetAttribute("friendlyName"); }
			set
			{
				m_xmlElement.SetAttribute("friendlyName", value);
				m_writer.SetDirty();
			}
		}

		public string Host
		{
			get { return m_xmlElement.GetAttribute("host"); }
			set
			{
				m_xmlElement.SetAttribute("host", value);
				m_writer.SetDirty();
			}
		}

		public string Password
		{
			get { return m_xmlElement.GetAttribute("password"); }
			set
			{
				m_xmlElement.SetAttribute("password", value);
				m_writer.SetDirty();
			}
		}

		public short Port
		{
			get
			{
				string val = m_xmlElement.GetAttribute("port");
				// A missing, non-numeric or out-of-range port falls back to 6969, the same default
				// as the local listen port.
				short retVal = 6969; // default val
				if (!Utils.IsNullOrEmpty(val))
				{
					try
					{
						retVal = Int16.Parse(val, CultureInfo.InvariantCulture);
					}
					catch {}
				}
				return retVal;
			}
			set
			{
				m_xmlElement.SetAttribute("port", value.ToString(CultureInfo.InvariantCulture));
				m_writer.SetDirty();
			}
		}

		public int Stress
		{
			get
			{
				string val = m_xmlElement.GetAttribute("stress");
				// A missing value and 0 mean the same; setting 0 removes the attribute.
				int retVal = 0; // default val
				if (!Utils.IsNullOrEmpty(val))
				{
					try
					{
						retVal = Int32.Parse(val, CultureInfo.InvariantCulture);
					}
					catch {}
				}
				return retVal;
			}
			set
			{
				if (value == 0)
				{
					m_xmlElement.RemoveAttribute("stress");
				}
				else
				{
					m_xmlElement.SetAttribute("stress", value.ToString(CultureInfo.InvariantCulture));
				}
				m_writer.SetDirty();
			}
		}

		private TimeTableSettingsCollection m_timeTable;

		public TimeTableSettingsCollection TimeTableSettingsCollection
		{
			get
			{
				if (m_timeTable == null)
				{
					// Built once per object; the "timeTable" element is created when first asked
					// for.
					XmlElement el = Utils.Xml.ForceMoveToElement(XmlElement, "timeTable");
					TimeTableSettingsCollection coll = new TimeTableSettingsCollection(el, m_writer);
					// no parsing right now...
					m_timeTable = coll;
				}
				return m_timeTable;
			}
			// The new collection's element replaces the current "timeTable" element.
			set
			{
				m_timeTable = value;
				XmlElement el = Utils.Xml.ForceMoveToElement(XmlElement, "timeTable");
				XmlElement.ReplaceChild(value.XmlElement, el);
				m_writer.SetDirty();
			}
		}
	}
	#endregion
}

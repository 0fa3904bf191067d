using System;
using System.Xml;
using System.Globalization;

namespace EtiVo.Service.Management
{
	#region LocationSettings
	public class LocationSettings
	{
		private XmlElement m_xmlElement;
		private ConfigWriter m_writer;

		internal LocationSettings(ConfigWriter writer, XmlElement el)
		{
			m_xmlElement = el;
			m_writer = writer;
		}

		internal XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		public string Dir
		{
			get { return m_xmlElement.GetAttribute("dir"); }
			set
			{
				m_xmlElement.SetAttribute("dir", value);
				m_writer.SetDirty();
			}
		}

		public string Http
		{
			get { return m_xmlElement.GetAttribute("http"); }
			set
			{
				m_xmlElement.SetAttribute("http", value);
				m_writer.SetDirty();
			}
		}

		/// <summary>
		/// A missing or unreadable value reads as 0.
		/// </summary>
		public int MinimumFreeSpaceGB
		{
			get
			{
				string val = m_xmlElement.GetAttribute("minimumFreeGB");
				int retVal = 0;
				if (!Utils.IsNullOrEmpty(val))
				{
					try
					{
						retVal = Int32.Parse(val, CultureInfo.InvariantCulture);
					}
					catch { }
				}
				return retVal;
			}
			set
			{
				// 0 is stored by removing the attribute, so a missing value and 0 mean the same.
				if (value == 0)
				{
					m_xmlElement.RemoveAttribute("minimumFreeGB");
				}
				else
				{
					m_xmlElement.SetAttribute("minimumFreeGB", value.ToString(CultureInfo.InvariantCulture));
				}
				m_writer.SetDirty();
			}
		}

	}

	/// <summary>
	/// Same pattern as the profile collection: one "location" child per entry, list order following
	/// the document.
	/// </summary>
	public class LocationSettingsCollection : System.Collections.IEnumerable
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;
		private System.Collections.ArrayList m_list = new System.Collections.ArrayList();

		internal LocationSettingsCollection(ConfigWriter writer, XmlElement element)
		{
			m_writer = writer;
			m_xmlElement = element;

			// Populate the collection from the XML element
			XmlNodeList nodes = m_xmlElement.SelectNodes("location");
			foreach (XmlElement el in nodes)
			{
				LocationSettings settings = new LocationSettings(m_writer, el);
				InternalAdd(settings);
			}
		}

		// Properties
		public int Count {get {return m_list.Count;}}
		public System.Collections.IEnumerator GetEnumerator() {return m_list.GetEnumerator();}

		public LocationSettings this[int index]
		{
			get {return (LocationSettings)m_list[index];}
		}

		/// <summary>
		/// Internal add method to add a setting to the data model
		/// </summary>
		internal void InternalAdd(LocationSettings settings)
		{
			m_list.Add(settings);
		}

		public LocationSettings Add()
		{
			// Adds an empty "location" element and takes it back out if wrapping it fails.
			XmlElement xmlEl = m_xmlElement.OwnerDocument.CreateElement("location");
			m_xmlElement.AppendChild(xmlEl);
			LocationSettings settings = null;

			try
			{
				settings = new LocationSettings(m_writer, xmlEl);
				InternalAdd(settings);
			}
			catch
			{
				m_xmlElement.RemoveChild(xmlEl);
				throw;
			}

			m_writer.SetDirty();

			return settings;
		}

		public void Remove(LocationSettings settings)
		{
			m_list.Remove(settings);
			m_xmlElement.RemoveChild(settings.XmlElement);
			m_writer.SetDirty();
		}
	}
	#endregion
}

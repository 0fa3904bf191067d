using System;
using System.Collections;
using System.Xml;

namespace EtiVo.Service.Management
{
	#region VideoFormatSettings and Collection classes
	/// <summary>
	/// Wraps one "format" element, read by VideoFormat.ReadFromNode: the extension without the
	/// dot, a display name and whether previews are skipped for files of that format.
	/// </summary>
	public class VideoFormatSettings
	{
		private XmlElement m_xmlElement;
		private ConfigWriter m_writer;

		internal VideoFormatSettings(ConfigWriter writer, XmlElement el)
		{
			m_xmlElement = el;
			m_writer = writer;
		}

		internal XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		public string Extension
		{
			get { return m_xmlElement.GetAttribute(VideoFormat.ExtensionAttribute); }
			set
			{
				m_xmlElement.SetAttribute(VideoFormat.ExtensionAttribute, value);
				m_writer.SetDirty();
			}
		}

		public string Name
		{
			get { return m_xmlElement.GetAttribute(VideoFormat.NameAttribute); }
			set
			{
				m_xmlElement.SetAttribute(VideoFormat.NameAttribute, value);
				m_writer.SetDirty();
			}
		}

		/// <summary>
		/// Read like the service reads it: "True" in any case is true, anything else false.
		/// </summary>
		public bool AvoidPreviews
		{
			get
			{
				return string.Compare(m_xmlElement.GetAttribute(VideoFormat.AvoidPreviewAttribute), bool.TrueString, true) == 0;
			}
			set
			{
				m_xmlElement.SetAttribute(VideoFormat.AvoidPreviewAttribute, value.ToString());
				m_writer.SetDirty();
			}
		}
	}

	/// <summary>
	/// One "format" child per entry, list order following the document.
	/// </summary>
	public class VideoFormatSettingsCollection : ICollection
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;
		private ArrayList m_list = new ArrayList();

		internal VideoFormatSettingsCollection(ConfigWriter writer, XmlElement element)
		{
			m_writer = writer;
			m_xmlElement = element;

			// Populate the collection from the XML element
			XmlNodeList nodes = m_xmlElement.SelectNodes("format");
			foreach (XmlElement el in nodes)
			{
				VideoFormatSettings settings = new VideoFormatSettings(m_writer, el);
				InternalAdd(settings);
			}
		}

		// Properties
		public int Count { get { return m_list.Count; } }
		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return m_list.SyncRoot; } }
		public void CopyTo(Array array, int index) { m_list.CopyTo(array, index); }

		/// <summary>
		/// Internal add method to add a setting to the data model
		/// </summary>
		internal void InternalAdd(VideoFormatSettings settings)
		{
			m_list.Add(settings);
		}

		public VideoFormatSettings Add()
		{
			// Adds an empty "format" element and takes it back out if wrapping it fails.
			XmlElement xmlEl = m_xmlElement.OwnerDocument.CreateElement("format");
			m_xmlElement.AppendChild(xmlEl);
			VideoFormatSettings settings = null;

			try
			{
				settings = new VideoFormatSettings(m_writer, xmlEl);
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

		public void Remove(VideoFormatSettings settings)
		{
			m_list.Remove(settings);
			m_xmlElement.RemoveChild(settings.XmlElement);
			m_writer.SetDirty();
		}
	}
	#endregion
}

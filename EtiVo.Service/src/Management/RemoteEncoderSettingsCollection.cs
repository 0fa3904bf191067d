using System;
using System.Collections;
using System.Xml;

namespace EtiVo.Service.Management
{
	#region RemoteEncoderSettingsCollection
	/// <summary>
	/// The "remoteEncoder" children of "remoteEncoders", in document order; the service tries the
	/// encoders in that order, so Swap reorders the elements too.
	/// </summary>
	public class RemoteEncoderSettingsCollection : IEnumerable
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;
		private ArrayList m_list = new ArrayList();

		internal RemoteEncoderSettingsCollection(ConfigWriter writer, XmlElement element)
		{
			m_writer = writer;
			m_xmlElement = element;

			// Populate the collection from the XML element
			XmlNodeList nodes = m_xmlElement.SelectNodes("remoteEncoder");
			foreach (XmlElement el in nodes)
			{
				RemoteEncoderSettings settings = new RemoteEncoderSettings(m_writer, el);
				InternalAdd(settings);
			}
		}

		// Properties
		public int Count { get { return m_list.Count; } }
		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

		public RemoteEncoderSettings this[int index]
		{
			get { return (RemoteEncoderSettings)m_list[index]; }
		}

		/// <summary>
		/// Internal add method to add a setting to the data model
		/// </summary>
		internal void InternalAdd(RemoteEncoderSettings settings)
		{
			m_list.Add(settings);
		}

		public RemoteEncoderSettings Add()
		{
			// Adds an empty "remoteEncoder" element and takes it back out if wrapping it fails.
			XmlElement xmlEl = m_xmlElement.OwnerDocument.CreateElement("remoteEncoder");
			m_xmlElement.AppendChild(xmlEl);
			RemoteEncoderSettings settings = null;

			try
			{
				settings = new RemoteEncoderSettings(m_writer, xmlEl);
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

		public void Remove(RemoteEncoderSettings settings)
		{
			m_list.Remove(settings);
			m_xmlElement.RemoveChild(settings.XmlElement);
			m_writer.SetDirty();
		}

		public void Swap(RemoteEncoderSettings settings1, RemoteEncoderSettings settings2)
		{
			int el1Index = m_list.IndexOf(settings1);
			int el2Index = m_list.IndexOf(settings2);

			// Both settings must belong to this collection.
			if (el1Index == -1 || el2Index == -1)
				throw new ArgumentException("Could not find one of the settings passed in the list.");

			if (el1Index == el2Index) return;

			// The elements themselves change places (through a placeholder) rather than clones of
			// them, so each settings object keeps its element and the time table collection it
			// may already have built on it.
			XmlNode placeholder = m_xmlElement.OwnerDocument.CreateComment("swap");
			m_xmlElement.ReplaceChild(placeholder, settings1.XmlElement);
			m_xmlElement.ReplaceChild(settings1.XmlElement, settings2.XmlElement);
			m_xmlElement.ReplaceChild(settings2.XmlElement, placeholder);

			// Swap the elements in m_list
			m_list[el1Index] = settings2;
			m_list[el2Index] = settings1;

			m_writer.SetDirty();
		}
	}
	#endregion
}

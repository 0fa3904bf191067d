using System;
using System.Collections;
using System.Xml;

namespace EtiVo.Service.Management
{
	#region EncoderProfileSettings and Collection classes
	public class EncoderProfileSettings
	{
		private XmlElement m_xmlElement;
		private ConfigWriter m_writer;

		internal EncoderProfileSettings(ConfigWriter writer, XmlElement el)
		{
			m_xmlElement = el;
			m_writer = writer;
		}

		internal XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		internal void SetElement(XmlElement el)
		{
			m_xmlElement = el;
		}

		internal string FileName
		{
			get { return XmlElement.GetAttribute("file"); }
			set
			{
				m_xmlElement.SetAttribute("file", value);
				m_writer.SetDirty();
			}
		}

		internal string Description
		{
			get { return XmlElement.GetAttribute("description"); }
			set
			{
				m_xmlElement.SetAttribute("description", value);
				m_writer.SetDirty();
			}
		}
	}

	/// <summary>
	/// Keeps m_list in the same order as the "encoderSetting" children so indexes match the file.
	/// </summary>
	public class EncoderProfileSettingsCollection
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;
		private ArrayList m_list = new ArrayList();

		public EncoderProfileSettingsCollection(ConfigWriter writer, XmlElement element)
		{
			m_writer = writer;
			m_xmlElement = element;

			// Populate the collection from the XML element
			XmlNodeList nodes = m_xmlElement.SelectNodes("encoderSetting");
			foreach (XmlElement el in nodes)
			{
				EncoderProfileSettings settings = new EncoderProfileSettings(m_writer, el);
				InternalAdd(settings);
			}
		}

		// Properties
		public int Count { get { return m_list.Count; } }
		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

		public EncoderProfileSettings this[int index]
		{
			get { return (EncoderProfileSettings)m_list[index]; }
		}

		/// <summary>
		/// Internal add method to add a setting to the data model
		/// </summary>
		internal void InternalAdd(EncoderProfileSettings settings)
		{
			m_list.Add(settings);
		}

		public EncoderProfileSettings Add()
		{
			// The element goes into the document first and is taken out again if wrapping it
			// fails, so the list and the XML stay in step.
			XmlElement xmlEl = m_xmlElement.OwnerDocument.CreateElement("encoderSetting");
			m_xmlElement.AppendChild(xmlEl);
			EncoderProfileSettings settings = null;

			try
			{
				settings = new EncoderProfileSettings(m_writer, xmlEl);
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

		public void Remove(EncoderProfileSettings settings)
		{
			// Removes the element from the list and the document; an object from another
			// collection makes RemoveChild throw.
			m_list.Remove(settings);
			m_xmlElement.RemoveChild(settings.XmlElement);
			m_writer.SetDirty();
		}

		public void Swap(EncoderProfileSettings settings1, EncoderProfileSettings settings2)
		{
			int el1Index = m_list.IndexOf(settings1);
			int el2Index = m_list.IndexOf(settings2);

            // Both settings must belong to this collection.
            if (el1Index == -1 || el2Index == -1)
                throw new ArgumentException("Could not find one of the settings passed in the list.");

			if (el1Index == el2Index) return;

			int lesserIndex = Math.Min(el1Index, el2Index);
			int higherIndex = Math.Max(el1Index, el2Index);

			// Swap the onscreen elements
			XmlNode el1Clone = settings1.XmlElement.Clone();
			XmlNode el2Clone = settings2.XmlElement.Clone();

			m_xmlElement.ReplaceChild(el2Clone, settings1.XmlElement);
			m_xmlElement.ReplaceChild(el1Clone, settings2.XmlElement);

			settings1.SetElement((XmlElement)el1Clone);
			settings2.SetElement((XmlElement)el2Clone);

			// Swap the elements in m_list
			EncoderProfileSettings temp = this[lesserIndex];
			m_list[lesserIndex] = m_list[higherIndex];
			m_list[higherIndex] = temp;

			m_writer.SetDirty();
		}
	}
	#endregion
}

using System;
using System.Collections;
using System.Xml;

namespace EtiVo.Service.Management
{
	#region SignatureSettings and Collection classes
	/// <summary>
	/// Wraps one "showSignature" element: the show title it applies to ("*" for every show) and
	/// the signature pattern, e.g. "{Title}{Episode}". The attribute names are the ones
	/// ShowSignature.ReadFromNode reads.
	/// </summary>
	public class SignatureSettings
	{
		private XmlElement m_xmlElement;
		private ConfigWriter m_writer;

		internal SignatureSettings(ConfigWriter writer, XmlElement el)
		{
			m_xmlElement = el;
			m_writer = writer;
		}

		internal XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		public string Title
		{
			get { return m_xmlElement.GetAttribute(ShowSignature.TitleAttribute); }
			set
			{
				m_xmlElement.SetAttribute(ShowSignature.TitleAttribute, value);
				m_writer.SetDirty();
			}
		}

		public string Signature
		{
			get { return m_xmlElement.GetAttribute(ShowSignature.SignatureAttribute); }
			set
			{
				m_xmlElement.SetAttribute(ShowSignature.SignatureAttribute, value);
				m_writer.SetDirty();
			}
		}
	}

	/// <summary>
	/// One "showSignature" child per entry, list order following the document; the service uses
	/// the first entry that fits a show.
	/// </summary>
	public class SignatureSettingsCollection : ICollection
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;
		private ArrayList m_list = new ArrayList();

		internal SignatureSettingsCollection(ConfigWriter writer, XmlElement element)
		{
			m_writer = writer;
			m_xmlElement = element;

			// Populate the collection from the XML element
			XmlNodeList nodes = m_xmlElement.SelectNodes("showSignature");
			foreach (XmlElement el in nodes)
			{
				SignatureSettings settings = new SignatureSettings(m_writer, el);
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
		internal void InternalAdd(SignatureSettings settings)
		{
			m_list.Add(settings);
		}

		public SignatureSettings Add()
		{
			// Adds an empty "showSignature" element and takes it back out if wrapping it fails.
			XmlElement xmlEl = m_xmlElement.OwnerDocument.CreateElement("showSignature");
			m_xmlElement.AppendChild(xmlEl);
			SignatureSettings settings = null;

			try
			{
				settings = new SignatureSettings(m_writer, xmlEl);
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

		public void Remove(SignatureSettings settings)
		{
			m_list.Remove(settings);
			m_xmlElement.RemoveChild(settings.XmlElement);
			m_writer.SetDirty();
		}
	}
	#endregion
}

using System;
using System.Collections;
using System.Xml;

namespace EtiVo.Service.Management
{
	#region VideoSourceSettings and Collection classes
	/// <summary>
	/// Wraps one "source" element. The "type" attribute names the video source class and "name"
	/// the source (empty means the source makes up its own name); every other attribute or child
	/// belongs to the source itself and is written by its configuration UI through XmlElement.
	/// </summary>
	public class VideoSourceSettings
	{
		private XmlElement m_xmlElement;
		private ConfigWriter m_writer;
		private EtiVo.Service.Addin.VideoSourceInfoAttribute m_info;

		/// <summary>
		/// Throws when the type the element names cannot be found, like the service does when it
		/// creates the source.
		/// </summary>
		internal VideoSourceSettings(XmlElement el, ConfigWriter writer)
		{
			m_xmlElement = el;
			m_writer = writer;
			SetupInfo(TypeName);
		}

		private void SetupInfo(string typeName)
		{
			Type classType = Utils.GetAddinType(typeName);
			m_info = null;
			object[] attributes = classType.GetCustomAttributes(typeof(EtiVo.Service.Addin.VideoSourceInfoAttribute), true);
			if (attributes != null && attributes.Length >= 1)
			{
				m_info = (EtiVo.Service.Addin.VideoSourceInfoAttribute)attributes[0];
			}
		}

		/// <summary>
		/// The source's own element; source configuration forms read and write their attributes
		/// here and call ConfigWriter.SetDirty themselves.
		/// </summary>
		public XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		public ConfigWriter ConfigWriter
		{
			get { return m_writer; }
		}

		/// <summary>
		/// The full type name of the video source, e.g. "EtiVo.Service.TiVoToGoSource".
		/// </summary>
		public string TypeName
		{
			get { return m_xmlElement.GetAttribute("type"); }
		}

		public string Name
		{
			get { return m_xmlElement.GetAttribute("name"); }
			set
			{
				m_xmlElement.SetAttribute("name", value);
				m_writer.SetDirty();
			}
		}

		public string ShortName
		{
			get
			{
				if (m_info != null)
					return m_info.ShortName;
				else
					return TypeName;
			}
		}

		/// <summary>
		/// The class whose instance configures this source (an IConfigureUI), or null.
		/// </summary>
		public Type ConfigurationClass
		{
			get
			{
				if (m_info != null)
					return m_info.ConfigurationClass;
				return null;
			}
		}
	}

	/// <summary>
	/// The "source" children of "sources". Unlike the other collections it does not fill itself:
	/// ConfigWriter adds each source through InternalAdd and skips the ones that throw.
	/// </summary>
	public class VideoSourceSettingsCollection : ICollection
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;
		private ArrayList m_list = new ArrayList();

		internal VideoSourceSettingsCollection(XmlElement element, ConfigWriter writer)
		{
			m_xmlElement = element;
			m_writer = writer;
		}

		// Properties
		public int Count { get { return m_list.Count; } }
		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return m_list.SyncRoot; } }
		public void CopyTo(Array array, int index) { m_list.CopyTo(array, index); }

		/// <summary>
		/// Source names are compared ignoring case, as the service looks sources up. An empty name
		/// stands for a generated one and never clashes.
		/// </summary>
		public bool Contains(string name)
		{
			if (Utils.IsNullOrEmpty(name))
				return false;

			foreach (VideoSourceSettings settings in m_list)
			{
				if (string.Compare(settings.Name, name, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Internal add method to add a setting to the data model. Throws when another source
		/// already has the same name.
		/// </summary>
		internal void InternalAdd(VideoSourceSettings settings)
		{
			if (Contains(settings.Name))
				throw new ConfigException(string.Format("A source named '{0}' already exists.", settings.Name));
			m_list.Add(settings);
		}

		/// <summary>
		/// Adds a "source" element of the given type. An empty name leaves the name to the
		/// source. Throws when the type cannot be found or the name is taken; the element is then
		/// taken out again.
		/// </summary>
		public VideoSourceSettings Add(string name, string typeName)
		{
			XmlElement xmlEl = m_xmlElement.OwnerDocument.CreateElement("source");
			if (!Utils.IsNullOrEmpty(name))
				xmlEl.SetAttribute("name", name);
			xmlEl.SetAttribute("type", typeName);
			m_xmlElement.AppendChild(xmlEl);
			VideoSourceSettings settings = null;

			try
			{
				settings = new VideoSourceSettings(xmlEl, m_writer);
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

		public void Remove(VideoSourceSettings settings)
		{
			m_list.Remove(settings);
			m_xmlElement.RemoveChild(settings.XmlElement);
			m_writer.SetDirty();
		}
	}
	#endregion
}

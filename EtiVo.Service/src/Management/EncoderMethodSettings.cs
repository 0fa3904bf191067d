using System;
using System.Xml;

namespace EtiVo.Service.Management
{
	#region EncoderMethodSettings
	/// <summary>
	/// A class that represents the VideoMethod settings for the server
	/// </summary>
	public class EncoderMethodSettings
	{
        /// <summary>
        /// Wraps the "encoder" element: the type attribute names an encoder class and the child
        /// "settings" holds its own configuration.
        /// </summary>
        private EtiVo.Service.Addin.EncoderInfoAttribute m_info;
        private XmlElement m_xmlElement;
		private ConfigWriter m_writer;
		Type m_actualType = null;

		internal EncoderMethodSettings(ConfigWriter writer, XmlElement el)
		{
			m_xmlElement = el;
			m_writer = writer;
			if (!Utils.IsNullOrEmpty(TypeName))
				SetupInfo(TypeName);
		}

		private void SetupInfo(string typeName)
		{
			if (Utils.IsNullOrEmpty(typeName))
				return;

			// If the type cannot be found, m_info stays null, so Description reads empty and
			// ShortName falls back to the type name.
			m_actualType = Utils.GetAddinType(typeName);
			m_info = null;
			if (m_actualType != null)
			{
				object[] attributes = m_actualType.GetCustomAttributes(typeof(EtiVo.Service.Addin.EncoderInfoAttribute), true);
				if (attributes != null && attributes.Length >= 1)
				{
                    m_info = (EtiVo.Service.Addin.EncoderInfoAttribute)attributes[0];
				}
			}
		}

        public EtiVo.Service.Addin.EncoderInfoAttribute Info
		{
			get
			{
				return m_info;
			}
		}

		/// <summary>
		/// The full type name of the video method
		/// </summary>
		public string TypeName
		{
			get
			{
				// No type (the settings as installed have no encoder) is the default encoder.
				string type = m_xmlElement.GetAttribute("type");
				return Utils.IsNullOrEmpty(type) ? typeof(WM9Encoder).FullName : type;
			}
			set
			{
				// Setting the same name keeps the existing settings.
				if (TypeName == value)
					return;

				// The old settings belong to the previous encoder class, so they are removed when
				// the type changes.
				XmlNode settingsNode = m_xmlElement.SelectSingleNode("settings");
				SetupInfo(value);
				if (settingsNode != null)
				{
					// Remove the settings node since the type name changed it's no longer
					// valid.
					m_xmlElement.RemoveChild(settingsNode);
				}
				m_xmlElement.SetAttribute("type", value);
				m_writer.SetDirty();
			}
		}

		public string Description
		{
			get
			{
				if (Info != null)
					return Info.Description;
				else
					return string.Empty;
			}
		}

		public string ShortName
		{
			get
			{
				if (Info != null)
					return Info.ShortName;
				else
					return TypeName;
			}
		}

		public Type ConfigurationType
		{
			get
			{
				if (Info != null)
					return Info.ConfigurationType;
				return null;
			}
		}

		/// <summary>
		/// Gets the configuration element for the class
		/// </summary>
		public XmlElement SettingsElement
		{
			get
			{
				// Creates an empty "settings" element on first access.
				XmlElement el = Utils.Xml.ForceMoveToElement(m_xmlElement, "settings");
				return el;
			}
		}
	}
	#endregion
}

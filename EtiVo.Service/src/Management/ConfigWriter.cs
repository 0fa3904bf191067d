using System;
using System.IO;
using System.ServiceProcess;
using System.Xml;
using Microsoft.Win32;
using System.Globalization;

namespace EtiVo.Service.Management
{
	#region ConfigWriter
	/// <summary>
	/// A class that is used to load configuration settings from the Settings.Xml file
	/// </summary>
	public class ConfigWriter : IDisposable
	{
		/// <summary>
		/// OnDirty fires on every change, OnSave after a write, OnChanged when another writer
		/// changes the file on disk.
		/// </summary>
		public event EventHandler OnDirty;
		public event EventHandler OnSave;
		public event EventHandler OnChanged;

		XmlDocument m_doc = new XmlDocument();
		XmlElement m_settings = null;
		/// <summary>
		/// m_fileTime guards Save against overwriting outside edits; m_fileTimeForChange only
		/// filters duplicate watcher events.
		/// </summary>
		DateTime m_fileTime = DateTime.MinValue;
		DateTime m_fileTimeForChange = DateTime.MinValue;
		bool m_dirty = false;
		VideoSourceSettingsCollection m_videoSources;
		RemoteEncoderSettingsCollection m_remoteEncoders;
		LocationSettingsCollection m_locations;
		EncoderMethodSettings m_encoder;
		EncoderProfileSettingsCollection m_profiles;
		SignatureSettingsCollection m_signatures;
		VideoFormatSettingsCollection m_videoFormats;
		FileSystemWatcher m_watcher;

		/// <summary>
		/// Creates a new instance of the ConfigWriter class
		/// </summary>
		public ConfigWriter()
		{
		}

		/// <summary>
		/// Loads the settings from disk (if available)
		/// </summary>
		public void Load()
		{
			m_dirty = false;
			m_fileTime = DateTime.MinValue;

			// Cached collections wrap elements of the old document, so they are dropped and
			// rebuilt on demand from the newly loaded one.
			m_videoSources = null;
			m_remoteEncoders = null;
			m_locations = null;
			m_encoder = null;
			m_profiles = null;
			m_signatures = null;
			m_videoFormats = null;

			// A missing file is not an error: an empty "settings" root is made and the defaults
			// apply until something is set.
			if (File.Exists(Config.SettingsFileName))
			{
				FileInfo inf = new FileInfo(Config.SettingsFileName);
				// Reloads into the same XmlDocument; a file with no root element falls through to
				// the new "settings" root below.
				m_doc.Load(Config.SettingsFileName);
				m_fileTime = m_fileTimeForChange = inf.LastWriteTime;
			}

			m_settings = m_doc.DocumentElement;
			if (m_settings == null)
				m_settings = (XmlElement)m_doc.AppendChild(m_doc.CreateElement("settings"));
		}

		private void CreateWatcher()
		{
			if (m_watcher == null)
			{
                // Watches "Settings.Xml" in the server directory, and the change handler reads
                // Config.SettingsFileName.
                m_watcher = new FileSystemWatcher(Config.EtiVoServerDirectory, "Settings.Xml");
				m_watcher.EnableRaisingEvents = true;
				m_watcher.Changed += new FileSystemEventHandler(Watcher_Changed);
			}
		}

		private void KillWatcher()
		{
			if (m_watcher != null)
			{
				m_watcher.Dispose();
				m_watcher = null;
			}
		}

		/// <summary>
		/// Whether or not we should watch for changes to the Settings.Xml file
		/// </summary>
		public bool WatchForChanges
		{
			get { return m_watcher != null; }
			// Turning watching on twice keeps the one watcher; turning it off disposes it.
			set
			{
				if (value)
					CreateWatcher();
				else
					KillWatcher();
			}
		}

		/// <summary>
		/// Saves settings to disk
		/// </summary>
		/// <returns></returns>
		public bool Save(bool overwrite)
		{
			// Nothing is written when nothing changed, and that counts as success.
			if (!m_dirty)
				return true;

			VerifySettings();

			// Without overwrite the file is written only if its write time still matches the one
			// seen at load or last save, or if it is still missing as at a load that found none, so
			// edits made elsewhere in the meantime are kept and false is returned.
			bool performWrite = overwrite;
			if (!performWrite)
			{
				FileInfo inf = new FileInfo(Config.SettingsFileName);
				performWrite = inf.Exists ? inf.LastWriteTime == m_fileTime : m_fileTime == DateTime.MinValue;
			}
			if (performWrite)
			{
				// the watcher waits for the write time of the whole write before it compares
				lock (this)
				{
					m_doc.Save(Config.SettingsFileName);
					if (OnSave != null) OnSave(this, new EventArgs());
					m_dirty = false;
					// Records the new write time so that neither the next Save without overwrite nor the
					// watcher takes our own write for an outside edit.
					FileInfo inf = new FileInfo(Config.SettingsFileName);
					m_fileTime = m_fileTimeForChange = inf.LastWriteTime;
				}
			}
			return performWrite;
		}

		/// <summary>
		/// Saves settings to disk
		/// </summary>
		/// <returns></returns>
		public void Save()
		{
			Save(true);
		}

		/// <summary>
		/// Whether the settings have changed and are not yet saved
		/// </summary>
		public bool IsDirty
		{
			get { return m_dirty; }
		}

		/// <summary>
		/// Verifies that the settings exist
		/// </summary>
		private void VerifySettings()
		{
			// Settings are null until Load has run.
			if (m_settings == null)
				throw new ConfigException("There are no settings in ConfigWriter. Call 'Load' to load them.");
		}

		/// <summary>
		/// Changes the dirty flag for this object
		/// </summary>
		public void SetDirty()
		{
			m_dirty = true;
			if (OnDirty != null) OnDirty(this, new EventArgs());
		}

		/// <summary>
		/// Gets a setting value
		/// </summary>
		/// <param name="id">The identifier for the setting (xpath)</param>
		/// <param name="type">The type of the setting</param>
		/// <param name="defaultValue">what to say if there's an error</param>
		/// <returns>Either the object that represents the setting or null if it doesn't exist</returns>
		private object GetValue(string id, Type type, object defaultValue)
		{
			try
			{
				// id is an XPath under the settings root; a node that is not an element fails the
				// cast with InvalidCastException, which is not caught.
				XmlElement el = (XmlElement)m_settings.SelectSingleNode(id);

				if (el == null)
					return defaultValue;

				string val = el.InnerText;
				if (val == null)
					return defaultValue;

				// Numbers are parsed invariantly, so "6969" reads the same whatever the machine
				// culture; bad text throws FormatException, which is not caught.
				if (type == typeof(int))
					return Int32.Parse(val, CultureInfo.InvariantCulture);
				else if (type == typeof(short))
					return Int16.Parse(val, CultureInfo.InvariantCulture);
				else if (type == typeof(string))
					return val;
				else
					throw new ApplicationException("Unsupported type in Config!");
			}
			catch (InvalidOperationException)
			{
				// Only InvalidOperationException falls back to the default.
				return defaultValue;
			}
		}

		/// <summary>
		/// Only the exact text "true" counts as true; "True" or "1" read as false.
		/// </summary>
		private bool GetValue(string id, bool defaultValue)
		{
			string returnValue = (string)GetValue(id, typeof(string), defaultValue ? "true" : "false");
			return returnValue == "true";
		}

		/// <summary>
		/// Sets a setting value
		/// </summary>
		/// <param name="id">The identifier of the setting (xpath)</param>
		/// <param name="value">The value of the setting</param>
		private void SetValue(string id, string value)
		{
			// Creates the element path when it is missing, then marks the settings dirty even when
			// the value is unchanged.
			XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, id);
			el.InnerText = value;
			SetDirty();
		}

		private void SetValue(string id, bool value)
		{
			SetValue(id, value ? "true" : "false");
		}

		/// <summary>
		/// Encoder bridge mode
		/// </summary>
		public bool BridgeMode
		{
			get
			{
				VerifySettings();
				object val = GetValue("encoderBridgeMode", typeof(string), "false");
				return (string)val == "true";
			}
			set
			{
				VerifySettings();
				SetValue("encoderBridgeMode", value ? "true" : "false");
			}
		}

		/// <summary>
		/// The port to listen on
		/// </summary>
		public short ListenPort
		{
			get
			{
				VerifySettings();
				// The default 6969 is boxed as int, so it is read as int and then narrowed; values
				// above 32767 wrap to negative.
				short val = (short)(int)GetValue("listenPort", typeof(int), 6969);
				return val;
			}
			set
			{
				VerifySettings();
				SetValue("listenPort", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// The number of images per preview file
		/// </summary>
		public int ImagesPerFile
		{
			get
			{
				VerifySettings();
				int val = (int)GetValue("imagesPerFile", typeof(int), 15);
				return val;
			}
			set
			{
				VerifySettings();
				SetValue("imagesPerFile", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		public bool IdleEncoding
		{
			get
			{
				VerifySettings();
				object val = GetValue("idleEncoding", typeof(string), "false");
				return (string)val == "true";
			}
			set
			{
				VerifySettings();
				SetValue("idleEncoding", value ? "true" : "false");
			}
		}

		public bool AutoResizePreviewImages
		{
			get
			{
				VerifySettings();
				object val = GetValue("autoResizePreviewImages", typeof(string), "true");
				return (string)val == "true";
			}
			set
			{
				VerifySettings();
				SetValue("autoResizePreviewImages", value ? "true" : "false");
			}
		}

		public bool AutoTiVo
		{
			get
			{
				VerifySettings();
				object val = GetValue("autoTiVo", typeof(string), "false");
				return (string)val == "true";
			}
			set
			{
				VerifySettings();
				SetValue("autoTiVo", value ? "true" : "false");
			}
		}

		public bool AutoTiVoAllByDefault
		{
			get
			{
				VerifySettings();
				object val = GetValue("autoTiVoAll", typeof(string), "true");
				return (string)val == "true";
			}
			set
			{
				VerifySettings();
				SetValue("autoTiVoAll", value ? "true" : "false");
			}
		}

		public bool LogToFile
		{
			get
			{
				VerifySettings();
				object val = GetValue("logToFile", typeof(string), "false");
				return (string)val == "true";
			}
			set
			{
				VerifySettings();
				SetValue("logToFile", value ? "true" : "false");
			}
		}

		public string EtiVoWebUri
		{
			get
			{
				VerifySettings();
                return (string)GetValue("etiVoWebUrl", typeof(string), "http://localhost/etivoweb");
			}
			set
			{
				VerifySettings();
                SetValue("etiVoWebUrl", value);
			}
		}

		public string ReadyMailFile
		{
			get
			{
				VerifySettings();

				string val = (string)GetValue("readyMailFile", typeof(string), "");
				return val;
			}
			set
			{
				VerifySettings();
				SetValue("readyMailFile", value);
			}
		}

        public bool KeepTYFiles
        {
            get
            {
                VerifySettings();

                // An empty default means a missing element reads as false.
                string val = (string)GetValue("keepTYFiles", typeof(string), "");
                return val == "true";
            }
            set
            {
                VerifySettings();
                SetValue("keepTYFiles", value);
            }
        }

        public bool CheckVersion
        {
            get
            {
                VerifySettings();

                // Missing means true, so version checks stay on until turned off.
                return GetValue("checkVersion", true);
            }
            set
            {
                VerifySettings();
                SetValue("checkVersion", value);
            }
        }

		public string Password
		{
			get
			{
				VerifySettings();

				string val = (string)GetValue("password", typeof(string), "");
				return val;
			}
			set
			{
				VerifySettings();
				SetValue("password", value);
			}
		}

		public bool IdleStartup
		{
			get
			{
				VerifySettings();

				bool val = GetValue("idleStartup", false);
				return val;
			}
			set
			{
				VerifySettings();
				SetValue("idleStartup", value);
			}
		}

		/// <summary>
		/// Gets a collection of the video source settings for all video sources
		/// </summary>
		public VideoSourceSettingsCollection VideoSourceSettingsCollection
		{
			get
			{
				VerifySettings();
				// Loaded once per Load; entries whose construction or add throws are skipped so
				// one bad source does not block the rest.
				if (m_videoSources == null)
				{
					XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, "sources");
					m_videoSources = new VideoSourceSettingsCollection(el, this);

					XmlNodeList sourceNodes = el.SelectNodes("source");
					foreach (XmlElement sourceEl in sourceNodes)
					{
						try
						{
							VideoSourceSettings settings = new VideoSourceSettings(sourceEl, this);
							m_videoSources.InternalAdd(settings);
						}
						catch { } // call to InternalAdd can throw exceptions
					}
				}
				return m_videoSources;
			}
		}

		/// <summary>
		/// Gets the remote encoder settings
		/// </summary>
		public RemoteEncoderSettingsCollection RemoteEncoderSettingsCollection
		{
			get
			{
				VerifySettings();
				if (m_remoteEncoders == null)
				{
					XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, "remoteEncoders");
					m_remoteEncoders = new RemoteEncoderSettingsCollection(this, el);
				}
				return m_remoteEncoders;
			}
		}

		public LocationSettingsCollection LocationSettingsCollection
		{
			get
			{
				VerifySettings();
				if (m_locations == null)
				{
					XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, "locations");
					m_locations = new LocationSettingsCollection(this, el);
				}
				return m_locations;
			}
		}

		public SignatureSettingsCollection SignatureSettingsCollection
		{
			get
			{
				VerifySettings();
				if (m_signatures == null)
				{
					XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, "showSignatures");
					m_signatures = new SignatureSettingsCollection(this, el);
				}
				return m_signatures;
			}
		}

		public EncoderProfileSettingsCollection EncoderProfileSettingsCollection
		{
			get
			{
				VerifySettings();
				if (m_profiles == null)
				{
					XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, "encoderSettings");
					m_profiles = new EncoderProfileSettingsCollection(this, el);
				}
				return m_profiles;
			}
		}

		public VideoFormatSettingsCollection VideoFormatSettingsCollection
		{
			get
			{
				VerifySettings();
				if (m_videoFormats == null)
				{
					XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, "formats");
					m_videoFormats = new VideoFormatSettingsCollection(this, el);
				}
				return m_videoFormats;
			}
		}

		public EncoderMethodSettings EncoderMethodSettings
		{
			get
			{
				VerifySettings();
				if (m_encoder == null)
				{
					XmlElement el = Utils.Xml.ForceMoveToElement(m_settings, "encoder");
					m_encoder = new EncoderMethodSettings(this, el);
				}
				return m_encoder;
			}
		}

		/// <summary>
		/// With force false a missing element gives null; with force true an empty one is appended
		/// under the root.
		/// </summary>
		public XmlElement GetElement(string tag, bool force)
		{
			VerifySettings();
			XmlElement el = (XmlElement)m_settings.SelectSingleNode(tag);
			if (el == null)
			{
				if (force)
				{
					el = (XmlElement)m_settings.AppendChild(m_settings.OwnerDocument.CreateElement(tag));
				}
			}
			return el;
		}

		public void Dispose()
		{
			// Clearing the events drops subscriber references so they are not kept alive by this
			// writer.
			KillWatcher();
			OnDirty = null;
			OnSave = null;
			OnChanged = null;
		}

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            lock (this)
            {
                FileInfo inf = new FileInfo(Config.SettingsFileName);
                // The watcher can raise several Changed events for one write; only a new write time is
                // passed on.
                if (inf.LastWriteTime == m_fileTimeForChange)
                    return;
                m_fileTimeForChange = inf.LastWriteTime;
            }
            if (OnChanged != null) OnChanged(this, EventArgs.Empty); ;
		}
	}
	#endregion
}

/*
 * Holds one recorded show's metadata in an XmlDocument, which is kept in an EtiVoInfo.Xml file
 * inside the location's directory plus subdirectory. ReadExtendedInfo loads the document once,
 * copies its values into fields, builds the name collections, scans video files and counts preview
 * images. Property setters update both the field and the document through SetValueInPath. Each
 * change goes through SetDirty, which saves the whole file at once under m_fileLock; with no
 * location set, the save is skipped. Runtime settings live in a separate EtiVoRuntimeInfo element,
 * and Output writes a summary that includes per-protocol URIs for the video files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Xml;
using System.Collections.Specialized;

using EtiVo.Lib;

namespace EtiVo.Service
{
	
	public class ShowInfo
	{
		/// <summary>
		/// With true, builds an empty document with a ShowInfo root and creates the name
		/// collections on it; with false, the document and collections stay null until
		/// ReadExtendedInfo loads a file.
		/// </summary>
		internal ShowInfo(bool createShowInfo)
		{
			if (createShowInfo)
			{
				m_doc = new XmlDocument();
				m_doc.AppendChild(m_doc.CreateElement("ShowInfo"));
				ReadAllCollections();
			}
		}

		internal ShowInfo()
			: this(true)
		{
		}

		/// <summary>
		/// Sets only the location; the document is not loaded until ReadExtendedInfo is called.
		/// </summary>
		internal ShowInfo(LocationInfo locationInfo, string subDirectory)
		{
			SetDirectories(locationInfo, subDirectory);
		}

		internal void SetDirectories(LocationInfo locationInfo, string subDirectory)
		{
			m_locationInfo = locationInfo;
			m_subDirectory = subDirectory;
		}

		private LocationInfo LocationInfo
		{
			get
			{
				return m_locationInfo;
			}

			set
			{
				m_locationInfo = value;
			}
		}

		private string SubDirectory
		{
			get
			{
				return m_subDirectory;
			}
			set
			{
				m_subDirectory = value;
			}
		}

		/// <summary>
		/// Empty when no location is set, which makes video scanning, preview counting and saving
		/// skip their file work.
		/// </summary>
		internal string FullDirectory
		{
			get
			{
				if (LocationInfo == null)
				{
					return string.Empty;
				}
				return Path.Combine(LocationInfo.Dir, SubDirectory);
			}
		}

		internal string FullRemoteDirectory
		{
			get
			{
				if (LocationInfo == null)
				{
					return string.Empty;
				}
				return Path.Combine(LocationInfo.Http, SubDirectory);
			}
		}

		private string ShowInfoFileName
		{
			get
			{
				if (LocationInfo == null)
				{
					return string.Empty;
				}
				string fileName = Path.Combine(FullDirectory, "EtiVoInfo.Xml");
				return fileName;
			}
		}

		private XmlDocument ShowInfoDocument
		{
			get
			{
				return m_doc;
			}
		}

		private XmlElement DocumentElement
		{
			get
			{
				if (m_doc == null)
				{
					return null;
				}
				return m_doc.DocumentElement;
			}
		}

		internal void SaveAs(string fileName)
		{
			if (m_doc != null)
			{
				m_doc.Save(fileName);
			}
		}

		/// <summary>
		/// Clearing the location turns later saves into no-ops and empties FullDirectory; the
		/// loaded document and fields are kept.
		/// </summary>
		internal void Reset()
		{
			SetDirectories(null, null);
		}

		private void SaveShowInfo(XmlDocument d)
		{
			string fileName = ShowInfoFileName;
			d.Save(fileName);
		}

		/// <summary>
		/// Builds a fresh collection and swaps it in at the end, so readers of m_videos see either
		/// the old list or the complete new one. Files already on the ignore list are created with
		/// ok set to false. A file whose metadata read fails is added to the ignore list, and that
		/// addition also saves the show file through NameCollection.Add.
		/// </summary>
		internal void UpdateVideoFiles()
		{
			if (Utils.IsNullOrEmpty(FullDirectory))
			{
				m_videos = new VideoFileCollection();
				return;
			}
			VideoFileCollection newColl = new VideoFileCollection();
			foreach (VideoFormat format in Config.VideoFormats)
			{
				// Exceptions from Directory.GetFiles, such as for a missing directory, are not
				// caught here.
				string[] fileNames = Directory.GetFiles(FullDirectory, "*." + format.Extension);
				foreach (string fileName in fileNames)
				{
					string baseName = Path.GetFileName(fileName);
					bool ok = !m_ignoreFiles.Contains(baseName);
					VideoFile vFile = new VideoFile(fileName, format, this, ok);
					if (ok && vFile.FailedOnMetadata)
					{
						m_ignoreFiles.Add(baseName);
						LoggerService.Log(LogType.Info, LogMod.ShowInfo, "Adding {0} to the list of files that will be ignored when reading meta-data.", fileName);
					}
					newColl.Add(vFile);
				}
			}

			m_videos = newColl;
		}

		internal void ClearIgnoreList()
		{
			m_ignoreFiles.Clear();
		}
		/// <summary>
		/// Loads only on the first call: once m_doc is set, later calls keep the existing document
		/// and ignore the stream.
		/// </summary>
		private void LoadShowInfoFile(Stream stream)
		{
			if (m_doc != null)
			{
				//Not first go
				return;
			}

			XmlDocument d = new XmlDocument();
			// With no resolver, external references in the file, such as DTDs, are not fetched.
			d.XmlResolver = null;
			d.Load(stream);
			m_doc = d;				
			// Null when the file has no runtime section; ReadRuntimeSetting then returns null.
			m_runtimeElement = (XmlElement)m_doc.DocumentElement.SelectSingleNode("EtiVoRuntimeInfo");
		}

		internal bool ReadExtendedInfo()
		{
			return ReadExtendedInfo(ShowInfoFileName);
		}

		internal bool ReadExtendedInfo(string fileName)
		{
			Utils.FixXmlFile(fileName);
			
			// FileShare.ReadWrite allows the file to stay open for writing elsewhere while it is
			// read.
			using (Stream s = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				bool ret = ReadExtendedInfo(s, true);
				return ret;
			}
		}

		internal bool ReadExtendedInfo(Stream stream)
		{
			return ReadExtendedInfo(stream, false);
		}

		/// <summary>
		/// Returns true on every path that returns; XML parse errors from the load are thrown
		/// rather than reported through the result.
		/// </summary>
		internal bool ReadExtendedInfo(Stream stream, bool canCloseStream)
		{
			LoadShowInfoFile(stream);
			if (canCloseStream)
			{
				stream.Close();
			}
			XmlDocument d = ShowInfoDocument;

			if (d == null)
			{
				m_episode = "[Error in parsing EtiVoInfo.xml for this show!!]";
				return true;
			}
			
			XmlElement top = d.DocumentElement;

			m_title = Utils.Xml.GetSelectedElementValue(top, "Title", string.Empty);
			m_episode = Utils.Xml.GetSelectedElementValue(top, "Episode", string.Empty);
			m_description =  Utils.Xml.GetSelectedElementValue(top, "Description", "");
			m_episodeNumber =  Utils.Xml.GetSelectedElementValue(top, "EpisodeNumber", -1);
			// Enum.IsDefined is case-sensitive, so only an exact member name replaces the current
			// type; any other text keeps the previous value, Unknown by default.
			string showTypeText =  Utils.Xml.GetSelectedElementValue(top, "Type", ShowType.Unknown.ToString());
			if (Enum.IsDefined(typeof(ShowType), showTypeText))
			{
				m_showType =  (ShowType) Enum.Parse(typeof(ShowType), showTypeText, true);
			}
			
			m_airDate =  Utils.Xml.GetSelectedElementValue(top, "AirDate", DateTime.MinValue);
			
			m_recordDate =  Utils.Xml.GetSelectedElementValue(top, "RecordDate", DateTime.MinValue);
			m_showLength = Utils.Xml.GetSelectedElementValue(top, "ShowLength", TimeSpan.MinValue);

			// The call sign is read first because it is the fallback value for Channel; the call
			// sign itself defaults to "[None]".
			m_channelCallSign = Utils.Xml.GetSelectedElementValue(top, "ChannelCallsign", "[None]");
			m_channel = Utils.Xml.GetSelectedElementValue(top, "Channel", m_channelCallSign);

			m_movieYear = Utils.Xml.GetSelectedElementValue(top, "MovieYear", 0);

			// Replaces every name collection with a new object built from the document now held,
			// so collection references taken before this call no longer reflect it.
			ReadAllCollections();
			
			UpdateVideoFiles();
			UpdatePreviewImages();
			return true;
		}

		private void ReadAllCollections()
		{
			ReadCollection(ref m_actors, "Actors", "Actor");
			ReadCollection(ref m_guestStars, "GuestStars", "GuestStars");
			ReadCollection(ref m_execProducers, "ExecProducers", "ExecProducer");
			ReadCollection(ref m_directors, "Directors", "Director");
			ReadCollection(ref m_writers, "Writers", "Writer");
			ReadCollection(ref m_producers, "Producers", "Producer");
			ReadCollection(ref m_ignoreFiles, "MetaDataIgnoredFiles", "MetaDataIgnoredFile");
	
		}

		/// <summary>
		/// Gets the collection element under the root through ForceMoveToElement and wraps it in a
		/// new NameCollection, which reads the existing item elements.
		/// </summary>
		private void ReadCollection(ref NameCollection coll, string collectionTag, string itemTag)
		{
			XmlElement top = Utils.Xml.ForceMoveToElement(DocumentElement, collectionTag);
			coll = new NameCollection(this, top, itemTag);
		}

		/// <summary>
		/// Leaves the count at its previous value, -1 initially, when there is no directory; any
		/// failure while listing files is logged and sets the count to 0.
		/// </summary>
		internal void UpdatePreviewImages()
		{
			if (Utils.IsNullOrEmpty(FullDirectory))
			{
				return;
			}

			try
			{
				string[] files = Directory.GetFiles(FullDirectory, "Preview*.jpg");
				m_previewImageCount = files.Length;
			}
			catch
			{
				LoggerService.Log(LogType.Warning, LogMod.ShowInfo, "Cound not read preview images for {0}", FullDirectory);
				m_previewImageCount = 0;
			}
		}

		internal string Title
		{
			get
			{
				return m_title;
			}
			set
			{
				m_title = value;
				SetValueInPath("Title", value);
			}
		}

		internal string Episode
		{
			get
			{
				return m_episode;
			}

			set
			{
				m_episode = value;
				SetValueInPath("Episode", value);
			}
		}

		internal int Year
		{
			get
			{
				return m_movieYear;
			}
			set
			{
				m_movieYear = value;
				SetValueInPath("MovieYear", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Example: an empty Episode with EpisodeNumber 12 gives "Episode 12"; with the default -1
		/// it gives an empty string.
		/// </summary>
		internal string GeneratedEpisode
		{
			get
			{
				if (!Utils.IsNullOrEmpty(Episode))
				{
					return Episode;
				}

				if (EpisodeNumber > -1)
				{
					return "Episode " + EpisodeNumber.ToString(CultureInfo.InvariantCulture);
				}

				return string.Empty;
			}
		}

		internal int EpisodeNumber
		{
			get
			{
				return m_episodeNumber;
			}
			set
			{
				m_episodeNumber = value;
				SetValueInPath("EpisodeNumber", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		internal string Description
		{
			get
			{
				return m_description;
			}
			set
			{
				m_description = value;
				SetValueInPath("Description", value);
			}
		}

		internal NameCollection Actors
		{
			get
			{
				return m_actors;
			}
		}

		internal NameCollection GuestStars
		{
			get
			{
				return m_guestStars;
			}
		}

		internal NameCollection ExecProducers
		{
			get
			{
				return m_execProducers;
			}
		}

		internal NameCollection Directors
		{
			get
			{
				return m_directors;
			}
		}

		internal NameCollection Writers
		{
			get
			{
				return m_writers;
			}
		}

		internal NameCollection Producers
		{
			get
			{
				return m_producers;
			}
		}

		internal string Channel
		{
			get
			{
				return m_channel;
			}
			set
			{
				m_channel = value;
				SetValueInPath("Channel", value);
			}
		}

		internal string ChannelCallSign
		{
			get
			{
				return m_channelCallSign;
			}
			set
			{
				m_channelCallSign = value;
				SetValueInPath("ChannelCallsign", value);
			}
		}

		/// <summary>
		/// Scans the directory on first use, when no collection has been built yet.
		/// </summary>
		internal VideoFileCollection VideoFileCollection
		{
			get
			{
				if (m_videos == null)
				{
					UpdateVideoFiles();
				}
				return m_videos;
			}
		}

		/// <summary>
		/// Backed by m_recordDate, the same value that StartDate returns.
		/// </summary>
		internal DateTime FinishDate
		{
			get
			{
				return m_recordDate;
			}
		}

		internal DateTime AirDate
		{
			get
			{
				return m_airDate;
			}
			set
			{
				m_airDate = value;
				SetValueInPath("AirDate", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		internal DateTime StartDate
		{
			get
			{
				return m_recordDate;
			}
			set
			{
				m_recordDate = value;
				SetValueInPath("RecordDate", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		internal TimeSpan ShowLength
		{
			get
			{
				return m_showLength;
			}
			set
			{
				m_showLength = value;
				SetValueInPath("ShowLength", value.ToString());
			
			}
		}

		internal ShowType ShowType
		{
			get
			{
				return m_showType;
			}
			set
			{
				m_showType = value;
				SetValueInPath("Type", value.ToString());
			}
		}
	
		

		/// <summary>
		/// Writes a ShowInfo element. The first video file, if any, supplies the top-level FileSize
		/// and Uris, and then every file is listed under VideoFiles. Only Actors, GuestStars,
		/// ExecProducers and Directors are written, and each is omitted when empty.
		/// </summary>
		internal void Output(XmlWriter writer)
		{
			VideoFile main = null;
			if (VideoFileCollection.Count > 0)
			{
				main = VideoFileCollection[0];
			}
			writer.WriteStartElement("ShowInfo");
			writer.WriteElementString("Title", Title);
			writer.WriteElementString("Episode", Episode);
			writer.WriteElementString("Description", Description);
			writer.WriteElementString("Channel", Channel);
			writer.WriteElementString("ShowBaseUri", FullRemoteDirectory);
			writer.WriteElementString("PreviewImagePrefix", "Preview");
			writer.WriteElementString("PreviewPictureImageCount", m_previewImageCount.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("ShowType", m_showType.ToString());
			if (main != null)
			{
				writer.WriteElementString("FileSize", main.Size.ToString(CultureInfo.InvariantCulture));
				writer.WriteStartElement("Uris");
				foreach (string protocol in Config.AvailableProtocols)
				{
					writer.WriteStartElement("Uri");
					writer.WriteAttributeString("Protocol", protocol);
					// FILE gives a file: URI built from the absolute UNC path, and HTTP passes the
					// remote name through unchanged. Any other protocol replaces the scheme of the
					// HTTP address.
					if (protocol == "FILE")
					{
						string fileString = new Uri(Path.GetFullPath(main.UncMovieFileName)).AbsoluteUri;
						writer.WriteString(fileString);
					}
					else
					{
						if (protocol == "HTTP")
						{
							writer.WriteString(main.RemoteMovieFileName);
						}
						else
						{
							Uri httpUri = new Uri(main.RemoteMovieFileName);
							string uriString = httpUri.ToString().Substring(httpUri.Scheme.Length);
							uriString = protocol.ToLower() + uriString;
							writer.WriteString(uriString);
						}
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteStartElement("VideoFiles");
			
			// Applies the same per-protocol URI rules to each file.
			foreach (VideoFile vFile in VideoFileCollection)
			{
				writer.WriteStartElement("VideoFile");
				writer.WriteAttributeString("FileSize", vFile.Size.ToString(CultureInfo.InvariantCulture));
				writer.WriteAttributeString("Type", vFile.VideoFormat.Name);
				writer.WriteAttributeString("EncoderSettingsDescription", vFile.EncoderSettings);
				writer.WriteStartElement("Uris");
				
				foreach (string protocol in Config.AvailableProtocols)
				{
					writer.WriteStartElement("Uri");
					writer.WriteAttributeString("Protocol", protocol);
					if (protocol == "FILE")
					{
						string fileString = new Uri(Path.GetFullPath(vFile.UncMovieFileName)).AbsoluteUri;
						writer.WriteString(fileString);
					}
					else
					{
						if (protocol == "HTTP")
						{
							writer.WriteString(vFile.RemoteMovieFileName);
						}
						else
						{
							Uri httpUri = new Uri(vFile.RemoteMovieFileName);
							string uriString = httpUri.ToString().Substring(httpUri.Scheme.Length);
							uriString = protocol.ToLower() + uriString;
							writer.WriteString(uriString);
						}
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			
			writer.WriteElementString("FinishDate", FinishDate.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("AirDate", AirDate.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("MovieYear", Year.ToString(CultureInfo.InvariantCulture));

			WriteStringCollection(writer, "Actors", "Actor", Actors);
			WriteStringCollection(writer, "GuestStars", "GuestStar", GuestStars);
			WriteStringCollection(writer, "ExecProducers", "ExecProducer", ExecProducers);
			WriteStringCollection(writer, "Directors", "Director", Directors);
			writer.WriteEndElement();
		}

		private static void WriteStringCollection(XmlWriter writer, string collName, string itemName, NameCollection coll)
		{
			if (coll.Count == 0)
			{
				return;
			}

			writer.WriteStartElement(collName);
			
			foreach (string name in coll)
			{
				writer.WriteElementString(itemName, name);
			}

			writer.WriteEndElement();
		}
		
		

		/// <summary>
		/// Setting the current value again returns early, so no runtime element is written and no
		/// file save happens.
		/// </summary>
		internal DeleteMethod DeleteMethod
		{
			get
			{
				return m_deleteMethod;
			}
			set
			{
				if (value == m_deleteMethod)
				{
					return;
				}

				m_deleteMethod = value;
				WriteRuntimeSetting("NeedToDelete", m_deleteMethod.ToString());
				
			}
		}

		/// <summary>
		/// Every change is saved at once; the flag records that the document differs from what is
		/// on disk.
		/// </summary>
		private void SetDirty()
		{
			m_dirty = true;
			Save();
		}
		/// <summary>
		/// Without a location this returns before clearing m_dirty, so the pending change is
		/// written by the next save once a location is set.
		/// </summary>
		private void Save()
		{

			if (Utils.IsNullOrEmpty(ShowInfoFileName))
			{
				return;
			}
			
			// m_fileLock is also taken by NameCollection edits, so the document is not saved while
			// a collection is changing it.
			lock (m_fileLock)
			{
				if (m_dirty)
				{
					XmlDocument doc = ShowInfoDocument;
					doc.Save(ShowInfoFileName);
					m_dirty = false;
				}
			}
		}

		/// <summary>
		/// Makes sure the runtime element exists, sets the tag's text and saves the file.
		/// </summary>
		internal void WriteRuntimeSetting(string tag, string value)
		{
			ForceRuntimeSettings();
			XmlElement top = Utils.Xml.ForceMoveToElement(RuntimeElement, tag);
			top.InnerText = value;
			SetDirty();
		}

		internal string ReadRuntimeSetting(string tag)
		{
			if (RuntimeElement == null)
			{
				return null;
			}
			string ret = Utils.Xml.ReadElement(RuntimeElement, tag);
			return ret;
		}

		/// <summary>
		/// Requires a loaded document, because ShowInfoDocument is dereferenced directly.
		/// </summary>
		internal void ForceRuntimeSettings()
		{
			XmlElement el = Utils.Xml.ForceMoveToElement(ShowInfoDocument.DocumentElement, "EtiVoRuntimeInfo");
			m_runtimeElement = el;
		}
	
		/// <summary>
		/// Does nothing when no runtime element is held; otherwise removes the whole section and
		/// saves.
		/// </summary>
		internal void RemoveRuntimeSettings()
		{
			if (RuntimeElement == null)
			{
				return;
			}
			ShowInfoDocument.DocumentElement.RemoveChild(RuntimeElement);
			m_runtimeElement = null;
			SetDirty();
		}


		private XmlElement RuntimeElement
		{
			get
			{
				return m_runtimeElement;
			}
		}

		/// <summary>
		/// Stores the value under the named child of the root through CreateChildIfMissing, then
		/// saves the file at once.
		/// </summary>
		internal void SetValueInPath(string elementName, string value)
		{
			Utils.Xml.CreateChildIfMissing(DocumentElement, elementName, value);
			SetDirty();
		}
		
		/// <summary>
		/// Keeps a list of names in step with the child elements of one XML element. The owning
		/// ShowInfo's m_fileLock guards the XML edits, and m_lock guards the in-memory
		/// StringCollection.
		/// </summary>
		internal class NameCollection
		{
			ShowInfo m_showInfo;
			XmlElement m_xmlElement;
			string m_tag;
			object m_lock = new object();

			internal NameCollection(ShowInfo showInfo, XmlElement xmlElement, string tag)
			{
				m_showInfo = showInfo;
				m_xmlElement = xmlElement;
				m_tag = tag;
				// Loads the text of each existing item element; no lock is taken because the
				// object is still being constructed.
				XmlNodeList nodes = XmlElement.SelectNodes(tag);
				foreach (XmlElement node in nodes)
				{
					m_coll.Add(node.InnerText);
				}
			}

			/// <summary>
			/// Case-insensitive: "abc" matches a stored "ABC".
			/// </summary>
			internal bool Contains(string name)
			{
				lock (m_lock)
				{
					foreach (string value in m_coll)
					{
						if (string.Compare(name, value, true) == 0)
						{
							return true;
						}
					}
				}
				return false;
			}
			internal XmlElement XmlElement
			{
				get
				{
					return m_xmlElement;
				}
			}

			public StringEnumerator GetEnumerator()
			{
				StringEnumerator enumerator = m_coll.GetEnumerator();
				return enumerator;
			}

			private StringCollection m_coll = new StringCollection();

			internal string this [int index]
			{
				get
				{
					return m_coll[index];
				}
			}

			/// <summary>
			/// Appends the XML element first, then the list entry, and finally saves the owner's
			/// file.
			/// </summary>
			internal void Add(string name)
			{
				lock (m_showInfo.m_fileLock)
				{
					XmlElement nameNode = (XmlElement)XmlElement.AppendChild(XmlElement.OwnerDocument.CreateElement(m_tag));
					nameNode.InnerText = name;
				}
				lock (m_lock)
				{
					m_coll.Add(name);
				}
				m_showInfo.SetDirty();
			}

			/// <summary>
			/// Removes every child node, not only item elements, and does not call SetDirty, so the
			/// change reaches disk only with the owner's next save.
			/// </summary>
			internal void Clear()
			{
				lock (m_showInfo.m_fileLock)
				{
					while (XmlElement.ChildNodes.Count > 0)
					{
						XmlElement.RemoveChild(XmlElement.ChildNodes[0]);
					}
				}
				lock (m_lock)
				{
					m_coll.Clear();
				}
			}

			internal int Count
			{
				get
				{
					int ret;
					lock (m_lock)
					{
						ret = m_coll.Count;
					}
					return ret;
				}
			}

		}
		
	
		private LocationInfo	m_locationInfo;
		private string			m_subDirectory;
		private string			m_title = string.Empty;
		private string			m_episode = string.Empty;
		/// <summary>
		/// -1 means no episode number, and GeneratedEpisode then falls back to empty text.
		/// </summary>
		private int				m_episodeNumber = -1;
		private string			m_description = string.Empty;
		private NameCollection	m_actors;
		private NameCollection	m_guestStars;
		private NameCollection	m_execProducers;
		private NameCollection	m_directors;
		private NameCollection	m_writers;
		private NameCollection	m_producers;
		private ShowType		m_showType = ShowType.Unknown;
		private DateTime		m_airDate = DateTime.MinValue;
		private string			m_channel = string.Empty;
		private string			m_channelCallSign = string.Empty;
		private DateTime		m_recordDate = DateTime.MinValue;
		private TimeSpan		m_showLength = TimeSpan.MinValue;
		private DateTime		m_finishDate = DateTime.MinValue;
		/// <summary>
		/// Stays -1 until UpdatePreviewImages has counted the images.
		/// </summary>
		private int				m_previewImageCount = -1;
		private VideoFileCollection m_videos;
		private XmlDocument		m_doc;
		private object			m_fileLock = new object();
		private bool			m_dirty = false;
		private XmlElement		m_runtimeElement;
		private DeleteMethod	m_deleteMethod = DeleteMethod.None;
		private int				m_movieYear;
		/// <summary>
		/// Base names of video files whose metadata read failed, stored under MetaDataIgnoredFiles
		/// so they persist across reloads.
		/// </summary>
		private NameCollection	m_ignoreFiles;
	}
}

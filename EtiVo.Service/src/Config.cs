/*
 * Reads the service's settings from Settings.Xml beside the executing assembly and exposes them as
 * static properties, most of them cached lazily. The static constructor loads the document once.
 * GetValue, GetConfigurationList and GetConfigurationElement query children of its root element.
 * Each property converts its result on first access, stores it in a private static field, and
 * falls back to a built-in default when the element is absent. Some members are fixed constants,
 * and CreateVideoSources and EncoderClassParameters reread the document on every call. Reading
 * EncoderSettingCollection copies files into the location directories, and reading TiVoToGoInfo
 * can start the password daemon.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Collections.Specialized;
using System.Threading;
using System.Globalization;

namespace EtiVo.Service {
  internal class Config {
    /// <summary>
    /// Names of elements and attributes, looked up as children of the root element of Settings.Xml
    /// or of the collection elements beneath it.
    /// </summary>
    internal const string SettingsElement = "settings";
    internal const string RemoteEncodersElement = "remoteEncoders";
    internal const string RemoteEncoderElement = "remoteEncoder";
    internal const string EncoderSettingsElement = "encoderSettings";
    internal const string EncoderSettingElement = "encoderSetting";
    internal const string LocationsElement = "locations";
    internal const string LocationElement = "location";
    internal const string SignaturesElement = "showSignatures";
    internal const string SignatureElement = "showSignature";
    internal const string VideoFormatElement = "format";
    internal const string VideoFormatsElement = "formats";
    internal const string SourcesElement = "sources";
    internal const string SourceElement = "source";
    internal const string LogLevelElement = "logLevel";
    internal const string EncoderBridgeModeElement = "encoderBridgeMode";
    internal const string ListenPortElement = "listenPort";
    internal const string EncodeInIdleElement = "idleEncoding";
    internal const string IdleStartupElement = "idleStartup";
    internal const string LogToFileElement = "logToFile";
    internal const string EtiVoWebUrlElement = "etiVoWebUrl";
    internal const string FileAttribute = "file";
    internal const string DescriptionAttribute = "description";
    internal const string NameAttribute = "name";
    internal const string TypeAttribute = "type";
    internal const string ReadyMailFileElement = "readyMailFile";
    internal const string KeepTYFilesElement = "keepTYFiles";
    internal const string CheckVersionElement = "checkVersion";
    internal const string ImagesPerFileElement = "imagesPerFile";
    internal const string EncoderElement = "encoder";
    /// <summary>
    /// This has the same text as SettingsElement, but it is looked up only as a child of the
    /// encoder element.
    /// </summary>
    internal const string EncoderParametersElement = "settings";
    internal const string PasswordElement = "password";
    internal const string AutoTiVoElement = "autoTiVo";
    internal const string AutoTiVoAllByDefaultElement = "autoTiVoAll";
    internal const string SkipTranscodingAttribute = "skipTranscoding";
    internal const string AutoResizePreviewImagesElement = "autoResizePreviewImages";
    internal const string InfoWebServiceAddressElement = "infoWebService";
    internal const string InfoWebServiceDefaultAddress = "http://info.example/etivocenter/Info.asmx";
    internal const string _SettingsFileName = "Settings.Xml";

    /// <summary>
    /// Runs before the first use of any Config member. A missing or unloadable file throws
    /// EtiVoConfigException, which reaches that first use wrapped in a TypeInitializationException,
    /// and every later use of Config fails the same way.
    /// </summary>
    static Config() {
      m_document = new XmlDocument();
      // With XmlResolver set to null, Load resolves no external DTDs or entities that the file
      // refers to.
      m_document.XmlResolver = null;
      if (File.Exists(SettingsFileName)) {
        try {
          m_document.Load(SettingsFileName);
        }
        catch (Exception e) {
          throw new EtiVoConfigException("Could not load Settings.xml", e);
        }
      }
      else {
        throw new EtiVoConfigException("Could not find Settings.xml");
      }
    }

    /// <summary>
    /// Combines the assembly directory with the fixed name, giving dir\Settings.Xml. The static
    /// constructor depends on this path, and so on EtiVoServerDirectory.
    /// </summary>
    internal static string SettingsFileName {
      get {
        return Path.Combine(EtiVoServerDirectory, _SettingsFileName);
      }
    }

    /// <summary>
    /// Returns null when the collection element is missing, but an empty list when it exists
    /// without matching children. Callers check for both cases.
    /// </summary>
    internal static XmlNodeList GetConfigurationList(string collectionTagName, string tagName) {
      XmlNode collectionTag = m_document.DocumentElement.SelectSingleNode(collectionTagName);
      if (collectionTag == null) {
        return null;
      }

      XmlNodeList list = collectionTag.SelectNodes(tagName);
      return list;
    }

    internal static XmlElement GetConfigurationElement(string elementName) {
      XmlElement element = (XmlElement)m_document.DocumentElement.SelectSingleNode(elementName);

      return element;
    }

    /// <summary>
    /// Returns defaultValue when the element is missing. Otherwise InnerText is parsed with the
    /// invariant culture, so "6969" becomes 6969 whatever the machine's locale. Only int, short and
    /// string are handled, and any other type throws ApplicationException. A malformed or
    /// out-of-range number throws FormatException or OverflowException to the caller, because only
    /// InvalidOperationException is caught here.
    /// </summary>
    internal static object GetValue(string id, Type type, object defaultValue) {
      try {
        XmlElement element = (XmlElement)m_document.DocumentElement.SelectSingleNode(id);
        if (element == null) {
          return defaultValue;
        }

        string val = element.InnerText;
        if (val == null) {
          return defaultValue;
        }
  
        if (type == typeof(int)) {
          return int.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
        }
        else if (type == typeof(short)) {
          return short.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
        }
        else if (type == typeof(String)) {
          return val;
        }
        else {
          throw new ApplicationException("Unsupported type in Config!");
        }
      }
      catch (InvalidOperationException) {
        return defaultValue;
      }
    }

    /// <summary>
    /// Lazily read settings keep their value boxed in an Object field, where null means not yet
    /// read. The default 6969 is boxed as a short so the unboxing cast to short succeeds; an int
    /// box would throw InvalidCastException.
    /// </summary>
    internal static short ListenPort {
      get {
        if (m_listenPort == null) {
          m_listenPort = GetValue(ListenPortElement, typeof(short), (short)6969);
        }
        return (short)m_listenPort;
      }
    }

    internal static int MaxRetries {
      get {
        return 5;
      }
    }

    /// <summary>
    /// Builds the encoder settings list from encoderSetting elements, skipping any whose file
    /// attribute is empty. The list is cached only after all copies succeed and at least one
    /// setting was found. On failure a LocationException is thrown and m_encoderSettings stays
    /// null, so the next call repeats the whole pass, copies included.
    /// </summary>
    internal static void CopyTransformationFiles() {
      if (m_encoderSettings == null) {
        XmlNodeList encoderSettingElements = GetConfigurationList(EncoderSettingsElement, EncoderSettingElement);
        EncoderSettingCollection list = new EncoderSettingCollection();
        // A missing encoderSettings element and an empty one are treated alike, and both end in
        // the exception below.
        if ((encoderSettingElements != null) && (encoderSettingElements.Count > 0)) {
          foreach (XmlElement encoderSettingElement in encoderSettingElements) {
            EncoderSetting eSetting = new EncoderSetting();
            eSetting.FileName = encoderSettingElement.GetAttribute(FileAttribute);
            eSetting.Description = encoderSettingElement.GetAttribute(DescriptionAttribute);
            if (!Utils.IsNullOrEmpty(eSetting.FileName)) {
              list.Add(eSetting);
              // When CommandLineEncoder is set, settings are still listed, but no files are
              // copied. Otherwise each file goes from the server directory into every location
              // directory, overwriting earlier copies.
              if (!EtiVoServiceSurrogate.CommandLineEncoder) {
                // With no locations configured LocationInfo is empty and nothing is copied.
                foreach (LocationInfo locInfo in LocationInfo) {
                  string dirName = locInfo.Dir;
                  string sourceFileName = Path.Combine(EtiVoServerDirectory, eSetting.FileName);
                  string targetFileName = Path.Combine(dirName, eSetting.FileName);
                  try {
                    File.Copy(sourceFileName, targetFileName, true);
                  }
                  catch (Exception e) {
                    throw new LocationException("Could not copy file to " + targetFileName, e);
                  }
                }
              }
            }
          }
        }

        if (list.Count == 0) {
          throw new LocationException("Was unable to find any valid encoder settings.");
        }

        m_encoderSettings = list;
      }
    }

    /// <summary>
    /// The first read runs CopyTransformationFiles, so reading this property can throw
    /// LocationException and copy files.
    /// </summary>
    internal static EncoderSettingCollection EncoderSettingCollection {
      get {
        if (m_encoderSettings == null) {
          CopyTransformationFiles();
        }

        return m_encoderSettings;
      }
    }

    /// <summary>
    /// Boolean settings read true only when the text is exactly lower-case "true", so "True" or "1"
    /// count as false. The setter changes only the cached value in memory and does not write
    /// Settings.Xml.
    /// </summary>
    internal static bool AutoTivo {
      get {
        if (m_autoTivo == null) {
          m_autoTivo = (((string)GetValue(AutoTiVoElement, typeof(String), "false")) == "true");
        }
        return (bool)m_autoTivo;
      }
      set {
        m_autoTivo = value;
      }
    }

    internal static bool AutoTiVoAllByDefault {
      get {
        if (m_autoTiVoAllByDefault == null) {
          m_autoTiVoAllByDefault = (((string)GetValue(AutoTiVoAllByDefaultElement, typeof(String), "false")) == "true");
        }
        return (bool)m_autoTiVoAllByDefault;
      }
    }

    internal static bool LogToFile {
      get {
        if (m_logToFile == null) {
          m_logToFile = (((string)GetValue(LogToFileElement, typeof(String), "false")) == "true");
        }
        return (bool)m_logToFile;
      }
    }

    internal static bool AutoResizePreviewImages {
      get {
        if (m_autoResizePreview == null) {
          m_autoResizePreview = (((string)GetValue(AutoResizePreviewImagesElement, typeof(String), "false")) == "true");
        }
        return (bool)m_autoResizePreview;
      }
    }

    internal static bool EncoderBridgeMode {
      get {
        if (m_encoderBridgeMode == null) {
          m_encoderBridgeMode = (((string)GetValue(EncoderBridgeModeElement, typeof(String), "false")) == "true");
        }
        return (bool)m_encoderBridgeMode;
      }
    }

    internal static bool Simulate {
      get {
        if (m_simulate == null) {
          m_simulate = (((string)GetValue("simulate", typeof(String), "false")) == "true");
        }
        return (bool)m_simulate;
      }
    }

    /// <summary>
    /// 0.2 minutes is 12 seconds.
    /// </summary>
    internal static TimeSpan SaveSpan {
      get {
        return TimeSpan.FromMinutes(0.2);
      }
    }

    /// <summary>
    /// Defaults to true when the element is missing, unlike most boolean settings here.
    /// </summary>
    internal static bool CheckVersion {
      get {
        if (m_checkVersion == null) {
          m_checkVersion = (((string)GetValue(CheckVersionElement, typeof(String), "true")) == "true");          
        }
        return (bool)m_checkVersion;
      }
    }

    internal static bool IdleStartup {
      get {
        if (m_idleStartup == null) {
          m_idleStartup = (((string)GetValue(IdleStartupElement, typeof(String), "false")) == "true");
        }
        return (bool)m_idleStartup;
      }
    }

    /// <summary>
    /// Also defaults to true when the element is absent.
    /// </summary>
    internal static bool IdleEncoding {
      get {
        if (m_idleEncoding == null) {
          m_idleEncoding = (((string)GetValue(EncodeInIdleElement, typeof(String), "true")) == "true");
        }
        return (bool)m_idleEncoding;
      }
    }

    internal static int MaxFilesFetched {
      get {
        return 4;
      }
    }

    internal static int ThreadWaitTime {
      get {
        if (m_waitTime == null) {
          m_waitTime = GetValue("waitTime", typeof(int), 20000);
        }
        return (int)m_waitTime;
      }
    }

    /// <summary>
    /// SecondsBetweenImages and ImagesPerFile both read 0 when not configured.
    /// </summary>
    internal static int SecondsBetweenImages {
      get {
        if (m_secondsBetweenImages == null) {
          m_secondsBetweenImages = GetValue("secondsBetweenImages", typeof(int), 0);
        }
        return (int)m_secondsBetweenImages;
      }
    }

    internal static int ImagesPerFile {
      get {
        if (m_imagesPerFile == null) {
          m_imagesPerFile = GetValue(ImagesPerFileElement, typeof(int), 0);
        }
        return (int)m_imagesPerFile;
      }
    }

    /// <summary>
    /// The UDP port on which TiVos announce themselves (TtgTracker); a TiVo sends to 2190.
    /// </summary>
    internal static int TtgTrackerPort {
      get {
        if (m_ttgTrackerPort == null) {
          m_ttgTrackerPort = GetValue("ttgTrackerPort", typeof(int), 2190);
        }
        return (int)m_ttgTrackerPort;
      }
    }

    internal static int MinimumSourceFileSize {
      get {
        return (1024 * 1024); // 1 meg
      }
    }

    /// <summary>
    /// Simulate is checked before the cache, so simulation mode returns NullEncoder without reading
    /// or setting m_encoderClass.
    /// </summary>
    internal static string EncoderClass {
      get {
        if (Simulate) {
          return typeof(NullEncoder).FullName;
        }

        if (m_encoderClass == null) {
          XmlElement encoderElement = (XmlElement)m_document.DocumentElement.SelectSingleNode(EncoderElement);
          if (encoderElement != null) {
            m_encoderClass = encoderElement.GetAttribute(TypeAttribute);
          }
          // No encoder element, or one without a type (as the configuration window writes it),
          // is the WM9 encoder.
          if (Utils.IsNullOrEmpty(m_encoderClass)) {
            m_encoderClass = typeof(WM9Encoder).FullName;
          }
        }

        return m_encoderClass;
      }
    }

    /// <summary>
    /// Not cached. Each call searches the document again and returns the settings child of the
    /// encoder element, or null when either element is missing.
    /// </summary>
    internal static XmlElement EncoderClassParameters {
      get {
        XmlElement encoderElement = (XmlElement)m_document.DocumentElement.SelectSingleNode(EncoderElement);
        if (encoderElement == null) {
          return null;
        }
        encoderElement = (XmlElement) encoderElement.SelectSingleNode(EncoderParametersElement);
        return encoderElement;
      }
    }

    /// <summary>
    /// Recomputed from the executing assembly's location on every call. The settings path and the
    /// Addins directory are both built from it.
    /// </summary>
    internal static string EtiVoServerDirectory {
      get {
        Assembly assem = Assembly.GetExecutingAssembly();
        return Path.GetDirectoryName(assem.Location);
      }
    }

    internal static string EtiVoAddinDirectory {
      get {
        string addinDir = Path.Combine(EtiVoServerDirectory, "Addins");
        return addinDir;
      }
    }

    internal static string EtiVoWebUrl {
      get {
        if(m_etiVoWebUrl == null) {
          m_etiVoWebUrl = (string)GetValue(EtiVoWebUrlElement, typeof(String), "http://localhost/EtiVoWeb/");
        }

        return m_etiVoWebUrl;
      }
    }

    /// <summary>
    /// The text is matched against LogType names ignoring case, so "info" gives Info. Any text that
    /// fails to parse falls back to Info.
    /// </summary>
    internal static LogType LogLevel {
      get {
        if (m_logLevel == null) {
          string levelStr = (string)GetValue(LogLevelElement, typeof(string), LogType.Info.ToString());
          try {
            m_logLevel = (LogType) Enum.Parse(typeof(LogType), levelStr, true);
          }
          catch {
            m_logLevel = LogType.Info;
          }
        }
        return (LogType)m_logLevel;
      }
    }

    /// <summary>
    /// A message passes when its LogType value is less than or equal to the configured level's
    /// value, so the enum's numeric order decides which types are logged.
    /// </summary>
    internal static bool ShouldLog(LogType type) {
      return (type <= LogLevel);
    }

    /// <summary>
    /// An empty array, not null, marks this value as not yet read. The text is upper-cased and
    /// split on ';', so the default "http;file" becomes {"HTTP", "FILE"}.
    /// </summary>
    internal static string[] AvailableProtocols {
      get {
        if (m_availableProtocols.Length == 0) {
          string protos = (string)GetValue("availableProtocols", typeof(string), "http;file");
          protos = protos.ToUpper();
          m_availableProtocols = protos.Split(';');
        }

        return m_availableProtocols;
      }
    }

    /// <summary>
    /// With the default empty text, Split returns one empty string, so the collection holds a
    /// single "" entry rather than none. Entries are upper-cased.
    /// </summary>
    internal static StringCollection DeleteShowsAfterEncode {
      get {
        if(m_deleteShowsAfterEncode == null) {
          string shows = (string)GetValue("deleteAfterEncode", typeof(string), "");
          shows = shows.ToUpper();
          string[] showArray = shows.Split(';');
          StringCollection coll = new StringCollection();
          coll.AddRange(showArray);
          m_deleteShowsAfterEncode = coll;
        }

        return m_deleteShowsAfterEncode;
      }
    }

    #region Email notification settings
    internal static string NotificationFrom {
      get {
        if(m_notificationFrom == null) {
          m_notificationFrom = (string)GetValue("notificationFrom", typeof(string), "EtiVo@mail.example");
        }
        return m_notificationFrom;
      }
    }

    /// <summary>
    /// ExcludeList, IncludeList and SendUsing are upper-cased once on first read, so text compared
    /// against them must be upper case to match.
    /// </summary>
    internal static string ExcludeList {
      get {
        if (m_excludeList == null) {
          m_excludeList = (string)GetValue("excludeList", typeof(string), String.Empty);
          m_excludeList = m_excludeList.ToUpper();
        }
        return m_excludeList;
      }
    }

    internal static string IncludeList {
      get {
        if (m_includeList == null) {
          m_includeList = (string)GetValue("includeList", typeof(string), String.Empty);
          m_includeList = m_includeList.ToUpper();
        }
        return m_includeList;
      }
    }

    internal static string SendUsing {
      get {
        if (m_sendUsing == null) {
          m_sendUsing = (string)GetValue("sendUsing", typeof(string), String.Empty);
          m_sendUsing = m_sendUsing.ToUpper();
        }
        return m_sendUsing;
      }
    }

    internal static bool KeepTYFiles {
      get {
        if(m_keepTYFiles == null) {
          m_keepTYFiles = (((string)GetValue(KeepTYFilesElement, typeof(String), "false")) == "true");
        }
        return (bool)m_keepTYFiles;
      }
    }

    /// <summary>
    /// Also supplies the password of the local remote-encoder entry that is built when none are
    /// configured.
    /// </summary>
    internal static string Password {
      get {
        if (m_password == null) {
          m_password = (string)GetValue(PasswordElement, typeof(string), string.Empty);
        }
        return m_password;
      }
    }

    internal static string ReadyMailFile {
      get {
        if (m_readyMailFile == null) {
          m_readyMailFile = (string)GetValue(ReadyMailFileElement, typeof(string), string.Empty);
        }
        return m_readyMailFile;
      }
    }

    #endregion

    internal static int SimulateSleep {
      get {
        return 500;
      }
    }

    /// <summary>
    /// Each remoteEncoder element becomes one entry through ReadFromNode, in document order. With
    /// none configured, a single entry for localhost on ListenPort with Password is used, so the
    /// array is never empty.
    /// </summary>
    internal static RemoteEncoderInfo[] RemoteEncodersInfo {
      get {
        if(m_remoteEncoders == null) {
          RemoteEncoderInfo[] infos = null;
          XmlNodeList encoders = GetConfigurationList(RemoteEncodersElement, RemoteEncoderElement);
          if(encoders != null && encoders.Count > 0) {
            infos = new RemoteEncoderInfo[encoders.Count];
            int count = 0;
            foreach(XmlElement encoderElement in encoders) {
              RemoteEncoderInfo info = new RemoteEncoderInfo();
              info.ReadFromNode(encoderElement);
              infos[count] = info;
              count++;
            }
          }
          if(infos == null) {
            RemoteEncoderInfo info = new RemoteEncoderInfo();
            info.HostName = "localhost";
            info.Port = ListenPort;
            info.Password = Password;
            infos = new RemoteEncoderInfo[] { info };
          }

          m_remoteEncoders = infos;
        }

        return m_remoteEncoders;
      }
    }

    /// <summary>
    /// With no format elements, six built-in formats are used, in the order wmv, avi, ty, mpg,
    /// tivo, mp2.
    /// </summary>
    internal static VideoFormat[] VideoFormats {
      get {
        if (m_videoFormats == null) {
          VideoFormat[] formats = null;
          XmlNodeList formatsNode = GetConfigurationList(VideoFormatsElement, VideoFormatElement);
          if(formatsNode != null && formatsNode.Count > 0) {
            formats = new VideoFormat[formatsNode.Count];
            int count = 0;
            foreach(XmlElement formatNode in formatsNode) {
              VideoFormat format = new VideoFormat();
              format.ReadFromNode(formatNode);
              formats[count] = format;
              count++;
            }
          }

          if(formats == null) {
            VideoFormat wmv = new VideoFormat("wmv", "Windows Media");
            VideoFormat avi = new VideoFormat("avi", "DivX/XviD");
            VideoFormat ty = new VideoFormat("ty", "TiVo TY File");
            VideoFormat mpg = new VideoFormat("mpg", "Mpeg");
            VideoFormat tivo = new VideoFormat("tivo", "TiVo To Go");
            VideoFormat mp2 = new VideoFormat("mp2", "MP2");
            formats = new VideoFormat[] { wmv, avi, ty, mpg, tivo, mp2 };
          }

          m_videoFormats = formats;
        }

        return m_videoFormats;
      }
    }

    /// <summary>
    /// Unlike the other lists, this one has no default: it is empty when no locations are
    /// configured.
    /// </summary>
    internal static LocationInfo[] LocationInfo {
      get {
        if (m_locationInfo == null) {
          LocationInfo[] info = new LocationInfo[0];
          XmlNodeList locations = GetConfigurationList(LocationsElement, LocationElement);
          if (locations != null && locations.Count > 0) {
            info = new LocationInfo[locations.Count];
            int count = 0;
            foreach (XmlElement location in locations) {
              LocationInfo li = new LocationInfo();
              li.ReadFromNode(location);
              info[count] = li;
              count++;
            }
          }

          m_locationInfo = info;
        }
        return m_locationInfo;
      }
    }

    /// <summary>
    /// A tivoToGo element is read with the true flag, and without one a default TiVoToGoInfo is
    /// built. The password daemon is started only here, and only on the first access with a
    /// non-empty password, since the result is then cached.
    /// </summary>
    internal static TiVoToGoInfo TiVoToGoInfo {
      get {
        if (m_tivoToGoInfo == null) {
          XmlElement element = GetConfigurationElement("tivoToGo");
          if (element != null) {
            m_tivoToGoInfo = new TiVoToGoInfo(element, true);
          } else {
            m_tivoToGoInfo = new TiVoToGoInfo();
          }
          if (!Utils.IsNullOrEmpty(m_tivoToGoInfo.Password)) {
            TtgPasswordDaemon.Start();         
          }
        }
        return m_tivoToGoInfo;
      }
    }

    /// <summary>
    /// Not cached. Every call creates and initializes new objects for the source elements in
    /// document order, and returns an empty collection when none are configured.
    /// </summary>
    internal static VideoSourceCollection CreateVideoSources() {
      Addin.VideoSource[] sources = new Addin.VideoSource[0];
      XmlNodeList sourceNodes = GetConfigurationList(SourcesElement, SourceElement);
      if(sourceNodes != null && sourceNodes.Count > 0) {
        sources = new Addin.VideoSource[sourceNodes.Count];
        int count = 0;
        foreach(XmlElement sourceNode in sourceNodes) {
          string type = sourceNode.GetAttribute(TypeAttribute);
          Addin.VideoSource source = null;

          // An AddinException from creation or from the type check passes through unchanged. Any
          // other failure is wrapped in an AddinException that carries the original as its inner
          // exception.
          try {
            object o = Utils.CreateAddinObject(type);
            source = o as Addin.VideoSource;
            if(source == null) {
              throw new AddinInitializationException("Video source (<source> in the configuration file) should inherit from VideoSource - it doesn't.");
            }
          }
          catch(AddinException) {
            throw;
          }
          catch(Exception e) {
            throw new AddinException("Failed to create the addin.", e);
          }

          // Initialize receives the whole source element, so each source reads its own settings
          // from it.
          source.Initialize(sourceNode);

          sources[count] = source;
          count++;
        }
      }

      return new VideoSourceCollection(sources);
    }

    /// <summary>
    /// An empty array, not null, when no signatures are configured.
    /// </summary>
    internal static ShowSignature[] ShowSignatures {
      get {
        if(m_showSignatures == null) {
          ShowSignature[] sigs = null;
          XmlNodeList signaturesNode = GetConfigurationList(SignaturesElement, SignatureElement);
          if(signaturesNode != null && signaturesNode.Count > 0) {
            sigs = new ShowSignature[signaturesNode.Count];
            int count = 0;
            foreach(XmlElement signatureNode in signaturesNode) {
              ShowSignature sig = new ShowSignature();
              sig.ReadFromNode(signatureNode);
              sigs[count] = sig;
              count++;
            }
          }
        
          if(sigs == null) {
            sigs = new ShowSignature[0];
          }
          m_showSignatures = sigs;
        }
        return m_showSignatures;
      }
    }

    internal static Version Version {
      get {
        Assembly assem = Assembly.GetExecutingAssembly();
        Version ver = assem.GetName().Version;
        return ver;
      }
    }

    /// <summary>
    /// Reads InfoWebService only for its side effect of setting m_hasInfoWebService. The result is
    /// true only when the configured address differs from the built-in default, so an element that
    /// repeats the default reads as false.
    /// </summary>
    internal static bool HasInfoWebService {
      get {
        string dummy = InfoWebService;
        return m_hasInfoWebService;
      }
    }

    internal static string InfoWebService {
      get {
        if (m_infoWebService == null) {
          m_infoWebService = (string)GetValue(InfoWebServiceAddressElement, typeof(String), InfoWebServiceDefaultAddress);
          if (InfoWebServiceDefaultAddress != m_infoWebService) {
            m_hasInfoWebService = true;
          }
        }
        return m_infoWebService;
      }
    }

    internal static int Timeout {
      get {
        return 10000;
      }
    }

    #region private members

    /// <summary>
    /// The static constructor replaces this instance with the loaded settings document.
    /// </summary>
    static XmlDocument m_document = new XmlDocument();
    static Object m_listenPort = null;
    static LocationInfo[] m_locationInfo = null;
    static EncoderSettingCollection m_encoderSettings = null;
    static Object m_autoTivo = null;
    static Object m_autoTiVoAllByDefault = null;
    static Object m_logToFile = null;
    static Object m_simulate = null;
    static Object m_autoResizePreview = null;
    static Object m_checkVersion = null;
    static Object m_waitTime = null;
    static Object m_idleStartup = null;
    static Object m_idleEncoding = null;
    static string m_encoderClass = null;
    static string m_etiVoWebUrl = null;
    static string m_notificationFrom = null;
    static string m_excludeList = null;
    static string m_includeList = null;
    static string m_sendUsing = null;
    static Object m_keepTYFiles = null;
    static string m_password = null;
    static string m_readyMailFile = null;
    static RemoteEncoderInfo[] m_remoteEncoders = null;
    static Object m_encoderBridgeMode = null;
    static string[] m_availableProtocols = new string[0];
    static ShowSignature[] m_showSignatures = null;
    static StringCollection m_deleteShowsAfterEncode = null;
    static Object m_imagesPerFile = null;
    static Object m_secondsBetweenImages = null;
    static Object m_ttgTrackerPort = null;
    static VideoFormat[] m_videoFormats = null;
    static Object m_logLevel = null;
    static TiVoToGoInfo m_tivoToGoInfo = null;
    static string m_infoWebService = null;
    static bool m_hasInfoWebService = false;

    /// <summary>
    /// Private so Config is never instantiated; every member is static or constant.
    /// </summary>
    private Config() {
    }

    #endregion
  }
}

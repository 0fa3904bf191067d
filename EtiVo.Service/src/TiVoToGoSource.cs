namespace EtiVo.Service {
  using System;
  using System.IO;
  using System.Xml;
  using System.Net;
  using System.Globalization;
  using System.Timers;
  using System.Web;
  using System.ServiceProcess;
  using EtiVo.Service.Addin;
  using EtiVo.Interop;

  [VideoSourceInfo(ShortName = "TiVo To Go",
    ConfigurationClass = typeof(TiVoToGoSourceConfiguration))]
  #region TiVoToGoSource
  //
  // TiVoToGoSource is the meat. It's sort of the "main" class.
  //
  internal class TiVoToGoSource : InternalVideoSource {
    internal const string TtgListPattern =
        "TiVoConnect?Command=QueryContainer&" +
        "Container=/NowPlaying&AnchorOffset={0}&ItemCount={1}&Recurse=Yes&Details=All";

    internal const string HostAttribute = "host";
    internal const string _LimitFiles = "limitFiles";
    internal const string _CopyFile = "copyFile";
    internal const string FileLink = "TtgLink";
    internal const string FetchPartialAttribute = "partial";

    string m_host;
    internal Logger Logger = new Logger(LogMod.TiVoToGo);
    TiVoToGoInfo m_info;
    NetworkCredential m_credential;

    internal TiVoToGoSource() {
      if (m_info == null) {
        m_info = Config.TiVoToGoInfo;
      }
    }

    internal TiVoToGoSource(string host, TiVoToGoInfo info)
      : this() {
      m_info = info;

      SetHost(host);
    }

    private void SetHost(string host) {
      m_host = host;

      // The user name is fixed and the MAK is trimmed. m_info must be set before this runs, which
      // is why the constructor that takes info assigns it before calling SetHost.
      m_credential = new NetworkCredential("tivo", m_info.Mak.Trim());
    }

    override protected void InitializeFromConfiguration(XmlElement el) {
      base.InitializeFromConfiguration(el);

      string host = el.GetAttribute(HostAttribute);
      SetHost(host);

      m_copyFile = el.GetAttribute(_CopyFile);

      string lmtFiles;
      // When the attribute is absent, the limit stays at int.MaxValue, which in effect means no
      // limit.
      if (!Utils.IsNullOrEmpty(lmtFiles = el.GetAttribute(_LimitFiles))) {
        Utils.TryParse(lmtFiles, ref m_limitFiles);
      }

      // Only the exact string "True" enables partial fetches. Any other value, including a missing
      // attribute, leaves it off.
      m_fetchPartial = (el.GetAttribute(FetchPartialAttribute) == "True");
    }

    private int m_limitFiles = int.MaxValue;
    private string m_sessionId = string.Empty;
    private bool m_fetchPartial = false;
    private string m_copyFile = string.Empty;

    // IPAddress
    //
    // Return the IP address of this TiVo. If we were entered with an IP
    // address, use it. If we were not, use the last known IP address for
    // this name (obtained via the cross-platform discovery process).
    //
    // Returns Null if we don't have one.
    //
    internal string IPAddress {
      get {
        // A host given as an IP is used directly. A name is looked up in TtgTracker, and the
        // result is null until discovery has seen it.
        if (Utils.IsIPAddress(m_host)) {
          return m_host;
        } else {
          DiscoveredMachine m;

          //
          // Grab it from the TTG tracker, the cross-platform
          // TiVo discovery thing we created.
          //
          m = TtgTracker.MachineFromName(m_host);
          if (m != null) {
            return m.IP;
          }
        }

        return null;
      }
    }

    internal TiVoToGoInfo TiVoToGoInfo {
      get { return m_info; }
    }

    override internal Addin.ListFetcher CreateListFetcher() {
      return new TiVoToGoListFetcher(this);
    }

    internal string SessionID {
      get {
        return m_sessionId;
      }
    }

    internal bool FetchPartial {
      get {
        return m_fetchPartial;
      }
    }

    internal string CopyFile {
      get {
        return m_copyFile;
      }
    }

    override internal bool KeepSourceVideo {
      get {
        // The source video is kept unless it is turned into MP2.
        return !TiVoToGoInfo.TurnToMP2;
      }
    }

    override internal bool SkipTranscoding {
      get {
        return !TiVoToGoInfo.Transcode;
      }
    }

    //
    // SetSessionIdFromResponse
    //
    // Look for the Set-Cookie header, which contains a sequence number that
    // must be passed into each subsequent request. Note that I don't want
    // to have the responsibility to call this each time...which is why it's
    // internal and not in the Network class.
    //
    internal void SetSessionIdFromResponse(WebResponse response) {
      string sessionID =
         response.Headers["Set-Cookie"];

      // Only the part before the first ';' is kept, i.e. the name=value pair without the cookie
      // attributes. A response without a Set-Cookie header keeps the session id as it was.
      if (sessionID == null)
        return;
      string[] parts = sessionID.Split(new char[] { ';' });
      m_sessionId = parts[0];
    }

    override internal Addin.Fetcher CreateFetcher() {
      return new TiVoToGoFetcher(this);
    }

    // Test
    //
    // This is used to test whether we think a TiVo is online. There are two
    // hops:
    // 1. ping http://tivo.ip.address/index.html
    // 2. Issue TTG list command.
    //
    // If both are successful, the test returns true.
    //
    internal bool Test(ref Exception e) {
      return Test(ref e, null);
    }

    private void NullAddString(string st) {}

    //
    // Test
    //
    // Returns TRUE/FALSE. If FALSE, the exception is in 'e'.
    //
    internal bool Test(ref Exception e, AddStringMethod method) {
      // Substituting a no-op lets the messages below be sent without checking for null each time.
      if (method == null) {
        method = NullAddString;
      }

      //
      // No machine listening on that IP?
      //
      if (Utils.IsNullOrEmpty(IPAddress)) {
        method("Could not find a TiVo by that name on the network.");
        method("If you are sure it's online, wait a minute and");
        method("try again.");
        return false;
      }

      string tryThis =
        string.Format("http://{0}/index.html", IPAddress);

      try {
        method("Trying to connect to " + tryThis);

        // Check connectivity to TiVo.
        HttpWebRequest httpRequest =
          (HttpWebRequest) HttpWebRequest.Create(tryThis);

        // The timeout is in milliseconds.
        httpRequest.Timeout = 20000; // 20 seconds.

        // The empty block only disposes the response, which releases the connection. Reaching this
        // point without an exception counts as success.
        using (WebResponse response = httpRequest.GetResponse()) {
        }

        method("Success!!!");
      } catch (Exception fb) {
        e = fb;
        return false;
      }

      //
      // IP address works, attempt actual TTG list retrieval
      //
      string tryThis2 =
         string.Format(CultureInfo.InvariantCulture,
          TtgListPattern,
          0, // start.
          0); // count.

      try {
        method("Now trying to connect to some TTG info :" + tryThis2);

        using (WebResponse response = GetSubUrlHttpsResponse(tryThis2)) {
        }

        method("Success!");

        return true;
      } catch (Exception blah) {
        e = blah;
        return false;
      }
    }

    //
    // GetSubUrlHttpsResponse
    //
    // Given the portion of the URL *after* the IP address,
    // contact this TiVo. If you already have the full URL,
    // pass that instead.
    //
    internal WebResponse GetSubUrlHttpsResponse(string subUrl) {
      return GetSubUrlHttpsResponse(subUrl, 0);
    }

    internal WebResponse GetSubUrlHttpsResponse(string subUrl,
      int timeout)
    {
      // IPAddress is resolved again on each access, so the value checked here and the value used
      // to build the URL come from separate lookups.
      if (Utils.IsNullOrEmpty(IPAddress)) {
        throw new TiVoToGoSourceException(
          "EtiVo is still searching for this TiVo on the network...");
      }

      if (subUrl.StartsWith("/")) {
        subUrl = subUrl.Substring(1);
      }

      string surl = subUrl;

      // A complete URL is used as given, whether it is http or https. Only relative paths are
      // forced onto https at the current IP.
      if (!surl.StartsWith("http")) {
        surl = string.Format("https://{0}/{1}",
          IPAddress,
          subUrl);
      }

      HttpWebRequest request =
        (HttpWebRequest) HttpWebRequest.Create(surl);

      // Zero or a negative value leaves the request's default timeout in place.
      if (timeout > 0) {
        request.Timeout = timeout;
      }

      request.Credentials = m_credential;

      return request.GetResponse();
    }

    //
    // GetHttpResponse
    //
    // This is a low-level tool. Use only if you already
    // have the complete URL.
    //
    internal WebResponse GetHttpResponse(string url,
      out WebRequest request)
    {
      request = HttpWebRequest.Create(url);
      // SessionID stays empty until SetSessionIdFromResponse has run, so requests made before that
      // send an empty Cookie header.
      request.Headers["Cookie"] = SessionID;
      request.Credentials = m_credential;

      return request.GetResponse();
    }

    internal int LimitFiles {
      get {
        return m_limitFiles;
      }
    }

    internal delegate void AddStringMethod(string st);

    override internal string TypeName {
      get {
        return "TiVoToGo source";
      }
    }

    override internal string GenerateDefaultName() {
      return m_host;
    }

    override internal void Cleanup(QueueItem item) {
      string converted =
       item.ShowInfo.ReadRuntimeSetting("OriginalVideoFile");

      // The converted copy is deleted only when transcoding is on. Its path comes from the item's
      // OriginalVideoFile runtime setting.
      if (TiVoToGoInfo.Transcode) {
        System.IO.File.Delete(converted);
      }
    }
  }
  #endregion
}

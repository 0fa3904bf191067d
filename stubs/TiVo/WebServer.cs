// Stand-in for the TiVo DVR: its TiVo To Go web server. One loopback port answers both plain HTTP
// and HTTPS (the first byte of a connection tells them apart), so a source with
// host="127.0.0.1:PORT" reaches http://.../index.html and https://.../TiVoConnect alike. HTTPS uses
// a self-signed certificate made at start with Debian's openssl. A minimal HTTP/1.1: GET only, one
// request per connection ("Connection: close").
//   /index.html                       no login
//   /TiVoConnect?Command=QueryContainer&Container=/NowPlaying&AnchorOffset=N&ItemCount=M...
//                                     digest login, sets the "sessionid" cookie
//   /TiVoVideoDetails?id=ID           digest login
//   /download/<file>?Container=%2FNowPlaying&id=ID
//                                     digest login and the sessionid cookie
// Digest login: user "tivo", password = the media access key, realm "TiVo DVR", qop "auth".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;

namespace TiVoStandIn
{
	class WebServer
	{
		const string Realm = "TiVo DVR";
		const string Namespace = "http://www.tivo.com/developer/calypso-protocol-1.6/";

		ShowFolder m_folder;
		string m_mak;
		int m_pageMax;
		TcpListener m_listener;
		X509Certificate2 m_certificate;
		List<string> m_nonces = new List<string>();
		List<string> m_sessions = new List<string>();
		Random m_random = new Random();

		internal WebServer(ShowFolder folder, string mak, int port, int pageMax)
		{
			m_folder = folder;
			m_mak = mak;
			m_pageMax = pageMax;
			m_certificate = MakeCertificate();
			m_listener = new TcpListener(IPAddress.Loopback, port);
			m_listener.Start();
			Thread t = new Thread(Accept);
			t.IsBackground = true;
			t.Start();
		}

		internal int Port {
			get { return ((IPEndPoint) m_listener.LocalEndpoint).Port; }
		}

		void Accept()
		{
			while (true) {
				TcpClient client = m_listener.AcceptTcpClient();
				Thread t = new Thread(delegate() { Serve(client); });
				t.IsBackground = true;
				t.Start();
			}
		}

		void Serve(TcpClient client)
		{
			try {
				using (client) {
					Stream stream = client.GetStream();
					byte[] first = new byte[1];
					// 0x16 starts a TLS handshake; anything else is plain HTTP.
					bool https = client.Client.Receive(first, 1, SocketFlags.Peek) == 1 && first[0] == 0x16;
					if (https) {
						SslStream ssl = new SslStream(stream);
						ssl.AuthenticateAsServer(m_certificate, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
						stream = ssl;
					}
					Handle(stream, https);
					stream.Flush();
				}
			} catch (Exception e) {
				Program.Log("[web] connection ended: {0}", e.Message);
			}
		}

		void Handle(Stream stream, bool https)
		{
			string requestLine = ReadLine(stream);
			if (requestLine == null) {
				return;
			}
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string line;
			while (!string.IsNullOrEmpty(line = ReadLine(stream))) {
				int colon = line.IndexOf(':');
				if (colon > 0) {
					headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
			}
			string[] parts = requestLine.Split(' ');
			string method = parts[0], target = parts.Length > 1 ? parts[1] : "/";
			string path = target, query = "";
			if (target.IndexOf('?') >= 0) {
				path = target.Substring(0, target.IndexOf('?'));
				query = target.Substring(target.IndexOf('?') + 1);
			}
			path = Uri.UnescapeDataString(path);
			Dictionary<string, string> args = Query(query);
			Program.Log("[web] {0} {1} {2}", https ? "https" : "http", method, target);

			// RFC 7231 has every general-purpose HTTP/1.1 server support HEAD, but here HEAD gets
			// 405 like every other method but GET.
			if (method != "GET") {
				Send(stream, "405 Method Not Allowed", "text/plain", "GET only\n", null);
			} else if (path == "/" || path == "/index.html") {
				Send(stream, "200 OK", "text/html", "<html><head><title>TiVo</title></head><body>TiVo stand-in</body></html>\n", null);
			} else if (!Authorized(method, headers)) {
				string nonce = NewNonce();
				Send(stream, "401 Unauthorized", "text/html", "<html><body>Unauthorized</body></html>\n",
					"WWW-Authenticate: Digest realm=\"" + Realm + "\", nonce=\"" + nonce + "\", qop=\"auth\"\r\n");
			} else if (path == "/TiVoConnect" && Arg(args, "Command") == "QueryContainer" && Arg(args, "Container").StartsWith("/NowPlaying")) {
				string session = NewSession();
				Send(stream, "200 OK", "text/xml", NowPlaying(headers, https, args),
					"Set-Cookie: sessionid=" + session + "; path=/; expires=" +
					DateTime.UtcNow.AddHours(1).ToString("r", CultureInfo.InvariantCulture) + "\r\n");
			} else if (path == "/TiVoVideoDetails" && FindShow(args) != null) {
				Send(stream, "200 OK", "text/xml", VideoDetails(FindShow(args)), null);
			} else if (path.StartsWith("/download/") && FindShow(args) != null) {
				if (!HasSession(headers)) {
					Send(stream, "403 Forbidden", "text/html", "<html><body>No valid sessionid cookie</body></html>\n", null);
				} else {
					Download(stream, FindShow(args));
				}
			} else {
				Send(stream, "404 Not Found", "text/html", "<html><body>Not found</body></html>\n", null);
			}
		}

		#region Login: digest and session cookie
		bool Authorized(string method, Dictionary<string, string> headers)
		{
			string auth;
			if (!headers.TryGetValue("Authorization", out auth) || !auth.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string part in SplitDigest(auth.Substring(7))) {
				int eq = part.IndexOf('=');
				if (eq > 0) {
					d[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim().Trim('"');
				}
			}
			lock (m_nonces) {
				if (Arg(d, "username") != "tivo" || !m_nonces.Contains(Arg(d, "nonce"))) {
					return false;
				}
			}
			string ha1 = Md5("tivo:" + Realm + ":" + m_mak);
			// RFC 2617 has the server check that the digest uri names the resource in the request
			// line. Here the hash is taken over whatever uri the header carries, whether or not it
			// matches the request target.
			string ha2 = Md5(method + ":" + Arg(d, "uri"));
			string expected = Arg(d, "qop") == ""
				? Md5(ha1 + ":" + Arg(d, "nonce") + ":" + ha2)
				: Md5(ha1 + ":" + Arg(d, "nonce") + ":" + Arg(d, "nc") + ":" + Arg(d, "cnonce") + ":" + Arg(d, "qop") + ":" + ha2);
			return expected == Arg(d, "response");
		}

		// Splits at commas outside quotes.
		static List<string> SplitDigest(string st)
		{
			List<string> parts = new List<string>();
			bool quoted = false;
			int start = 0;
			for (int i = 0; i < st.Length; i++) {
				if (st[i] == '"') {
					quoted = !quoted;
				} else if (st[i] == ',' && !quoted) {
					parts.Add(st.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(st.Substring(start));
			return parts;
		}

		static string Md5(string st)
		{
			using (MD5 md5 = MD5.Create()) {
				StringBuilder sb = new StringBuilder();
				foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(st))) {
					sb.Append(b.ToString("x2"));
				}
				return sb.ToString();
			}
		}

		string NewNonce()
		{
			lock (m_nonces) {
				string nonce = m_random.Next().ToString("X8") + m_random.Next().ToString("X8");
				m_nonces.Add(nonce);
				return nonce;
			}
		}

		string NewSession()
		{
			lock (m_sessions) {
				string session = m_random.Next(100000, int.MaxValue).ToString(CultureInfo.InvariantCulture);
				m_sessions.Add(session);
				return session;
			}
		}

		bool HasSession(Dictionary<string, string> headers)
		{
			string cookie;
			if (!headers.TryGetValue("Cookie", out cookie)) {
				return false;
			}
			foreach (string part in cookie.Split(';')) {
				string[] kv = part.Trim().Split('=');
				lock (m_sessions) {
					if (kv.Length == 2 && kv[0] == "sessionid" && m_sessions.Contains(kv[1])) {
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		#region Listing, details, download
		// The TiVoContainer of /NowPlaying, items AnchorOffset .. AnchorOffset+ItemCount-1 (at most
		// --page-max of them), newest recording first as a TiVo lists them.
		string NowPlaying(Dictionary<string, string> headers, bool https, Dictionary<string, string> args)
		{
			List<Show> shows = m_folder.List();
			shows.Sort(delegate(Show a, Show b) { return b.RecordDate.CompareTo(a.RecordDate); });
			int offset = Math.Max(0, Int(Arg(args, "AnchorOffset"), 0));
			int count = Math.Min(Math.Max(0, Int(Arg(args, "ItemCount"), m_pageMax)), m_pageMax);
			count = Math.Max(0, Math.Min(count, shows.Count - offset));
			string host = Arg(headers, "Host") == "" ? "127.0.0.1:" + Port : Arg(headers, "Host");

			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			using (XmlTextWriter w = new XmlTextWriter(sw)) {
				w.Formatting = Formatting.Indented;
				w.WriteStartElement("TiVoContainer", Namespace);
				w.WriteStartElement("Details");
				w.WriteElementString("ContentType", "x-tivo-container/tivo-videos");
				w.WriteElementString("SourceFormat", "x-tivo-container/tivo-dvr");
				w.WriteElementString("Title", "Now Playing");
				w.WriteElementString("TotalItems", shows.Count.ToString(CultureInfo.InvariantCulture));
				w.WriteElementString("UniqueId", "/NowPlaying");
				w.WriteEndElement();
				w.WriteElementString("SortOrder", "Type,CaptureDate");
				w.WriteElementString("GlobalSort", "Yes");
				w.WriteElementString("ItemStart", offset.ToString(CultureInfo.InvariantCulture));
				w.WriteElementString("ItemCount", count.ToString(CultureInfo.InvariantCulture));
				for (int i = offset; i < offset + count; i++) {
					Show s = shows[i];
					string id = s.Id.ToString(CultureInfo.InvariantCulture);
					w.WriteStartElement("Item");
					w.WriteStartElement("Details");
					w.WriteElementString("ContentType", "video/x-tivo-raw-tts");
					w.WriteElementString("SourceFormat", "video/x-tivo-raw-tts");
					w.WriteElementString("Title", s.Title);
					w.WriteElementString("SourceSize", s.Size.ToString(CultureInfo.InvariantCulture));
					w.WriteElementString("Duration", ((long) s.Duration.TotalMilliseconds).ToString(CultureInfo.InvariantCulture));
					w.WriteElementString("CaptureDate", "0x" + UnixSeconds(s.RecordDate).ToString("X", CultureInfo.InvariantCulture));
					w.WriteElementString("EpisodeTitle", s.Episode);
					w.WriteElementString("Description", s.Description);
					w.WriteElementString("SourceChannel", s.Channel);
					w.WriteElementString("SourceStation", s.CallSign);
					w.WriteElementString("ProgramId", "EP" + id);
					w.WriteElementString("SeriesId", "SH" + id);
					w.WriteEndElement();
					w.WriteStartElement("Links");
					w.WriteStartElement("Content");
					w.WriteElementString("Url", "http://" + host + "/download/" + Uri.EscapeDataString(Path.GetFileName(s.File)) +
						"?Container=%2FNowPlaying&id=" + id);
					w.WriteElementString("ContentType", "video/x-tivo-raw-tts");
					w.WriteEndElement();
					w.WriteStartElement("TiVoVideoDetails");
					w.WriteElementString("Url", "https://" + host + "/TiVoVideoDetails?id=" + id);
					w.WriteElementString("ContentType", "text/xml");
					w.WriteElementString("AcceptsParams", "No");
					w.WriteEndElement();
					w.WriteEndElement();
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + sw.ToString() + "\n";
		}

		// The show's details as a TiVo gives them (TvBusEnvelope of a TvPgdRecording), dates in the
		// form yyyy-MM-ddTHH:mm:ssZ.
		static string VideoDetails(Show s)
		{
			const string iso = "yyyy-MM-ddTHH:mm:ssZ";
			string duration = XmlConvert.ToString(s.Duration);
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			using (XmlTextWriter w = new XmlTextWriter(sw)) {
				w.Formatting = Formatting.Indented;
				w.WriteStartElement("TvBusMarshalledStruct", "TvBusEnvelope", "http://tivo.com/developer/xml/idl/TvBusMarshalledStruct");
				w.WriteElementString("recordedDuration", duration);
				w.WriteStartElement("vActualShowing");
				w.WriteStartElement("element");
				w.WriteElementString("time", s.RecordDate.ToString(iso, CultureInfo.InvariantCulture));
				w.WriteElementString("duration", duration);
				w.WriteStartElement("program");
				w.WriteElementString("title", s.Title);
				w.WriteElementString("episodeTitle", s.Episode);
				w.WriteElementString("description", s.Description);
				w.WriteElementString("isEpisode", "true");
				if (s.AirDate != DateTime.MinValue) {
					w.WriteElementString("originalAirDate", s.AirDate.ToString(iso, CultureInfo.InvariantCulture));
				}
				w.WriteStartElement("series");
				w.WriteElementString("isEpisodic", "true");
				w.WriteElementString("seriesTitle", s.Title);
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteStartElement("channel");
				w.WriteElementString("displayMajorNumber", s.Channel);
				w.WriteElementString("callsign", s.CallSign);
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
			}
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + sw.ToString() + "\n";
		}

		void Download(Stream stream, Show show)
		{
			using (FileStream file = File.OpenRead(show.File)) {
				WriteHead(stream, "200 OK", "video/x-tivo-raw-tts", file.Length, null);
				file.CopyTo(stream);
			}
		}

		Show FindShow(Dictionary<string, string> args)
		{
			int id = Int(Arg(args, "id"), -1);
			return m_folder.Find(delegate(Show s) { return s.Id == id; });
		}
		#endregion

		#region HTTP plumbing
		static void Send(Stream stream, string status, string type, string body, string extraHeaders)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			WriteHead(stream, status, type, bytes.Length, extraHeaders);
			stream.Write(bytes, 0, bytes.Length);
		}

		static void WriteHead(Stream stream, string status, string type, long length, string extraHeaders)
		{
			string head = "HTTP/1.1 " + status + "\r\nServer: tivo-httpd-1:stand-in\r\nContent-Type: " + type +
				"\r\nContent-Length: " + length.ToString(CultureInfo.InvariantCulture) +
				"\r\nConnection: close\r\n" + extraHeaders + "\r\n";
			byte[] bytes = Encoding.ASCII.GetBytes(head);
			stream.Write(bytes, 0, bytes.Length);
		}

		// Reads one line byte by byte, so nothing after the headers is consumed. Null at the end.
		static string ReadLine(Stream stream)
		{
			StringBuilder sb = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n') {
				if (b != '\r') {
					sb.Append((char) b);
				}
			}
			return b == -1 && sb.Length == 0 ? null : sb.ToString();
		}

		static Dictionary<string, string> Query(string query)
		{
			Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string pair in query.Split('&')) {
				int eq = pair.IndexOf('=');
				if (eq > 0) {
					args[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				}
			}
			return args;
		}

		static string Arg(Dictionary<string, string> args, string name)
		{
			string value;
			return args.TryGetValue(name, out value) ? value : "";
		}

		static int Int(string st, int defaultValue)
		{
			int value;
			return int.TryParse(st, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		static long UnixSeconds(DateTime utc)
		{
			return (long) (utc - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		// A self-signed certificate for HTTPS, made with openssl in a temporary folder (PKCS#12 in the
		// older algorithms Mono can read).
		static X509Certificate2 MakeCertificate()
		{
			string dir = Path.Combine(Path.GetTempPath(), "tivo-stand-in-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try {
				OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=tivo -keyout key.pem -out cert.pem");
				OpenSsl(dir, "pkcs12 -export -inkey key.pem -in cert.pem -out cert.pfx -passout pass: " +
					"-keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
				return new X509Certificate2(File.ReadAllBytes(Path.Combine(dir, "cert.pfx")), "");
			} finally {
				Directory.Delete(dir, true);
			}
		}

		static void OpenSsl(string dir, string arguments)
		{
			ProcessStartInfo psi = new ProcessStartInfo("openssl", arguments);
			psi.WorkingDirectory = dir;
			psi.UseShellExecute = false;
			psi.RedirectStandardError = true;
			using (Process p = Process.Start(psi)) {
				string errors = p.StandardError.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode != 0) {
					throw new InvalidOperationException("openssl " + arguments + " failed: " + errors);
				}
			}
		}
		#endregion
	}
}

// Stand-in for the web server that served EtiVo's finished shows (IIS, with a virtual directory
// per location, the location's "http" setting): a static file server on 127.0.0.1 only. GET and
// HEAD of files under one folder, mapped at one URL prefix; no directory listings, no login.
// File names are matched exactly (case-sensitive), as a Linux web server does.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StaticWebServer
{
	static class Program
	{
		const string Usage =
			"Static web server: serves a folder over HTTP on 127.0.0.1 only.\n" +
			"usage: mono StaticWebServer.exe --dir DIR [--port PORT] [--prefix /Shows/]\n" +
			"  --dir DIR      the folder served\n" +
			"  --port PORT    the port (default 0 = any free)\n" +
			"  --prefix P     the URL path the folder is mapped at (default /)\n" +
			"Prints 'web 127.0.0.1:PORT' and 'ready'.";

		static string s_dir;
		static string s_prefix = "/";

		static int Main(string[] args)
		{
			int port = 0;
			try {
				for (int i = 0; i < args.Length; i++) {
					switch (args[i]) {
						case "--dir": s_dir = Path.GetFullPath(args[++i]); break;
						case "--port": port = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
						case "--prefix": s_prefix = "/" + args[++i].Trim('/') + "/"; break;
						default: throw new ArgumentException("unknown option " + args[i]);
					}
				}
			} catch (Exception e) {
				Console.Error.WriteLine(e is ArgumentException ? e.Message : "missing or bad option value");
				s_dir = null;
			}
			if (s_dir == null || !Directory.Exists(s_dir)) {
				Console.Error.WriteLine(Usage);
				return 2;
			}
			s_prefix = s_prefix.Replace("//", "/");

			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("web 127.0.0.1:{0}", ((IPEndPoint) listener.LocalEndpoint).Port);
			Console.WriteLine("ready");
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				Thread t = new Thread(delegate() { Serve(client); });
				t.IsBackground = true;
				t.Start();
			}
		}

		static void Serve(TcpClient client)
		{
			try {
				using (client) {
					NetworkStream stream = client.GetStream();
					string requestLine = ReadLine(stream);
					if (requestLine == null) {
						return;
					}
					while (!string.IsNullOrEmpty(ReadLine(stream))) {
						// headers are not needed
					}
					string[] parts = requestLine.Split(' ');
					string method = parts[0];
					string path = parts.Length > 1 ? parts[1] : "/";
					if (path.IndexOf('?') >= 0) {
						path = path.Substring(0, path.IndexOf('?'));
					}
					path = Uri.UnescapeDataString(path);
					Log("{0} {1}", method, path);

					string file = Resolve(path);
					if (method != "GET" && method != "HEAD") {
						Send(stream, "405 Method Not Allowed", "GET and HEAD only\n");
					} else if (file == null || !File.Exists(file)) {
						Send(stream, "404 Not Found", "Not found\n");
					} else {
						using (FileStream fs = File.OpenRead(file)) {
							WriteHead(stream, "200 OK", ContentType(file), fs.Length);
							if (method == "GET") {
								fs.CopyTo(stream);
							}
						}
					}
					stream.Flush();
				}
			} catch (Exception e) {
				Log("connection ended: {0}", e.Message);
			}
		}

		// The file for a URL path under the prefix, or null (outside the prefix or the folder).
		static string Resolve(string path)
		{
			if (!path.StartsWith(s_prefix, StringComparison.Ordinal)) {
				return null;
			}
			string relative = path.Substring(s_prefix.Length).Replace('\\', '/');
			foreach (string part in relative.Split('/')) {
				if (part == "..") {
					return null;
				}
			}
			return Path.Combine(s_dir, relative.Replace('/', Path.DirectorySeparatorChar));
		}

		static string ContentType(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant()) {
				case ".xml": return "text/xml";
				case ".jpg": return "image/jpeg";
				case ".wmv": return "video/x-ms-wmv";
				case ".htm": case ".html": return "text/html";
				// Any other extension is sent as application/octet-stream here; the real server,
				// by default, answers 404 for extensions it has no MIME type for.
				default: return "application/octet-stream";
			}
		}

		static void Send(Stream stream, string status, string body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			WriteHead(stream, status, "text/plain", bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		static void WriteHead(Stream stream, string status, string type, long length)
		{
			// Every response closes the connection after one request, and a GET always sends the
			// whole file with 200; the real server keeps HTTP/1.1 connections alive and answers
			// Range requests with partial content.
			string head = "HTTP/1.1 " + status + "\r\nServer: static-web-stand-in\r\nContent-Type: " + type +
				"\r\nContent-Length: " + length.ToString(CultureInfo.InvariantCulture) + "\r\nConnection: close\r\n\r\n";
			byte[] bytes = Encoding.ASCII.GetBytes(head);
			stream.Write(bytes, 0, bytes.Length);
		}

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

		// One line per request, so a test's output shows what was asked.
		static void Log(string format, params object[] args)
		{
			lock (typeof(Program)) {
				Console.WriteLine(format, args);
			}
		}
	}
}

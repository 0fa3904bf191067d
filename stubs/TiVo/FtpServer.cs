// Stand-in for the TiVo DVR: the MFS FTP server (mfs_ftp) of a hacked TiVo, on loopback. Any
// user/password logs in. Directories:
//   /ty   one "<key>.ty" per recording, key = "{Title}{Episode}{Id}"
//   /xml  one "<key>.xml" per recording (the TiVo MFS object XML, see Show.MfsXml)
// LIST gives unix "ls -l" lines, fixed width: the size right-aligned in the 12 columns from column
// 30, the name last, e.g.
//   -rw-r--r--   1 tivo     tivo         1048577 Oct 22 18:00 {Title}{Episode}{12345}.ty
// Commands: USER PASS SYST FEAT OPTS PWD CWD CDUP TYPE MODE STRU NOOP PASV EPSV PORT EPRT LIST NLST
// RETR REST SIZE MDTM DELE ABOR QUIT. DELE of /ty/<key>.ty deletes the recording from the folder.
// Data connections (passive or active) are to and from 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TiVoStandIn
{
	class FtpServer
	{
		ShowFolder m_folder;
		TcpListener m_listener;

		internal FtpServer(ShowFolder folder, int port)
		{
			m_folder = folder;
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
				Thread t = new Thread(delegate() { new Session(m_folder, client).Run(); });
				t.IsBackground = true;
				t.Start();
			}
		}

		// One control connection.
		class Session
		{
			ShowFolder m_folder;
			TcpClient m_client;
			StreamReader m_reader;
			StreamWriter m_writer;
			string m_cwd = "/";
			TcpListener m_passive;		// after PASV/EPSV
			IPEndPoint m_active;		// after PORT/EPRT
			long m_restart;

			internal Session(ShowFolder folder, TcpClient client)
			{
				m_folder = folder;
				m_client = client;
				NetworkStream ns = client.GetStream();
				m_reader = new StreamReader(ns, Encoding.UTF8);
				m_writer = new StreamWriter(ns, new UTF8Encoding(false));
				m_writer.NewLine = "\r\n";
				m_writer.AutoFlush = true;
			}

			internal void Run()
			{
				try {
					using (m_client) {
						Reply("220 MFS FTP stand-in ready");
						string line;
						while ((line = m_reader.ReadLine()) != null) {
							int space = line.IndexOf(' ');
							string cmd = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
							string arg = space < 0 ? "" : line.Substring(space + 1);
							Program.Log("[ftp] {0}", cmd == "PASS" ? "PASS ***" : line);
							if (!Command(cmd, arg)) {
								break;
							}
						}
					}
				} catch (Exception e) {
					Program.Log("[ftp] connection ended: {0}", e.Message);
				} finally {
					ClosePassive();
				}
			}

			// False ends the session.
			bool Command(string cmd, string arg)
			{
				Show show;
				switch (cmd) {
					case "USER": Reply("331 Any password will do"); break;
					case "PASS": Reply("230 Logged in"); break;
					case "SYST": Reply("215 UNIX Type: L8"); break;
					case "FEAT": Reply("211-Features:\r\n SIZE\r\n MDTM\r\n REST STREAM\r\n PASV\r\n EPSV\r\n211 End"); break;
					// TYPE, MODE, STRU and OPTS all get 200 whatever their argument, and every
					// transfer is sent as raw bytes. So TYPE A does not convert line endings, as
					// RFC 959 has an ASCII transfer do.
					case "OPTS": case "TYPE": case "MODE": case "STRU": case "NOOP":
						Reply("200 OK"); break;
					case "PWD": case "XPWD": Reply("257 \"" + m_cwd + "\" is the current directory"); break;
					case "CWD": case "XCWD": case "CDUP":
						string dir = cmd == "CDUP" ? "/" : Resolve(arg);
						if (dir == "/" || dir == "/ty" || dir == "/xml") {
							m_cwd = dir;
							Reply("250 Directory is " + dir);
						} else {
							Reply("550 No such directory");
						}
						break;
					case "PASV": case "EPSV":
						ClosePassive();
						m_active = null;
						m_passive = new TcpListener(IPAddress.Loopback, 0);
						m_passive.Start();
						int port = ((IPEndPoint) m_passive.LocalEndpoint).Port;
						Reply(cmd == "PASV"
							? string.Format("227 Entering Passive Mode (127,0,0,1,{0},{1})", port >> 8, port & 255)
							: string.Format("229 Entering Extended Passive Mode (|||{0}|)", port));
						break;
					case "PORT": case "EPRT":
						ClosePassive();
						m_active = ParseActive(cmd, arg);
						Reply(m_active == null ? "501 Only 127.0.0.1 is served" : "200 PORT OK");
						break;
					case "LIST": case "NLST":
						// Options such as "-a" or "-l" are ignored.
						string path = arg.StartsWith("-") ? "" : arg;
						string target = Resolve(path);
						if (target != "/" && target != "/ty" && target != "/xml") {
							Reply("550 No such directory");
						} else {
							Send(new MemoryStream(Encoding.UTF8.GetBytes(Listing(target, cmd == "LIST"))));
						}
						break;
					case "RETR":
						Stream content = Content(Resolve(arg));
						if (content == null) {
							Reply("550 No such file");
						} else {
							using (content) {
								content.Seek(Math.Min(m_restart, content.Length), SeekOrigin.Begin);
								Send(content);
							}
						}
						m_restart = 0;
						break;
					case "REST":
						// A REST argument that is not a number throws here, and Run's catch then
						// ends the whole session. An RFC 959 server answers such an argument with
						// 501 instead.
						m_restart = long.Parse(arg, CultureInfo.InvariantCulture);
						Reply("350 Restarting at " + m_restart);
						break;
					case "SIZE":
						show = FindFile(Resolve(arg));
						if (show == null) {
							Reply("550 No such file");
						} else {
							Reply("213 " + (Resolve(arg).StartsWith("/ty/") ? show.Size : Encoding.UTF8.GetByteCount(show.MfsXml())));
						}
						break;
					case "MDTM":
						show = FindFile(Resolve(arg));
						Reply(show == null ? "550 No such file" : "213 " + show.RecordDate.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
						break;
					case "DELE":
						string file = Resolve(arg);
						show = FindFile(file);
						if (show == null || !file.StartsWith("/ty/")) {
							Reply("550 No such recording");
						} else {
							m_folder.Delete(show);
							Reply("250 Deleted " + file);
						}
						break;
					case "ABOR": Reply("226 Nothing to abort"); break;
					case "QUIT": Reply("221 Bye"); return false;
					default: Reply("502 Not implemented"); break;
				}
				return true;
			}

			// "/ty/<key>.ty" or "/xml/<key>.xml" → its recording, else null.
			Show FindFile(string path)
			{
				string dir = path.StartsWith("/ty/") ? "/ty/" : path.StartsWith("/xml/") ? "/xml/" : null;
				if (dir == null) {
					return null;
				}
				string name = path.Substring(dir.Length);
				string ext = dir == "/ty/" ? ".ty" : ".xml";
				return m_folder.Find(delegate(Show s) { return s.Key + ext == name; });
			}

			Stream Content(string path)
			{
				Show show = FindFile(path);
				if (show == null) {
					return null;
				}
				return path.StartsWith("/ty/") ? (Stream) File.OpenRead(show.File) : new MemoryStream(Encoding.UTF8.GetBytes(show.MfsXml()));
			}

			string Listing(string dir, bool details)
			{
				StringBuilder sb = new StringBuilder();
				foreach (Show s in m_folder.List()) {
					if (dir == "/") {
						continue;
					}
					bool ty = dir == "/ty";
					string name = s.Key + (ty ? ".ty" : ".xml");
					long size = ty ? s.Size : Encoding.UTF8.GetByteCount(s.MfsXml());
					if (!details) {
						sb.Append(name).Append("\r\n");
						continue;
					}
					DateTime t = s.RecordDate;
					string date = t > DateTime.UtcNow.AddDays(-180)
						? t.ToString("MMM dd HH:mm", CultureInfo.InvariantCulture)
						: t.ToString("MMM dd  yyyy", CultureInfo.InvariantCulture);
					sb.Append("-rw-r--r--   1 tivo     tivo".PadRight(30))
						.Append(size.ToString(CultureInfo.InvariantCulture).PadLeft(12))
						.Append(' ').Append(date).Append(' ').Append(name).Append("\r\n");
				}
				if (dir == "/") {
					string now = DateTime.UtcNow.ToString("MMM dd HH:mm", CultureInfo.InvariantCulture);
					foreach (string sub in new string[] { "ty", "xml" }) {
						sb.Append(details ? "drwxr-xr-x   2 tivo     tivo".PadRight(30) + "0".PadLeft(12) + " " + now + " " + sub : sub).Append("\r\n");
					}
				}
				return sb.ToString();
			}

			// Sends on the data connection made by PASV/EPSV or PORT/EPRT.
			void Send(Stream data)
			{
				if (m_passive == null && m_active == null) {
					Reply("425 Use PASV or PORT first");
					return;
				}
				Reply("150 Opening BINARY mode data connection");
				TcpClient dataClient = null;
				try {
					if (m_passive != null) {
						IAsyncResult ar = m_passive.BeginAcceptTcpClient(null, null);
						if (!ar.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30))) {
							throw new IOException("no data connection");
						}
						dataClient = m_passive.EndAcceptTcpClient(ar);
					} else {
						dataClient = new TcpClient();
						dataClient.Connect(m_active);
					}
					using (NetworkStream ns = dataClient.GetStream()) {
						data.CopyTo(ns);
					}
					Reply("226 Transfer complete");
				} catch (Exception e) {
					Program.Log("[ftp] transfer ended: {0}", e.Message);
					Reply("426 Transfer aborted");
				} finally {
					if (dataClient != null) {
						dataClient.Close();
					}
					ClosePassive();
					m_active = null;
				}
			}

			void ClosePassive()
			{
				if (m_passive != null) {
					m_passive.Stop();
					m_passive = null;
				}
			}

			// "PORT 127,0,0,1,p1,p2" or "EPRT |1|127.0.0.1|port|"; null unless the address is loopback.
			static IPEndPoint ParseActive(string cmd, string arg)
			{
				try {
					IPAddress address;
					int port;
					if (cmd == "PORT") {
						string[] n = arg.Split(',');
						address = IPAddress.Parse(n[0] + "." + n[1] + "." + n[2] + "." + n[3]);
						port = int.Parse(n[4]) * 256 + int.Parse(n[5]);
					} else {
						string[] n = arg.Split(arg[0]);
						address = IPAddress.Parse(n[2]);
						port = int.Parse(n[3]);
					}
					return IPAddress.IsLoopback(address) ? new IPEndPoint(address, port) : null;
				} catch {
					return null;
				}
			}

			// An absolute path from the current directory and the argument.
			string Resolve(string arg)
			{
				string path = arg.StartsWith("/") ? arg : (m_cwd == "/" ? "/" : m_cwd + "/") + arg;
				List<string> parts = new List<string>();
				foreach (string part in path.Split('/')) {
					if (part == "..") {
						if (parts.Count > 0) {
							parts.RemoveAt(parts.Count - 1);
						}
					} else if (part != "" && part != ".") {
						parts.Add(part);
					}
				}
				return "/" + string.Join("/", parts.ToArray());
			}

			void Reply(string line)
			{
				m_writer.WriteLine(line);
			}
		}
	}
}

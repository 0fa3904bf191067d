// Stand-in for the single-file 'Ftp' library (class Ftp.FtpClient), which no registry serves: the
// calls of the old MfsFtp source, its list and file fetchers and Utils, handing on to FluentFTP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FluentFTP;

namespace Ftp {
	/// <summary>
	/// An anonymous FTP session: set Server, Port and Timeout, Login, then change directory, list,
	/// download and delete. Every failure comes out as FtpClient.FtpException.
	/// </summary>
	public class FtpClient {
		/// <summary>An FTP operation failed; InnerException holds the underlying error.</summary>
		public class FtpException : Exception {
			internal FtpException(string message) : base(message) {
			}

			internal FtpException(string message, Exception innerException) : base(message, innerException) {
			}
		}

		private const int BufferSize = 64 * 1024;

		private string m_server;
		private int m_port = 21;
		private int m_timeout = 0;
		private bool m_verboseDebugging = false;
		private FluentFTP.FtpClient m_client;
		private long m_downloadedSize = 0;
		private volatile bool m_closing = false;
		private Task m_download;

		public FtpClient() {
		}

		/// <summary>Host name or address of the server.</summary>
		public string Server {
			get { return m_server; }
			set { m_server = value; }
		}

		/// <summary>Control port of the server.</summary>
		public int Port {
			get { return m_port; }
			set { m_port = value; }
		}

		/// <summary>Seconds to wait for connecting and for each answer; 0 keeps the defaults.</summary>
		public int Timeout {
			get { return m_timeout; }
			set { m_timeout = value; }
		}

		/// <summary>Traces the whole FTP conversation (System.Diagnostics.Trace, category "Ftp").</summary>
		public bool VerboseDebugging {
			get { return m_verboseDebugging; }
			set { m_verboseDebugging = value; }
		}

		/// <summary>Bytes of the current or last download written so far.</summary>
		public long DownloadedSize {
			get { return Interlocked.Read(ref m_downloadedSize); }
		}

		/// <summary>Connects to Server:Port and logs in anonymously.</summary>
		public void Login() {
			m_closing = false;
			try {
				m_client = new FluentFTP.FtpClient(m_server, m_port);
				m_client.Credentials = new NetworkCredential("anonymous", "anonymous@");
				if (m_timeout > 0) {
					int ms = m_timeout * 1000;
					m_client.Config.ConnectTimeout = ms;
					m_client.Config.ReadTimeout = ms;
					m_client.Config.DataConnectionConnectTimeout = ms;
					m_client.Config.DataConnectionReadTimeout = ms;
				}
				m_client.Config.DataConnectionType = FtpDataConnectionType.AutoPassive;
				if (m_verboseDebugging) {
					m_client.LegacyLogger = delegate(FtpTraceLevel level, string message) {
						Trace.WriteLine(message, "Ftp");
					};
				}
				m_client.Connect();
			} catch (Exception e) {
				throw Fail("Could not log in to " + m_server + ":" + m_port, e);
			}
		}

		/// <summary>Changes the server's working directory.</summary>
		public void ChangeDir(string dir) {
			try {
				Client.SetWorkingDirectory(dir);
			} catch (FtpException) {
				throw;
			} catch (Exception e) {
				throw Fail("Could not change directory to " + dir, e);
			}
		}

		/// <summary>The lines of the server's LIST of the working directory, as it sends them.</summary>
		public string[] GetFileList() {
			try {
				List<string> lines = Client.ExecuteDownloadText("LIST");
				// FluentFTP puts a heading of its own before the lines the server sent.
				if (lines.Count > 0 && lines[0] == "Lines captured:") {
					lines.RemoveAt(0);
				}
				return lines.ToArray();
			} catch (FtpException) {
				throw;
			} catch (Exception e) {
				throw Fail("Could not list the directory", e);
			}
		}

		/// <summary>Downloads remoteFile (binary) into localFile, replacing it.</summary>
		public void Download(string remoteFile, string localFile) {
			Interlocked.Exchange(ref m_downloadedSize, 0);
			try {
				using (Stream remote = Client.OpenRead(remoteFile, FtpDataType.Binary, 0, false))
				using (FileStream local = new FileStream(localFile, FileMode.Create, FileAccess.Write)) {
					byte[] buffer = new byte[BufferSize];
					int read;
					while ((read = remote.Read(buffer, 0, buffer.Length)) > 0) {
						local.Write(buffer, 0, read);
						Interlocked.Add(ref m_downloadedSize, read);
						if (m_closing) {
							throw new FtpException("The download of " + remoteFile + " was stopped by Close.");
						}
					}
				}
			} catch (FtpException) {
				throw;
			} catch (Exception e) {
				throw Fail("Could not download " + remoteFile, e);
			}
		}

		/// <summary>
		/// Starts Download on another thread; the result's AsyncWaitHandle is set when it ends (an
		/// error ends it too) and callback, if given, is called then. DownloadedSize tells progress.
		/// </summary>
		public IAsyncResult BeginDownload(string remoteFile, string localFile, AsyncCallback callback) {
			Interlocked.Exchange(ref m_downloadedSize, 0);
			Task download = Task.Factory.StartNew(delegate { Download(remoteFile, localFile); });
			m_download = download;
			if (callback != null) {
				download.ContinueWith(delegate(Task done) { callback(done); });
			}
			return download;
		}

		/// <summary>Deletes remoteFile on the server.</summary>
		public void DeleteFile(string remoteFile) {
			try {
				Client.DeleteFile(remoteFile);
			} catch (FtpException) {
				throw;
			} catch (Exception e) {
				throw Fail("Could not delete " + remoteFile, e);
			}
		}

		/// <summary>
		/// Stops a download still running, says goodbye (QUIT) and closes the connection. A
		/// connection already broken or never opened is just dropped, so Close does not throw.
		/// </summary>
		public void Close() {
			m_closing = true;
			FluentFTP.FtpClient client = m_client;
			m_client = null;
			Task download = m_download;
			m_download = null;
			if (download != null) {
				try {
					download.Wait();
				} catch (AggregateException) {
					// The download's own error: BeginDownload's caller checks the file instead.
				}
			}
			if (client != null) {
				try {
					client.Disconnect();
				} catch {
					// Already broken: nothing left to say goodbye to.
				}
				client.Dispose();
			}
		}

		private FluentFTP.FtpClient Client {
			get {
				FluentFTP.FtpClient client = m_client;
				if (client == null) {
					throw new FtpException("Not logged in.");
				}
				return client;
			}
		}

		private static FtpException Fail(string what, Exception e) {
			return new FtpException(what + ": " + e.Message, e);
		}
	}
}

// Stand-in for edtFTPnet's FTPClient (EnterpriseDT.Net.Ftp), which no registry serves: the calls of
// the MfsFtp source, its list and file fetchers and its configuration test, handing on to FluentFTP.
using System;
using System.IO;
using System.Net;
using FluentFTP;

namespace EnterpriseDT.Net.Ftp {
	/// <summary>
	/// One session with an FTP server: log in, change directory, list, download and delete. Every
	/// failure comes out as FTPException.
	/// </summary>
	public class FTPClient {
		private const int BufferSize = 64 * 1024;

		private FtpClient m_client;
		private FTPConnectMode m_connectMode;
		private FTPTransferType m_transferType = FTPTransferType.BINARY;
		private volatile bool m_quitImmediately = false;

		/// <summary>Raised after each block that Get writes to the local file.</summary>
		public event BytesTransferredHandler BytesTransferred;

		/// <summary>
		/// A client for remoteHost:controlPort; timeout is in milliseconds and bounds connecting
		/// and every wait for the server. Login opens the connection.
		/// </summary>
		public FTPClient(string remoteHost, int controlPort, int timeout) {
			m_client = new FtpClient(remoteHost, controlPort);
			m_client.Config.ConnectTimeout = timeout;
			m_client.Config.ReadTimeout = timeout;
			m_client.Config.DataConnectionConnectTimeout = timeout;
			m_client.Config.DataConnectionReadTimeout = timeout;
			// The configuration test sets PASV only when asked, so an unset client is active like
			// the source it checks.
			ConnectMode = FTPConnectMode.ACTIVE;
			TransferType = FTPTransferType.BINARY;
		}

		/// <summary>Passive or active data connections for the following listings and downloads.</summary>
		public FTPConnectMode ConnectMode {
			get { return m_connectMode; }
			set {
				m_connectMode = value;
				m_client.Config.DataConnectionType = (value == FTPConnectMode.PASV)
					? FtpDataConnectionType.PASV : FtpDataConnectionType.PORT;
			}
		}

		/// <summary>The type Get downloads files in.</summary>
		public FTPTransferType TransferType {
			get { return m_transferType; }
			set {
				m_transferType = value;
				m_client.Config.DownloadDataType = FtpDataType.Binary;
			}
		}

		/// <summary>Connects and logs in; an empty user name asks for an anonymous session.</summary>
		public void Login(string user, string password) {
			if (user == null || user.Length == 0) {
				user = "anonymous";
			}
			m_client.Credentials = new NetworkCredential(user, password);
			try {
				m_client.Connect();
			} catch (Exception e) {
				throw Fail("Could not log in to " + m_client.Host + ":" + m_client.Port, e);
			}
		}

		/// <summary>Changes the server's working directory.</summary>
		public void ChDir(string dir) {
			try {
				m_client.SetWorkingDirectory(dir);
			} catch (Exception e) {
				throw Fail("Could not change directory to " + dir, e);
			}
		}

		/// <summary>The entries of dirname; an empty name lists the working directory.</summary>
		public FTPFile[] DirDetails(string dirname) {
			FtpListItem[] items;
			try {
				items = m_client.GetListing(dirname);
			} catch (Exception e) {
				throw Fail("Could not list " + dirname, e);
			}
			FTPFile[] files = new FTPFile[items.Length];
			for (int i = 0; i < items.Length; i++) {
				files[i] = new FTPFile(items[i].Name, items[i].Size);
			}
			return files;
		}

		/// <summary>
		/// Downloads remoteFile into localPath (replacing it), raising BytesTransferred as it goes.
		/// QuitImmediately from the handler stops it with an FTPException.
		/// </summary>
		public void Get(string localPath, string remoteFile) {
			m_quitImmediately = false;
			try {
				using (Stream remote = m_client.OpenRead(remoteFile, m_client.Config.DownloadDataType, 0, false))
				using (FileStream local = new FileStream(localPath, FileMode.Create, FileAccess.Write)) {
					byte[] buffer = new byte[BufferSize];
					long count = 0;
					int read;
					while ((read = remote.Read(buffer, 0, buffer.Length)) > 0) {
						local.Write(buffer, 0, read);
						count += read;
						BytesTransferredHandler handler = BytesTransferred;
						if (handler != null) {
							handler(this, new BytesTransferredEventArgs(count));
						}
						if (m_quitImmediately) {
							throw new FTPException("The download of " + remoteFile + " was stopped.");
						}
					}
				}
			} catch (FTPException) {
				throw;
			} catch (Exception e) {
				if (m_quitImmediately) {
					throw Fail("The download of " + remoteFile + " was stopped", e);
				}
				throw Fail("Could not download " + remoteFile, e);
			}
		}

		/// <summary>Deletes remoteFile on the server.</summary>
		public void Delete(string remoteFile) {
			try {
				m_client.DeleteFile(remoteFile);
			} catch (Exception e) {
				throw Fail("Could not delete " + remoteFile, e);
			}
		}

		/// <summary>Says goodbye to the server (QUIT) and closes the connection.</summary>
		public void Quit() {
			try {
				m_client.Disconnect();
			} catch (Exception e) {
				throw Fail("Could not quit", e);
			} finally {
				m_client.Dispose();
			}
		}

		/// <summary>
		/// Drops the connection at once, without QUIT; a download in progress (this may be called
		/// from its BytesTransferred handler) ends with an FTPException.
		/// </summary>
		public void QuitImmediately() {
			m_quitImmediately = true;
			m_client.Config.DisconnectWithQuit = false;
			try {
				m_client.Disconnect();
			} catch (Exception e) {
				throw Fail("Could not quit", e);
			}
		}

		private static FTPException Fail(string what, Exception e) {
			return new FTPException(what + ": " + e.Message, e);
		}
	}
}

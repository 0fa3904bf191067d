/*
 * Downloads a show's .ty file from the MfsFtp source over FTP into the item's local folder, and
 * can also delete a file on the server. Fetch holds the source's lock for the whole attempt and
 * retries InternalFetch up to five times, waiting five seconds between tries, except when the
 * operation was aborted. InternalFetch registers this object as the item's abortable and reads the
 * remote name, expected size and show-info path that the list fetcher stored in the item's runtime
 * settings. It reports progress through the BytesTransferred callback, which also drops the
 * connection once Abort has set its flag.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

using EtiVo.Service.Addin;

namespace EtiVo.Service
{
	public class MfsFtpFetcher : Fetcher, IAbortable
	{
		private Logger Logger { get { return m_logger; }}
		private Logger m_logger = new Logger (LogMod.FtpFetcher);
		internal MfsFtpFetcher(MfsFtpSource fac) {
			m_fac = fac;
		}

		private MfsFtpSource m_fac = null;

		protected internal override bool Fetch (QueueItem item) {
			item.ExtraInfo = "Downloading from: " + m_fac.Name;
			
			MfsFtpAutoLock l = null;

			// With ThrowOnFetch set, the first fetch of each show throws a simulated error and
			// marks the show, so the next fetch of that show runs normally.
			if (m_fac.ThrowOnFetch && Utils.IsNullOrEmpty (item.ShowInfo.ReadRuntimeSetting ("MfsFtp_FirstTimeAround"))) {						
				item.ShowInfo.WriteRuntimeSetting ("MfsFtp_FirstTimeAround", "done");
				throw new InvalidOperationException ("Simulated error occurred in MfsFtp. Remove the 'throwOnFetch' attribute to have this not happen anymore.");
			}

			if (m_fac != null) {
				l = m_fac.CreateLockForUsing ();
			}
			try {
				int maxRetryCount = 5;
				// Five attempts in all; a failure on the fifth attempt propagates to the caller.
				while (maxRetryCount > 0) {
					maxRetryCount--;
					try {
						return InternalFetch (item);
					} catch (OperationAbortedException) {
						throw;
					} catch {
						if (maxRetryCount > 0)
							Logger.Log (LogType.Error, "Got an error from MfsFtp. Retrying the operation."); 
						else
							throw;
						// The pause is reached only after logging, that is, only when attempts
						// remain.
						Thread.Sleep (TimeSpan.FromSeconds (5));
					}
				}
			} finally {
				if (l != null)
					l.Dispose ();
			}

			return false;
		}

		private bool InternalFetch(QueueItem item) {
			try {
				item.SetAbortable (this);
				EnterpriseDT.Net.Ftp.FTPClient ftp = null;
				try {
					ftp = m_fac.CreateFtpClient();
				} catch (Exception e) {
					throw new InvalidOperationException ("Ftp returned error:" + e.Message, e);
				}
				try  {
					ftp.ChDir("/ty");
					string fileNameOnServer = item.ShowInfo.ReadRuntimeSetting("RemoteTYFileName");
					string localFile = item.MakeLocalFileName(item.SafeSignature)+".ty";

					string fileSize = item.ShowInfo.ReadRuntimeSetting("MfsFtpFileSize");
					try {
						// If the size is missing or unparsable, m_fetchSize keeps its current
						// value, which is 0 on a new fetcher, and progress is then reported as -1.
						m_fetchSize = long.Parse (fileSize, CultureInfo.InvariantCulture);
					} catch {
					}
				
					// Needed to know what to delete in us after downloading is complete.
					item.ShowInfo.WriteRuntimeSetting("OriginalVideoFile", localFile);
					ftp.BytesTransferred += new EnterpriseDT.Net.Ftp.BytesTransferredHandler(ftp_BytesTransferred);
					ftp.TransferType = EnterpriseDT.Net.Ftp.FTPTransferType.BINARY;
					try {
						ftp.Get(localFile, fileNameOnServer);
					} catch {
						// A failure after Abort becomes OperationAbortedException, which Fetch
						// rethrows without retrying.
						if (m_abort)
							throw new OperationAbortedException ();
						throw;
					}

					if (!File.Exists (localFile)) {
						throw new InvalidOperationException ("File could not be retrieved from FTP.");
					}
					FileInfo fi = new FileInfo (localFile);
					// A file at or below the configured minimum size is deleted and treated as a
					// failure, so Fetch retries it.
					if (fi.Length <= Config.MinimumSourceFileSize) {
						File.Delete (localFile);
						throw new InvalidOperationException ("File retrieved from FTP - size is too small.");
					}

					string showInfo = item.ShowInfo.ReadRuntimeSetting ("ShowInfoXml");
					if (!Utils.IsNullOrEmpty (showInfo)) {
						try {
							// ShowInfo.xml beside the video is the name
							// MfsFtpShowInfoReader.HasInfo looks for.
							string newFileName = item.MakeLocalFileName ("ShowInfo.xml");
							File.Copy (showInfo, newFileName, true);
						} catch {
							// Failure to copy the show info file is no big deal.
						}
					}
				} catch (EnterpriseDT.Net.Ftp.FTPException fe) {
					throw new InvalidOperationException("Could not download - FTP Error: " + fe.Message, fe );
				} finally {
					try {
						if (ftp != null)
							ftp.Quit();
					} catch {
						// Error terminating connection - no fix really.
					}
				}
			} finally {
				// The abortable is cleared whether the download succeeded or failed.
				item.SetAbortable (null);
			}
			return true; // success
		}

		/// <summary>
		/// If supported by the video source then this method can be called to
		/// delete an item from the source before it has been fetched.
		/// </summary>
		/// <param name="remoteTYFileName"></param>
		protected internal override void Delete (string remoteTYFileName) 	{
			MfsFtpAutoLock l = null;
			if (m_fac != null) {
				l = m_fac.CreateLockForUsing ();
			}
			try {
				EnterpriseDT.Net.Ftp.FTPClient ftp = null;
				try {
					ftp = m_fac.CreateFtpClient();
				} catch (EnterpriseDT.Net.Ftp.FTPException fe) {
					throw new InvalidOperationException ("Ftp returned error:" + fe.Message, fe);
				}
				try {
					ftp.Delete("/ty/"+remoteTYFileName);
					// Strips the extension so the key matches the list fetcher's keys, e.g.
					// "abc.ty" gives "abc", and marks the cached item as deleted from the source.
					string vidKey = Path.GetFileNameWithoutExtension (remoteTYFileName);
					QueueItem queueItem = (QueueItem) m_fac.CurrentShowHash [vidKey];
					if (queueItem != null) {
						queueItem.ShowInfo.WriteRuntimeSetting ("MfsFtp_DeletedFromSource", "true");
					}
				} catch (EnterpriseDT.Net.Ftp.FTPException fe) {
					throw new InvalidOperationException("Could not download - FTP Error: "
						+ fe.Message, fe );
				} finally {
					try {
						if (ftp != null)
							ftp.Quit();
					} catch {
						// Error terminating connection - no fix really.
					}
				}
			} finally {
				if (l != null)
					l.Dispose ();
			}
		}

		private long m_fetchSize = 0;

		private bool m_abort = false;

		/// <summary>
		/// This call back is called for updating the status bar as items are downloading.
		/// It also checks to see whether the client should abort the download.
		/// </summary>
		/// <param name="ftpClient"></param>
		/// <param name="bytesTransferred"></param>
		private void ftp_BytesTransferred(object ftpClient, EnterpriseDT.Net.Ftp.BytesTransferredEventArgs bytesTransferred) {
			// With no known size, -1 signals unknown progress; otherwise the value is a fraction,
			// e.g. 50 MB of 200 MB gives 0.25.
			if (m_fetchSize == 0)
				SetPercentComplete (-1);
			else 
				SetPercentComplete ((double) bytesTransferred.ByteCount / (double) m_fetchSize);

			if (m_abort) {
				EnterpriseDT.Net.Ftp.FTPClient ftp = (EnterpriseDT.Net.Ftp.FTPClient) ftpClient;
				ftp.QuitImmediately ();
			}
		}

		#region IAbortable Members

		/// <summary>
		/// Always returns true; the download stops at the next progress callback.
		/// </summary>
		public bool Abort () {
			m_abort = true;
			return true;
		}

		#endregion
	}
}

using System;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Threading;
using EtiVo.Lib;

namespace EtiVo.Service {
	/// <summary>
	/// Builds the show list from the server's /ty directory, using the XML details in /xml.
	/// </summary>
	internal class MfsFtpListFetcher : InternalListFetcher	{
		internal MfsFtpListFetcher(MfsFtpSource fac) {
			m_fac = fac;
		}

		MfsFtpSource m_fac = null;

		protected override InternalVideoSource InternalGetSource() {
			return m_fac;
		}

		/// <summary>
		/// This method does the work, while provisions are made in the calling
		/// method to do the work on a separate thread, this one does not have 
		/// to care about threading.
		/// </summary>
		protected override void UnsafeReadFileList() {
			const string tyDirectory = "/ty";
			EnterpriseDT.Net.Ftp.FTPClient ftp = null;
			int fetchTime = 0;
			int showInfoTime = 0;

			InternalGetSource().SetProgress ("Waiting for MfsFtp to be free..");
			// All FTP use goes through the source lock, so listing waits until any download has
			// finished.
			using (m_fac.CreateLockForUsing ()) {
				try {
					try {
						Hashtable itemHash = m_fac.CurrentShowHash;
						Hashtable target = new Hashtable();
						// Status is set from whether a previous list exists; Initialized is only
						// set after a full pass succeeds.
						if (itemHash == null)
							m_fac.SetStatus (SourceStatus.Error);
						else
							m_fac.SetStatus (SourceStatus.Completed);
						LoggerService.Log (LogType.Info, LogMod.FtpFetcher, 
							"Getting file list from server.");

						// I have seen some ftp 'problems' go away when doing a re-dial.
						int maxRetryCount = 5;
						EnterpriseDT.Net.Ftp.FTPFile[] list = null;

						while (maxRetryCount > 0) {
							try {
								--maxRetryCount;
								m_fac.SetProgress ("Connecting to MfsFtp...");
								ftp = m_fac.CreateFtpClient();
								ftp.ChDir(tyDirectory);
								m_fac.SetProgress ("Getting the file list from MfsFtp...");
								list = ftp.DirDetails("");
								break;
							} catch {
								if (maxRetryCount == 0) {
									throw;
								} else {
									// just retry.
									if (ftp != null) {
										try {
											ftp.Quit ();
										} catch {
											// Error terminating connection - no fix really.
										}
										ftp = null;
									}
									// wait a bit before retrying.
									Thread.Sleep (TimeSpan.FromSeconds (5));
								}
							}
						}

						if (list == null)
							throw new InvalidOperationException ("Could not fetch list of files from Ftp.");

						LoggerService.Log (LogType.Info, LogMod.FtpFetcher, 
							"Recieved list. Starting to process.");

						double n = 0;
						// n counts every entry, including null and skipped ones, so LimitFiles
						// caps the number of entries looked at.
						foreach(EnterpriseDT.Net.Ftp.FTPFile file in list ) {
							// Sadly, we cannot cancel the list fetching.
							// What we can do is just quit getting any more.
							n++;

							// Mostly for the sake of testing.
							if (m_fac.LimitFiles < n)
								break;

							// Update UI with percentage
							int percent = (int) (n / list.Length * 100);
							string retStatus = string.Format (CultureInfo.InvariantCulture, 
								"{0}% complete", percent);
							m_fac.SetProgress (retStatus);

							if(file != null) {
								LoggerService.Log (LogType.Info, LogMod.FtpFetcher,
									"Processing file {0}.", file.Name);

								string videoKey = file.Name.Trim();
								
								// Remove trailing ".ty" from the name; an entry without one is no show
								if (!videoKey.EndsWith(".ty", StringComparison.OrdinalIgnoreCase))
									continue;
								videoKey = videoKey.Substring(0, videoKey.Length - 3);
								string fileName = videoKey + ".xml";
								
								// Live TV recordings cannot be played, so they are ignored.
								if (!fileName.StartsWith("{ Recording"))  {
									// A client dropped after a failed fetch is recreated on demand
									// before the next file.
									if (ftp == null) {
										m_fac.SetProgress ("Reconnecting to MfsFtp...");
										ftp = m_fac.CreateFtpClient ();
										m_fac.SetProgress (retStatus);
									}

									int ticks;
									// A key seen twice in the same listing keeps its first entry,
									// which stops Hashtable.Add from throwing on a duplicate.
									if (target.Contains (videoKey)) {
										LoggerService.Log (LogType.Info, LogMod.FtpFetcher,
											"File {0} already cached - using cached value.", file.Name);
									}	else {										
										QueueItem item = null;
										// Items from the previous list are reused, so their
										// details are only downloaded once.
										if (itemHash != null)
											item = (QueueItem) itemHash [videoKey];
										if (item == null) {
											LoggerService.Log (LogType.Info, LogMod.FtpFetcher,
												"File {0} Not in cache - getting it.", file.Name);

											string tempName = m_fac.GetTempFileName ();
											bool Okay = false;
											ticks = Environment.TickCount;
											try	{
												ftp.Get(tempName, "/xml/"+fileName);
												Okay = true;
											} catch (Exception ex) {
												LoggerService.Log (LogType.Verbose, LogMod.FtpFetcher,
													"Failed to get information about {0} from server. Ignoring it.. Error was: {1}",
													file.Name, ex.ToString ());
												try {
													// close down the current connection and start a new one.
													ftp.Quit ();
												} catch {
												}
												// A failed detail fetch drops the connection and
												// skips the file; the next file reconnects.
												ftp = null;
												File.Delete (tempName);
											}
											// Timing is only added when the connection survived
											// the fetch.
											if (ftp != null) {
												fetchTime += Environment.TickCount - ticks;

												if (Okay) {
													ticks = Environment.TickCount;
													ShowInfo si = null;
													try
													{
														si = new ShowInfo();
														MfsFtpShowInfoReader.CreateShowInfo (tempName, si);
													}
													catch (Exception ex) {
														LoggerService.Log (LogType.Verbose, LogMod.FtpFetcher,
															"Failed to get information about {0} from server. Ignoring it.. Error was: {1}",
															file.Name, ex.ToString ());
														// A file whose details cannot be parsed is left out
														// of the new list, its temp file deleted.
														File.Delete (tempName);
														continue;
													}

													string tyFileName = videoKey + ".ty";

													// We need this so we can delete the file from the source.
													si.WriteRuntimeSetting("RemoteTYFileName",tyFileName);
													si.WriteRuntimeSetting ("MfsFtp_Key", videoKey);
													si.WriteRuntimeSetting ("ShowInfoXml", tempName);
													si.WriteRuntimeSetting ("MfsFtpFileSize", file.Size.ToString(CultureInfo.InvariantCulture));
													item = new QueueItem(si, m_fac);
													showInfoTime += Environment.TickCount - ticks;
												} 
											}
										} 
										if (item != null) {
											target.Add (videoKey, item);
										}
									}	
								} // if FileName
							} // if file
						} // foreach loop

						// The previous list is replaced only after a full pass, so a failure keeps
						// the old list.
						m_fac.CurrentShowHash = target;
						m_fac.LastSuccessfulList = DateTime.Now;
						m_fac.SetStatus (SourceStatus.Initialized);
						m_fac.SetProgress (string.Empty);
					} catch (Exception ex) {
						LoggerService.Log (LogType.Error, LogMod.FtpFetcher,
							"Could not fetch file list from MfsFtp - error was {0}",
							ex.ToString ());
						m_fac.SetStatus (SourceStatus.Fatal);
						m_fac.SetProgress ("Error while fetching list of files from MfsFtp. Try again in a few seconds. See logs for error.");
					}
				} finally {
					try {
						if (ftp != null)
							ftp.Quit();
					} catch {
					}
				}
			}
					
			LoggerService.Log (LogType.Verbose, LogMod.FtpFetcher,
				"Measures: Fetching - {0}, ShowInfo - {1}", fetchTime, showInfoTime);
		}
	}
}

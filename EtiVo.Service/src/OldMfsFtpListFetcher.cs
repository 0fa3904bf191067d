/*
 * Rebuilds an MfsFtp source's table of available shows from the FTP listing of its /ty folder,
 * holding the source's lock throughout. Each .ty entry yields a key, and a show already in the
 * source's current table is reused as is. Otherwise its /xml/<key>.xml description is downloaded
 * to a temp file, read into a ShowInfo with the remote TY name and size attached, and wrapped in a
 * new QueueItem. The new table replaces the old one only when the whole pass succeeds, so shows no
 * longer listed drop out and a failed pass keeps the previous table. Progress text and source
 * status are updated throughout, and timing totals are logged at the end.
 */
using System;
using System.Collections;
using System.Globalization;

using Ftp;
using EtiVo.Service.Addin;
using EtiVo.Lib;

namespace EtiVo.Service
{
    internal class OldMfsFtpListFetcher : InternalListFetcher
    {
        private OldMfsFtpSource m_fac = null;
        internal OldMfsFtpListFetcher(OldMfsFtpSource fac)
        {
            m_fac = fac;
        }
        
		/// <summary>
		/// Gives the base class the source this fetcher was built for.
		/// </summary>
		protected override InternalVideoSource InternalGetSource()
		{
			return m_fac;
		}

        protected override void UnsafeReadFileList()
        {
            FtpClient client = null;
            int ticksFetching = 0;
            int ticksShowInfo = 0;

            // Set before taking the lock, since CreateLockForUsing blocks while another operation
            // on the source holds it.
            InternalGetSource().SetProgress("Waiting for MfsFtp to be free..");
            using (m_fac.CreateLockForUsing())
            {
                try
                {
                    Hashtable currentHash = m_fac.CurrentShowHash;
                    Hashtable newShowList = new Hashtable();

                    // No previous table means this is the first listing.
                    if (currentHash == null)
                    {
                        m_fac.SetStatus(SourceStatus.Initializing);
                    }
                    else
                    {
                        m_fac.SetStatus(SourceStatus.Ready);
                    }

                    LoggerService.Log(LogType.Info, LogMod.Queue, "Getting file list from server.");

                    int retries = 5;
                    string[] fileNameList = null;

                    // Makes five attempts to connect and list. A failed attempt closes the
                    // half-open client and waits 5 seconds, and the fifth failure is rethrown to
                    // the outer catch.
                    while (retries > 0)
                    {
                        try
                        {
                            retries--;
                            m_fac.SetProgress("Connecting to MfsFtp...");
                            client = m_fac.CreateFtpClient();
                            client.ChangeDir("/ty");
                            m_fac.SetProgress("Getting the file list from MfsFtp...");
                            fileNameList = client.GetFileList();
                            break;
                        }
                        catch
                        {
                            if (retries == 0)
                            {
                                throw;
                            }
                            else
                            {
                                if (client != null)
                                {
                                    client.Close();
                                    client = null;
                                }

                                System.Threading.Thread.Sleep(5000);
                            }
                        }
                    }

                    // Reached with null only if GetFileList itself returned null.
                    if (fileNameList == null)
                    {
                        throw new InvalidOperationException("Could not fetch list of files from Ftp.");
                    }

                    LoggerService.Log(LogType.Info, LogMod.Queue, "Recieved list. Starting to process.");
                    double count = 0;
                    string progressString;

                    foreach (string line in fileNameList)
                    {
                        count++;
                        // count is a double so the division is not integer division; the 3rd of 12
                        // lines gives 25%. Empty lines are counted before they are skipped.
                        int percentDone = (int)((count / fileNameList.Length) * 100);
                        progressString = string.Format(CultureInfo.InvariantCulture, "{0}% complete", percentDone);
                        m_fac.SetProgress(progressString);
                        if (Utils.IsNullOrEmpty(line))
                            continue;

                        string fileName = Utils.FileNameFromFtpLine(line);
                        string videoKey = fileName.Trim();
                        // Removes the trailing ".ty", leaving the key, to which ".xml" and ".ty"
                        // are added. A name without ".ty" is no show and is passed over.
                        if (!videoKey.EndsWith(".ty", StringComparison.OrdinalIgnoreCase))
                            continue;
                        videoKey = videoKey.Substring(0, videoKey.Length - 3);
                        fileName = videoKey + ".xml";

                        // Checked on the .xml name, which starts with the same text as the key.
                        if (fileName.StartsWith("{ Recording"))
                            continue;

                        // client is null here only after a failed XML download closed it. The
                        // percentage text is restored after reconnecting.
                        if (client == null)
                        {
                            m_fac.SetProgress("Reconnecting to MfsFtp...");
                            client = m_fac.CreateFtpClient();
							m_fac.SetProgress(progressString);
                        }

                        QueueItem existing = null;
                        if (currentHash != null)
                        {
                            // A Hashtable lookup of a missing key gives null, which sends the show
                            // to the download branch.
                            existing = (QueueItem)currentHash[videoKey];
                        }

                        if (existing == null)
                        {
                            // no current queue found.
                            string tempFile = System.IO.Path.GetTempFileName();

                            bool succeed = false;

                            int startTime = Environment.TickCount;
                            try
                            {
                                // Only FTP errors are handled here; any other exception ends the
                                // whole pass through the outer catch.
                                client.Download("/xml/" + fileName, tempFile);
                                succeed = true;
                            }
                            catch (FtpClient.FtpException)
                            {
                                LoggerService.Log(LogType.Verbose, LogMod.Default, "Failed to get information about {0} from server. Ignoring it..", fileName);
                                // The client is dropped after an FTP error and reopened for the
                                // next show, and this show is left out of the new table.
                                client.Close();
                                client = null;
                                System.IO.File.Delete(tempFile);
                            }

                            // If Ftp client is closed, it means that we failed
                            // trying to download the EtiVoInfo.xml file.
                            if (client != null)
                            {
                                // The fetch time counts only downloads that succeeded.
                                ticksFetching += Environment.TickCount - startTime;

                                if (succeed)
                                {
                                    startTime = Environment.TickCount;

                                    ShowInfo showInfo = new ShowInfo(false);
                                    try
                                    {
                                        showInfo.ReadExtendedInfo(tempFile);
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerService.Log(LogType.Verbose, LogMod.FtpFetcher, "Failed to load EtiVoInfo.xml file for {0}. Error was: {1}", fileName, ex.ToString());
                                        // Skips the entry, without its temp file.
                                        System.IO.File.Delete(tempFile);
                                        continue;
                                    }

                                    string remoteTyFileName = videoKey + ".ty";
                                    // Stored as invariant-culture text, which the fetcher parses
                                    // back to show download progress.
                                    long remoteTyFileSize = Utils.SizeFromFtpLine(line);

                                    showInfo.WriteRuntimeSetting("RemoteTYFileName", remoteTyFileName);
                                    showInfo.WriteRuntimeSetting("MfsFtpFileSize", remoteTyFileSize.ToString(CultureInfo.InvariantCulture));

                                    existing = new QueueItem(showInfo, m_fac);
                                    ticksShowInfo += Environment.TickCount - startTime;

                                    try
                                    {
                                        // A failure to delete the temp file does not stop the
                                        // pass.
                                        System.IO.File.Delete(tempFile);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }

                        if (existing != null)
                        {
                            // Hashtable.Add throws ArgumentException if two listing lines give the
                            // same key, which fails the whole pass and keeps the old table.
                            newShowList.Add(videoKey, existing);
                        }
                    }

                    // Replaced only after every listing line has been processed.
                    m_fac.CurrentShowHash = newShowList;
                    m_fac.LastSuccessfulList = DateTime.Now;
                    m_fac.SetStatus(SourceStatus.Ok);
                    m_fac.SetProgress(string.Empty);
                }
                catch (Exception ex)
                {
                    LoggerService.Log(LogType.Error, LogMod.FtpFetcher, "Could not fetch file list from MfsFtp - error was {0}", ex.ToString());
                    // CurrentShowHash and LastSuccessfulList are left unchanged after a failure.
                    m_fac.SetStatus(SourceStatus.Bad);
                    m_fac.SetProgress("Error while fetching list of files from MfsFtp. Try again in a few seconds. See logs for error.");
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }

            // Logged even after a failed pass, outside the lock. Both totals are
            // Environment.TickCount differences, in milliseconds.
            LoggerService.Log(LogType.Verbose, LogMod.Default, "Measures: Fetching - {0}, ShowInfo - {1}",
                ticksFetching, ticksShowInfo);
        }
    }
}

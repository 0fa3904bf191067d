/*
 * Downloads a show's TY file from an MfsFtp source and deletes remote TY files, holding the
 * source's lock for the whole operation so no other user of the source reaches it at the same
 * time. Fetch retries InternalFetch, which opens a fresh FTP client and downloads from the /ty
 * folder into a local file named from the item's signature. While downloading, it reports progress
 * and polls for the service's quit event. The remote file name and size come from runtime settings
 * that the list fetcher stores on each show.
 */
using System;
using System.IO;
using System.Threading;
using System.Globalization;
using Ftp;
using EtiVo.Lib;
using EtiVo.Service.Addin;

namespace EtiVo.Service
{
    public class OldMfsFtpFetcher : Fetcher
    {
        private Logger Logger
        {
            get
            {
                return m_logger;
            }
        }

        private Logger m_logger = new Logger(LogMod.FtpFetcher);
        private OldMfsFtpSource m_fac = null;

        internal OldMfsFtpFetcher(OldMfsFtpSource fac)
        {
            m_fac = fac;
        }

        /// <summary>
        /// Makes up to 5 attempts, with a 5-second pause after each failure, and the lock stays
        /// held during the pauses. Any exception counts as a failure, and the one from the last
        /// attempt is rethrown unchanged. For example, two FTP errors followed by a success log two
        /// retry messages and return true.
        /// </summary>
        protected internal override bool Fetch(QueueItem item)
        {
            item.ExtraInfo = "Downloading from: " + m_fac.Name;
            using (MfsFtpAutoLock autoLock = (m_fac == null) ? null : m_fac.CreateLockForUsing())
            {
                int retries = 5;
                while (retries > 0)
                {
                    retries--;
                    try
                    {
                        return InternalFetch(item);
                    }
                    catch
                    {
                        if (retries > 0)
                        {
                            Logger.Log(LogType.Error, "Got an error from MfsFtp. Retrying the operation.");
                        }
                        else
                        {
                            throw;
                        }
                        Thread.Sleep(5000);
                    }
                }
            }
            return false;
        }

        private bool InternalFetch(QueueItem item)
        {
            // Connect to the TiVo.
            FtpClient client = null;

            try
            {
                client = m_fac.CreateFtpClient();
            }
            catch (FtpClient.FtpException ex)
            {
                throw new InvalidOperationException("Ftp returned error:" + ex.Message, ex);
            }

            try
            {
                client.ChangeDir("/ty");

                string filename = item.ShowInfo.ReadRuntimeSetting("RemoteTYFileName");
                string localfile = item.MakeLocalFileName(item.SafeSignature) + ".ty";
                // This is the size recorded from the FTP listing. If it is missing or unparsable,
                // totalBytes stays 0 and progress is reported as -1.
                string strTotalBytes = item.ShowInfo.ReadRuntimeSetting("MfsFtpFileSize");

                long totalBytes = 0;
                try
                {
                    totalBytes = long.Parse(strTotalBytes, CultureInfo.InvariantCulture);
                }
                catch
                {
                }

                // Recorded before the download starts, so the setting names the local file even if
                // the download then fails.
                item.ShowInfo.WriteRuntimeSetting("OriginalVideoFile", localfile);

                IAsyncResult result = client.BeginDownload(filename, localfile, null);
                int waitResult = WaitHandle.WaitTimeout;

                WaitHandle[] aWaitHandles = new WaitHandle[]
                {
                    result.AsyncWaitHandle, 
                    EtiVoServiceSurrogate.QuitEvent
                };

                while (waitResult == WaitHandle.WaitTimeout)
                {
                    // Wakes at least every 5 seconds to update progress. Index 0 is the finished
                    // download and index 1 is QuitEvent. For example, 50,000,000 of 200,000,000
                    // bytes reports 0.25.
                    waitResult = WaitHandle.WaitAny(aWaitHandles, 5000, false);
                    if (waitResult == 1)
                    {
                        Logger.Log("Fetcher got QuitEvent. Quitting.");
                        // Returns false without the size checks below; the finally block still
                        // closes the client.
                        return false;
                    }

                    long downloaded = client.DownloadedSize;
                    if (totalBytes == 0)
                    {
                        SetPercentComplete(-1);
                    }
                    else
                    {
                        SetPercentComplete((double)downloaded / totalBytes);
                    }
                }

                if (!File.Exists(localfile))
                {
                    throw new InvalidOperationException("File could not be retrieved from FTP.");
                }

                FileInfo info = new FileInfo(localfile);
                // A file no larger than the minimum is deleted and reported as an error, which
                // Fetch counts as a failed attempt and retries.
                if (info.Length <= Config.MinimumSourceFileSize)
                {
                    File.Delete(localfile);
                    throw new InvalidOperationException("File retrieved from FTP - size is too small.");
                }
            }
            catch (FtpClient.FtpException ex)
            {
                throw new InvalidOperationException("Could not download - FTP Error: " + ex.Message, ex);
            }
            finally
            {
                client.Close();
            }

            return true;
        }

        /// <summary>
        /// Removes /ty/&lt;name&gt; on the source under the same lock. FTP errors are wrapped in
        /// InvalidOperationException, and there is no retry.
        /// </summary>
        protected internal override void Delete(string remoteTYFileName)
        {
            using (MfsFtpAutoLock autoLock = (m_fac == null) ? null : m_fac.CreateLockForUsing())
            {
                FtpClient client = null;

                try
                {
                    client = m_fac.CreateFtpClient();
                }
                catch (FtpClient.FtpException ex)
                {
                    throw new InvalidOperationException("Ftp returned error:" + ex.Message, ex);
                }

                try
                {
                    client.DeleteFile("/ty/" + remoteTYFileName);
                }
                catch (FtpClient.FtpException ex)
                {
                    throw new InvalidOperationException("Could not download - FTP Error: " + ex.Message, ex);
                }
                finally
                {
                    client.Close();
                }
            }
        }
    }
}

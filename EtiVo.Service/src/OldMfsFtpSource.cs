/*
 * Registers a video source, shown as "Old MfsFtp Source", that hands out the old MfsFtp fetcher
 * and list fetcher, each bound to this instance. Both fetchers open their recorder connections
 * through CreateFtpClient, which uses this source's TiVoHost and MfsFtpPort. While connected, they
 * report through this source's progress and status.
 */
using System;
using System.Threading;

using Ftp;
using EtiVo.Lib;
using EtiVo.Service.Addin;
using EtiVo.Service.Management;
using System.Windows.Forms;

namespace EtiVo.Service
{
    /// <summary>
    /// Names the class whose dialog edits this source's settings.
    /// </summary>
    [VideoSourceInfo(ConfigurationClass = typeof(OldMfsFtpSourceConfiguration), ShortName="Old MfsFtp Source")]
    internal class OldMfsFtpSource : BaseMfsFtpSource
    {
        internal override EtiVo.Service.Addin.Fetcher CreateFetcher()
        {
            return new OldMfsFtpFetcher(this);
        }

        internal override EtiVo.Service.Addin.ListFetcher CreateListFetcher()
        {
            return new OldMfsFtpListFetcher(this);
        }

        internal override string TypeName
        {
            get
            {
                return "Old MfsFtp Source";
            }
        }

        /// <summary>
        /// Makes up to 3 connection attempts, 3 seconds apart, and rethrows the last error. The
        /// final throw is reached only if that loop were changed.
        /// </summary>
        internal FtpClient CreateFtpClient()
        {
            // Counts down 3, 2, 1, so the progress message reports 2 and then 1 more retries, and
            // the third failure is rethrown unchanged.
            for (int i = 3; i > 0; i--)
            {
                try
                {
                    FtpClient client = Utils.CreateOldFtpClient(TiVoHost, MfsFtpPort);
                    return client;
                }
                catch
                {
                    if (i == 1)
                    {
                        throw;
                    }
                    SetProgress(string.Format("Failed to connect to MfsFtp. {0} more retries. Retrying...", i - 1));
                    LoggerService.Log(LogType.Info, LogMod.FtpFetcher, "Failed to connect to MfsFtp. {0} more retries. Retrying...", i - 1);
                    Thread.Sleep(3000);
                }
            }
            throw new InvalidOperationException("Could not create MfsFtp connection.");
        }
    }
}

/*
 * MfsFtp video source that hands out a fetcher and a list fetcher bound to itself and builds FTP
 * clients for the configured host and port. It treats an item as valid only while the item has no
 * deleted-from-source runtime setting.
 */
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;
using EtiVo.Service.Addin;

namespace EtiVo.Service {
	[VideoSourceInfo (ShortName="MfsFtp Data Source",
	 ConfigurationClass=typeof (MfsFtpSourceConfiguration))]
  internal class MfsFtpSource : BaseMfsFtpSource {

		internal override Fetcher CreateFetcher () {
			return new MfsFtpFetcher (this);
		}

		internal override ListFetcher CreateListFetcher ()	{
			return new MfsFtpListFetcher (this);
		}

		internal override string TypeName {
			get { return "MfsFtp Source"; }
		}

		internal FTPClient CreateFtpClient () {
			FTPClient fc = Utils.CreateFtpClient (TiVoHost, MfsFtpPort);
			// In passive mode the client opens the data connection itself, and in active mode the
			// server connects back to the client.
			if (Passive) {
				LoggerService.Log (LogType.Info, LogMod.FtpFetcher, 
					"Setting FTP client to passive mode.");
				fc.ConnectMode = FTPConnectMode.PASV;
			}	else {
				LoggerService.Log (LogType.Info, LogMod.FtpFetcher, 
					"Setting FTP client to active mode.");
				fc.ConnectMode = FTPConnectMode.ACTIVE;
			}
			return fc;
		}

		protected internal override bool IsValid (QueueItem item) {
			string deleted = item.ShowInfo.ReadRuntimeSetting (MfsFtpSource.DeletedFromSource);

			return (Utils.IsNullOrEmpty (deleted));
		}
	}
}

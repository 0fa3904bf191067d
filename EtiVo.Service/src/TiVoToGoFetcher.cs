using System;
using System.Globalization;
using System.IO;
using System.Net;

using EtiVo.Service.Addin;

namespace EtiVo.Service
{
	/// <summary>
	/// Downloads a TiVo To Go show (its "TtgLink") into the show folder, with the MAK login and the
	/// session cookie of the listing. With the source's <c>partial="True"</c> only the first
	/// PartialSize bytes are fetched; with <c>copyFile</c> that local file stands in for the
	/// download.
	/// </summary>
	internal class TiVoToGoFetcher : Fetcher, IAbortable
	{
		private const long PartialSize = 10 * 1024 * 1024;

		private TiVoToGoSource m_source;
		private bool m_abort = false;

		internal TiVoToGoFetcher(TiVoToGoSource source)
		{
			m_source = source;
		}

		protected internal override bool Fetch(QueueItem item)
		{
			item.ExtraInfo = "Downloading from: " + m_source.Name;
			string link = item.ShowInfo.ReadRuntimeSetting(TiVoToGoSource.FileLink);
			string localFile = item.MakeLocalFileName(item.SafeSignature) + ".tivo";

			long size = 0;
			Utils.TryParse(item.ShowInfo.ReadRuntimeSetting(TiVoToGoListFetcher.FileSizeSetting), ref size);

			// Recorded first, so the later stages find the file even after an abort.
			item.ShowInfo.WriteRuntimeSetting("OriginalVideoFile", localFile);
			try
			{
				item.SetAbortable(this);
				if (!Utils.IsNullOrEmpty(m_source.CopyFile))
				{
					File.Copy(m_source.CopyFile, localFile, true);
				}
				else
				{
					WebRequest request;
					using (WebResponse response = m_source.GetHttpResponse(link, out request))
					{
						// A TiVo sends the show without a length; the listing's size estimates it.
						if (response.ContentLength > 0)
							size = response.ContentLength;
						Download(response, localFile, size);
					}
				}

				FileInfo fi = new FileInfo(localFile);
				if (fi.Length <= Config.MinimumSourceFileSize)
				{
					File.Delete(localFile);
					throw new InvalidOperationException("File retrieved from the TiVo - size is too small.");
				}
			}
			finally
			{
				item.SetAbortable(null);
			}
			return true;
		}

		private void Download(WebResponse response, string localFile, long size)
		{
			using (Stream stream = response.GetResponseStream())
			using (FileStream file = new FileStream(localFile, FileMode.Create))
			{
				byte[] buffer = new byte[32768];
				long total = 0;
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					file.Write(buffer, 0, read);
					total += read;
					if (m_abort)
						throw new OperationAbortedException();
					if (size > 0)
						SetPercentComplete(Math.Min(1.0, (double)total / (double)size));
					else
						SetPercentComplete(-1);
					if (m_source.FetchPartial && total >= PartialSize)
						break;
				}
			}
		}

		/// <summary>A TiVo does not delete its shows through TiVo To Go.</summary>
		protected internal override void Delete(string remoteTYFileName)
		{
		}

		public bool Abort()
		{
			m_abort = true;
			return true;
		}
	}
}

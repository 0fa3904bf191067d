using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

using EtiVo.Service.Addin;
using EtiVo.Lib;

namespace EtiVo.Service
{
	/// <summary>
	/// Reads the Now Playing list of a TiVo To Go source: the TiVoContainer XML of
	/// TiVoToGoSource.TtgListPattern, page by page, over HTTPS with the MAK login. Each show becomes a
	/// QueueItem with its download link in the "TtgLink" runtime setting; its original air date
	/// comes from the show's TiVoVideoDetails.
	/// </summary>
	internal class TiVoToGoListFetcher : InternalListFetcher
	{
		/// <summary>Items asked for per page; a TiVo gives at most 128.</summary>
		private const int PageSize = 50;
		private const int Timeout = 60000;
		internal const string FileSizeSetting = "TtgFileSize";

		private TiVoToGoSource m_source;

		internal TiVoToGoListFetcher(TiVoToGoSource source)
		{
			m_source = source;
		}

		protected override InternalVideoSource InternalGetSource()
		{
			return m_source;
		}

		protected override void UnsafeReadFileList()
		{
			Hashtable current = m_source.CurrentShowHash;
			Hashtable target = new Hashtable();

			try
			{
				if (current == null || current.Count == 0)
					m_source.SetStatus(SourceStatus.Initializing);
				else
					m_source.SetStatus(SourceStatus.Updating);
				m_source.SetProgress("Connecting to the TiVo...");

				int offset = 0;
				int total = 0;
				do
				{
					XmlDocument doc = ReadPage(offset);
					XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
					ns.AddNamespace("t", doc.DocumentElement.NamespaceURI);
					Utils.TryParse(Utils.Xml.GetSelectedElementValue(doc.DocumentElement, "t:Details/t:TotalItems", "0", ns), ref total);

					XmlNodeList items = doc.DocumentElement.SelectNodes("t:Item", ns);
					if (items.Count == 0)
						break;

					foreach (XmlElement el in items)
					{
						offset++;
						if (offset > m_source.LimitFiles)
							break;

						// Shows without a download link (copy protected, still recording) cannot be
						// fetched.
						string link = Utils.Xml.GetSelectedElementValue(el, "t:Links/t:Content/t:Url", string.Empty, ns);
						if (Utils.IsNullOrEmpty(link) || target.Contains(link))
							continue;

						QueueItem item = null;
						if (current != null)
							item = (QueueItem)current[link];
						if (item == null)
							item = CreateItem(el, ns, link);
						target.Add(link, item);
					}

					m_source.SetProgress(string.Format(CultureInfo.InvariantCulture,
						"{0}% complete", total == 0 ? 100 : Math.Min(offset, total) * 100 / total));
				}
				while (offset < total && offset < m_source.LimitFiles);

				m_source.CurrentShowHash = target;
				m_source.LastSuccessfulList = DateTime.Now;
				m_source.SetStatus(SourceStatus.Ok);
				m_source.SetProgress(string.Empty);
			}
			catch (Exception e)
			{
				m_source.Logger.Log(LogType.Error, "Could not read the show list of the TiVo {0} - error was: {1}", m_source.Name, e.ToString());
				m_source.SetStatus(SourceStatus.NotOk);
				m_source.SetProgress(ErrorText(e));
			}
		}

		private XmlDocument ReadPage(int offset)
		{
			string url = string.Format(CultureInfo.InvariantCulture, TiVoToGoSource.TtgListPattern, offset, PageSize);
			using (WebResponse response = m_source.GetSubUrlHttpsResponse(url, Timeout))
			{
				// Downloads need the session cookie of the listing.
				m_source.SetSessionIdFromResponse(response);
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				using (Stream stream = response.GetResponseStream())
				{
					doc.Load(stream);
				}
				return doc;
			}
		}

		private QueueItem CreateItem(XmlElement el, XmlNamespaceManager ns, string link)
		{
			ShowInfo si = new ShowInfo();
			si.Title = Utils.Xml.GetSelectedElementValue(el, "t:Details/t:Title", "[No title]", ns);
			si.Episode = Utils.Xml.GetSelectedElementValue(el, "t:Details/t:EpisodeTitle", string.Empty, ns);
			si.Description = Utils.Xml.GetSelectedElementValue(el, "t:Details/t:Description", string.Empty, ns);
			si.ChannelCallSign = Utils.Xml.GetSelectedElementValue(el, "t:Details/t:SourceStation", string.Empty, ns);
			si.Channel = Utils.Xml.GetSelectedElementValue(el, "t:Details/t:SourceChannel", string.Empty, ns);
			if (Utils.IsNullOrEmpty(si.Channel))
				si.Channel = si.ChannelCallSign;

			// The capture date is in hex seconds since 1970 (UTC), the duration in milliseconds.
			string capture = Utils.Xml.GetSelectedElementValue(el, "t:Details/t:CaptureDate", string.Empty, ns);
			if (capture.StartsWith("0x"))
				si.StartDate = new DateTime(1970, 1, 1).AddSeconds(long.Parse(capture.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
			long duration = 0;
			Utils.TryParse(Utils.Xml.GetSelectedElementValue(el, "t:Details/t:Duration", string.Empty, ns), ref duration);
			si.ShowLength = TimeSpan.FromMilliseconds(duration);

			string details = Utils.Xml.GetSelectedElementValue(el, "t:Links/t:TiVoVideoDetails/t:Url", string.Empty, ns);
			if (!Utils.IsNullOrEmpty(details))
				ReadDetails(si, details);

			si.WriteRuntimeSetting(TiVoToGoSource.FileLink, link);
			si.WriteRuntimeSetting(FileSizeSetting, Utils.Xml.GetSelectedElementValue(el, "t:Details/t:SourceSize", "0", ns));
			return new QueueItem(si, m_source);
		}

		/// <summary>
		/// The original air date and the kind of show from the TiVoVideoDetails document; a show
		/// whose details cannot be read is listed without them.
		/// </summary>
		private void ReadDetails(ShowInfo si, string url)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				using (WebResponse response = m_source.GetSubUrlHttpsResponse(url, Timeout))
				using (Stream stream = response.GetResponseStream())
				{
					doc.Load(stream);
				}
				foreach (XmlElement program in doc.GetElementsByTagName("program"))
				{
					DateTime airDate = DateTime.MinValue;
					if (Utils.TryParseExact(Child(program, "originalAirDate"), Utils.TiVoToGoDateFormat, ref airDate))
						si.AirDate = airDate;
					if (Child(program, "isEpisode") == "false")
						si.ShowType = ShowType.Movie;
					break;
				}
			}
			catch (Exception e)
			{
				m_source.Logger.Log(LogType.Warning, "Could not read the details of {0} from {1}: {2}", si.Title, url, e.Message);
			}
		}

		private static string Child(XmlElement el, string name)
		{
			foreach (XmlNode node in el.ChildNodes)
			{
				if (node.LocalName == name)
					return node.InnerText;
			}
			return string.Empty;
		}

		/// <summary>What the source shows of a failed listing.</summary>
		private static string ErrorText(Exception e)
		{
			WebException we = e as WebException;
			if (we != null && we.Response is HttpWebResponse && ((HttpWebResponse)we.Response).StatusCode == HttpStatusCode.Unauthorized)
				return "The TiVo did not accept the media access key. Check the TiVo To Go settings.";
			return "Could not read the show list from the TiVo: " + e.Message;
		}
	}
}

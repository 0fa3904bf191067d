/*
 * Produces a fake show list from the sample ShowInfo.xml in the server directory. Each round
 * rewrites the title and episode in the loaded document, saves it to a temp file, parses that with
 * MfsFtpShowInfoReader into a ShowInfo, wraps it in a QueueItem for the source and deletes the
 * temp file. Five rounds of two items give ten items.
 */
using System;
using System.Xml;
using static EtiVo.Service.Utils;
using EtiVo.Service.Addin;
using System.IO;
using System.Collections;

namespace EtiVo.Service
{
	/// <summary>
	/// Summary description for NullListFetcher.
	/// </summary>
	internal class NullListFetcher : ListFetcher
	{
		#region Members
		private NullSource m_source;
		#endregion

		#region Construction
		public NullListFetcher(NullSource source)
		{
			m_source = source;
		}
		#endregion
		#region Implementation

		protected internal override System.Collections.ICollection GetFileList()
		{
			ArrayList a = new ArrayList();
			string sampleFileName = Path.Combine(Config.EtiVoServerDirectory, "ShowInfo.xml");
			Utils.FixXmlFile(sampleFileName);
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(sampleFileName);
			for (int i = 0; i < 5; ++i)
			{
				// tweak it.
				string s;
				ShowInfo info;
				// The first item of each pair has a title full of punctuation and quote
				// characters, and an episode of "Episode 0" to "Episode 4".
				ModifyXml(doc, @"Demo!@#$%^&*""'()more", "Episode " + i);
				s = MakeFile(doc);
				info = new ShowInfo();
				MfsFtpShowInfoReader.CreateShowInfo(s, info);
				a.Add(new QueueItem(info, m_source));
				File.Delete(s);


				// The second has a 109-character episode for i = 0: 100 'x' characters followed by
				// the 9 characters "Episode 0".
				ModifyXml(doc, @"The Simpsons", new string('x', 100) + "Episode " + i);
				s = MakeFile(doc);
				info = new ShowInfo();
				MfsFtpShowInfoReader.CreateShowInfo(s, info);
				a.Add(new QueueItem(info, m_source));
				File.Delete(s);
			}
			return a;
		}

		/// <summary>
		/// Each call creates a new temp file, and the caller deletes it after parsing.
		/// </summary>
		private string MakeFile(XmlDocument doc)
		{
			string temp = Path.GetTempFileName();
			doc.Save(temp);
			return temp;
		}

		private void ModifyXml(XmlDocument doc, string title, string episode)
		{
			// The title goes on the Series object when the Program has one, otherwise on the
			// Program itself; the episode title always goes on the Program.
			XmlElement showing = (XmlElement) doc.DocumentElement.SelectSingleNode("/Object/SubObject[@type='Showing']/Object[@type='Program']");
			XmlElement serie = (XmlElement)showing.SelectSingleNode("Object[@type='Series']");
			if (serie != null)
			{
				Xml.SetSelectedElementValue(serie, "Title", title);
			}
			else
			{
				Xml.SetSelectedElementValue(showing, "Title", title);
			}
			Xml.SetSelectedElementValue(showing, "EpisodeTitle", episode);
		}

		#endregion

	}
}

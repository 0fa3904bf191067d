using System;
using System.IO;
using System.Xml;
using EtiVo.Lib;

namespace  EtiVo.Service {
	internal class MfsFtpShowInfoReader : ICopyShowInfo {
		internal MfsFtpShowInfoReader() {
		}

		#region ICopyShowInfo Members

		/// <summary>
		/// Reports whether ShowInfo.xml exists in the show's directory.
		/// </summary>
		public bool HasInfo (string showDirectory) {
			string fileName = OriginalFileName (showDirectory);
			bool bRet = System.IO.File.Exists (fileName);
			return bRet;
		}

		public void CopyShowInfo (string showDirectory, ShowInfo si) {
			CreateShowInfo (OriginalFileName (showDirectory), si);
		}

		#endregion
			
		internal static string OriginalFileName (string path) {
			// this is not strictly true because the filename can be overriden
			// but this class does not copy the show info so it does not need to worry.
			string fileName = Path.Combine (path, "ShowInfo.xml");
			return fileName;
		}

		/// <summary>
		/// Fills si from a details file; it throws if the Program element is missing.
		/// </summary>
		internal static ShowInfo CreateShowInfo (string fileName, ShowInfo si) {
			// there is a bug in the idl in the MfsFtp - the file comes as
			// incorrectly encoded in UTF-8, resulting in characters that aren't
			// legal in XML. So the first thing we do is actually correct these
			// characters then run the show info file through.
			Utils.FixXmlFile (fileName);

			XmlDataDocument showInfo = new XmlDataDocument ();
			// With no resolver, no external resources are fetched while loading.
			showInfo.XmlResolver = null;
			showInfo.Load(fileName);
			
			XmlElement program = (XmlElement) showInfo.DocumentElement.SelectSingleNode ("/Object/SubObject[@type='Showing']/Object[@type='Program']");
			XmlElement showing = showInfo.DocumentElement;

			if (program == null) {
				throw new InvalidOperationException ("Cannot find the /Object/SubObject[@type='Showing']/Object[@type='Program'] XPath in the show info.");
			}
			si.Episode = Utils.Xml.GetSelectedElementValue (program, "EpisodeTitle", string.Empty);
			si.Description = Utils.Xml.GetSelectedElementValue (program, "Description", string.Empty);
			// A missing MovieYear becomes 0.
			si.Year = Utils.Xml.GetSelectedElementValue (program, "MovieYear", 0);
			
			//
			// These things are only set once per show, we need to be careful about allowing that.
			//
			ReadToCollection (program, "Actor", si.Actors);
			ReadToCollection (program, "GuestStar", si.GuestStars);
			ReadToCollection (program, "ExecProducer", si.ExecProducers);
			ReadToCollection (program, "Director", si.Directors);

			XmlElement series = (XmlElement) program.SelectSingleNode ("Object[@type='Series']");

			if (series != null) {
				// A missing Episodic value counts as episodic, and only "0" marks the show as a
				// movie.
				string episodic = Utils.Xml.GetSelectedElementValue (series, "Episodic", "1");
				if (episodic == "0") {
					si.ShowType = ShowType.Movie;
				}
			}
			
			if (series != null) {
				// The series title is preferred over the program title when a series element
				// exists.
				si.Title = Utils.Xml.GetSelectedElementValue (series, "Title", "[No title]");
			} else {
				si.Title = Utils.Xml.GetSelectedElementValue (program, "Title", "[No title]");
			}
			
			
			string airDate = Utils.Xml.GetSelectedElementValue (program, "OriginalAirDate", string.Empty);
			si.AirDate = Utils.DateFromDays (airDate);

			airDate = Utils.Xml.GetSelectedElementValue (showing, "StartDate", string.Empty);
			string airTime = Utils.Xml.GetSelectedElementValue (showing, "StartTime", string.Empty);
			si.StartDate = Utils.DateTimeFromTivo (airDate, airTime);
			airDate = Utils.Xml.GetSelectedElementValue (showing, "StopDate", string.Empty);
			airTime = Utils.Xml.GetSelectedElementValue (showing, "StopTime", string.Empty);
			DateTime st = Utils.DateTimeFromTivo (airDate, airTime);
			// Length is the stop time minus the start time, for example 20:00 to 21:30 gives 1h30.
			si.ShowLength = st - si.StartDate;

			si.Channel = Utils.Xml.GetSelectedElementValue (program, 
				"../Object[@type='Station']/Name", 
				string.Empty);
			si.ChannelCallSign = Utils.Xml.GetSelectedElementValue (program, 
				"../Object[@type='Station']/CallSign", 
				string.Empty);

			// The call sign is used when the station has no name.
			if (Utils.IsNullOrEmpty (si.Channel)) {
				si.Channel = si.ChannelCallSign;
			}

			return si;
		}

		static void ReadToCollection (XmlElement el, string tag, ShowInfo.NameCollection target) {
			// This is being called too often..
			if (target.Count > 0) {
				return;
			}
			System.Collections.Specialized.StringCollection coll = Utils.Xml.GetSelectedCollectionElementValue (el, tag);
			AdjustStringCollection (coll);
			foreach (string ss in coll) {
				target.Add (ss);
			}
		}

		static void AdjustStringCollection (System.Collections.Specialized.StringCollection coll) {
			for (int n = 0; n < coll.Count; n++) {
				string ss = coll [n];
				// Names look like "Last|First": "Smith|John" becomes "John Smith", and a name with
				// no bar is kept as it is.
				string[] names = ss.Split ('|');
				if (names.Length == 1) {
					ss = names [0];	// Last name.
				} else {
					ss = names [1] + " " + names [0]; // first Last
				}
				coll [n] = ss;
			}
		}
	}
}

// Stand-in for the TiVo DVR: its recordings. Every file in the show folder is one recording
// (content doesn't matter); an optional "<name>.info" beside it ("<name>" = file name without
// extension) holds the show's data as "key: value" lines:
//   title, episode, description, channel (name or number), callsign,
//   airDate (yyyy-MM-dd), recordDate (yyyy-MM-dd HH:mm, UTC), duration (minutes)
// Without a .info the title is the file name and the record date the file's time. The size is the
// file's length. The folder is read again on every request, so a test may add or remove shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace TiVoStandIn
{
	class Show
	{
		internal string File;
		internal int Id;
		internal string Title, Episode = "", Description = "", Channel = "", CallSign = "";
		internal DateTime AirDate = DateTime.MinValue;	// date only
		internal DateTime RecordDate;					// UTC
		internal TimeSpan Duration = TimeSpan.FromMinutes(30);

		internal long Size {
			get { return new FileInfo(File).Length; }
		}

		// The name under /ty (with ".ty") and /xml (with ".xml"): "{Title}{Episode}{Id}", the form
		// whose '{' the MFS FTP list fetchers look for.
		internal string Key {
			get { return "{" + Clean(Title) + "}{" + Clean(Episode) + "}{" + Id + "}"; }
		}

		static string Clean(string st)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in st) {
				sb.Append(c == '/' || c == '\\' || c == '{' || c == '}' || char.IsControl(c) ? '_' : c);
			}
			return sb.ToString();
		}

		// The TiVo MFS object XML that mfs_ftp serves as /xml/<key>.xml: the recording with its
		// start/stop (days since 1970 + seconds of the day), the Showing with its Program (and
		// Series) and Station. The root also carries the show's data in EtiVoInfo element names
		// (Title, Episode, ...), for a reader that takes the file as an EtiVoInfo document.
		internal string MfsXml()
		{
			DateTime stop = RecordDate + Duration;
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			using (XmlTextWriter w = new XmlTextWriter(sw)) {
				w.Formatting = Formatting.Indented;
				w.WriteStartElement("Object");
				w.WriteAttributeString("type", "Recording");
				w.WriteAttributeString("id", Id.ToString(CultureInfo.InvariantCulture));
				w.WriteElementString("StartDate", Days(RecordDate));
				w.WriteElementString("StartTime", Seconds(RecordDate));
				w.WriteElementString("StopDate", Days(stop));
				w.WriteElementString("StopTime", Seconds(stop));
				w.WriteStartElement("SubObject");
				w.WriteAttributeString("type", "Showing");
				w.WriteStartElement("Object");
				w.WriteAttributeString("type", "Program");
				w.WriteElementString("Title", Title);
				w.WriteElementString("EpisodeTitle", Episode);
				w.WriteElementString("Description", Description);
				if (AirDate != DateTime.MinValue) {
					w.WriteElementString("OriginalAirDate", Days(AirDate));
				}
				w.WriteStartElement("Object");
				w.WriteAttributeString("type", "Series");
				w.WriteElementString("Title", Title);
				w.WriteElementString("Episodic", "1");
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteStartElement("Object");
				w.WriteAttributeString("type", "Station");
				w.WriteElementString("Name", Channel);
				w.WriteElementString("CallSign", CallSign);
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteElementString("Title", Title);
				w.WriteElementString("Episode", Episode);
				w.WriteElementString("Description", Description);
				w.WriteElementString("Channel", Channel);
				w.WriteElementString("ChannelCallsign", CallSign);
				if (AirDate != DateTime.MinValue) {
					w.WriteElementString("AirDate", AirDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
				}
				w.WriteElementString("RecordDate", RecordDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
				w.WriteElementString("ShowLength", Duration.ToString());
				w.WriteEndElement();
			}
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + sw.ToString() + "\n";
		}

		static string Days(DateTime dt)
		{
			return ((int) (dt.Date - new DateTime(1970, 1, 1)).TotalDays).ToString(CultureInfo.InvariantCulture);
		}

		static string Seconds(DateTime dt)
		{
			return ((int) dt.TimeOfDay.TotalSeconds).ToString(CultureInfo.InvariantCulture);
		}
	}

	class ShowFolder
	{
		string m_dir;

		internal ShowFolder(string dir)
		{
			m_dir = Path.GetFullPath(dir);
			if (!Directory.Exists(m_dir)) {
				throw new DirectoryNotFoundException("No show folder " + m_dir);
			}
		}

		// The recordings, ordered by file name.
		internal List<Show> List()
		{
			List<Show> shows = new List<Show>();
			string[] files = Directory.GetFiles(m_dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files) {
				if (Path.GetExtension(file) != ".info" && !Path.GetFileName(file).StartsWith(".")) {
					shows.Add(Read(file));
				}
			}
			return shows;
		}

		internal Show Find(Predicate<Show> match)
		{
			return List().Find(match);
		}

		// The TiVo deletes the recording: the file and its .info go.
		internal void Delete(Show show)
		{
			File.Delete(show.File);
			File.Delete(InfoFile(show.File));
		}

		static string InfoFile(string file)
		{
			return Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ".info");
		}

		static Show Read(string file)
		{
			Show show = new Show();
			show.File = file;
			show.Id = IdOf(Path.GetFileName(file));
			show.Title = Path.GetFileNameWithoutExtension(file);
			show.RecordDate = File.GetLastWriteTimeUtc(file);
			string info = InfoFile(file);
			if (File.Exists(info)) {
				foreach (string line in File.ReadAllLines(info)) {
					int colon = line.IndexOf(':');
					if (colon < 0 || line.TrimStart().StartsWith("#")) {
						continue;
					}
					string value = line.Substring(colon + 1).Trim();
					switch (line.Substring(0, colon).Trim().ToLowerInvariant()) {
						case "title": show.Title = value; break;
						case "episode": show.Episode = value; break;
						case "description": show.Description = value; break;
						case "channel": show.Channel = value; break;
						case "callsign": show.CallSign = value; break;
						case "airdate": show.AirDate = Date(value).Date; break;
						case "recorddate": show.RecordDate = Date(value); break;
						case "duration": show.Duration = TimeSpan.FromMinutes(double.Parse(value, CultureInfo.InvariantCulture)); break;
					}
				}
			}
			return show;
		}

		static DateTime Date(string st)
		{
			return DateTime.Parse(st, CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		// A recording's id stays the same while the folder changes: a hash of its file name.
		static int IdOf(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) {
				h = (h ^ c) * 16777619;
			}
			return (int) (h & 0x7fffffff);
		}
	}
}

/*
 * Holds one configured storage location, made up of a directory, an HTTP path and an optional
 * minimum free space, all read from an XML element's attributes. It compares the directory's free
 * disk space with that minimum.
 */
using System;
using System.Xml;
using System.Globalization;

namespace EtiVo.Service {
	/// <summary>
	/// This class represents the information for a single location
	/// </summary>
	internal class LocationInfo  {
		internal const string DirAttribute = "dir";
		internal const string HttpAttribute = "http";
		internal const string MinimumGB = "minimumFreeGB";

		private string m_dir = string.Empty;
		private string m_http = string.Empty;
		/// <summary>
		/// -1 means no minimum was set, and EnoughFree then returns true without querying the disk.
		/// </summary>
		private long m_minimumFree = -1;

		internal LocationInfo() {
		}

		internal string Dir {
			get { return m_dir; }
			set { m_dir = value; }
		}

		/// <summary>
		/// This is relative to the VirtualDirectory.
		/// </summary>
		internal string Http {
			get { return m_http; }
			set { m_http = value; }
		}

		internal void ReadFromNode (XmlElement element) {
			Dir = element.GetAttribute (LocationInfo.DirAttribute);
			Http = element.GetAttribute (LocationInfo.HttpAttribute);
			// Http always ends in "/" after reading, so a missing attribute becomes "/".
			if (!Http.EndsWith ("/"))
				Http = Http + "/";

			string minSt = element.GetAttribute (LocationInfo.MinimumGB);
			if (minSt != null && minSt != String.Empty) {
				try {
					int m = int.Parse (minSt, CultureInfo.InvariantCulture);
					// Converts GB to bytes, e.g. 5 gives 5 * 1024^3 = 5,368,709,120; the cast to
					// long comes before the multiplication so the int does not overflow.
					m_minimumFree = (long) m * 1024L * 1024L * 1024L;
				}
				catch (FormatException) {
					LoggerService.Log (LogType.Error, LogMod.Configuration,
						"Could not read the minimum size of location {0}", Dir);
				}
			}
		}

		internal bool EnoughFree () {
			if (m_minimumFree == -1)
				return true;

			long free = OS.GetDiskFreeSpace (Dir);
			// The comparison is strict, so free space exactly equal to the minimum counts as not
			// enough.
			bool bRet = (free > m_minimumFree);
			return bRet;
		}

		internal long FreeSpace {
			get {
				long free = OS.GetDiskFreeSpace (Dir);
				return free;
			}
		}

	}
}

using System;
using System.Collections;
using System.IO;

namespace EtiVo.Service.Db
{
	/// <summary>
	/// Finds the problematic show directories of the configured locations, as the service's
	/// maintenance mode -m:i does (EtiVoServiceSurrogate.SearchForBadShows): a *.show directory
	/// that has EtiVoInfo.Xml but neither a queue file nor a wmv, a ty file without a queue file,
	/// a zero-length wmv without a queue file, or a show that can't be loaded. EtiVo ignores
	/// these; they only take up room.
	/// </summary>
	public class BadFilesSearch
	{
		private ArrayList m_badDirectories = new ArrayList();
		private Hashtable m_sizes = new Hashtable();
		private long m_totalSize;

		public BadFilesSearch()
		{
		}

		/// <summary>The full paths of the problematic directories found by FindBadShows.</summary>
		public ICollection BadDirectories
		{
			get { return m_badDirectories; }
		}

		/// <summary>The bytes the problematic directories take up.</summary>
		public long TotalSize
		{
			get { return m_totalSize; }
		}

		public bool HasBadShows
		{
			get { return m_badDirectories.Count > 0; }
		}

		/// <summary>The bytes one of the problematic directories takes up.</summary>
		public long GetSize(string directory)
		{
			object size = m_sizes[directory];
			return (size == null) ? 0 : (long)size;
		}

		/// <summary>Searches every location; a location whose directory doesn't exist holds nothing.</summary>
		public void FindBadShows()
		{
			m_badDirectories.Clear();
			m_sizes.Clear();
			m_totalSize = 0;

			LocationInfo[] locations = Config.LocationInfo;
			if (locations == null)
				return;

			foreach (LocationInfo li in locations)
			{
				if (!Directory.Exists(li.Dir))
					continue;
				foreach (string subDir in Directory.GetDirectories(li.Dir, "*.show"))
				{
					if (IsBadShow(li, subDir))
					{
						string dir = Path.GetFullPath(subDir);
						long size = GetDirectorySize(dir);
						m_badDirectories.Add(dir);
						m_sizes[dir] = size;
						m_totalSize += size;
					}
				}
			}
		}

		private static bool IsBadShow(LocationInfo li, string subDir)
		{
			string infoFile = Path.Combine(subDir, "EtiVoInfo.Xml");
			bool hasQueueInfo = File.Exists(Path.Combine(subDir, "QueueItemInfo3.Xml"));
			string[] wmvFiles = Directory.GetFiles(subDir, "*.wmv");
			string[] tyFiles = Directory.GetFiles(subDir, "*.ty");

			// missing a wmv file
			if (File.Exists(infoFile) && !hasQueueInfo && wmvFiles.Length == 0)
				return true;

			// a ty file but no queue file
			if (tyFiles.Length > 0 && !hasQueueInfo)
				return true;

			// a zero length wmv file
			if (!hasQueueInfo)
			{
				foreach (string wmvFile in wmvFiles)
				{
					if (new FileInfo(wmvFile).Length == 0)
						return true;
				}
			}

			// the show must load
			try
			{
				QueueItem qi = null;
				try
				{
					LoggerService.ThreadLogging = false;
					qi = QueueItem.LoadQueueItem(li, Path.GetFileNameWithoutExtension(subDir), null);
				}
				finally
				{
					LoggerService.ThreadLogging = true;
				}
				return qi == null;
			}
			catch (Exception)
			{
				return true;
			}
		}

		private static long GetDirectorySize(string dir)
		{
			long size = 0;
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				size += new FileInfo(file).Length;
			return size;
		}
	}
}

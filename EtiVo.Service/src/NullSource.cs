/*
 * A fake video source that hands out a NullFetcher and a NullListFetcher bound to itself. It
 * supplies their settings, read from its configuration element: the failure percentage, the wait
 * time and an optional file to copy. ResetList and Cleanup do nothing.
 */
using System;
using System.Xml;
using static EtiVo.Service.Utils;
using EtiVo.Service.Addin;
using EtiVo.Service.Management;

namespace EtiVo.Service
{
	/// <summary>
	/// This source object does it's best to fake a video source.
	/// </summary>
	internal class NullSource : VideoSource
	{
		#region Members
		private int m_failPercent = 10; // default amount of failure.
		private int m_totalTime = 5; // default total time to wait = 5 seconds.
		/// <summary>
		/// Null only before configuration. Afterwards GetAttribute gives an empty string when the
		/// attribute is absent, and NullFetcher treats null and empty alike as no file.
		/// </summary>
		private string m_fileToCopy = null;
		#endregion

		public NullSource()
		{
		}

		#region Implementation
		internal override Fetcher CreateFetcher()
		{
			return new NullFetcher(this);
		}

		internal override ListFetcher CreateListFetcher()
		{
			return new NullListFetcher(this);
		}

		internal override void ResetList()
		{
		}

		protected override void InitializeFromConfiguration(System.Xml.XmlElement el)
		{
			base.InitializeFromConfiguration (el);
			// Missing attributes keep the defaults; non-numeric text makes Int32.Parse throw.
			string s = el.GetAttribute("fail");
			if (!Utils.IsNullOrEmpty(s))
			{
				m_failPercent = System.Int32.Parse(s);
			}
			s = el.GetAttribute("time");
			if (!Utils.IsNullOrEmpty(s))
			{
				m_totalTime = System.Int32.Parse(s);
			}
			m_fileToCopy = el.GetAttribute("fileToCopy");
		}
		#endregion

		#region Access

		internal bool ShouldFail()
		{
			Random rand = new Random();
			// Next(100) returns 0 to 99, so a percent of 25 fails on 25 of the 100 values.
			return rand.Next(100) < m_failPercent;
		}

		internal int WaitSeconds
		{
			get
			{
				return m_totalTime;
			}
		}

		internal string FileToCopy
		{
			get
			{
				return m_fileToCopy;
			}
		}
		#endregion
		#region Required implementation
		internal override void Cleanup(QueueItem item)
		{
		}
		#endregion
	}
}

using System;
using System.Xml;
using System.Threading;
using EtiVo.Lib;

namespace EtiVo.Service
{
	/// <summary>
	/// This is the base class for two different kinds of sources. One is based on the MFS
	/// FTP service. Each tivo supports a single connection. Although MFS will accept multiple
	/// connection, competing connection could crash the tivo, thus we only have one ftp connection per
	/// tivo. The second kind of source is a local folder, in which two connections are not a problem.
	/// Thus the local source inherits from this class and does not support this locking.
	/// </summary>
	internal abstract class BaseMfsFtpSource : InternalVideoSource
	{
		internal const string _TiVoAddress						= "host";
		internal const string _MfsFtpPort						= "port";
		internal const string KeySettings						= "MfsFtp_Key";
		internal const string DeletedFromSource					= "MfsFtp_DeletedFromSource";
		
		internal const string _ThrowOnFetch						= "throwOnFetch";
		internal const string _LimitFiles						= "limitFiles";

		internal const string _Passive							= "passive";

		internal const string _SkipTranscoding					= "skipTranscoding";
		internal const string _KeepSource						= "keepSource";
		
		internal const string ShowInfoXml						= "ShowInfoXml";

		private	string          m_tivoAddress					= "tivo";
		/// <summary>
		/// This is the default port, used when the configuration gives none.
		/// </summary>
		private	short           m_mfsFtpPort					= 3105;

		private bool			m_throwOnFetch					= false;
		/// <summary>
		/// int.MaxValue means no limit on the number of files unless the configuration sets one.
		/// </summary>
		private int				m_limitFiles					= int.MaxValue;

		private bool			m_passive						= false;

		private bool			m_skipTranscoding				= false;
		private bool			m_keepSource					= false;

		/// <summary>
		/// The lock is per source instance, so exclusivity holds per configured recorder, not
		/// process-wide.
		/// </summary>
		private object m_lock = new object();

		internal BaseMfsFtpSource() {}


		protected override void InitializeFromConfiguration(XmlElement el) {
			base.InitializeFromConfiguration(el);

			String attr;
			if (!Utils.IsNullOrEmpty(attr = el.GetAttribute(_TiVoAddress)))
				m_tivoAddress = attr;

			// Passive is on only when the text equals bool.ToString(), that is "True" exactly.
			// Values such as "true" or "yes" leave it off.
			if ((attr = el.GetAttribute(_Passive)) != null) {
				if (Utils.IsNullOrEmpty(attr))
					m_passive = false;
				else
					m_passive = (attr == true.ToString());
			}
			
			// Any non-empty value turns this on, including "false".
			if (!Utils.IsNullOrEmpty(el.GetAttribute(_ThrowOnFetch)))
				m_throwOnFetch = true;
			
			Utils.TryParse(el.GetAttribute(_LimitFiles), ref m_limitFiles);
			Utils.TryParse(el.GetAttribute(_MfsFtpPort), ref m_mfsFtpPort);
			Utils.TryParse(el.GetAttribute(_SkipTranscoding), ref m_skipTranscoding);
			Utils.TryParse(el.GetAttribute(_KeepSource), ref m_keepSource);
		}


		internal override string GenerateDefaultName() {
			return TiVoHost;
		}


		internal override bool KeepSourceVideo {
			get {
				return m_keepSource;
			}
		}


		internal override bool SkipTranscoding {
			get {
				return m_skipTranscoding;
			}
		}


		internal string TiVoHost {
			get {
				return m_tivoAddress;
			}
		}


		internal bool Passive {
			get {
				return m_passive;
			}
		}


		internal short MfsFtpPort {
			get {
				return m_mfsFtpPort;
			}
		}

		/// <summary>
		/// Returns a lock wrapper for a using block so that only one connection per recorder is
		/// open at a time. All callers share the same per-instance lock object.
		/// </summary>
		internal MfsFtpAutoLock CreateLockForUsing() {
			return new MfsFtpAutoLock(m_lock);
		}

		/// <summary>
		/// Does not block. Call Exit only after this returns true, because Monitor.Exit on an
		/// unowned lock throws.
		/// </summary>
		internal bool TryEnter() {
			return Monitor.TryEnter(m_lock);
		}

		internal void Exit() {
			Monitor.Exit(m_lock);
		}

		internal bool ThrowOnFetch {
			get {
				return m_throwOnFetch;
			}
		}

		internal int LimitFiles {
			get {
				return m_limitFiles;
			}
		}
	}
}

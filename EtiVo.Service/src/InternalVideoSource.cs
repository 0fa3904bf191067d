using System;
using EtiVo.Service.Addin;
using EtiVo.Lib;
using System.IO;
using System.Collections;
using System.Threading;

namespace EtiVo.Service {
  /// <summary>
  /// Base class for all functionality to fetch videos from pb.
  /// </summary>
  internal abstract class InternalVideoSource : VideoSource {

	private Hashtable m_hash = new Hashtable();
	private DateTime m_lastSuccessfulFetch = DateTime.MinValue;
	private readonly TimeSpan m_span = new TimeSpan(0, 30, 0);
	private SourceStatus m_status = SourceStatus.Paused;
	private string m_progress = "Progress unknown";
	private bool m_active = false;

	/// <summary>
	/// Our logging object.
	/// </summary>
	protected Logger m_logger = new Logger(LogMod.FtpFetcher);

	private object m_lockForRemove = new object();

	#region Constructors
	/// <summary>
	/// Constructor.
	/// </summary>
	internal InternalVideoSource() {
	}
	#endregion

	#region Overrides

	protected override void InitializeFromConfiguration(System.Xml.XmlElement el) {
	  base.InitializeFromConfiguration(el);

	  // Determine if our temp directory has any possible cached files (shouldnt be). This would only happen if the server crashed.... gah we all know how that goes.
	  string[] files = Directory.GetFiles(Path.GetTempPath(), "*" + GetTempUniqueExtension());

	  if (files.Length > 0) {
		// Found our cached files. Delete them.
		m_logger.Log(LogType.Info, "Found {0} cached files belonging to the VideoSource {1}. Queuing them for deletion.", files.Length, this.Name);
		ThreadPool.QueueUserWorkItem(new WaitCallback(DeleteFilesJob), files);
	  }
	}

	private void DeleteFilesJob(object o) {
	  string[] files = (string[])o;

	  foreach (string file in files) {
		// Delete it.
		m_logger.Log(LogType.Info, "Deleting {0} from temp directory.", Path.GetFileName(file));
		try {
		  File.Delete(file);
		} catch { }
	  }
	}

	#endregion

	internal string GetTempUniqueExtension() {

	  // Our extension in the temporary directory that identifies our source.
	  string uniqueExtension = "." + Path.GetFileNameWithoutExtension(Config.EtiVoServerDirectory);
	  uniqueExtension += "." + this.Name;

	  return uniqueExtension;
	}

	internal string GetTempFileName() {
	  Guid g = Guid.NewGuid();
	  string fileName = Path.Combine(Path.GetTempPath(), g.ToString() + GetTempUniqueExtension());
	  return fileName;
	}


	internal override SourceStatus Status {
	  get {
		return m_status;
	  }
	}

	/// <summary>
	/// Resets this source's list. This specifically sets the source's
	/// last successful fetch to the minimum, ensuring a re-fetch of the
	/// source list.
	/// </summary>
	internal override void ResetList() {
	  this.LastSuccessfulList = DateTime.MinValue;
	}

	internal override string Progress {
	  get {
		return m_progress;
	  }
	}

	internal void SetStatus(SourceStatus status) {
	  m_status = status;
	}

	internal void SetProgress(string progress) {
	  m_progress = progress;
	}

	internal bool ShouldFetchList {
	  get {
		// The list is refetched once 30 minutes have passed since the last success. A reset to
		// MinValue forces a refetch.
		return (DateTime.Now - this.LastSuccessfulList) > TimeBetweenRefresh;
	  }
	}

	internal void SetSuccessfulFetch() {
	  this.LastSuccessfulList = DateTime.Now;
	}

	internal void SetThreadActive(bool active) {
	  m_active = active;
	}


	internal Hashtable CurrentShowHash {
	  get {
		return m_hash;
	  }
	  set {
		m_hash = value;
	  }
	}

	internal DateTime LastSuccessfulList {
	  get {
		return m_lastSuccessfulFetch;
	  }
	  set {
		m_lastSuccessfulFetch = value;
	  }
	}

	internal TimeSpan TimeBetweenRefresh {
	  get {
		return m_span;
	  }
	}

	internal bool IsThreadActive {
	  get {
		return m_active;
	  }
	}

	internal override void Cleanup(QueueItem item) {

	  string sourceVideoFile = item.ShowInfo.ReadRuntimeSetting("OriginalVideoFile");
	  // The original recording is deleted only when TY files are not kept and the source
	  // transcodes.
	  if (!Config.KeepTYFiles && !this.SkipTranscoding) {
		File.Delete(sourceVideoFile);
	  }
	}
  }
}

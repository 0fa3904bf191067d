using System;
using EtiVo.Lib;

namespace EtiVo.Service.Addin {
  /// <summary>
  /// Base class for functionality to fetch videos, both from pb and from our PC.
  /// </summary>
  public abstract class VideoSource {

	private QueueManager m_manager;
	private PendingQueue m_pendingQueue;


	/// <summary>
	/// Base class constructor. Should only be called by an inherited class.
	/// </summary>
	internal VideoSource() {
	  m_pendingQueue = new PendingQueue(this);
	}

	internal QueueManager QueueManager {
	  get {
		return m_manager;
	  }
	}
	/// <summary>
	/// This must run before Fetch, because Fetch uses QueueManager for enqueueing and stats.
	/// </summary>
	internal void SetQueueManager(QueueManager manager) {
	  m_manager = manager;
	  m_pendingQueue.Init(manager);
	  m_pendingQueue.Start();
	}

	private string m_name = string.Empty;
	/// <summary>
	/// The name of the source. This is how it's known to the user.
	/// </summary>
	internal string Name {
	  get {
		return m_name;
	  }
	}

	internal PendingQueue PendingQueue {
	  get {
		return m_pendingQueue;
	  }
	}

	/// <summary>
	/// The type name of this source. This is the basic class name. (Not the name.)
	/// </summary>
	internal virtual string TypeName {
	  get {
		return this.GetType().Name;
	  }
	}

	/// <summary>
	/// Whether or not the video fetcher should keep the source videos around. 
	/// </summary>
	internal virtual bool KeepSourceVideo {
	  get {
		if (this.SkipTranscoding) {
		  return true;
		}

		return false;
	  }
	}

	/// <summary>
	/// Whether the Video Fetcher should perform any transcoding at all, or just perform the post functions.
	/// </summary>
	internal virtual bool SkipTranscoding {
	  get {
		return false;
	  }
	}

	/// <summary>
	/// Whether or not this video source can fetch new videos.
	/// </summary>
	internal virtual bool CanFetch {
	  get {
		return !InFetch;
	  }
	}

	/// <summary>
	/// Whether or not this video source supports having items enqueued on its pending queue.
	/// </summary>
	internal virtual bool CanEnqueueOnPending {
	  get {
		return !InFetch;
	  }
	}

	/// <summary>
	/// The reason why a new video could not be fetched (if any).
	/// </summary>
	internal virtual string FailureReason {
	  get {
		return string.Empty;
	  }
	}


	/// <summary>
	/// Human readble string describing the progress of the fetch.
	/// </summary>
	internal virtual string Progress {
	  get {
		return string.Empty;
	  }
	}

	private bool m_inFetch = false;
	internal virtual bool InFetch {
	  get {
		return m_inFetch;
	  }
	  set {
		m_inFetch = value;
	  }
	}

	/// <summary>
	/// The status of the source. What it's currently doing.
	/// </summary>
	internal virtual SourceStatus Status {
	  get {
		return SourceStatus.None;
	  }
	}

	/// <summary>
	/// Fetches the video itself. This is done asynchronously, we should go through the VideoFetcher to
	/// queue up on the main thread our video fetch.
	/// </summary>
	/// <param name="item"></param>
	internal virtual void Fetch(QueueItem item) {
	  try {
		this.InFetch = true;
		bool downloaded = false;

		try {
		  downloaded = item.Fetch();
		} catch (Exception e) {
		  item.SetFailure(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Could not run fetcher. Error: {0}", e.Message));
		}

		if (downloaded) {
		  // put it in the fetched queue.
		  string skipEncoding = item.ShowInfo.ReadRuntimeSetting("SkipEncoding");
		  bool skipWme = item.Source.SkipTranscoding;

		  if (!Utils.IsNullOrEmpty(skipEncoding)) {
			// A SkipEncoding runtime setting, matched case-insensitively, overrides the source's
			// default. Any value other than "true" forces transcoding.
			skipWme = (string.Compare(skipEncoding, bool.TrueString,	true) == 0);
		  }

		  if (!skipWme) {
			// Transcoded items go to the fetched queue. Untranscoded items go straight to preview
			// generation.
			this.QueueManager.FetchedQueue.Enqueue(item);
		  } else {
			this.QueueManager.PreviewGeneratorQueue.Enqueue(item);
		  }
		}

		// Stats are recorded even when the download failed.
		this.QueueManager.AddFetchedStat(item.FetchSize, item.FetchTime);

	  } finally {
		// InFetch is cleared in finally so CanFetch becomes true again even after an exception.
		this.InFetch = false;
	  }
	}

	internal virtual string GenerateDefaultName() {
	  return Guid.NewGuid().ToString();
	}

	internal void Initialize(System.Xml.XmlElement el) {
	  this.InitializeFromConfiguration(el);
	  // Configuration runs before the name is read, so InitializeFromConfiguration sees an empty
	  // Name.
	  m_name = el.GetAttribute("name");

	  if (Utils.IsNullOrEmpty(m_name)) {
		m_name = this.GenerateDefaultName();
	  }
	}

	protected virtual void InitializeFromConfiguration(System.Xml.XmlElement el) {
	}

	protected internal virtual bool IsValid(EtiVo.Service.QueueItem item) {
	  return true;
	}

	/// <summary>
	/// Deletes the item.
	/// </summary>
	/// <param name="item"></param>
	internal abstract void Cleanup(QueueItem item);

	/// <summary>
	/// Creates the proper list fetcher.
	/// </summary>
	/// <returns></returns>
	internal abstract ListFetcher CreateListFetcher();

	/// <summary>
	/// Creates the object that will second level fetch videos.
	/// </summary>
	/// <returns></returns>
	internal abstract Fetcher CreateFetcher();

	/// <summary>
	/// Resets this source's list. This completely refetches the source's
	/// videos.
	/// </summary>
	internal abstract void ResetList();
  }
}

namespace EtiVo.Service
{
	using System;
	using System.IO;
	using System.Collections;

	/// <summary>
	/// This class manages EtiVos queues and makes sure everything works 
	/// as designed.
	/// </summary>
	internal class QueueManager
	{
		/// <summary>
		/// Sizes m_queues and must match the number of QueueID members, because each member's
		/// integer value is used as an array index.
		/// </summary>
		private const int QueueSize = 4; // number of queues, except the encoder queue.

		private EtiVoServiceSurrogate m_service;

		private Object m_lock = new Object();

		/// <summary>
		/// Stays null in encoder bridge mode, so the queue properties, GetQueue and
		/// RemoveItemFromQueues must not be used in that mode.
		/// </summary>
		private Queue[] m_queues;
		private EncodingQueue[] m_encodingQueues;

		private VideoSourceCollection m_videoSourceCollection;

		/// <summary>
		/// Maps signature to item, and a signature may appear only once. It also serves as the lock
		/// object for itself and for m_processedItems.
		/// </summary>
		private Hashtable m_hashItems = new Hashtable();
		private ArrayList m_processedItems = new ArrayList();

		private AutoTiVoList m_autoTiVoList;

		// The AutoTiVo timer: reads the sources' lists again on this period.
		private static readonly TimeSpan ListReloadPeriod = TimeSpan.FromMinutes(30);
		private System.Threading.Timer m_listReloadTimer;

		// Stats
		DateTime m_bootTime = DateTime.Now;
		int m_successfulOperations = 0;
		int m_failedOperations = 0;
		long m_fetchedData = 0;
		TimeSpan m_fetchedTime = TimeSpan.Zero;

		private Logger m_logger = new Logger(LogMod.General);

		private bool m_queueManagerReady = false;

		// whenever EtiVo needs to give user the feedback of what it's currently doing,
		// this value goes from -1 to 1 (0.5 is 50%).
		private double m_initComplete = -1; 
		// when the service fails to initialize, error goes here
		private string m_initError = String.Empty; 

		// DELETE LIST
		private DeletionList m_deleteList = new DeletionList();
		// BAN LIST
		private BanList m_banList = new BanList();

		/// <summary>
		/// The order of these members fixes each queue's slot in m_queues.
		/// </summary>
		internal enum QueueID
		{
			Fetched,
			PreviewGenerator,
			Ready,
			Notification,
		}

        internal QueueManager(EtiVoServiceSurrogate service)
		{
			m_service = service;
			m_autoTiVoList = new AutoTiVoList(this);
		}

		private void InitializeVideoSources()
		{
			m_videoSourceCollection = Config.CreateVideoSources();
			foreach(Addin.VideoSource source in m_videoSourceCollection)
			{
                if (source != null)
                    source.SetQueueManager(this);
			}
		}

        internal EtiVoServiceSurrogate EtiVoService
        {
            get { return m_service; }
        }

		/// <summary>
		/// starts processing queues.
		/// </summary>
		internal void Start()
		{
			// In encoder bridge mode nothing is built and the manager is marked ready at once, so
			// m_queues, m_encodingQueues and the video sources stay null.
			if (!Config.EncoderBridgeMode)
			{
				m_queues = new Queue[QueueSize];

				m_queues[(int)QueueID.Fetched] = new FetchedQueue();
				m_queues[(int)QueueID.PreviewGenerator] = new PreviewGeneratorQueue();
				m_queues[(int)QueueID.Ready] = new ReadyQueue();
				m_queues[(int)QueueID.Notification] = new NotificationQueue();

				foreach (Queue queue in m_queues)
				{
					queue.Init(this);
				}

				RemoteEncoderInfo[] encoders = Config.RemoteEncodersInfo;
				// The index is advanced in finally so that, if Init throws, the next encoder
				// cannot overwrite the slot of the one that failed.
				int i = 0;
				m_encodingQueues = new EncodingQueue[encoders.Length];
				foreach (RemoteEncoderInfo info in encoders)
				{
                    EncodingQueue queue = new EncodingQueue();
					queue.RemoteEncoderInfo = info;
					m_encodingQueues[i] = queue;
					try
					{
						queue.Init(this);
					}
					finally
					{
						i++;
					}
				}

				InitializeVideoSources();

				m_deleteList.Init(this);
				m_banList.Initialize();

				m_autoTiVoList.Initialize();

				// moved from m_queues.Start() to its own method where it can wait
				Logger.Log("Spawning QueueManager initialization thread.");
				// Loading shows from disk runs on a pool thread so Start returns quickly. IsReady
				// stays false until that job reaches SetReady.
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(DeferredInitializationJob));
			}
			else
			{ // If the running as an encodeslave, set as if it were done with init already
				SetReady();
			}
		}

		/// <summary>
		/// This job was previously performed as a part of the Queue_Start method..
		/// It has now been pulled out so that the service can finish starting itself far faster.
		/// </summary>
		private void DeferredInitializationJob(object o)
		{
			// The priority is saved because pool threads are reused, and the finally block
			// restores it before the thread goes back to the pool.
			System.Threading.ThreadPriority currentPriority = System.Threading.Thread.CurrentThread.Priority;
			try
			{
				if (Config.IdleStartup)
				{
					System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.BelowNormal;
				}

				// read items available in disk
				ReadQueueItems();

				// Queues are started only after the disk items are loaded, so their first pass
				// already sees the reloaded shows.
				foreach (Queue queue in m_queues)
				{
					queue.Start();
				}

				foreach (EncodingQueue queue in m_encodingQueues)
				{
					queue.Start();
				}

				// Ready is set before addins are told that startup is complete. If anything above
				// throws, IsReady stays false and the error goes to InitErrorString.
				SetReady();
				m_listReloadTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ReloadListsJob), null, TimeSpan.Zero, ListReloadPeriod);

				// startup complete for addins
				foreach(AddinWrapper addinw in this.EtiVoService.AddinManager.AddinWrapperCollection)
				{
					Addin.IEtiVoAddin addin = addinw.Addin as Addin.IEtiVoAddin;
					if (addin != null) addin.StartupComplete();
				}
			}
			catch (Exception ex)
			{
				string msg = string.Format("Error while initializing EtiVo. Error is: {0}", ex.ToString());
				SetInitError(msg);
				EtiVoServiceSurrogate.SetStartupFailure(ex);
			}
			finally
			{
				System.Threading.Thread.CurrentThread.Priority = currentPriority;
			}
		}

		private void SetReady()
		{
			m_queueManagerReady = true;
		}

		private void SetInitError(string st)
		{
			m_initError = st;
		}

		internal VideoSourceCollection VideoSourceCollection
		{
			get { return m_videoSourceCollection; }
		}

		private void SetCompletePercent(double dbl)
		{
			m_initComplete = dbl;
		}

		#region public properties

		internal bool IsReady
		{
			get
			{ return m_queueManagerReady; }
		}

		/// <summary>
		/// it goes from -1 to 1
		/// </summary>
		internal double InitCompletePercent
		{
			get
			{ return m_initComplete; }
		}

		internal string InitErrorString
		{
			get
			{ return m_initError; }
		}

		#endregion

		/// <summary>
		/// reads all items currently available in the drive.
		/// Only done once now.
		/// </summary>
		internal void ReadQueueItems()
		{
			string errorDir = string.Empty;

			try
			{
				ArrayList badDirs = new ArrayList();
				int completeShows = 0;

				// count the amount of directories available in the drive
				int directories = 0;
				// The first loop only counts directories so that the second loop can report
				// progress against a known total.
				string[][] dirs = new string[Config.LocationInfo.Length][];

				int currentDir = 0;

				for (int i=0; i< Config.LocationInfo.Length; i++)
				{
					LocationInfo info = Config.LocationInfo[i];
					string dir = info.Dir;

					Logger.Log("Gathering available shows from directory {0}", dir);
					dirs[i] = Directory.GetDirectories(dir, "*.show");
					// A missing or unreadable location throws here. errorDir is still empty at
					// this point, so the outer catch rethrows the exception unchanged.
					directories += dirs[i].Length;
				}

				for (int i=0; i<Config.LocationInfo.Length; i++)
				{
					LocationInfo info = Config.LocationInfo[i];
					string dir = info.Dir;

					Logger.Log("Reading shows from directory {0}", dir);

					string[] dirList = dirs[i];

					foreach (string detectedDir in dirList)
					{
						errorDir = detectedDir;
						currentDir++;

						string show = Path.GetFileNameWithoutExtension(Path.GetFileName(detectedDir));

						QueueItem item = null;

						try
						{ // Avoid crashes and such comming from deduction of show names.
							// Any failure from here on marks just this directory as bad and
							// loading goes on with the next one.
							item = LoadQueueItem(info, show);

							#region Process ready items

							if (item == null)
								throw new InvalidOperationException("Could not figure out show from directory.");

							bool added = false;
							bool sourceValid = VideoSourceCollection.Contains(item.SourceName);

							// Shows that were fetched, or were encoded but still need previews,
							// are requeued only if their source is still configured. Successful
							// shows are kept whatever their source.
							if (item.Status == Lib.Status.Fetched && sourceValid)
							{
								FetchedQueue.Enqueue(item);
								added = true;
							}
							else if ((item.Status == Lib.Status.Encoded || item.Status == Lib.Status.GeneratingPreviews) && sourceValid)
							{
								PreviewGeneratorQueue.Enqueue(item);
								added = true;
							}
							else if (item.Status == Lib.Status.Success)
							{
								ReadyQueue.Enqueue(item);
								completeShows++;
							}
							else
							{
								// The signature that LoadQueueItem registered is removed before
								// throwing, so a show in an unknown state does not block a later
								// fetch of the same signature.
								m_hashItems.Remove(item.Signature);
								Logger.Log(LogType.Verbose, "Removing item from list. After removal, .ContainsKey returns:{0}", m_hashItems.ContainsKey(item.Signature));
								throw new InvalidOperationException("Item " + detectedDir + " was in an inconsistent state.");
							}

							#endregion

							#region Take care of lists

							if (item != null)
							{
								if (added)
									m_processedItems.Add(item);

								// A pending deletion is rebuilt from the show's own info.
								// DeleteItem accepts only items with Success or Failed status and
								// throws otherwise, which also routes the show to the bad path.
								if (item.ShowInfo != null && item.ShowInfo.DeleteMethod != DeleteMethod.None)
								{
									// add to the deletionlist if it applies
									DeleteItem(item.Signature, item.ShowInfo.DeleteMethod);
								}
							}

							#endregion

						}
						catch(Exception ex)
						{ // On an error, just hide the file somewhere so it doesn't crash in the future or something
							// log deduction exception
							if (ex is DuplicateShowException)
								Logger.Log(LogType.Warning, "Error processing {0}. Duplicate signature found. Ignoring show.", detectedDir);
							else
								Logger.Log(LogType.Warning, "Error processing {0}. Ignoring it. Error was: {1}", detectedDir, ex.ToString());

							string dirname = Path.GetDirectoryName(detectedDir);
							string filename = Path.GetFileNameWithoutExtension(detectedDir);
							// For example, "D:\rec\foo.show" becomes "D:\rec\foo.bad", with a
							// unique name ensured if that already exists.
							string badDirname = Path.Combine(dirname, filename) + ".bad";
							badDirname = Utils.EnsureUniqueDirName(badDirname);

							try
							{
								// rename to bad so that we can find it for analysis later
								Logger.Log(LogType.Warning, "Renaming {0} to {1} to mark it as bad.", detectedDir, badDirname);
								Directory.Move(detectedDir, badDirname);
								badDirs.Add(badDirname);
							}
							catch
							{
								// If the rename fails, the original path is still listed so it
								// appears in the problem report.
								badDirs.Add(detectedDir);
							}
						}

						// Progress runs from 0 to 1, with for example 3 of 12 directories giving
						// 0.25. This division is reached only when at least one directory exists,
						// so there is no division by zero.
						SetCompletePercent(((double) currentDir) / ((double) directories));
						errorDir = string.Empty;
					}
				}
				Logger.Log("Total complete shows found on drive(s): {0}", completeShows);

				// log file containing all bad directories
				if (badDirs.Count > 0)
				{
					Logger.Log("---------- Errors detected while loading shows. -------------------");
					Logger.Log("The following directories contain problematic shows:");
					foreach (string directory in badDirs)
					{
						Logger.Log(directory);
					}
					Logger.Log("---------- End of problematic shows -------------------------------");
				}

				System.GC.Collect();
				System.GC.Collect();
				System.GC.Collect();
				System.GC.Collect();
			}
			catch(Exception ex)
			{ // Show an error message (Invalid directory usually)
                // Errors raised while a particular directory was being handled are wrapped with
                // that path. Errors outside the per-directory loop are rethrown as they are.
                if (errorDir != string.Empty)
				{
					Logger.Log(LogType.Error, "Error found while processing {0}", errorDir);
					throw new InitializationErrorException("Error while processing directory: " + errorDir, ex);
				}
				else
				{
					Logger.Log(LogType.Error, "Got error while processing files. Error is:{0}", ex.ToString());
					throw;
				}
			}
		}

		/// <summary>
		/// Registers the loaded item by signature, and throws DuplicateShowException if the
		/// signature is already known, so the second copy on disk gets renamed to .bad.
		/// </summary>
		private QueueItem LoadQueueItem(LocationInfo info, string showName)
		{
			QueueItem item = QueueItem.LoadQueueItem(info, showName, this);
			if (item == null)
				return null;

			// HashTable doesn't allow repeated entries
			if (!m_hashItems.ContainsKey(item.Signature))
			{
				m_hashItems.Add(item.Signature, item);
			}
			else
			{
				throw new DuplicateShowException(String.Format("Found duplicate show: {0}", item.Signature));
			}

			return item;
		}

		/// <summary>
		/// if it is in the queue, returns it (unless it failed, then it can be resent). If not,
		/// it asks the server for it.
		/// </summary>
		/// <returns></returns>
		internal QueueItem GetUnencodedItem(string signature, Addin.VideoSource source)
		{
			QueueItem searchedItem = null;
			if (source == null)
			{
				// A null source falls back to the first configured source, which requires at least
				// one source.
				source = VideoSourceCollection[0];
			}

			// check if we already have it in the queue... failed are returned
			// so they can be retried.
			searchedItem = GetQueueItem(signature);
			if (searchedItem != null)
			{
				// An item already in the queue is returned only when it failed, so that it can be
				// retried. Items still in progress give null.
				if (searchedItem.Status != Lib.Status.Failed)
					return null;

				return searchedItem;
			}

			ArrayList items = QueryFileList(source);
			foreach (QueueItem item in items)
			{
				if (item.Signature == signature)
				{
					return item;
				}
			}

			return null;
		}


		/// <summary>
		/// returns null if item can't be found
		/// </summary>
		internal QueueItem GetQueueItem(string itemName, out bool exists)
		{
			exists = false;
			lock (m_hashItems)
			{
				QueueItem item = (QueueItem) m_hashItems[itemName];
				if (item != null)
					exists = true;
				return item;
			}
		}

        internal QueueItem GetQueueItem(string itemName)
        {
            bool ignored;
            return GetQueueItem(itemName, out ignored);
        }

		/// <summary>
		/// To be invoked by the UI... returns a FileList received from a given
		/// source server.
		/// </summary>
		internal ArrayList QueryFileList(Addin.VideoSource source)
		{
			ArrayList retArray = new ArrayList();

			// LoadShowList is different here, no encode bridge problems,
			// because this requires a fully functional service
			Addin.ListFetcher fetcher = source.CreateListFetcher();

			// The remote list is fetched before the lock is taken, so a slow source does not block
			// other users of m_hashItems.
			System.Collections.ICollection collection = fetcher.GetFileList();

			lock (m_hashItems)
			{
				Logger.VLog("Processing files fetched from {0}", source.Name);
				foreach (QueueItem item in collection)
				{
					if (source.IsValid(item))
					{
					
						// determine if it is already in the queue
						bool alreadyInQueue = m_hashItems.Contains(item.Signature);
						// An item counts as banned when its queued item has finished (Success) or
						// when either its signature or its full signature is on the ban list.
						bool banned = (alreadyInQueue && ((QueueItem)m_hashItems[item.Signature]).Status == Lib.Status.Success) || BanList.Contains(item.Signature) || BanList.Contains(item.FullSignature);

						// delete shows that are banned too if they are marked as temporarily deleted and 
						// are to be deleted after they have been encoded.
						if (banned && Config.DeleteShowsAfterEncode.Contains(item.ShowInfo.Title.ToUpper()))
						{ // delete item
							Logger.VLog("Item {0} is going to be deleted.", item.Signature);
							string remoteFilename = item.ShowInfo.ReadRuntimeSetting("RemoteTYFileName");
							DeleteShowParam param = new DeleteShowParam(this, remoteFilename, item.Source);
							System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(QueueItem.DeferredDeleteShow), param);
						} 
						else if (!alreadyInQueue)
						{
							item.Status = Lib.Status.NotInQueue;
							if (!BanList.Contains(item.Signature) && !BanList.Contains(item.FullSignature))
								retArray.Add(item);
						}
					}
				}
			}

			return retArray;
		}

		/// <summary>
		/// adds item to queue.
		/// </summary>
		internal void StartProcessing(QueueItem item)
		{
			lock (m_hashItems)
			{
				// A failed item is already registered, so it is only requeued. Any other item must
				// be new, or AlreadyQueuedException is thrown before anything is added.
				if (item.Status != Lib.Status.Failed)
				{
					if (m_hashItems.Contains(item.Signature))
						throw new AlreadyQueuedException();

					m_hashItems.Add(item.Signature, item);
					m_processedItems.Add(item);
				}

				item.Source.PendingQueue.Enqueue(item);
			}
		}

		/// <summary>
		/// returns an array of queue items whose processing hasn't ended.
		/// </summary>
		/// <returns></returns>
		internal QueueItem[] GetProcessingItems()
		{
			// Returns a snapshot taken under the lock, so callers can iterate while the list
			// changes.
			lock (m_hashItems)
			{
				// clone it
				QueueItem[] items = new QueueItem[m_processedItems.Count];
				m_processedItems.CopyTo(items);
				return items;
			}
		}

		#region Properties
		internal FetchedQueue FetchedQueue
		{
			get
			{ return (FetchedQueue) m_queues[(int)QueueID.Fetched]; }
		}

		internal ReadyQueue ReadyQueue
		{
			get
			{ return (ReadyQueue) m_queues[(int)QueueID.Ready]; }
		}

		internal NotificationQueue	NotificationQueue
		{
			get
			{ return (NotificationQueue) m_queues[(int)QueueID.Notification]; }
		}

		internal PreviewGeneratorQueue PreviewGeneratorQueue
		{
			get
			{ return (PreviewGeneratorQueue) m_queues[(int)QueueID.PreviewGenerator]; }
		}

		internal Queue GetQueue(QueueID id)
		{
			return m_queues[(int)id];
		}

		/// <summary>
		/// when a client requests complete set of logs, we need to restart
		/// counting in each serie, because we're gonna send one single log.
		/// </summary>
		internal void ResetListReloadTimer()
		{
			foreach (Addin.VideoSource addin in VideoSourceCollection)
			{
				addin.ResetList();
			}
			if (m_listReloadTimer != null)
				m_listReloadTimer.Change(TimeSpan.Zero, ListReloadPeriod);
		}

		/// <summary>
		/// The AutoTiVo timer's job: with autoTiVo on, every listed show that an active rule accepts
		/// (or that no rule decides, when all are queued by default) is queued with the rule's profile.
		/// </summary>
		private void ReloadListsJob(object state)
		{
			if (!Config.AutoTivo)
				return;

			foreach (Addin.VideoSource source in VideoSourceCollection)
			{
				try
				{
					foreach (QueueItem item in QueryFileList(source))
					{
						AutoTiVoItem rule;
						if (!AutoTiVoList.Fits(item, out rule))
							continue;
						if (rule != null)
							item.WmeFileToUse = rule.WmeFileToUse.FileName;
						Logger.Log("AutoTiVo is queuing {0}.", item.Signature);
						StartProcessing(item);
					}
				}
				catch (Exception e)
				{
					Logger.Log(LogType.Warning, "AutoTiVo could not queue the shows of {0}: {1}", source.Name, e.Message);
				}
			}
		}

		internal void IncreaseSuccessful()
		{
			System.Threading.Interlocked.Increment(ref m_successfulOperations);
		}

		internal void IncreaseFailed()
		{
			System.Threading.Interlocked.Increment(ref m_failedOperations);
		}

		/// <summary>
		/// The two adds are made under a lock, so concurrent callers lose no update.
		/// </summary>
		internal void AddFetchedStat(long size, TimeSpan span)
		{
			lock (this)
			{
				m_fetchedData += size;
				m_fetchedTime += span;
			}
		}

		internal TimeSpan UpTime
		{
			get
			{
				return DateTime.Now - m_bootTime;
			}
		}

		internal int SuccessfulEncodings
		{
			get
			{
				return m_successfulOperations;
			}
		}

		internal int FailedEncodings
		{
			get
			{
				return m_failedOperations;
			}
		}

		internal long FetchedData
		{
			get
			{
				return m_fetchedData;
			}
		}

		internal TimeSpan FetchedTime
		{
			get
			{
				return m_fetchedTime;
			}
		}

		internal BanList BanList
		{
			get
			{
				return m_banList;
			}
		}

		internal long BytesPerSecond
		{
			get
			{
				// Whole seconds are used, so anything under one second of fetch time reports 0.
				// For example, 10,000,000 bytes over 4.9 s gives 10,000,000 / 4 = 2,500,000.
				if ((long) FetchedTime.TotalSeconds == 0)
					return 0;

				return FetchedData / ((long) FetchedTime.TotalSeconds);
			}
		}

		internal AutoTiVoList AutoTiVoList
		{
			get { return m_autoTiVoList; }
		}

		#endregion

		/// <summary>
		/// returns a remote encoding server if free, null if unavailable
		/// </summary>
		internal EncodingQueue GetFreeEncoder()
		{
			// Encoders are tried in configuration order. Use() both checks that an encoder is free
			// and claims it, so a returned queue is already reserved.
			foreach (EncodingQueue queue in m_encodingQueues)
			{ // go in order, so second renderer isn't used unless first one is full.
				bool result = queue.Use();
				if (result)
					return queue;
			}
			return null;
		}

		internal EncodingQueue[] EncodingQueues
		{
			get
			{ return m_encodingQueues; }
		}

		/// <summary>
		/// gets a main directory where EtiVo should operate. If a single dir is specified it returns it, but
		/// if more than one dir is available, it'll pick the one most free.
		/// </summary>
		/// <returns></returns>
		internal static LocationInfo GetViableWorkDirectory()
		{
			LocationInfo[] dirs = Config.LocationInfo;
			// With a single location it is returned even when it lacks free space.
			if (dirs.Length == 1)
			{
				return dirs[0]; // one way, and one way only
			}
			else
			{
				// get the one with most space free
				long space = 0;
				LocationInfo retDir = null;
				foreach (LocationInfo info in dirs)
				{
					if (info.EnoughFree())
					{
						string dir = info.Dir;
						// A trailing backslash is added because the free-space query is given a
						// directory root.
						if (!dir.EndsWith(@"\"))
							dir += @"\";
						long freeSpace = OS.GetDiskFreeSpace(dir);
						if (freeSpace > space)
						{
							space = freeSpace;
							retDir = info;
						}
					}
				}
                // When no location reports enough free space, one is picked at random so callers
                // never receive null.
                if (retDir == null)
				{ // Random defalt to avoid those stupid "Object Not Set To An Instance" bugs people sometimes get
					Random rand = new Random();
					retDir = dirs[rand.Next(0, dirs.Length)];
				}
				return retDir;
			}
		}

		internal static LocationInfo GetLocationInfoForDirectory(string directory)
		{
			LocationInfo[] dirs = Config.LocationInfo;

			foreach (LocationInfo info in dirs)
			{
				if (info.Dir == directory)
					return info;
			}

			return null;
		}

		private Logger Logger
		{
			get { return m_logger; }
		}

		#region Auto Deletion

		/// <summary>
		/// this method makes sure the given item is not anywhere in the queues so it can safely
		/// be deleted afterwards.
		/// </summary>
		/// <param name="item"></param>
		internal void RemoveItemFromSystem(QueueItem item)
		{

			// Resets the show info before removing the item from the lookup tables and queues.
			item.ShowInfo.Reset();

			// remove from QueueHashItems
			lock (m_hashItems)
			{
				if (m_hashItems.Contains(item.Signature))
					m_hashItems.Remove(item.Signature);
				// and from QueueManager.m_processedItems
				if (m_processedItems.Contains(item))
					m_processedItems.Remove(item);
			}

			// and from all the available queues..
			RemoveItemFromQueues(item);
		}

		internal void RemoveItemFromQueues(QueueItem item)
		{
			foreach (Queue queue in m_queues)
			{
				queue.TryDequeue(item);
			}

			foreach (Queue encoder in this.EncodingQueues)
			{
				encoder.TryDequeue(item);
			}
		}

		#endregion

		internal bool DeleteItem(string showName, DeleteMethod method)
		{
			QueueItem item = null;

			lock (m_hashItems)
			{
				if (m_hashItems.Contains(showName))
				{
					item = (QueueItem) m_hashItems[showName];
					// Only finished items (Success or Failed) can be deleted. Anything still in
					// progress is treated as not in the queue, so the ItemNotInQueueException
					// below is thrown.
					if (item.Status != Lib.Status.Success && item.Status != Lib.Status.Failed)
						item = null; // avoid deleting it twice
				}
			}

			if (item == null)
				// shouldn't happen since DeleteItem is not meant to be requested by
				// the TiVo
				throw new ItemNotInQueueException("ReadyShows", showName);

			// ban the show... forever
			if (method == DeleteMethod.Permanent || method == DeleteMethod.Specific)
			{
				try
				{
					BanList.AddItem(item, method);
				}
				catch(InvalidOperationException)
				{ // was already banned
				}
			}

			// add it to the deletion list
			item.ShowInfo.DeleteMethod = method;
			bool retVal = m_deleteList.Enqueue(item);
			return retVal;
		}

		/// <summary>
		/// Bans an item from being browsed / fetched on the OpenTVs. Meant to stop schedules directs
		/// shows when they can't be stopped.
		/// </summary>
		/// <param name="item">The QueueItem to put to the banlist</param>
		/// <param name="method">DeletionMode.Permanent or DeletionMode.Specific</param>
		internal void BanItem(QueueItem item, DeleteMethod method)
		{
			try
			{
				BanList.AddItem(item, method);
			}
			catch(InvalidOperationException)
			{ // was already banned
			}
		}


		/// <summary>
		/// Callers must hold the m_hashItems lock. The input is copied first because
		/// RemoveItemFromSystem changes the very collections being iterated.
		/// </summary>
		private void UnsafeClearFailed(ICollection coll)
		{
			// Clone for a little thread-safety
			ArrayList collection = new ArrayList(coll);
			foreach (QueueItem item in collection)
			{
				if (item.Status == Lib.Status.Failed)
				{
					RemoveItemFromSystem(item);
				}
			}
		}

		internal void ClearFailed()
		{

			lock (m_hashItems)
			{
				// clear items in m_hashItems...
				UnsafeClearFailed(m_hashItems.Values);
				UnsafeClearFailed(m_processedItems);
			}
		}
	}
}

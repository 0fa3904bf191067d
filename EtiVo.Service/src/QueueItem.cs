/*
 * Tracks one show through download and processing, keeping its state as runtime settings in the
 * show's ShowInfo so that a restart can rebuild it from a "<name>.show" folder through
 * LoadQueueItem and InitFromDisk, which rolls interrupted stages back. The status setters move the
 * item between Pending, Fetching, Fetched, Encoding, Encoded, GeneratingPreviews, Success and
 * Failed under m_lock, each one accepting only certain prior states, and each change clears
 * progress and ExtraInfo. Fetch prepares a unique folder and drives the source's fetcher, Cleanup
 * finishes with success and may queue deletion of the remote copy on the thread pool, and
 * TryDelete removes a finished folder. Output writes the state as XML, and the nested Comparer
 * sorts items by date, title or episode.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using System.Text;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Globalization;

using EtiVo.Lib;
using EtiVo.Service.Addin;
using EtiVo.Interop;

namespace EtiVo.Service
{
    /// <summary>
    /// an available item in the queue to download.
    /// </summary>
    public class QueueItem
    {
        #region Private members
        internal const string QueueItemFileName = "QueueItemInfo3.Xml";
        /// <summary>
        /// Name of the show description file that LoadQueueItem looks for inside each
        /// "&lt;name&gt;.show" folder to decide whether the folder holds a valid item.
        /// </summary>
        internal const string ShowInfoXml = "EtiVoInfo.Xml";
        /// <summary>
        /// Marker written into a video's encoding-settings attribute when no setting could be
        /// inferred, so a later RegenerateMetaData call treats the attribute as absent and tries
        /// again.
        /// </summary>
        private const string UnknownEncodingSetting = "Unknown";
        private Logger m_logger;
        /// <summary>
        /// Progress as a fraction from 0 to 1, with -1 meaning no progress is known; Output writes
        /// it only while it lies in that range.
        /// </summary>
        private double m_percentComplete = -1;
        /// <summary>
        /// Guards status transitions and Output so that a check of the current status and the
        /// change that follows happen together.
        /// </summary>
        private Object m_lock = new Object();

        /// <summary>
        /// MinValue means the item has not yet been enqueued; SetEnqueueTime only fills it while it
        /// still holds that value.
        /// </summary>
        private DateTime m_pendingTime = DateTime.MinValue;
        private DateTime m_lastStatusChange = DateTime.MinValue;
        /// <summary>
        /// Set only by a successful Fetch and kept only in memory, so an item reloaded from disk
        /// reports zero here and in m_fetchSize.
        /// </summary>
        private TimeSpan m_fetchTime = TimeSpan.Zero;
        private long m_fetchSize = 0;
        private Queue m_queue = null;     


        private string m_extraInfo = string.Empty;
        private ShowInfo m_showInfo = null;
        private LocationInfo m_locationInfo = null;
        /// <summary>
        /// Folder name of the show relative to LocationInfo.Dir; it ends in ".show" and
        /// FullDirectory joins the two.
        /// </summary>
        private string m_showSubDirectory = string.Empty;
        private QueueManager m_queueManager = null;
        private ShowSignature m_showSignature = null;
        private string m_subDirectory = string.Empty;
        /// <summary>
        /// The running operation that Abort can stop; null while nothing abortable is running.
        /// </summary>
        private IAbortable m_abortable = null;
        #endregion

        internal QueueItem(QueueManager manager)
        {
            m_logger = new Logger(LogMod.QueueItem);
            m_lock = new Object();
            m_queueManager = manager;
        }

        /// <summary>
        /// ShowInfo is assigned before Source because the Source setter stores the source name as a
        /// runtime setting in ShowInfo.
        /// </summary>
        internal QueueItem(ShowInfo showInfo, VideoSource source)
            : this(source.QueueManager)
        {
            this.ShowInfo = showInfo;
            this.Source = source;
        }

        /// <summary>
        /// Rebuilds an item from the folder dirName + ".show" under locationInfo.Dir, returning
        /// null when the folder has no usable show description or when InitFromDisk rejects the
        /// saved status. For dirName "Foo" the description looked for is "Foo.show\EtiVoInfo.Xml"
        /// under that directory.
        /// </summary>
        static internal QueueItem LoadQueueItem(LocationInfo locationInfo, string dirName, QueueManager manager)
        {
            string workDir = locationInfo.Dir;
            string showSubdir = Path.Combine(workDir, dirName) + ".show";

            string showXml = Path.Combine(showSubdir, ShowInfoXml);
            QueueItem item = null;
            bool hasShowXml = File.Exists(showXml);

            // An older folder with only ShowInfo.xml is converted in place into the current
            // description file before loading.
            if (!hasShowXml)
            {
                string showInfo = Path.Combine(showSubdir, "ShowInfo.xml");
                if (File.Exists(showInfo))
                {
                    LoggerService.Log(LogType.Info, LogMod.QueueItem, "Found ShowInfo.xml but not EtiVo.xml. Starting to generate EtiVo.xml...");
                    try
                    {
                        ShowInfo newInfo = new ShowInfo();
                        MfsFtpShowInfoReader.CreateShowInfo(showInfo, newInfo);

                        newInfo.SaveAs(showXml);
                        // hasShowXml is refreshed from the disk, so any exception in the
                        // conversion is ignored and leaves the folder treated as invalid.
                        hasShowXml = File.Exists(showXml);                        
                    }
                    catch{}
                    
                }
            }

            if (hasShowXml)
            {
                item = new QueueItem(manager);

                // The ShowInfo is built from the folder name and extended info is read before it
                // is assigned, because the ShowInfo setter picks the signature from its title.
                ShowInfo showInfo = new ShowInfo(locationInfo, Path.GetFileName(showSubdir));
                showInfo.ReadExtendedInfo();

                item.LocationInfo = locationInfo;
                item.SubDirectory = dirName + ".show";
                item.ShowInfo = showInfo;
                // A saved Failed status makes InitFromDisk return false, so failed folders are not
                // loaded back into the queue.
                if (!item.InitFromDisk())
                    return null;
            }
            else
            {
                LoggerService.Log(LogType.Info, LogMod.QueueItem, "Could not find ShowInfo.xml or EtiVo.xml. Directory is invalid.");
            }
                        
            return item;
        }

        /// <summary>
        /// Returns the text between the next "{" at or after currPlace and the following "}",
        /// moving currPlace to that "}". For "a{b}c{d}" and currPlace 0 it returns "b" and sets
        /// currPlace to 3; the next call returns "d". When no brace pair is found it returns "No
        /// Info" and leaves currPlace unchanged.
        /// </summary>
        private static string NextFilePart(string fileName, ref int currPlace)
        {
            int index = currPlace;
            String retVal;

            // find the first point
            index = fileName.IndexOf("{", index);
            if (index == -1)
                return "No Info";

            // now find the first end
            int prevplace = fileName.IndexOf("}", index);
            if (prevplace == -1)
                return "No Info";

            currPlace = prevplace;
            // find the first end
            retVal = fileName.Substring(index + 1, prevplace - index - 1);

            return retVal;
        }

        /// <summary>
        /// Returns false only for a saved Failed status; every other status is kept or rolled back,
        /// and the item is accepted.
        /// </summary>
        internal bool InitFromDisk()
        {
            bool isValid = true;

            // :KLUDGE:
            // if the previous EtiVo process 
            // was shut down mid operation
            // we have to forward-roll the status
            // of the file such that we can know
            // what has completed successfully.
            // :END-KLUDGE:

            if (Status != EtiVo.Lib.Status.Success)
            {
                Logger.Log("Found partial file with status {0}: {1}", Status, Signature);
                // Status is written straight through the property here rather than through
                // InternalSetStatus, so only the stored status changes.
                if (Status == EtiVo.Lib.Status.Fetching)
                {
                    // if downloading was in progress, set it back to pending, since the download was cancelled.
                    // if it was actually downloaded successfully, we would now be in a download status of downloaded.
                    Status = EtiVo.Lib.Status.Pending;
                    Logger.Log("\tFile was mid-fetch. Rolling back to Pending.");
                }
                else if (Status == EtiVo.Lib.Status.Encoding || Status == EtiVo.Lib.Status.Fetched)
                {                    
                    // Whether encoding can be retried depends only on whether the fetched file
                    // named by the OriginalVideoFile setting is still on disk.
                    string origVideoFile = ShowInfo.ReadRuntimeSetting("OriginalVideoFile");
                    if (File.Exists(origVideoFile))
                    {
                        // Encoding was in progress, but the video does exist for a rerun of encoding.
                        // Note that the fact that the date component of the video was changed this round
                        // is okay, because represents the day it was fetched, not the current day which is normal behavior
                        // anyway. Therefore, during the encoding round, it would have also changed anyway, if the roll
                        // happened on a new day.
                        Logger.Log("\tFile was mid-encoding. Fetched file exist. Rolling back to Fetched.");
                        Status = EtiVo.Lib.Status.Fetched;
                    }
                    else
                    {
                        Logger.Log("\tFile was mid-encoding. Fetched files do not exist. Rolling back to Pending.");
                        Status = EtiVo.Lib.Status.Pending;
                    }
                }
                else if (Status == EtiVo.Lib.Status.Failed)
                {
                    isValid = false;
                }

                // Statuses other than the ones handled above, such as Pending or Encoded, are kept
                // as they are, but still get a fresh change time.
                m_lastStatusChange = DateTime.Now;
            }

            return isValid;
        }

        #region Properties

        /// <summary>
        /// Requires ShowInfo to have been assigned, since its setter is what chooses
        /// m_showSignature.
        /// </summary>
        internal string Signature
        {
            get
            {
                return m_showSignature.GetSignatureForItem(this, false);
            }
        }

        internal string FullSignature
        {
            get
            {
                return ShowSignature.FullSignature.GetSignatureForItem(this, false);
            }
        }

        /// <summary>
        /// Same signature built with the flag set to true; PrepareDirecotry uses this form to name
        /// the show's folder.
        /// </summary>
        internal string SafeSignature
        {
            get
            {
                return m_showSignature.GetSignatureForItem(this, true);
            }
        }

        internal string SubDirectory
        {
            get
            {
                return m_subDirectory;
            }
            set
            {
                m_subDirectory = value;
            }
        }

        internal string FullDirectory
        {
            get
            {
                // Requires LocationInfo to be set, which PrepareDirecotry or LoadQueueItem does.
                return Path.Combine(LocationInfo.Dir, SubDirectory);
            }
        }

        // Given a subpath for this directory, return the full path to it.
        internal string MakeLocalFileName(string fileName)
        {
            // if the file name is too long, truncate it.
            fileName = Utils.CutFileNameLength(fileName, Utils.MaxShowFileNameLength);

            // Only the file name is shortened, not the directory part it is joined to.
            return Path.Combine(FullDirectory, fileName);
        }        

         /// <summary>
         /// Persisted in ShowInfo, so it survives restarts. A missing or empty setting reads as
         /// Success, which makes a folder without a saved status count as finished; with no
         /// ShowInfo the getter returns an empty string and the setter does nothing.
         /// </summary>
         internal string Status
        {
            get
            {
                if (ShowInfo == null)
                    return string.Empty;

                string str = ShowInfo.ReadRuntimeSetting("Status");
                if (Utils.IsNullOrEmpty(str))
                    str = EtiVo.Lib.Status.Success;
                return str;
            }
            set
            {
                if (ShowInfo == null)
                    return;

                ShowInfo.WriteRuntimeSetting("Status", value);
            }
        }

        #endregion
        #region XML input/output
        /// <summary>
        /// Writes one ShowQueueItem element under the lock, so a status change cannot happen
        /// partway through the element.
        /// </summary>
        internal void Output (XmlWriter writer)
        {
            lock(m_lock)
            {
                writer.WriteStartElement("ShowQueueItem");
                writer.WriteElementString("ShowName", Signature);
                writer.WriteElementString("Status", this.Status);
                // The raw fraction is checked and the scaled value written, so 0.456 appears as 45
                // and the -1 placeholder is left out.
                if (m_percentComplete >= 0 && m_percentComplete <= 1.0)
                    writer.WriteElementString("PercentComplete", PercentComplete.ToString(CultureInfo.InvariantCulture));
                if (Status == Lib.Status.Failed)
                    writer.WriteElementString("FailReason", this.FailureReason);
                if (m_extraInfo != string.Empty)
                    writer.WriteElementString("ExtraInfo", this.ExtraInfo);
                // Times use the invariant full date/time pattern, so the text does not depend on
                // the service's culture; an item never enqueued shows DateTime.MinValue.
                writer.WriteElementString("StartTime", m_pendingTime.ToString("f", CultureInfo.InvariantCulture));
                writer.WriteElementString("LastStatusChange", m_lastStatusChange.ToString("f", CultureInfo.InvariantCulture));
                writer.WriteElementString("Abortable", IsAbortable.ToString());

                if (ShowInfo != null)
                    ShowInfo.Output(writer);

                writer.WriteEndElement();
            }
        }
        #endregion

        #region Operation support
        /// <summary>
        /// Order matters: the folder name is built from the signature, a work directory is chosen,
        /// the name is shortened, then made unique on disk, and only then is the chosen location
        /// stored in the item and in ShowInfo.
        /// </summary>
        private void PrepareDirecotry()
        {
            this.SubDirectory = SafeSignature + ".show";

            // find a viable disk to download it to.
            this.LocationInfo = QueueManager.GetViableWorkDirectory();

            // shorten the filename if it's too long so it works on FAT32 and also on windows SMB
            this.SubDirectory = Utils.CutFileNameLength(this.SubDirectory, Utils.MaxShowDirNameLength);

            // if the directory already exists, stick -x in there until it becomes unique.
            string fullDir = Path.Combine(LocationInfo.Dir, SubDirectory);
            fullDir = Utils.EnsureUniqueDirName(fullDir);
            // Only the last path component is kept, because SubDirectory is relative to
            // LocationInfo.Dir.
            this.SubDirectory = Path.GetFileName(fullDir);

            if (!Directory.Exists(FullDirectory))
                Directory.CreateDirectory(FullDirectory);

            // set the directories on the showinfo in one consolidated location, once the folder
            // exists: a listing reads the show's files from there at any time
            this.ShowInfo.SetDirectories(this.LocationInfo, this.SubDirectory);
        }

        /// <summary>
        /// Runs one download for a Pending item. It returns true with status Fetched and the fetch
        /// time and size recorded, or false after SetFailure has marked the item Failed and counted
        /// it; a non-Pending item throws instead.
        /// </summary>
        internal bool Fetch()
        {
            // An item that is not Pending keeps its folder: the state is checked before the
            // directory is prepared, and again under the lock.
            if (Status != EtiVo.Lib.Status.Pending)
                throw new System.InvalidOperationException();
            PrepareDirecotry();
            
            lock (m_lock)
            {
                if (Status != EtiVo.Lib.Status.Pending)
                    throw new System.InvalidOperationException();

                InternalSetStatus(EtiVo.Lib.Status.Fetching);
            }
            
            Logger.Log("Running Fetch on:{0}", Signature);

            // run the source specific fetch.
            try
            {
                Fetcher fetcher = Source.CreateFetcher();
                // SetPercentComplete is the progress callback, so the fetcher's reports show up in
                // PercentComplete and Output.
                fetcher.Init(SetPercentComplete);
                DateTime start = DateTime.Now;
                fetcher.Fetch(this);
                TimeSpan diff = DateTime.Now - start;

                // The fetched file's path is read back from the OriginalVideoFile runtime setting
                // after the fetcher returns; InitFromDisk relies on the same setting.
                string fullPath = ShowInfo.ReadRuntimeSetting("OriginalVideoFile");

                if (!File.Exists(fullPath))
                {
                    SetFailure("Fetcher completed successfully - but the file is not present.");
                    return false;
                }

                FileInfo info = new FileInfo(fullPath);
                m_fetchTime = diff;
                m_fetchSize = info.Length;
                // InternalSetStatus takes the lock itself, so this change needs no outer lock
                // block.
                InternalSetStatus(EtiVo.Lib.Status.Fetched);
            }
            catch (Exception e)
            {
                SetFailure("Fetching failed:" + e.ToString());
                return false;
            }

            // return success, meaning that the all the files were downloaded.
            // successfully into the directory.
            return true;
        }

        internal void SetQueueManager(QueueManager manager)
        {
            this.m_queueManager = manager;
        }

        /// <summary>
        /// Finishes a processed item: runs the source's cleanup, stamps the folder's creation time,
        /// may queue deletion of the remote recording, and refreshes the show's file and preview
        /// lists. Errors in these steps are only logged; the item is set to Success and true is
        /// returned either way.
        /// </summary>
        internal bool Cleanup()
        {
            // set time of directory to now.
            try
            {
                string filePath = ShowInfo.ReadRuntimeSetting("OriginalVideoFile");
                Source.Cleanup(this);
                Directory.SetCreationTime(FullDirectory, DateTime.Now);

                // Titles are upper-cased before the lookup, so matching only works against
                // upper-case entries in DeleteShowsAfterEncode.
                if (Config.DeleteShowsAfterEncode.Contains(ShowInfo.Title.ToUpper()))
                {
                    string remoteFile = ShowInfo.ReadRuntimeSetting("RemoteTYFileName");
                    DeleteShowParam param = new DeleteShowParam(QueueManager, remoteFile, Source);
                    // The remote deletion runs on the thread pool, so Cleanup does not wait for it
                    // and its outcome is only logged.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DeferredDeleteShow), param);
                }

                ShowInfo.UpdateVideoFiles();
                ShowInfo.UpdatePreviewImages();

            }
            catch (Exception e)
            {
                Logger.Log(LogType.Forced, "Failed to delete clean up:{0}", e.Message);
            }

            SetSuccess();

            return true;
        }

        /// <summary>
        /// Thread-pool callback taking a DeleteShowParam. It creates its own fetcher from the
        /// source, and every exception is caught and logged, since one escaping a thread-pool
        /// callback would end the process.
        /// </summary>
        static internal void DeferredDeleteShow(object obj)
        {
            DeleteShowParam param = (DeleteShowParam)obj;

            string remoteTyFileName = param.Name;
            Fetcher fetcher = param.Source.CreateFetcher();
            try
            {
                LoggerService.Log(LogType.Verbose,
                    LogMod.QueueItem,
                    "Attempting to delete the show {0} from MfsFtp.",
                    remoteTyFileName);

                fetcher.Delete(remoteTyFileName);


                LoggerService.Log(LogType.Verbose,
                    LogMod.QueueItem,
                    "Deletion of {0} from MfsFtp was successful.",
                    remoteTyFileName);
            }
            catch (Exception e)
            {
                LoggerService.Log(LogType.Forced,
                    LogMod.QueueItem,
                    "Failed to delete {0} from MfsFtp. Error was: {1}",
                    remoteTyFileName, e.ToString());
            }
        }
        
        /// <summary>
        /// Removes the show's whole folder with all its files; any error, including a folder that
        /// does not exist, is ignored.
        /// </summary>
        internal void FailCleanup()
        {
            try
            {
                Directory.Delete(FullDirectory, true);
            }
            catch{}
        }

        /// <summary>
        /// Marks the item finished and counts it in the queue manager's success total.
        /// </summary>
        internal void SetSuccess()
        {
            lock(m_lock)
            {
                InternalSetStatus(EtiVo.Lib.Status.Success);
                Logger.Log("Setting Success on:{0}", Signature);
                m_percentComplete = -1;
                m_queueManager.IncreaseSuccessful();
            }
        }

        private bool IsFailure
        {
            get { return Status == EtiVo.Lib.Status.Failed; }
        }

        internal void SetFailure(string failString)
        {
            lock(m_lock)
            {
                // The reason is stored before the status changes, so anything reading a Failed
                // status already finds its reason.
                FailureReason = failString;

                InternalSetStatus(EtiVo.Lib.Status.Failed);
                Logger.Log("Setting Failure on:{0}", Signature);
                m_queueManager.IncreaseFailed();
            }
        }

        /// <summary>
        /// Allowed only from NotInQueue, Pending or Failed, which lets a failed item be retried.
        /// Unlike SetEnqueueTime, this always resets the pending time to now.
        /// </summary>
        internal void SetPending()
        {
            lock(m_lock)
            {
                if ( Status != EtiVo.Lib.Status.NotInQueue
                  && Status != EtiVo.Lib.Status.Pending
                  && Status != EtiVo.Lib.Status.Failed)
                    throw new InvalidOperationException("Queue item is in wrong state to be put into pending state.");

                InternalSetStatus(EtiVo.Lib.Status.Pending);
                Logger.Log("Setting Pending on:{0}", Signature);
                m_pendingTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Allowed from Fetched, or from Failed so that a failed encode can be run again.
        /// </summary>
        internal void SetEncoding()
        {
            lock (m_lock)
            {
                if (Status != EtiVo.Lib.Status.Fetched
                    && Status != EtiVo.Lib.Status.Failed)
                    throw new InvalidOperationException("Queue item is in wrong state to be put into encoding state.");

                InternalSetStatus(EtiVo.Lib.Status.Encoding);
                Logger.Log("Setting Encoding on:{0}", Signature);
            }
        }

        internal void SetEncoded()
        {
            lock (m_lock)
            {
                if (Status != EtiVo.Lib.Status.Encoding)
                    throw new InvalidOperationException("Queue item is in wrong state to be put into encoded state.");

                InternalSetStatus(EtiVo.Lib.Status.Encoded);
                Logger.Log("Setting Encoded on:{0}", Signature);
            }
        }

        /// <summary>
        /// Allowed from Fetched, Encoded, or GeneratingPreviews itself, so preview generation can
        /// follow a fetch directly or be restarted.
        /// </summary>
        internal void SetGeneratingPreviews()
        {
            lock (m_lock)
            {
                if (Status != EtiVo.Lib.Status.Fetched
                    && Status != EtiVo.Lib.Status.Encoded
                    && Status != EtiVo.Lib.Status.GeneratingPreviews)
                    throw new InvalidOperationException("Queue item is in wrong state to be put into encoded state.");

                InternalSetStatus(EtiVo.Lib.Status.GeneratingPreviews);
                Logger.Log("Setting GeneratingPreviews on:{0}", Signature);
            }
        }
        /// <summary>
        /// Scales the fraction to a whole percent, dropping the remainder: 0.456 gives 45. While no
        /// progress is known the -1 placeholder becomes -100.
        /// </summary>
        internal int PercentComplete
        {
            get 
            { 
                return (int)(m_percentComplete * 100); 
            }
        }

        internal void SetPercentComplete(double d)
        {
            m_percentComplete = d;
        }

        /// <summary>
        /// Every status change goes through here so that progress and ExtraInfo from the previous
        /// stage do not carry over. The lock is re-entrant, so callers that already hold m_lock can
        /// call it.
        /// </summary>
        private void InternalSetStatus(string status)
        {
            lock (m_lock)
            {
                Status = status;
                SetPercentComplete(-1);
                m_lastStatusChange = DateTime.Now;
                ExtraInfo = string.Empty;
            }        
        }

        internal TimeSpan FetchTime
        {
            get { return m_fetchTime; }
        }

        internal long FetchSize
        {
            get { return m_fetchSize; }
        }
        #endregion
        
        #region Serialization help
        
        /// <summary>
        /// Keeps the first enqueue time; later calls do nothing once a time is set.
        /// </summary>
        internal void SetEnqueueTime()
        {
            if (m_pendingTime == DateTime.MinValue)
                m_pendingTime = DateTime.Now;
        }

        /// <summary>
        /// A missing entry surfaces as SerializationException, which is turned into defaultValue so
        /// that older data without the field can still be read.
        /// </summary>
        private object GetValue(SerializationInfo info, string name, Type type, object defaultValue)
        {
            try
            {
                return info.GetValue(name, type);
            }
            catch (SerializationException)
            {
                return defaultValue;
            }
        }

        private void AddEnumValue(SerializationInfo info, string name, object o)
        {
            info.AddValue(name, o);
        }

        internal Queue Queue
        {
            get { return m_queue; }
            set { m_queue = value; }
        }
        #endregion

        private Logger Logger
        {
            get
            {
                // must lazy-init the logger for this class so it's valid during remoting operations.
                if (m_logger == null)
                {
                    return (m_logger = new Logger(LogMod.QueueItem)); 
                }                
                return m_logger;
            }
        }

        #region Fields in Show Item

        /// <summary>
        /// Stored as text: only an exact "True", which is what bool.ToString writes, reads as true,
        /// and a missing setting reads as false.
        /// </summary>
        internal bool PriorityItem
        {
            get
            {
                bool result = (ShowInfo.ReadRuntimeSetting("PriorityItem") == bool.TrueString);
                return result;
            }
            set
            {
                ShowInfo.WriteRuntimeSetting("PriorityItem", value.ToString());
            }
        }

        /// <summary>
        /// Kept only in memory and cleared on every status change; Abort uses it to report what it
        /// did.
        /// </summary>
        internal string ExtraInfo
        {
            get
            {
                return m_extraInfo;
            }
            set
            {
                m_extraInfo = value;
            }
        }

        /// <summary>
        /// Persisted with the show; with no ShowInfo the getter returns an empty string and the
        /// setter does nothing.
        /// </summary>
        internal string FailureReason
        {
            get
            {
                if (ShowInfo == null)
                    return string.Empty;
                return ShowInfo.ReadRuntimeSetting("FailureReason");
            }
            set
            {
                if (ShowInfo == null)
                    return;
                ShowInfo.WriteRuntimeSetting("FailureReason", value);
            }
        }

        internal LocationInfo LocationInfo
        {
            get
            {
                return m_locationInfo;
            }
            set
            {
                m_locationInfo = value;
            }
        }
        internal string SourceName
        {
            get
            {
                string str = ShowInfo.ReadRuntimeSetting("VideoSource");
                return str;
            }
            set
            {
                ShowInfo.WriteRuntimeSetting("VideoSource", value);
            }
        }

        /// <summary>
        /// Looks the source up by its stored name and falls back to the first source in the
        /// collection when the name is empty or finds nothing. The setter ignores sources the
        /// collection does not contain, leaving the stored name unchanged.
        /// </summary>
        internal VideoSource Source
        {
            get
            {
                string str = SourceName;
                VideoSource source = null;
                if (!Utils.IsNullOrEmpty(str))
                    source = m_queueManager.VideoSourceCollection[str];

                if (source == null)
                    source = m_queueManager.VideoSourceCollection[0];
                return source;
            }
            set
            {
                if (m_queueManager.VideoSourceCollection.Contains(value.Name))
                    SourceName = value.Name;
            }
        }

        internal QueueManager QueueManager
        {
            get
            {
                return m_queueManager;
            }
        }

        /// <summary>
        /// Falls back to the first encoder setting when the stored name is missing or does not
        /// match one in the collection.
        /// </summary>
        internal EncoderSetting EncoderSetting
        {
            get { 
                // try to get the custom encoder setting from the file. if there's
                // none, load the default wme setting
                string encoderName = ShowInfo.ReadRuntimeSetting("EncoderSettings");
                EncoderSetting foundSetting = Config.EncoderSettingCollection[encoderName];

                // if we didn't find a working setting, just use the first one.
                if (foundSetting == null)
                    foundSetting = Config.EncoderSettingCollection[0];
                return foundSetting;
            }
        }

        /// <summary>
        /// The getter returns the stored name as it is, or the first setting's file name when none
        /// is stored; the setter only stores names found in the collection.
        /// </summary>
        internal string WmeFileToUse
        {
            get
            {                
                // try to get the custom encoder setting from the file. if there's
                // none, load the default wme setting.
                string encoderName = ShowInfo.ReadRuntimeSetting("EncoderSettings");

                if (Utils.IsNullOrEmpty(encoderName))
                    return Config.EncoderSettingCollection[0].FileName;

                return encoderName;
            }
            set
            {
                // only do work if the name matches one in the collection.
                if (Config.EncoderSettingCollection.Contains(value))
                {
                    ShowInfo.WriteRuntimeSetting("EncoderSettings", value);
                }
            }
        }

        internal ShowInfo ShowInfo
        {
            get
            {
                return m_showInfo;
            }
            // Also chooses the naming signature: the first entry in Config.ShowSignatures whose
            // title equals the show's title, compared case-sensitively, or is "*" wins, otherwise
            // the default. List order decides, so with entries "*" and then "News", a "News" show
            // gets the "*" signature. The value must not be null, since its title is read here.
            set
            {
                m_showInfo = value;

                // find a signature this item uses
                m_showSignature = ShowSignature.DefaultSignature;
                foreach (ShowSignature sig in Config.ShowSignatures)
                {
                    if (sig.Title == ShowInfo.Title || sig.Title == "*")
                    {
                        m_showSignature = sig;
                        break;
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Works only on Success or Failed items. The folder is first renamed to a random GUID name
        /// in the same location, so a folder still in use fails at the rename and the item stays as
        /// it is, with false returned.
        /// </summary>
        internal bool TryDelete()
        {
            if (Status != EtiVo.Lib.Status.Success
                && Status != EtiVo.Lib.Status.Failed)
                throw new InvalidOperationException("Can only delete shows in the middle of processing them.");

            // move the directory, then delete it.
            Guid g = Guid.NewGuid();
            string newDeletionDirName = Path.Combine(LocationInfo.Dir, g.ToString());
            Logger.Log("Trying to delete {0}.", FullDirectory);
            try
            {
                Directory.Move(FullDirectory, newDeletionDirName);
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Info, "Cannot presently delete show {0} - deletion will be delayed. When trying to rename directory, got the following error: {1}", Signature, ex.ToString());
                return false;
            }

            try
            {
                Logger.Log("Move succeeded. Trying to delete {0} from disk now.", FullDirectory);
                // After a successful rename the item is removed from the queue manager before the
                // files are deleted, so if deletion then fails the item is gone and only the
                // GUID-named folder remains, as the log says.
                QueueManager.RemoveItemFromSystem(this);
                Directory.Delete(newDeletionDirName, true);
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Forced, "Cannot delete moved show from disk. Show name is {0}, you will have to delete it manually. Error is: {1}", newDeletionDirName, ex.ToString());
                return false;
            }

            return true;
        }        

        /// <summary>
        /// Rewrites the descriptive attributes of a video file in the show folder from ShowInfo.
        /// The encoding-settings attribute is only filled when it is missing or holds the Unknown
        /// marker, ignoring case, so a value that was found once is never overwritten.
        /// </summary>
        internal void RegenerateMetaData(string file, bool inferFromName)
        {
            using (MetaDataEditor editor = new MetaDataEditor())
            {
                editor.Open(Path.Combine(FullDirectory, file));
                editor.SetAttribute(WMAttributes.Title, this.ShowInfo.Title);
                string s = this.ShowInfo.GeneratedEpisode;
                if (!Utils.IsNullOrEmpty(s))
                    editor.SetAttribute(WMAttributes.SubTitle, s);
                // DateTime.MinValue stands for an unknown air date, and then no year is written.
                if (this.ShowInfo.AirDate != DateTime.MinValue)
                    editor.SetAttribute(WMAttributes.Year, this.ShowInfo.AirDate.Year.ToString(CultureInfo.InvariantCulture));
                editor.SetAttribute(WMAttributes.ToolName, "Fennonix.com EtiVo");
                editor.SetAttribute(WMAttributes.ToolVersion, "1.0.1924.2");
                editor.SetAttribute(WMAttributes.Description, this.ShowInfo.Description);
                editor.SetAttribute(WMAttributes.SubTitleDescription, this.ShowInfo.Description);
                editor.SetAttribute(WMAttributes.MediaStationName, this.ShowInfo.ChannelCallSign);

                string o = editor.GetAttribute(WMAttributes.EncodingSettings) as string;
                string encodingSetting;
                if (o == null || string.Compare(UnknownEncodingSetting, o, true) == 0)
                {
                    encodingSetting = string.Empty;

                    // The setting is taken from the text after the last underscore in the file
                    // name. For "Show_HighQ.wmv" the name is "Show_HighQ", the underscore is found
                    // at index 4, and "HighQ" matches a setting whose file name is "HighQ" plus
                    // any extension, ignoring case, giving "<FileName>:<Description>".
                    if (inferFromName)
                    {
                        // try to find the settings that matches the end of the show name perfectly
                        
                        string showName = Path.GetFileNameWithoutExtension(file);

                        // find the beginning of the filename portion
                        bool found = false;
                        int index = 0;
                        // The scan starts at the second-to-last character and stops before index
                        // 0, so an underscore in the last or first position is not used.
                        for (index = showName.Length - 2; index > 0; index--)
                        {
                            if (showName[index] == '_')
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            string settingsName = showName.Substring(index + 1);                            

                            foreach (EncoderSetting setting in Config.EncoderSettingCollection)
                            {
                                if (string.Compare(settingsName, Path.GetFileNameWithoutExtension(setting.FileName), true) == 0)
                                {
                                    encodingSetting = string.Format("{0}:{1}", setting.FileName, setting.Description);
                                    break;
                                }
                            }
                        }

                        if (Utils.IsNullOrEmpty(encodingSetting))
                            encodingSetting = QueueItem.UnknownEncodingSetting;
                    }
                    else
                    {
                        // Without inference, the item's current encoder setting is written as
                        // "<FileName>:<Description>".
                        encodingSetting = string.Format("{0}:{1}", this.EncoderSetting.FileName, this.EncoderSetting.Description);
                    }

                    if (!Utils.IsNullOrEmpty(encodingSetting))
                        editor.SetAttribute(WMAttributes.EncodingSettings, encodingSetting);
                }
            }
        }

        internal void SetAbortable(IAbortable abortable)
        {
            m_abortable = abortable;
        }

        /// <summary>
        /// Copies the field into a local first, so a concurrent SetAbortable(null) cannot clear it
        /// between the null check and the call. It returns false when nothing abortable is running,
        /// and puts the outcome into ExtraInfo, which Output reports.
        /// </summary>
        internal bool Abort()
        {
            IAbortable abortable = m_abortable;
            bool success = false;
            if (abortable != null)
            {
                Logger.Log("Abort called on item {0}. Trying to abort.", Signature);
                success = abortable.Abort();
                if (success)
                {
                    Logger.Log("Abort succeeded on {0}.", Signature);
                    ExtraInfo = "Aborting this operation...";
                }
                else
                {
                    Logger.Log("Abort failed on item {0}.", Signature);
                    ExtraInfo = "Failed to abort this operation...";
                }
            }
            else
            {
                Logger.Log("Cannot abort operation on item {0}.", Signature);
            }
            return success;
        }

        internal bool IsAbortable
        {
            get
            {
                return m_abortable != null;
            }
        }
        #region Comparer

        // Implements the manual sorting of items by columns.
        internal class Comparer : IComparer
        {
            /// <summary>
            /// Compares two items on a single column; Compare multiplies its result by the sort
            /// direction.
            /// </summary>
            internal delegate int CompareFunc (QueueItem x, QueueItem y);

            int m_asc;
            CompareFunc m_func;

            /// <summary>
            /// Dates are compared with the invariant comparer; titles and episodes below use the
            /// case-insensitive invariant comparer.
            /// </summary>
            static int FinishDateFunc (QueueItem x, QueueItem y)
            {
                return System.Collections.Comparer.DefaultInvariant.Compare(x.ShowInfo.FinishDate, y.ShowInfo.FinishDate);
            }

            static int AirDateFunc (QueueItem x, QueueItem y)
            {
                return System.Collections.Comparer.DefaultInvariant.Compare(x.ShowInfo.AirDate, y.ShowInfo.AirDate);
            }

            static int TitleFunc (QueueItem x, QueueItem y)
            {
                return CaseInsensitiveComparer.DefaultInvariant.Compare(x.ShowInfo.Title, y.ShowInfo.Title);
            }

            static int EpisodeFunc(QueueItem x, QueueItem y)
            {
                return CaseInsensitiveComparer.DefaultInvariant.Compare(x.ShowInfo.Episode, y.ShowInfo.Episode);
            }

            static internal readonly CompareFunc FinishDate = new CompareFunc(FinishDateFunc);
            static internal readonly CompareFunc AirDate = new CompareFunc(AirDateFunc);
            static internal readonly CompareFunc Title = new CompareFunc(TitleFunc);
            static internal readonly CompareFunc Episode = new CompareFunc(EpisodeFunc);

            internal Comparer(CompareFunc func, bool asc)
            {
                // Storing the direction as +1 or -1 lets Compare flip the order by multiplying.
                m_asc = asc ? 1 : -1;
                m_func = func;
            }

            public int Compare(object x, object y)
            {
                QueueItem xx = (QueueItem)x;
                QueueItem yy = (QueueItem)y;
                // An item without ShowInfo sorts before the other one, and the left item is
                // checked first, so the column functions never see a null ShowInfo.
                if (xx.ShowInfo == null)
                    return -1;
                if (yy.ShowInfo == null)
                    return 1;
                return m_asc * m_func(xx, yy);
            }
        }

        #endregion
    }

    /// <summary>
    /// Packs the arguments for DeferredDeleteShow into the single state object that a thread-pool
    /// callback receives.
    /// </summary>
    internal class DeleteShowParam
    {
        internal string Name;
        internal QueueManager Manager;
        internal VideoSource Source;

        internal DeleteShowParam(QueueManager manager, string name, VideoSource source)
        {
            this.Manager = manager;
            this.Name = name;
            this.Source = source;
        }
    }
}

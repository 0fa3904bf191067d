/*
 * Rebuilds a remote EtiVo source's show list from the remote finished-show list. Each show is
 * keyed by the address of its EtiVoInfo.Xml. A show already in the source's current hash is
 * reused; otherwise its info file is downloaded, with up to three tries, and turned into a new
 * QueueItem. The new hash replaces the old one only when the whole pass succeeds, and status and
 * progress text are updated along the way.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Threading;
using System.Globalization;

using EtiVo.Service.Addin;
using EtiVo.Service.Api;
using EtiVo.Lib;

namespace EtiVo.Service
{
	/// <summary>
	/// This fetcher fetches the list of finished shows from a remote EtiVo.
	/// </summary>
	internal class EtiVoListFetcher : InternalListFetcher	{
		private EtiVoSource m_source;


		internal EtiVoListFetcher (EtiVoSource source)
		{
			m_source = source;
		}

	
		protected override InternalVideoSource InternalGetSource() {
			return Source;
		}

		private EtiVoSource Source {
			get {return m_source;}
		}


		protected override void UnsafeReadFileList()
		{
            Hashtable currentShowList = Source.CurrentShowHash;
			
			Hashtable newShowList = new Hashtable ();
			try {
				// No earlier list means this is the first fetch, so it is reported as Initializing
				// rather than Updating.
				if (currentShowList == null) {
					Source.SetStatus (SourceStatus.Initializing);
				} else {
					Source.SetStatus (SourceStatus.Updating);
				}
				Source.SetProgress ("Connecting to remote EtiVo...");
				using (EtiVoServer etiVoServer = EtiVoServer.CreateEtiVoServer (Source.EtiVoHost, Source.EtiVoPort, 10000, Source.EtiVoPassword)) {
					Source.SetProgress ("Getting list of files from remote EtiVo...");
					QueueListResult queueListResult = (QueueListResult) etiVoServer.GetFinishedList();
					// A double, so the percentage below is not cut to zero by integer division.
					double count = 0;
					foreach (ShowQueueItem showQueue in queueListResult.List) {
						count ++;
						// The count rises before the check, so MaxCount 5 handles shows 1 to 5 and
						// stops at the sixth.
						if (count > Source.MaxCount) {
							break;
						}
						// Example: show 3 of 12 gives (3/12)*100 = 25%.
						string message = string.Format (CultureInfo.InvariantCulture, "{0}% complete", (int)((count/queueListResult.List.Count)*100));
						Source.SetProgress (message);

						string urlFileName = Path.Combine (showQueue.RemoteShowDirectory, "EtiVoInfo.Xml");
						QueueItem item = null;

						if (currentShowList != null) {
							item = (QueueItem) currentShowList [urlFileName];
						}
						if (item == null) {
							// Three tries are made, and only a WebException is retried; anything
							// else ends the whole fetch in the outer catch.
							int retries = 3;
							do {
								retries --;
								try {
									WebRequest webrequest = Source.CreateWebRequest (urlFileName);
									webrequest.Timeout = 120000;
									using (WebResponse webresponse = webrequest.GetResponse()) {
										// A show without video files yields no item and is left
										// out of the new list.
										if (showQueue.VideoFileCollection.Count > 0) {
											ShowInfo showInfo = new ShowInfo (false);
											showInfo.ReadExtendedInfo (webresponse.GetResponseStream());
											// Clears the runtime settings read from the remote
											// file; RemoteTYFileName is written afterwards, so it
											// is kept.
											showInfo.RemoveRuntimeSettings ();
											string urlTyFile = showQueue.VideoFileCollection [0].ShowUriCollection["http"].Uri;
											item = new QueueItem (showInfo, Source);
											showInfo.WriteRuntimeSetting ("RemoteTYFileName", urlTyFile);
										}
									}
									retries = 0;
								} catch (WebException e) {
									Source.Logger.Log (LogType.Error, "Got exception {0} when trying to get EtiVoInfo.xml file from {1}.", e.ToString(), urlFileName);
								}
							} while (retries > 0);
						}
						if (item != null) {
							// Hashtable.Add throws on a repeated key, which ends the fetch in the
							// outer catch.
							newShowList.Add (urlFileName, item);
						}
					}
				}

				Source.SetStatus (SourceStatus.Ok);	
				Source.SetProgress (string.Empty);

				// Shows missing from the remote list are dropped here, since only the rebuilt hash
				// is kept.
				Source.CurrentShowHash = newShowList;

				Source.LastSuccessfulList = DateTime.Now;
			} catch (Exception e) {
				LoggerService.Log(LogType.Trace, LogMod.Core, "Could not fetch files from EtiVo - error was: {0}", e.ToString());
				Source.SetStatus (SourceStatus.NotOk);
				Source.SetProgress ("Could not read data from EtiVo. Check logs for more information.");
			}
		}
	}
}

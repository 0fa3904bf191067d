/*
 * Runs shows one at a time on a single remote encoder. A caller first claims the encoder with Use,
 * which refuses while the encoder is busy, during a ten-minute backoff after a failed contact,
 * outside its usable time, or when too few fetched shows are waiting. RunQueuedItem then encodes
 * through Encode, releases the claim with Unuse and passes the item to the preview generator
 * queue, whether or not it succeeded. Abort signals m_event, which Encode checks between status
 * requests.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.IO;
using System.Threading;
using System.Globalization;

using EtiVo.Service.Addin;
using EtiVo.Service.Api;
using EtiVo.Lib;
using System.Xml.Schema;

namespace EtiVo.Service
{
	internal class EncodingQueue : Queue, IAbortable
	{
		/// <summary>
		/// Guards m_used and the two backoff fields below; Use and Unuse both take it.
		/// </summary>
		private object   m_lock = new object();
		private RemoteEncoderInfo  m_info = null;
		private bool     m_used = false;
		private bool	 m_failedToConnect = false;
		private DateTime m_nextConnectionAttempt = DateTime.MinValue;
		private ManualResetEvent m_event = new ManualResetEvent (false);


		internal EncodingQueue () : base ("Encoding")
		{
		}

			
		/// <summary>
		/// Return true if this queue can accept another TivoShow.
		/// </summary>
		internal bool CanEnqueue {
			// Accepts a show only while no item is waiting in the queue.
			get {return IsQueueEmpty;}
		}


		/// <summary>
		/// "Runs" the item. Meaning, it would encode it on the remote encoder, and move it on to the
		/// preview generator queue
		/// </summary>
		protected override void RunQueuedItem(QueueItem item)
		{
            base.RunQueuedItem(item);

			bool success = false;
			try {
                base.RunQueuedItem(item);
				// If Encode throws, success stays false and the item records the error text
				// instead.
				success = Encode (item);
			} catch (Exception e) {
				item.SetFailure (String.Format(CultureInfo.InvariantCulture, "Could not run encoder. Error: {0}", e.Message));
			} finally {
				// This runs in finally, so the claim taken by Use is dropped even when encoding
				// fails, before the item moves on.
				Unuse ();
			}

			MoveToQueue (Manager.PreviewGeneratorQueue, item, success);
    	}
		

		/// <summary>
		/// Start encoding the item.
		/// </summary>
		private bool Encode (QueueItem item)
		{
			try {
				string resultFile = null;

				// Lets an abort on the item reach Abort below; it is cleared again in the finally.
				item.SetAbortable (this);

				using (EtiVoServer etiVoServer = EtiVoServer.CreateEtiVoServer (RemoteEncoderInfo.HostName, RemoteEncoderInfo.Port, Config.Timeout, RemoteEncoderInfo.Password)) {

					string videoFileName = item.ShowInfo.ReadRuntimeSetting ("OriginalVideoFile");
					etiVoServer.SetEncoderDetail ("SRC", videoFileName);
					etiVoServer.SetEncoderDetail ("WORK", item.FullDirectory);
					// The result name is the item's safe signature, cut to
					// Utils.MaxShowFileNameLength.
					etiVoServer.SetEncoderDetail ("RESULT", Utils.CutFileNameLength (item.SafeSignature, Utils.MaxShowFileNameLength));
					etiVoServer.SetEncoderDetail ("TRANS", Path.Combine (item.LocationInfo.Dir, item.WmeFileToUse));

					etiVoServer.RunEncoder();
					item.SetEncoding();                    
                    item.ExtraInfo = "On:" + RemoteEncoderInfo.FriendlyName;

					while (true) {
						// Waits up to Config.ThreadWaitTime. True means Abort signalled; false
						// means the wait timed out and the status should be polled.
						bool stop = m_event.WaitOne (Config.ThreadWaitTime, false);
						// The event is manual-reset, so without this one Abort would stay set and
						// also stop the next item's encoding at once.
						m_event.Reset ();
						if (stop) {
							etiVoServer.AbortEncoder();
							throw new OperationAbortedException ();
						}
						EncoderStatusResult result = (EncoderStatusResult)etiVoServer.GetEncoderStatus ();
						// Keeps the first non-empty output name the encoder reports.
						if (Utils.IsNullOrEmpty (resultFile)) {
							resultFile = result.OutputFileName;
						}
						if (result.EncoderStatus == Lib.EncoderStatus.Done) {							
							break;
						}
						if (result.EncoderStatus == Lib.EncoderStatus.Failed) {
							throw new ApplicationException ("Calling remote encoder failed with: " + result.FailureString);
						}
						// The encoder reports 0 to 100, so e.g. 45 becomes 0.45.
						item.SetPercentComplete (result.PercentComplete/100d);
					}
					if (!Utils.IsNullOrEmpty (resultFile)) {
						SetAttributesOnFile (resultFile, item);
					}
					item.SetEncoded();
				}
			} finally {
				item.SetAbortable (null);
			}

			// Reached only when encoding finished; every failure leaves by an exception.
			return true;
		}
		/// <summary>
		/// Sets up the attributes on the file for the combined pass.
		/// </summary>
		internal void SetAttributesOnFile (string file, QueueItem item)
		{
			// Metadata failures are only logged, so the encoding still counts as done.
			try {
				item.RegenerateMetaData (Path.GetFileName (file), false);
			} catch (Exception e) {
				Logger.Log (LogType.Trace, "Could not set attributes on {0}. Error was: {1}", file, e.ToString());
			}
		}


		internal RemoteEncoderInfo RemoteEncoderInfo {
			get {return m_info;}
			set {m_info = value;}
		}


		/// <summary>
		/// Atomic call to see if the encoder resource is available for use. If it is, return true and use it. 
		/// Otherwise return false.
		/// </summary>
		internal bool Use () {
			lock (m_lock) {
				if (m_used == false) {
					// After a failed contact, Use refuses until m_nextConnectionAttempt, which is
					// set ten minutes after the failure.
					if (m_failedToConnect && DateTime.Now < m_nextConnectionAttempt) {
						return false;
					}
					if (!RemoteEncoderInfo.CanUseNow()) {
						return false;
					}
					// Example: with Stress 3 and two fetched shows waiting, the encoder is not
					// used yet.
					if (Manager.FetchedQueue.Count < RemoteEncoderInfo.Stress) {
						return false;
					}
							
					try {
						using (EtiVoServer etiVoServer = EtiVoServer.CreateEtiVoServer (RemoteEncoderInfo.HostName, RemoteEncoderInfo.Port, Config.Timeout, RemoteEncoderInfo.Password)) {
							if (etiVoServer == null) {
								throw new Exception ("Unable to connect to EtiVo Server.");
							}
							CodeResult result = (CodeResult)etiVoServer.GetEncoderAvailability();
							// An unavailable encoder gets the same ten-minute backoff as a
							// connection error.
							if (result.ResultNumber == (int)ReturnCode.EncoderUnavailable) {
								m_nextConnectionAttempt = DateTime.Now + new TimeSpan (0, 10, 0);
								m_failedToConnect = true;
								return false;
							}
						 }
					} catch (Exception e) {
						Logger.Log ("Tried using encoder {0} on port {1} and got an exception: {2}.", RemoteEncoderInfo.HostName, RemoteEncoderInfo.Port, e.ToString());
						m_failedToConnect = true;
						m_nextConnectionAttempt = DateTime.Now + new TimeSpan (0, 10, 0);
						return false;
					} 
					m_used = true;
					return true;
				}
				return false;
			}
		}


		private void Unuse () {
			lock (m_lock) {
				m_used = false;
			}
		}

        public bool Abort()
        {
            // This only signals. The Encode loop stops the remote encoder later and throws
            // OperationAbortedException.
            m_event.Set();
            return true;
        }
	}

}

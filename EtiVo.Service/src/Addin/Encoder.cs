using System;
using System.Threading;
using System.Xml;

using EtiVo.Lib;
using EtiVo.Service.Addin;

namespace EtiVo.Service.Addin {
	// Summary:
	//     Base class for custom encoder implementations within EtiVo. 
	public abstract class Encoder : IDisposable {

		/// <summary>
		/// The value sent back from the Event Handler to tell the progress (between 0 and 1)
		/// </summary>
		public delegate void ProgressReported(double dblProgress);
		
		private object			m_lock = new object();
		private double			m_percentComplete = -1;
		private string			m_localTYFileName = string.Empty;
		private string			m_localResultPrefix = string.Empty;
		private string			m_workDir = string.Empty;
		private string			m_encoderFile = string.Empty;
		private ManualResetEvent m_stopEvent = new ManualResetEvent(false);
		private bool			m_stopped = false;
		private string			m_failureReason = string.Empty;
		private EncoderStatus	m_encoderStatus = EncoderStatus.No;
		private ProgressReported m_progressReported;

		/// <summary>
		/// Default constructor
		/// </summary>
		protected Encoder() {}
		
		
		/// <summary>
		/// Destructor 
		/// </summary>
		~Encoder() {
			Dispose (false);
		}


		/// <summary>
		/// Runs the Encoder in a seperate thread.
		/// </summary>
		internal virtual void RunEncoder() {
			lock (m_lock) {
				try {
					if (m_encoderStatus == EncoderStatus.No) {
						// Running is set first: a job that fails at once must not have its Failed
						// overwritten.
						m_encoderStatus = EncoderStatus.Running;
						ThreadPool.QueueUserWorkItem(new WaitCallback (this.RunEncoderJob));
					} else {
						throw new ApplicationException ("Encoder has already been used.");	
					}
				} catch (Exception e) {
					SetFailure ("Encoder failed:" + e.Message);
				}
			}
		}
		internal event ProgressReported ProgressReportedEvent
		{
			add
			{
				lock(this)
				{
					m_progressReported  += value;
				}
			}
			remove
			{
				lock(this)
				{
					m_progressReported  -= value;
				}
			}
		}
	

		/// <summary>
		/// Runs the Encoder in a synchronized way
		/// </summary>
		internal void RunEncoderJob (object obj) {
			try {
				InternalRunEncoder ();
				SetEncodingDone ();
			} catch (Exception e) {
				LoggerService.Log (LogType.Trace, LogMod.Encode, "Running the encoder failed with the following information: {0}", e.ToString());
				SetFailure ("Encoder failed: " + e.Message);
			}			
		}
		/// <summary>
		/// See <see cref="RunEncoder"/> as to how this function is called.
		/// </summary>
		
		protected abstract void InternalRunEncoder();
		/// <summary>
		/// Configure the encoder's setting
		/// </summary>
		/// <param name="settings">In memory "Settings.XML" from where to read the settings</param>
		protected internal virtual void Configure(System.Xml.XmlElement settings) 
		{
		}
		/// <summary>
		/// The encoded file name that is created.
		/// </summary>
		protected internal abstract String OutputFileName { get; }

		/// <summary>
		/// Set how complete the Encoder is.
		/// </summary>
		/// <param name="complete">how complete between 0 and 1.</param>
		protected void SetComplete (double complete) {
			m_percentComplete = complete;
			if(m_progressReported != null)
				m_progressReported(complete);
		}
		/// <summary>
		/// Set the encoded to failed with a certain failure reason
		/// </summary>
		/// <param name="reason">Failure reason as to why the Encoder failed</param>
		protected void SetFailure (string reason) {
			m_encoderStatus = EncoderStatus.Failed;
			m_failureReason = reason;
			Stop ();
		}

		
		/// <summary>
		/// Stop the encoder
		/// </summary>
		internal void Stop () {
			m_stopEvent.Set();
			m_stopped = true;
		}
		

		/// <summary>
		/// The local TY file name to encode
		/// </summary>
		protected internal string LocalTYFileName {
			get {return m_localTYFileName;}
			set {m_localTYFileName = value;}
		}


		/// <summary>
		/// The result prefix with which the encoder outputs the result file
		/// </summary>
		protected internal string LocalResultPrefix {
			get {return m_localResultPrefix;}
			set {m_localResultPrefix = value;}
		}


		/// <summary>
		/// Returns the working directory for this job 
		/// </summary>
		protected internal string WorkDir {
			get {return m_workDir;}
			set {m_workDir = value;}
		}


		/// <summary>
		/// The fileName for the custom encoding addin, these file goes into the Encoders directory
		/// </summary>
		protected internal string EncoderFile {
			get {return m_encoderFile;}
			set {m_encoderFile = value;}
		}


		/// <summary>
		/// Return the Encoding has been stopped.
		/// </summary>
		protected internal bool Stopped {
			get {return m_stopped;}
		}


		/// <summary>
		/// Fires when Encoder has been stopped
		/// </summary>
		protected internal ManualResetEvent StopEvent {
			get {return m_stopEvent;}
		}


		/// <summary>
		/// Sets the encoding has been completed.
		/// </summary>
		protected internal void SetEncodingDone () {
			m_encoderStatus = EncoderStatus.Done;
			Stop ();
		}


		/// <summary>
		/// Returns why the Encoder was failed. If the Encoder didn't fail, return string.Empty
		/// </summary>
		protected internal string FailureReason {
			get {return m_failureReason;}
		}
		

		/// <summary>
		/// The encoding status so far.
		/// </summary>
		protected internal EncoderStatus EncoderStatus {
			get {return m_encoderStatus;}
		}


		/// <summary>
		/// Returns the percent the Encoder has been complete. If it's not known, return -1.
		/// </summary>
		protected internal double PercentComplete {
			get {return m_percentComplete;}
		}


		/// <summary>
		/// Disposes off all resources.
		/// </summary>
		/// <param name="disposing">True when called from Dispose, false when called from the finalizer.</param>
		protected virtual void Dispose (bool disposing) {
			if (m_stopEvent != null) {
				m_stopEvent.Close ();
				m_stopEvent = null;
			}
		}


		public void Dispose () {
			Dispose (true);
			GC.SuppressFinalize (this);
		}


		internal void WaitForStop () {
			m_stopEvent.WaitOne ();
		}
	}
}

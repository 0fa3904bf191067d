using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Threading;

namespace EtiVo.Service {
	internal abstract class LogDevice {
		internal abstract void Log (string st);
	}

	internal abstract class AdvancedLogDevice : LogDevice {
		/// <summary>
		/// Returns an alternate device. If 'null' it just returns itself.
		/// </summary>
		/// <returns></returns>
		internal abstract LogDevice GetAlternateLogDevice ();
	}

	internal class ConsoleLogDevice : LogDevice {
		internal override void Log (string st) {
			Console.WriteLine (st);
		}
	}

	internal class TraceLogDevice : LogDevice {
		internal override void Log (string st) {
			System.Diagnostics.Trace.WriteLine (st);
		}
	}

	/// <summary>
	/// Writes each entry to both devices; either one may be null.
	/// </summary>
	internal class TLogDevice : AdvancedLogDevice {
		private LogDevice m_l1;
		private LogDevice m_l2;

		internal TLogDevice(LogDevice l1, LogDevice l2) {
			m_l1 = l1;
			m_l2 = l2;
		}

		/// <summary>
		/// Returns the one device when only one is set; returns itself when both or neither are
		/// set.
		/// </summary>
		internal override LogDevice GetAlternateLogDevice () {
			if (m_l1 != null && m_l2 != null) {
				return this;
			}
			if (m_l1 != null)
				return m_l1;
			if (m_l2 != null)
				return m_l2;
			return this;
		}

		internal override void Log (string st) {
			if (m_l1 != null)
				m_l1.Log (st);
			if (m_l2 != null)
				m_l2.Log (st);
		}
	}

	internal class FileLogDevice : LogDevice {
		string m_fileName;
		bool m_firstLog = true;

		internal FileLogDevice (string fileName) {
			// The log file always lives in the server directory, whatever path is passed in.
			m_fileName = System.IO.Path.Combine(Config.EtiVoServerDirectory, fileName);
		}

		internal override void Log (string st) {
			try {
				// The file is reopened for every entry, so there is no handle to keep between
				// writes or to close at shutdown.
				using (StreamWriter sw = File.AppendText (m_fileName)) {
					// The banner is written once for each device instance, on its first successful
					// open.
					if (m_firstLog) {
						sw.WriteLine ("-------------------------------------------------------------");
						sw.WriteLine ("-- Log started: {0} EtiVo Version:{1} ", DateTime.Now, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
						sw.WriteLine ("-------------------------------------------------------------");
						m_firstLog = false;
					}
					sw.WriteLine (string.Format (CultureInfo.InvariantCulture, "{0} - {1}",
						DateTime.Now.ToString ("HH:mm:ss"), st));
				}
			} catch {
				// Eat all server exceptions.
			}
		}
	}

	internal class NullLogDevice : LogDevice {
		internal override void Log (string st) {
			// do nothing.
		}
	}

	/// <summary>
	/// Logger is a smart class that wraps the LoggerService class to 
	/// facilitate logging. It uses an independent thread to perform the 
	/// actual logging. Whenever this class is created, it is bound by
	/// a LogMod which is used to categorize and filter the log entries.
	/// The writing to file is controlled by Preferences and will not be
	/// done if specified in the preferences.
	/// </summary>
	public class Logger {
		private LogMod m_mod = LogMod.General;

		internal Logger(LogMod mod) {
			m_mod= mod;
		}

		public void Log (LogType type, string st, params object[] args) {
			LoggerService.Log (type, m_mod, st, args);
		}

		/// <summary>
		/// Call this function to log anything you want. If the preferences say that
		/// it should be not be logged it will not.
		/// </summary>
		/// <param name="st">The string to be logged</param>
		/// <param name="args">Optional parameters to the string</param>
		public void Log (string st, params object[] args) {
			Log (LogType.Info, st, args);
		}

		public void Log(LogType type, string st) {
			LoggerService.Log (type, m_mod, st);
		}

		public void Log(string st) {
			Log (LogType.Info,st);
		}

		public void VLog (string st) {
			Log (LogType.Verbose, st);
		}

		public void VLog (string st, params object[] args) {
			Log (LogType.Verbose, st, args);
		}

		internal LogMod LogMod {
			get { return m_mod; }
			set { m_mod = value; }
		}
	}

	/// <summary>
	/// This class is used to log entries to the log file, and to filter what is put
	/// in the logfile. It has some tricky code to ensure that it is thread safe and 
	/// does not use too many synchronizing events. LoggerService is a singleton class
	/// that is automatically generated on the first call of a log. Since following calls
	/// will most probably be from the same class, we can reduce some events usages.
	/// </summary>
	internal class LoggerService {
		const string debugLetters = "efsqd";

		/// <summary>
		/// We automatically create the service on the first call.
		/// </summary>
		private static LoggerService m_service;
		/// <summary>
		/// The type initializer creates the singleton, allocates the per-thread slot and starts the
		/// writer thread before any Log call can run.
		/// </summary>
		static LoggerService () {
			m_service = new LoggerService ();
			m_service.m_tlsAllow = System.Threading.Thread.AllocateDataSlot ();
			m_service.Start ();
		}

		/// <summary>
		/// All functions that work on the static methods share of 
		/// the same thread that does the logging.
		/// The thread needs to be woken up when there is something 
		/// to log.
		/// </summary>
		ManualResetEvent m_event = new ManualResetEvent (false);

		/// <summary>
		/// We need to make the queue thread safe, this function
		/// creates a thread safe version.
		/// </summary>
		System.Collections.Queue m_queueMain = new System.Collections.Queue ();
		System.Collections.Queue m_queue;

		/// <summary>
		/// This is a per thread event that signifies whenerver to log of not.
		/// </summary>
		LocalDataStoreSlot m_tlsAllow;

		/// <summary>
		/// Constructor just does some initialization
		/// </summary>
		private LoggerService() {
			// Only the synchronized wrapper is used, because callers enqueue from many threads
			// while the logger thread dequeues.
			m_queue = System.Collections.Queue.Synchronized (m_queueMain);
		}

		Thread m_thread;

		/// <summary>
		/// This the thread start function. It waits for stuff added to the Queue.
		/// </summary>
		private void ThreadStartFunc() {
			// Index 1 is the quit event; the queue is still drained before the loop exits.
			WaitHandle[] handles = 
				new WaitHandle[] {m_event, EtiVoServiceSurrogate.QuitEvent};

			while (true) {
				int which = WaitHandle.WaitAny (handles);
				// The event is reset before draining, so anything enqueued during the drain sets
				// it again and is not missed.
				m_event.Reset ();
				while (m_queue.Count > 0) {
					if (m_queue != null) {
						string st =	(string) m_queue.Dequeue ();
						Utils.LogDevice.Log (st);
					}
				}
				if (which == 1)
					break;
			}
		}

		/// <summary>
		/// Function creates and starts the thread that does all the work.
		/// </summary>
		private void Start() {
			m_thread = new Thread(new ThreadStart(ThreadStartFunc));
			// As a background thread it does not keep the process alive; Wait gives pending
			// entries a chance to be written first.
			m_thread.IsBackground = true;
			m_thread.Name = "Logger";
			m_thread.Start();
		}

		/// <summary>
		/// Function prepares the log string and puts it in the thread queue.
		/// </summary>
		/// <param name="st">A string to log</param>
		private void LogString (string st) {
			if (m_service != null) {
				m_queue.Enqueue (st);
				m_event.Set ();
			}
		}
		internal static void Log(LogType type, LogMod mod, string st,  params object[] args) {
			// Format placeholders in st are applied here, so a literal brace in a message must be
			// escaped.
			Log (type, mod, string.Format (CultureInfo.InvariantCulture, st, args));
		}

		internal static void Log (LogMod mod, string st) {
			Log (LogType.Info, mod, st);
		}

		internal static void Log(LogType type, LogMod mod, string st) {
			// Empty messages are dropped before any filtering or formatting.
			if (st == null || st == string.Empty)
				return;
			
			if (m_service == null || (!ShouldLog (mod)) || (!ShouldLog (type)))
				return;
			
			// Trailing carriage returns are trimmed so entries do not get a doubled line ending.
			if (st.EndsWith ("\r"))
				st = st.TrimEnd ('\r');

			string msg = string.Format (CultureInfo.InvariantCulture, 
				"{0}: {1}: {2}", type.ToString(), mod.ToString(), st);

			m_service.LogString (msg);
			}

		/// <summary>
		/// Logging can be switched off for one thread; a thread that never set the value logs by
		/// default.
		/// </summary>
		internal static bool ThreadLogging {
			get {
				object v = Thread.GetData (m_service.m_tlsAllow);
				bool bRet = true;
				if (v != null) {
					bRet = (bool) v;
				}
				return bRet;
			}
			set {
				Thread.SetData (m_service.m_tlsAllow, value);
			}
		}

		private static bool ShouldLog (LogType type) {
			if (m_service != null && (!ThreadLogging))
				return false;
			return Config.ShouldLog (type);
		}

		private static bool ShouldLog (LogMod mod) {
			if (m_service != null && (!ThreadLogging))
				return false;
			return true;
		}

		internal void Log (LogMod mod, string st, params object[] args) {
			Log (LogType.Info, mod, st, args);
		}

		internal static void Wait () {
			LoggerService ls = m_service;
			if (ls != null) {
				ls.WaitFinish ();
			}
		}

		private void WaitFinish () {
			// Waits at most 20 seconds, polling every 100 ms, for the queue to drain.
			TimeSpan maxWait = TimeSpan.FromSeconds (20);
			m_event.Set ();
			DateTime st = DateTime.Now;

			while (this.m_queue.Count > 0) {
				if (DateTime.Now - st > maxWait)
					break;
				Thread.Sleep (100);
			}
		}
	}
}

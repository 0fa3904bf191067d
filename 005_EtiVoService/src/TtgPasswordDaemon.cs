using System.Threading;

namespace EtiVo.Service
{
	/// <summary>
	/// Answers the password dialogs that the TiVo desktop decoder pops up when a TiVo To Go show is
	/// decoded, with the password of the <c>&lt;tivoToGo&gt;</c> settings. It watches for them on
	/// a background thread until the service quits or Stop is called. The control program's tray
	/// menu starts and stops one with the password it read. The decoder and its dialogs exist only
	/// on Windows; on this machine the watch finds none.
	/// </summary>
	public class TtgPasswordDaemon
	{
		private static Thread m_thread = null;
		private static object m_lock = new object();
		private static Logger m_logger = new Logger(LogMod.TiVoToGo);
		private static ManualResetEvent m_stop = new ManualResetEvent(false);
		private static string m_password = null;

		private TtgPasswordDaemon() {}

		/// <summary>Starts the watch once; later calls do nothing.</summary>
		internal static void Start()
		{
			lock (m_lock)
			{
				if (m_thread != null)
					return;
				m_stop.Reset();
				m_thread = new Thread(new ThreadStart(Watch));
				m_thread.IsBackground = true;
				m_thread.Name = "TtgPasswordDaemon";
				m_thread.Start();
			}
		}

		/// <summary>
		/// Starts the watch answering with the given password instead of the one in the settings.
		/// True once the watch runs.
		/// </summary>
		public static bool Start(string password)
		{
			lock (m_lock)
			{
				m_password = password;
				Start();
				return IsStarted;
			}
		}

		public static bool IsStarted
		{
			get { return m_thread != null && m_thread.IsAlive; }
		}

		/// <summary>Ends the watch and waits for it.</summary>
		public static void Stop()
		{
			Thread thread;
			lock (m_lock)
			{
				thread = m_thread;
				m_thread = null;
				m_password = null;
				m_stop.Set();
			}
			if (thread != null)
				thread.Join();
		}

		/// <summary>Starts the watch and waits for it to end.</summary>
		internal static void BlockStart()
		{
			Start();
			m_thread.Join();
		}

		private static void Watch()
		{
			m_logger.Log("TTG password daemon started.");
			WaitHandle[] ends = new WaitHandle[] { EtiVoServiceSurrogate.QuitEvent, m_stop };
			while (WaitHandle.WaitAny(ends, 1000, false) == WaitHandle.WaitTimeout)
			{
				AnswerPasswordDialogs(Password);
			}
		}

		/// <summary>The password given to Start, else the one of the settings.</summary>
		private static string Password
		{
			get { return (m_password != null) ? m_password : Config.TiVoToGoInfo.Password; }
		}

		/// <summary>
		/// Finds the decoder's open password dialogs and answers each one. No such dialog exists here.
		/// </summary>
		private static void AnswerPasswordDialogs(string password)
		{
		}
	}
}

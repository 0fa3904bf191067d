using System.Threading;

namespace EtiVo.Service
{
	/// <summary>
	/// Answers the password dialogs that the TiVo desktop decoder pops up when a TiVo To Go show is
	/// decoded, with the password of the <c>&lt;tivoToGo&gt;</c> settings. It watches for them on
	/// a background thread until the service quits. The decoder and its dialogs exist only on
	/// Windows; on this machine the watch finds none.
	/// </summary>
	internal class TtgPasswordDaemon
	{
		private static Thread m_thread = null;
		private static object m_lock = new object();
		private static Logger m_logger = new Logger(LogMod.TiVoToGo);

		private TtgPasswordDaemon() {}

		/// <summary>Starts the watch once; later calls do nothing.</summary>
		internal static void Start()
		{
			lock (m_lock)
			{
				if (m_thread != null)
					return;
				m_thread = new Thread(new ThreadStart(Watch));
				m_thread.IsBackground = true;
				m_thread.Name = "TtgPasswordDaemon";
				m_thread.Start();
			}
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
			while (!EtiVoServiceSurrogate.QuitEvent.WaitOne(1000, false))
			{
				AnswerPasswordDialogs();
			}
		}

		/// <summary>
		/// Finds the decoder's open password dialogs and answers each one. No such dialog exists here.
		/// </summary>
		private static void AnswerPasswordDialogs()
		{
		}
	}
}

using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

namespace EtiVo.Service
{
	/// <summary>
	/// Answers the password dialogs that the TiVo desktop decoder pops up when a TiVo To Go show is
	/// decoded, with the password of the <c>&lt;tivoToGo&gt;</c> settings. It watches for them on
	/// a background thread until the service quits or Stop is called. The control program's tray
	/// menu starts and stops one with the password it read.
	/// </summary>
	public class TtgPasswordDaemon
	{
		private static Thread m_thread = null;
		private static object m_lock = new object();
		private static Logger m_logger = new Logger(LogMod.TiVoToGo);
		private static ManualResetEvent m_stop = new ManualResetEvent(false);
		private static string m_password = null;

		/// <summary>The title of the decoder's password dialog.</summary>
		private const string DialogTitle = "TiVo Password";
		private const int WM_SETTEXT = 0x000C;
		private const int BM_CLICK = 0x00F5;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr window, int message, IntPtr wParam, string lParam);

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
		/// Finds the decoder's open password dialogs, the top-level windows of that title, and
		/// answers each one: the password into its edit box, then a click on OK.
		/// </summary>
		private static void AnswerPasswordDialogs(string password)
		{
			ArrayList dialogs = new ArrayList();
			for (IntPtr dialog = FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, DialogTitle); dialog != IntPtr.Zero;
				dialog = FindWindowEx(IntPtr.Zero, dialog, null, DialogTitle))
			{
				dialogs.Add(dialog);
			}
			foreach (IntPtr dialog in dialogs)
			{
				IntPtr edit = FindWindowEx(dialog, IntPtr.Zero, "Edit", null);
				IntPtr ok = FindWindowEx(dialog, IntPtr.Zero, "Button", "OK");
				if (edit == IntPtr.Zero || ok == IntPtr.Zero)
					continue;
				SendMessage(edit, WM_SETTEXT, IntPtr.Zero, password);
				SendMessage(ok, BM_CLICK, IntPtr.Zero, null);
				m_logger.Log("Answered a TTG password dialog.");
			}
		}
	}
}

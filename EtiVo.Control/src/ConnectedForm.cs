using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using EtiVo.Service.Api;

namespace EtiVo.Control
{
	/// <summary>
	/// A window that keeps a connection to the EtiVo service. Once shown, a worker thread connects,
	/// reads the service's status and runs UpdateJob, every IntervalOnConnected while connected
	/// and every IntervalOnDisconnected while not, or at once on RunJob. A change of the
	/// connected or ready state is handed to OnConnectioInfoChanged on the window's thread and
	/// shown in the StatusBar.
	/// </summary>
	internal class ConnectedForm : Form
	{
		private Connection m_connection = new Connection();
		private Thread m_worker;
		private AutoResetEvent m_runNow = new AutoResetEvent(false);
		private volatile bool m_closing;
		private bool m_connected;
		private bool m_serverReady;

		/// <summary>The designer needs a constructor without arguments.</summary>
		internal ConnectedForm()
		{
		}

		/// <summary>The window's connection; the windows lock on it around their use of Server.</summary>
		protected Connection Connection
		{
			get { return m_connection; }
		}

		/// <summary>Whether the last status request reached the service.</summary>
		protected bool IsConnected
		{
			get { return m_connected; }
		}

		/// <summary>Whether the service said it has finished starting up.</summary>
		protected bool IsServerReady
		{
			get { return m_serverReady; }
		}

		/// <summary>The status bar that shows the connection state; none in the base.</summary>
		protected virtual EtiVoStatusBar StatusBar
		{
			get { return null; }
		}

		/// <summary>Milliseconds between two jobs while connected.</summary>
		protected virtual int IntervalOnConnected
		{
			get { return 5000; }
		}

		/// <summary>Milliseconds between two attempts to connect while not connected.</summary>
		protected virtual int IntervalOnDisconnected
		{
			get { return 2000; }
		}

		/// <summary>The window's own work, run on the worker thread after each status check.</summary>
		protected virtual void UpdateJob()
		{
		}

		/// <summary>Raised on the window's thread when the connected or ready state changes.</summary>
		protected virtual void OnConnectioInfoChanged(object sender, EventArgs e)
		{
			EtiVoStatusBar bar = StatusBar;
			if (bar != null)
			{
				bar.ShowState(m_connected, m_serverReady);
			}
		}

		/// <summary>Runs the job now instead of at the end of the interval.</summary>
		protected void RunJob()
		{
			m_runNow.Set();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The window gets the initial state (down) as it gets each change.
			OnConnectioInfoChanged(this, EventArgs.Empty);
			m_worker = new Thread(new ThreadStart(Work));
			m_worker.IsBackground = true;
			m_worker.Name = GetType().Name;
			m_worker.Start();
		}

		protected override void OnClosed(EventArgs e)
		{
			m_closing = true;
			m_runNow.Set();
			base.OnClosed(e);
		}

		private void Work()
		{
			try
			{
				while (!m_closing)
				{
					// The job runs first: it may fetch what the change handler binds.
					m_connection.Connect();
					UpdateJob();

					StatusResult status = m_connection.GetStatusResult();
					bool connected = status != null;
					bool ready = connected && status.IsReady;
					if (connected != m_connected || ready != m_serverReady)
					{
						m_connected = connected;
						m_serverReady = ready;
						if (m_closing || IsDisposed)
							break;
						Invoke(new EventHandler(OnConnectioInfoChanged), this, EventArgs.Empty);
						// A new state is worked on at once.
						continue;
					}
					m_runNow.WaitOne(connected ? IntervalOnConnected : IntervalOnDisconnected, false);
				}
			}
			catch (ObjectDisposedException)
			{
				// the window closed while the job handed it something
			}
			catch (InvalidOperationException)
			{
				// the window's handle is gone
			}
			finally
			{
				m_connection.Disconnect();
			}
		}
	}
}

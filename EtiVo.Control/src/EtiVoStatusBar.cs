using System.Windows.Forms;

namespace EtiVo.Control
{
	/// <summary>
	/// The status bar of the windows that talk to the service: the state of the connection.
	/// </summary>
	internal class EtiVoStatusBar : StatusBar
	{
		private StatusBarPanel m_statePanel = new StatusBarPanel();

		internal EtiVoStatusBar()
		{
			m_statePanel.AutoSize = StatusBarPanelAutoSize.Spring;
			Panels.Add(m_statePanel);
		}

		/// <summary>Shows whether the service is reachable and whether it is ready.</summary>
		internal void ShowState(bool connected, bool ready)
		{
			if (!connected)
				m_statePanel.Text = "Not connected: the EtiVo service is down.";
			else if (!ready)
				m_statePanel.Text = "Connected: the EtiVo service is starting up.";
			else
				m_statePanel.Text = "Connected to the EtiVo service.";
		}
	}
}

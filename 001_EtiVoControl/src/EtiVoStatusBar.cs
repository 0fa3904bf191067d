using System;
using System.Globalization;
using System.Windows.Forms;

namespace EtiVo.Control
{
	/// <summary>
	/// The status bar of the windows that talk to the service: the state of the connection on
	/// the left, the time of the last refresh on the right.
	/// </summary>
	internal class EtiVoStatusBar : StatusBar
	{
		private StatusBarPanel m_statePanel = new StatusBarPanel();
		private StatusBarPanel m_refreshPanel = new StatusBarPanel();

		internal EtiVoStatusBar()
		{
			m_statePanel.AutoSize = StatusBarPanelAutoSize.Spring;
			m_refreshPanel.AutoSize = StatusBarPanelAutoSize.Contents;
			m_refreshPanel.MinWidth = 160;
			Panels.AddRange(new StatusBarPanel[] { m_statePanel, m_refreshPanel });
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
			if (!connected)
				m_refreshPanel.Text = "";
		}

		/// <summary>Notes the time of the last refresh from the service.</summary>
		internal void ShowRefreshed()
		{
			m_refreshPanel.Text = "Updated " + DateTime.Now.ToString("T", CultureInfo.CurrentCulture);
		}
	}
}

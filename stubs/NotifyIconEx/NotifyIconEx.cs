// Stand-in for NotifyIconEx, a third-party tray-icon class (a Shell_NotifyIcon wrapper with
// balloons) that no registry serves. Only the members EtiVoControl's StatusForm calls, handed on
// to System.Windows.Forms.NotifyIcon, which shows the icon in the desktop's system tray and its
// balloon tips.
using System;
using System.Drawing;
using System.Windows.Forms;

public class NotifyIconEx
{
	/// <summary>The icon shown beside a balloon's title.</summary>
	public enum NotifyInfoFlags
	{
		Info,
		Warning
	}

	private NotifyIcon m_icon = new NotifyIcon();

	public event EventHandler DoubleClick;
	public event EventHandler BalloonClick;

	public NotifyIconEx()
	{
		m_icon.DoubleClick += new EventHandler(Icon_DoubleClick);
		m_icon.BalloonTipClicked += new EventHandler(Icon_BalloonTipClicked);
	}

	public ContextMenu ContextMenu
	{
		get { return m_icon.ContextMenu; }
		set { m_icon.ContextMenu = value; }
	}

	public Icon Icon
	{
		get { return m_icon.Icon; }
		set { m_icon.Icon = value; }
	}

	/// <summary>The tooltip of the tray icon.</summary>
	public string Text
	{
		get { return m_icon.Text; }
		set { m_icon.Text = value; }
	}

	public bool Visible
	{
		get { return m_icon.Visible; }
		set { m_icon.Visible = value; }
	}

	/// <summary>Shows a balloon over the tray icon for timeout milliseconds.</summary>
	public void ShowBalloon(string title, string text, NotifyInfoFlags type, int timeout)
	{
		ToolTipIcon icon = (type == NotifyInfoFlags.Warning) ? ToolTipIcon.Warning : ToolTipIcon.Info;
		m_icon.ShowBalloonTip(timeout, title, text, icon);
	}

	private void Icon_DoubleClick(object sender, EventArgs e)
	{
		if (DoubleClick != null)
			DoubleClick(this, e);
	}

	private void Icon_BalloonTipClicked(object sender, EventArgs e)
	{
		if (BalloonClick != null)
			BalloonClick(this, e);
	}
}

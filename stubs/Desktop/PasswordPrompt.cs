// Stand-in for the password prompt of the TiVo desktop decoder, which asks for the TiVo To Go
// password when a show is decoded: a window "TiVo Password" with an edit box and OK, shown on the
// desktop of user32.c. It names itself and its children in the file <desktop>/<process id> and
// carries out the messages that SendMessage leaves in <desktop>/<process id>.messages (WM_SETTEXT
// sets the edit box's text, BM_CLICK clicks OK). OK checks the text against the password the
// prompt was started with; the prompt then ends, printing "right" (exit code 0) or "wrong" (1).
// Usage: PasswordPrompt.exe <password>; it prints "ready" once shown.
using System;
using System.IO;
using System.Windows.Forms;

internal class PasswordPrompt : Form
{
	private const int WM_SETTEXT = 0x000C;
	private const int BM_CLICK = 0x00F5;

	private readonly string m_password;
	private readonly string m_window;
	private readonly TextBox m_edit = new TextBox();
	private readonly Button m_ok = new Button();
	private readonly Timer m_messages = new Timer();
	private int m_done;

	[STAThread]
	private static int Main(string[] args)
	{
		PasswordPrompt prompt = new PasswordPrompt(args[0]);
		Application.Run(prompt);
		return prompt.DialogResult == DialogResult.OK ? 0 : 1;
	}

	private PasswordPrompt(string password)
	{
		m_password = password;
		string desktop = Path.Combine(Path.GetTempPath(), "desktop");
		Directory.CreateDirectory(desktop);
		m_window = Path.Combine(desktop, System.Diagnostics.Process.GetCurrentProcess().Id.ToString());

		Text = "TiVo Password";
		m_edit.PasswordChar = '*';
		m_edit.SetBounds(10, 10, 200, 20);
		m_ok.Text = "OK";
		m_ok.SetBounds(220, 10, 60, 22);
		m_ok.Click += OkClick;
		Controls.AddRange(new Control[] { m_edit, m_ok });
		ClientSize = new System.Drawing.Size(290, 42);
		m_messages.Interval = 200;
		m_messages.Tick += ReadMessages;
	}

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
		File.WriteAllText(m_window, Text + "\nEdit\nButton OK\n");
		m_messages.Start();
		Console.WriteLine("ready");
	}

	/// <summary>Carries out the whole lines that came since the last time.</summary>
	private void ReadMessages(object sender, EventArgs e)
	{
		if (!File.Exists(m_window + ".messages"))
			return;
		string text;
		using (StreamReader reader = new StreamReader(new FileStream(m_window + ".messages", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			text = reader.ReadToEnd();
		string[] lines = text.Substring(0, text.LastIndexOf('\n') + 1).Split('\n');
		for (; m_done < lines.Length - 1 && !IsDisposed; m_done++)
		{
			string[] message = lines[m_done].Split(new char[] { ' ' }, 3);
			Control window = message[0] == "1" ? (Control)m_edit : m_ok;
			if (int.Parse(message[1]) == WM_SETTEXT)
				window.Text = message[2];
			else if (int.Parse(message[1]) == BM_CLICK)
				((Button)window).PerformClick();
		}
	}

	private void OkClick(object sender, EventArgs e)
	{
		bool right = m_edit.Text == m_password;
		Console.WriteLine(right ? "right" : "wrong");
		DialogResult = right ? DialogResult.OK : DialogResult.Abort;
		Close();
	}

	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		m_messages.Stop();
		File.Delete(m_window);
		File.Delete(m_window + ".messages");
		base.OnFormClosed(e);
	}
}

// Stand-in for Windows' notepad.exe, which the configuration window starts to show the logs and
// to edit the mail template (Process.Start("notepad.exe", file)); Mono has no such program. A
// plain text editor: it opens the file given on its command line (a new one if it doesn't exist
// yet), File > Save writes it back. Mono finds it in the working directory or on the PATH.
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

public class Notepad : Form
{
	private string m_file;
	private TextBox m_text = new TextBox();

	public Notepad(string file)
	{
		m_file = file;
		Text = (file == null ? "Untitled" : Path.GetFileName(file)) + " - Notepad";
		ClientSize = new System.Drawing.Size(640, 480);
		m_text.Multiline = true;
		m_text.ScrollBars = ScrollBars.Both;
		m_text.WordWrap = false;
		m_text.AcceptsTab = true;
		m_text.Dock = DockStyle.Fill;
		m_text.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9);
		Controls.Add(m_text);
		MenuItem save = new MenuItem("&Save", new EventHandler(Save_Click), Shortcut.CtrlS);
		save.Enabled = file != null;
		Menu = new MainMenu(new MenuItem[] { new MenuItem("&File", new MenuItem[] {
			save, new MenuItem("-"), new MenuItem("E&xit", new EventHandler(Exit_Click)) }) });
		if (file != null && File.Exists(file))
			m_text.Text = File.ReadAllText(file, Encoding.Default).Replace("\r\n", "\n").Replace("\n", "\r\n");
		m_text.Select(0, 0);
	}

	private void Save_Click(object sender, EventArgs e)
	{
		File.WriteAllText(m_file, m_text.Text, Encoding.Default);
	}

	private void Exit_Click(object sender, EventArgs e)
	{
		Close();
	}

	[STAThread]
	public static void Main(string[] args)
	{
		Application.Run(new Notepad(args.Length > 0 ? string.Join(" ", args).Trim('"') : null));
	}
}

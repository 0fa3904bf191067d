// Stand-in for Windows' explorer.exe, which the queue window starts to show a show's folder
// (SharedUtils.OpenDirectoryAndSelect: explorer.exe /select,"path"); Mono has no such program.
// A plain folder window: "/select,path" lists the folder holding path with path selected, a
// bare path lists that folder; double-clicking a folder opens it. As explorer.exe does, it opens
// what is not a folder with its program: a file (or file:// address) in Debian's ffplay, the
// player, a web address in a plain browser window showing the page's text (loopback addresses
// only: this machine has no other network). It stands in for the shell's ShellExecute too
// (SharedUtils.ShellExecute), which Mono can't do here: it finds xdg-open but never runs it.
// Mono finds it in the working directory or on the PATH.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

public class Explorer : Form
{
	private ListView m_list = new ListView();

	public Explorer(string folder, string selected)
	{
		ClientSize = new System.Drawing.Size(560, 400);
		m_list.Dock = DockStyle.Fill;
		m_list.View = View.Details;
		m_list.FullRowSelect = true;
		m_list.HideSelection = false;
		m_list.Columns.Add("Name", 360, HorizontalAlignment.Left);
		m_list.Columns.Add("Size", 160, HorizontalAlignment.Right);
		m_list.DoubleClick += new EventHandler(List_DoubleClick);
		Controls.Add(m_list);
		Show(folder, selected);
	}

	private void Show(string folder, string selected)
	{
		Text = folder;
		m_list.Items.Clear();
		string[] dirs = Directory.GetDirectories(folder);
		string[] files = Directory.GetFiles(folder);
		Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
		Array.Sort(files, StringComparer.OrdinalIgnoreCase);
		foreach (string dir in dirs)
			Add(dir, "Folder");
		foreach (string file in files)
			Add(file, new FileInfo(file).Length.ToString("N0") + " bytes");
		foreach (ListViewItem item in m_list.Items)
		{
			if (selected != null && string.Equals((string)item.Tag, Path.GetFullPath(selected).TrimEnd('/', '\\')))
			{
				item.Selected = true;
				item.EnsureVisible();
			}
		}
	}

	private void Add(string path, string size)
	{
		ListViewItem item = new ListViewItem(new string[] { Path.GetFileName(path), size });
		item.Tag = Path.GetFullPath(path);
		m_list.Items.Add(item);
	}

	private void List_DoubleClick(object sender, EventArgs e)
	{
		if (m_list.SelectedItems.Count == 1 && Directory.Exists((string)m_list.SelectedItems[0].Tag))
			Show((string)m_list.SelectedItems[0].Tag, null);
	}

	[STAThread]
	public static void Main(string[] args)
	{
		string arg = string.Join(" ", args).Trim();
		string selected = null;
		if (arg.StartsWith("/select,", StringComparison.OrdinalIgnoreCase))
		{
			selected = arg.Substring("/select,".Length).Trim('"');
			arg = Path.GetDirectoryName(Path.GetFullPath(selected.TrimEnd('/', '\\')));
		}
		arg = arg.Trim('"');
		Uri uri = null;
		if (arg.Length > 0 && Uri.TryCreate(arg, UriKind.Absolute, out uri) && uri.IsFile && !Directory.Exists(uri.LocalPath))
		{
			ProcessStartInfo player = new ProcessStartInfo("ffplay", "-autoexit -loglevel error \"" + uri.LocalPath + "\"");
			player.UseShellExecute = false;
			Process.Start(player);
		}
		else if (arg.Length > 0 && uri != null && !uri.IsFile)
			Application.Run(new Browser(uri));
		else
			Application.Run(new Explorer(arg.Length > 0 ? Path.GetFullPath(uri != null ? uri.LocalPath : arg) : Environment.CurrentDirectory, selected));
	}
}

/// <summary>The browser: the text of the page at a loopback address.</summary>
public class Browser : Form
{
	private TextBox m_view = new TextBox();

	public Browser(Uri address)
	{
		Text = address.ToString();
		ClientSize = new System.Drawing.Size(640, 480);
		m_view.Multiline = true;
		m_view.ReadOnly = true;
		m_view.ScrollBars = ScrollBars.Vertical;
		m_view.Dock = DockStyle.Fill;
		Controls.Add(m_view);
		if (!address.IsLoopback)
		{
			m_view.Text = "Only this machine's pages can be shown: " + address;
			return;
		}
		try
		{
			using (WebClient client = new WebClient())
				m_view.Text = client.DownloadString(address);
		}
		catch (WebException e)
		{
			m_view.Text = e.Message;
		}
	}
}

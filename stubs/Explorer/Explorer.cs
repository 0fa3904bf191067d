// Stand-in for Windows' explorer.exe, which the queue window starts to show a show's folder
// (SharedUtils.OpenDirectoryAndSelect: explorer.exe /select,"path"); Mono has no such program.
// A plain folder window: "/select,path" lists the folder holding path with path selected, a
// bare path lists that folder; double-clicking a folder opens it. Mono finds it in the working
// directory or on the PATH.
using System;
using System.IO;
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
		Application.Run(new Explorer(arg.Length > 0 ? arg : Environment.CurrentDirectory, selected));
	}
}

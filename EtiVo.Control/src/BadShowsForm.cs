/*
 * Lists each directory from the BadFilesSearch with its size and keeps the path in each item's
 * Tag. The summary is recomputed from the items still listed whenever the list changes. Checking
 * items enables the delete button. Deleting removes each checked directory recursively and drops
 * it from the list on success, then reports every failure together in one warning.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using EtiVo.Lib.UI;
using EtiVo.Service.Db;

namespace EtiVo.Control
{
	/// <summary>
	/// Lists the problematic shows a BadFilesSearch found, with the room each takes up, and
	/// deletes the checked ones after asking.
	/// </summary>
	internal class BadShowsForm : Form
	{
		private BadFilesSearch m_search;

		private Label infoLabel;
		private ListView showList;
		private ColumnHeader directoryColumn;
		private ColumnHeader sizeColumn;
		private Panel panel1;
		private Button deleteButton;
		private Button closeButton;

		internal BadShowsForm(BadFilesSearch search)
		{
			InitializeComponent();
			m_search = search;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.infoLabel = new Label();
			this.showList = new ListView();
			this.directoryColumn = new ColumnHeader();
			this.sizeColumn = new ColumnHeader();
			this.panel1 = new Panel();
			this.deleteButton = new Button();
			this.closeButton = new Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// infoLabel
			// 
			this.infoLabel.Dock = DockStyle.Top;
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new Size(584, 40);
			// 
			// showList
			// 
			this.showList.CheckBoxes = true;
			this.showList.Columns.AddRange(new ColumnHeader[] { this.directoryColumn, this.sizeColumn });
			this.showList.Dock = DockStyle.Fill;
			this.showList.FullRowSelect = true;
			this.showList.GridLines = true;
			this.showList.Name = "showList";
			this.showList.TabIndex = 0;
			this.showList.View = View.Details;
			this.showList.ItemCheck += new ItemCheckEventHandler(this.showList_ItemCheck);
			// 
			// directoryColumn
			// 
			this.directoryColumn.Text = "Directory";
			this.directoryColumn.Width = 480;
			// 
			// sizeColumn
			// 
			this.sizeColumn.Text = "A|Size";
			this.sizeColumn.Width = 80;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.deleteButton);
			this.panel1.Controls.Add(this.closeButton);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(584, 40);
			// 
			// deleteButton
			// 
			this.deleteButton.Enabled = false;
			this.deleteButton.Location = new Point(8, 8);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new Size(120, 24);
			this.deleteButton.TabIndex = 1;
			this.deleteButton.Text = "&Delete Checked";
			this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.closeButton.DialogResult = DialogResult.Cancel;
			this.closeButton.Location = new Point(488, 8);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(88, 24);
			this.closeButton.TabIndex = 2;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new EventHandler(this.closeButton_Click);
			// 
			// BadShowsForm
			// 
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(584, 320);
			this.Controls.Add(this.showList);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.panel1);
			this.MinimumSize = new Size(400, 240);
			this.Name = "BadShowsForm";
			this.Text = "Problematic Shows";
			this.Load += new EventHandler(this.BadShowsForm_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void BadShowsForm_Load(object sender, EventArgs e)
		{
			SharedUIUtils.TurnFlat(this);
			foreach (string dir in m_search.BadDirectories)
			{
				ListViewItem item = new ListViewItem(new string[] { dir, StatusUtils.GetSizeString(m_search.GetSize(dir)) });
				// Size lookups and deletes read this Tag, not the display text.
				item.Tag = dir;
				this.showList.Items.Add(item);
			}
			new ColumnAdjuster(this.showList);
			UpdateInfo();
		}

		/// <summary>
		/// Sums GetSize over the items still listed, so deleted shows drop out of both the count
		/// and the total.
		/// </summary>
		private void UpdateInfo()
		{
			long size = 0;
			foreach (ListViewItem item in this.showList.Items)
				size += m_search.GetSize((string)item.Tag);
			this.infoLabel.Text = string.Format("EtiVo found {0} problematic show(s), taking up {1}. EtiVo ignores " +
				"these shows. Check the ones to delete.", this.showList.Items.Count, StatusUtils.GetSizeString(size));
		}

		private void showList_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck comes before CheckedItems changes, so the pending change is counted by hand.
			int offset = (e.NewValue == CheckState.Checked) ? 1 : -1;
			// Example: with one item checked, unchecking it gives 1 + (-1) = 0, so the button is
			// disabled.
			this.deleteButton.Enabled = (this.showList.CheckedItems.Count + offset) > 0;
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			int count = this.showList.CheckedItems.Count;
			if (MessageBox.Show(this, "Do you wish to delete these " + count + " directories?", "EtiVo",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			string failed = "";
			// The checked items are copied first, because removing items while enumerating
			// CheckedItems would change that collection under the loop.
			foreach (ListViewItem item in new System.Collections.ArrayList(this.showList.CheckedItems))
			{
				try
				{
					Directory.Delete((string)item.Tag, true);
					this.showList.Items.Remove(item);
				}
				catch (Exception ex)
				{
					// A directory that fails stays listed and checked, and the loop goes on with
					// the rest.
					failed += "\r\n" + item.Tag + ": " + ex.Message;
				}
			}
			// Evaluated again because only the failed items can still be checked.
			this.deleteButton.Enabled = this.showList.CheckedItems.Count > 0;
			UpdateInfo();
			if (failed.Length > 0)
				MessageBox.Show(this, "Could not delete:" + failed, "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}

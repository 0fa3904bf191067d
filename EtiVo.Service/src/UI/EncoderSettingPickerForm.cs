/*
 * Fills a single-select list with the ConfigWriter's encoding profiles, each item's Tag holding
 * its settings object, and preselects the first one. OK is enabled only when exactly one item is
 * selected. The dialog returns through OK, Enter or a double-click, and the caller reads the
 * choice from EncoderProfileSettings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Picks one of the encoding profiles of the configuration (for the source encoding test).
	/// </summary>
	internal class EncoderSettingPickerForm : System.Windows.Forms.Form
	{
		private ConfigWriter m_writer;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView profileList;
		private System.Windows.Forms.ColumnHeader fileNameColumn;
		private System.Windows.Forms.ColumnHeader descriptionColumn;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal EncoderSettingPickerForm(ConfigWriter writer)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_writer = writer;
		}

		/// <summary>
		/// The profile chosen; null when none is selected.
		/// </summary>
		internal EncoderProfileSettings EncoderProfileSettings
		{
			get
			{
				// Returns null when nothing is selected, e.g. when the configuration has no
				// profiles.
				if (this.profileList.SelectedItems.Count != 1)
					return null;
				return (EncoderProfileSettings)this.profileList.SelectedItems[0].Tag;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.profileList = new System.Windows.Forms.ListView();
			this.fileNameColumn = new System.Windows.Forms.ColumnHeader();
			this.descriptionColumn = new System.Windows.Forms.ColumnHeader();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Choose the encoding &profile to test with:";
			// 
			// profileList
			// 
			this.profileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.fileNameColumn,
																						  this.descriptionColumn});
			this.profileList.FullRowSelect = true;
			this.profileList.HideSelection = false;
			this.profileList.Location = new System.Drawing.Point(8, 24);
			this.profileList.MultiSelect = false;
			this.profileList.Name = "profileList";
			this.profileList.Size = new System.Drawing.Size(392, 160);
			this.profileList.TabIndex = 1;
			this.profileList.View = System.Windows.Forms.View.Details;
			this.profileList.DoubleClick += new System.EventHandler(this.profileList_DoubleClick);
			this.profileList.SelectedIndexChanged += new System.EventHandler(this.profileList_SelectedIndexChanged);
			// 
			// fileNameColumn
			// 
			this.fileNameColumn.Text = "Profile File Name";
			this.fileNameColumn.Width = 160;
			// 
			// descriptionColumn
			// 
			this.descriptionColumn.Text = "Description";
			this.descriptionColumn.Width = 228;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Enabled = false;
			this.okButton.Location = new System.Drawing.Point(248, 192);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(328, 192);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 24);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			// 
			// EncoderSettingPickerForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(410, 224);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.profileList);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EncoderSettingPickerForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Encoding Profile";
			this.Load += new System.EventHandler(this.EncoderSettingPickerForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void EncoderSettingPickerForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);

			// Profiles appear in the collection's order.
			foreach (EncoderProfileSettings s in m_writer.EncoderProfileSettingsCollection)
			{
				ListViewItem item = new ListViewItem(new string[] { s.FileName, s.Description });
				item.Tag = s;
				this.profileList.Items.Add(item);
			}

			// Selecting the first item raises SelectedIndexChanged, which enables OK.
			if (this.profileList.Items.Count > 0)
				this.profileList.Items[0].Selected = true;
		}

		private void profileList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so this is false only when nothing is selected.
			this.okButton.Enabled = this.profileList.SelectedItems.Count == 1;
		}

		private void profileList_DoubleClick(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the modal dialog as if OK were pressed.
			if (this.profileList.SelectedItems.Count == 1)
				this.DialogResult = DialogResult.OK;
		}
	}
}

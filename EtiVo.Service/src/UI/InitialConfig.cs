/*
 * Runs the first-run dialog over one ConfigWriter, m_writer, which all its steps share. The
 * constructor creates a minimal settings file when none exists and loads it. Load shows the first
 * location, the profile, whether a key is set and the sources. The key and detection buttons edit
 * the writer in other dialogs and then refresh the display. Both OK and More Settings go through
 * SaveSettings, so nothing reaches the file unless the directory can be made and a profile is
 * chosen.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// The first-run window that the installer opens (EtiVoControl.exe -initial): it makes sure
	/// Settings.Xml exists, since nothing can read the settings before, and asks for what the
	/// service can't do without: the directory the shows are kept in, an encoding profile (one of
	/// the profile files in the program folder) and, for TiVo To Go, the media access key (the
	/// existing TiVo To Go dialog, and the TiVos it finds as sources). OK saves them and can start
	/// the service; everything else is left to the configuration window.
	/// </summary>
	public class InitialConfig : System.Windows.Forms.Form
	{
		private ConfigWriter m_writer;

		private System.Windows.Forms.Label introLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox directoryTextbox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox profileCombo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label makLabel;
		private System.Windows.Forms.Button tivoToGoButton;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label sourcesLabel;
		private System.Windows.Forms.Button findTiVosButton;
		private System.Windows.Forms.CheckBox startServiceCheckbox;
		private System.Windows.Forms.Button moreButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

		public InitialConfig()
		{
			InitializeComponent();

			// Config reads Settings.Xml once and fails for good without it, so the file is made
			// before anything touches Config; the program folder is where EtiVoSrvDll.dll is.
			string settings = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Config._SettingsFileName);
			if (!File.Exists(settings))
			{
				// The new file holds only an XML declaration and an empty root element named by
				// Config.SettingsElement.
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
				doc.AppendChild(doc.CreateElement(Config.SettingsElement));
				doc.Save(settings);
			}

			m_writer = new ConfigWriter();
			m_writer.Load();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.introLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.directoryTextbox = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.profileCombo = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.makLabel = new System.Windows.Forms.Label();
			this.tivoToGoButton = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.sourcesLabel = new System.Windows.Forms.Label();
			this.findTiVosButton = new System.Windows.Forms.Button();
			this.startServiceCheckbox = new System.Windows.Forms.CheckBox();
			this.moreButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			// 
			// introLabel
			// 
			this.introLabel.Location = new System.Drawing.Point(8, 8);
			this.introLabel.Name = "introLabel";
			this.introLabel.Size = new System.Drawing.Size(424, 64);
			this.introLabel.Text = "Welcome to EtiVo. Before it starts, EtiVo needs to know where to keep the shows it " +
				"records and, to fetch shows from your TiVo with TiVo To Go, your TiVo's media access key. " +
				"Everything else can be set later with Configure in EtiVo Status.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(424, 16);
			this.label1.Text = "Keep the shows in this directory:";
			// 
			// directoryTextbox
			// 
			this.directoryTextbox.Location = new System.Drawing.Point(8, 100);
			this.directoryTextbox.Name = "directoryTextbox";
			this.directoryTextbox.Size = new System.Drawing.Size(384, 20);
			this.directoryTextbox.TabIndex = 0;
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(400, 99);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(32, 22);
			this.browseButton.TabIndex = 1;
			this.browseButton.Text = "...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 136);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(176, 16);
			this.label3.Text = "Encoding profile:";
			// 
			// profileCombo
			// 
			this.profileCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.profileCombo.Location = new System.Drawing.Point(184, 132);
			this.profileCombo.Name = "profileCombo";
			this.profileCombo.Size = new System.Drawing.Size(248, 21);
			this.profileCombo.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 168);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 16);
			this.label2.Text = "TiVo To Go media access key:";
			// 
			// makLabel
			// 
			this.makLabel.Location = new System.Drawing.Point(184, 168);
			this.makLabel.Name = "makLabel";
			this.makLabel.Size = new System.Drawing.Size(104, 16);
			// 
			// tivoToGoButton
			// 
			this.tivoToGoButton.Location = new System.Drawing.Point(296, 164);
			this.tivoToGoButton.Name = "tivoToGoButton";
			this.tivoToGoButton.Size = new System.Drawing.Size(136, 24);
			this.tivoToGoButton.TabIndex = 3;
			this.tivoToGoButton.Text = "TiVo To Go Info...";
			this.tivoToGoButton.Click += new System.EventHandler(this.tivoToGoButton_Click);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 200);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.Text = "Video sources:";
			// 
			// sourcesLabel
			// 
			this.sourcesLabel.Location = new System.Drawing.Point(104, 200);
			this.sourcesLabel.Name = "sourcesLabel";
			this.sourcesLabel.Size = new System.Drawing.Size(184, 16);
			// 
			// findTiVosButton
			// 
			this.findTiVosButton.Location = new System.Drawing.Point(296, 196);
			this.findTiVosButton.Name = "findTiVosButton";
			this.findTiVosButton.Size = new System.Drawing.Size(136, 24);
			this.findTiVosButton.TabIndex = 4;
			this.findTiVosButton.Text = "Find TiVos...";
			this.findTiVosButton.Click += new System.EventHandler(this.findTiVosButton_Click);
			// 
			// startServiceCheckbox
			// 
			this.startServiceCheckbox.Checked = true;
			this.startServiceCheckbox.Location = new System.Drawing.Point(8, 232);
			this.startServiceCheckbox.Name = "startServiceCheckbox";
			this.startServiceCheckbox.Size = new System.Drawing.Size(424, 20);
			this.startServiceCheckbox.TabIndex = 5;
			this.startServiceCheckbox.Text = "Start the EtiVo service now";
			// 
			// moreButton
			// 
			this.moreButton.Location = new System.Drawing.Point(8, 268);
			this.moreButton.Name = "moreButton";
			this.moreButton.Size = new System.Drawing.Size(120, 24);
			this.moreButton.TabIndex = 6;
			this.moreButton.Text = "More Settings...";
			this.moreButton.Click += new System.EventHandler(this.moreButton_Click);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(264, 268);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 24);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(352, 268);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// InitialConfig
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(440, 302);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.introLabel, this.label1, this.directoryTextbox, this.browseButton, this.label3, this.profileCombo, this.label2, this.makLabel,
				this.tivoToGoButton, this.label4, this.sourcesLabel, this.findTiVosButton, this.startServiceCheckbox, this.moreButton, this.okButton, this.cancelButton});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InitialConfig";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EtiVo Setup";
			this.Load += new System.EventHandler(this.InitialConfig_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void InitialConfig_Load(object sender, EventArgs e)
		{
			Utils.TurnFlat(this);
			ShowLocation();
			ShowSettings();
		}

		/// <summary>Shows the first location; a new one goes beside the program.</summary>
		private void ShowLocation()
		{
			LocationSettingsCollection locations = m_writer.LocationSettingsCollection;
			// Path.GetFullPath shows a relative Dir resolved against the current directory. With
			// no location or an empty Dir, the box proposes a Shows folder under the program
			// directory.
			if (locations.Count > 0 && !Utils.IsNullOrEmpty(locations[0].Dir))
				this.directoryTextbox.Text = Path.GetFullPath(locations[0].Dir);
			else
				this.directoryTextbox.Text = Path.Combine(Config.EtiVoServerDirectory, "Shows");
		}

		/// <summary>
		/// Shows the first profile (else the profile files of the program folder to choose from),
		/// whether a key is set and the sources.
		/// </summary>
		private void ShowSettings()
		{
			this.profileCombo.Items.Clear();
			EncoderProfileSettingsCollection profiles = m_writer.EncoderProfileSettingsCollection;
			// An existing first profile is shown alone and the list is locked, so this window
			// never replaces it. Otherwise every *.wme file in the program directory is offered.
			if (profiles.Count > 0)
				this.profileCombo.Items.Add(profiles[0].FileName);
			else
			{
				foreach (string file in Directory.GetFiles(Config.EtiVoServerDirectory, "*.wme"))
					this.profileCombo.Items.Add(Path.GetFileName(file));
			}
			this.profileCombo.Enabled = profiles.Count == 0;
			// With no profile and no *.wme file, the list stays empty with nothing selected, which
			// SaveSettings then refuses.
			if (this.profileCombo.Items.Count > 0)
				this.profileCombo.SelectedIndex = 0;

			TiVoToGoInfo info = new TiVoToGoInfo(m_writer.GetElement("tivoToGo", false), false);
			// Only whether the key is set is shown, never the key itself.
			this.makLabel.Text = Utils.IsNullOrEmpty(info.Mak) ? "not set" : "set";

			string sources = "";
			foreach (VideoSourceSettings source in m_writer.VideoSourceSettingsCollection)
				sources += (sources.Length > 0 ? ", " : "") + source.Name;
			this.sourcesLabel.Text = (sources.Length > 0) ? sources : "none";
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			this.folderBrowserDialog.SelectedPath = this.directoryTextbox.Text;
			if (this.folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
				this.directoryTextbox.Text = this.folderBrowserDialog.SelectedPath;
		}

		private void tivoToGoButton_Click(object sender, EventArgs e)
		{
			new TiVoToGoInfoConfigForm(m_writer).ShowDialog(this);
			// Refreshed because the dialog edits the same writer.
			ShowSettings();
		}

		/// <summary>Adds the TiVos found on the network as TiVo To Go sources (asks for the key first).</summary>
		private void findTiVosButton_Click(object sender, EventArgs e)
		{
			AutoDetectTiVoToGo.AutoDetect(m_writer, this);
			ShowSettings();
		}

		/// <summary>Saves what is set here, then opens the configuration window on the saved file.</summary>
		private void moreButton_Click(object sender, EventArgs e)
		{
			if (!SaveSettings())
				return;
			new ConfigForm().ShowDialog(this);
			// Rereads the file so that this window shows, and later saves, what the configuration
			// window left there.
			m_writer.Load();
			ShowLocation();
			ShowSettings();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (!SaveSettings())
				return;

			if (this.startServiceCheckbox.Checked)
			{
				try
				{
					// Starting is attempted only after the settings are saved. A failure is
					// reported, but the dialog still closes with OK, since the settings are
					// already written.
					new ServiceController("EtiVoServer").Start();
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "Could not start the EtiVo service: " + ex.Message, "EtiVo",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Makes the directory and sets it as the first location, adds the chosen profile when
		/// there is none, then writes Settings.Xml. False when the directory can't be made or no
		/// profile is there.
		/// </summary>
		private bool SaveSettings()
		{
			string dir = this.directoryTextbox.Text.Trim();
			try
			{
				// An empty path is thrown into the same catch, so it gets the same message as a
				// path that can't be created. CreateDirectory does nothing for a directory that
				// already exists.
				if (dir.Length == 0)
					throw new ArgumentException("No directory is given.");
				Directory.CreateDirectory(dir);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "EtiVo can't keep the shows in \"" + dir + "\": " + ex.Message, "EtiVo",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.directoryTextbox.Focus();
				return false;
			}
			// The directory has already been created by this point, even when this check stops the
			// save.
			if (this.profileCombo.SelectedItem == null)
			{
				MessageBox.Show(this, "EtiVo needs an encoding profile, but there is no profile file (*.wme) in " +
					Config.EtiVoServerDirectory + ".", "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			EncoderProfileSettingsCollection profiles = m_writer.EncoderProfileSettingsCollection;
			if (profiles.Count == 0)
			{
				// The description is the file name without its extension, e.g. "Standard.wme"
				// gives "Standard".
				EncoderProfileSettings profile = profiles.Add();
				profile.FileName = (string)this.profileCombo.SelectedItem;
				profile.Description = Path.GetFileNameWithoutExtension(profile.FileName);
			}

			LocationSettingsCollection locations = m_writer.LocationSettingsCollection;
			// The first location is reused, or one is added when there is none, so the chosen
			// directory always becomes the first location that ShowLocation reads.
			LocationSettings location = (locations.Count > 0) ? locations[0] : locations.Add();
			if (location.Dir != dir)
				location.Dir = dir;
			m_writer.Save(true);
			return true;
		}
	}
}

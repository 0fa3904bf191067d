/*
 * Loads one configuration through a ConfigWriter, shows it across tabbed pages, and writes each
 * edit straight into the writer's settings objects as the user types or leaves a field. Single
 * values go through Leave handlers, or through reflection on property names kept in checkbox Tags.
 * List pages keep each settings object in its row's Tag and track a current row that the
 * TextChanged handlers write through. Apply, OK and Cancel decide when the writer saves. The
 * writer's OnDirty, OnSave and OnChanged events drive the Apply button and a reload prompt, with
 * four bool fields guarding against events the form raises itself.
 */
namespace EtiVo.Service.UI
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Resources;
	using System.Globalization;
	using System.Drawing.Imaging;
	using EtiVo.Service.Management;
	using EtiVo.Service.Addin;


	/// <summary>
	/// Settings dialog that edits one ConfigWriter in place. Each tab either binds a list view to a
	/// settings collection, with the ListViewItem.Tag holding the settings object, or binds single
	/// controls to writer properties.
	/// </summary>
	public class ConfigForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// True while this form writes the config file, so that OnChanged does not treat our own
		/// save as an outside edit and offer a reload.
		/// </summary>
		private bool m_saving = false;
		/// <summary>
		/// Remote encoder row whose settings the detail boxes write into, or null when no row is
		/// selected. SetCurrentRemoteEncoder keeps it null while it refills the boxes.
		/// </summary>
		private System.Windows.Forms.ListViewItem m_currentRemoteEncoder = null;
		/// <summary>
		/// Location row that the directory, free space and HTTP boxes edit, or null. It follows the
		/// same null-while-filling pattern as the remote encoder row.
		/// </summary>
		private System.Windows.Forms.ListViewItem m_currentLocation = null;
		/// <summary>
		/// Profile row that the file name and description boxes edit, or null. SwapProfile and the
		/// profile buttons use its Index as the collection index.
		/// </summary>
		private System.Windows.Forms.ListViewItem m_currentProfile = null;
		/// <summary>
		/// Sources, signatures and formats are bound by separate handler objects that receive this
		/// form. LoadSettings creates new ones on each load, bound to the new writer's collections.
		/// </summary>
		private VideoSourceListHandler m_videoSourceListHandler;
		private SignatureListHandler m_signatureListHandler;
		private VideoFormatListHandler m_videoFormatListHandler;
		/// <summary>
		/// The writer every handler reads and writes through. It is null until ConfigForm_Load runs
		/// LoadSettings, is replaced on each reload, and is released in Dispose.
		/// </summary>
		private ConfigWriter m_writer = null;
		/// <summary>
		/// Set just before OK or Cancel call Close(), so ConfigForm_Closing does not ask the "lose
		/// your changes" question a second time.
		/// </summary>
		private bool m_closing = false;
		/// <summary>
		/// Keeps a single reload prompt pending. Further change notifications are dropped until
		/// AskAboutReload finishes.
		/// </summary>
		private bool m_inReloadQuestion = false;
		/// <summary>
		/// True while LoadSettings fills the controls, so the TextChanged events this raises do not
		/// enable Apply.
		/// </summary>
		private bool m_initializing = false;
		private System.Windows.Forms.TabPage modeTab;
		private System.Windows.Forms.TextBox listenTextbox;
		private System.Windows.Forms.CheckBox bridgeModeCheckbox;
		private System.Windows.Forms.CheckBox logToFileCheckbox;
		private System.Windows.Forms.CheckBox encodeOnIdleCheckbox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button editReadyMailButton;
		private System.Windows.Forms.Button browseNotificationMailButton;
		private System.Windows.Forms.TextBox notificationEmailContents;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox etivoWebAddress;
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.Button okayButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox keepSourceFilesCheckBox;
		private System.Windows.Forms.TextBox previewImagesTextBox;
		private System.Windows.Forms.CheckBox checkNewVersionCheckBox;
        private System.Windows.Forms.TabPage sourcesPage;
		/// <summary>
		/// Marked internal, unlike most controls here, so code in the same assembly outside this
		/// class can reach it.
		/// </summary>
		internal System.Windows.Forms.ListView sourcesList;
		private System.Windows.Forms.ColumnHeader sourceNameColumn;
		private System.Windows.Forms.ColumnHeader sourceTypeColumn;
		private System.Windows.Forms.Label label13;
		internal System.Windows.Forms.Button configureVideoButton;
		internal System.Windows.Forms.TextBox videoSourceNameTextbox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button addSourceButton;
		internal System.Windows.Forms.Button removeSourceButton;
		private System.Windows.Forms.TabPage remoteEncodersPage;
		private System.Windows.Forms.ListView remoteEncodersList;
		private System.Windows.Forms.ColumnHeader encoderNameColumn;
		private System.Windows.Forms.ColumnHeader encoderHostColumn;
		private System.Windows.Forms.ColumnHeader encoderTestColumn;
		private System.Windows.Forms.TextBox encoderNameTextbox;
		private System.Windows.Forms.TextBox encoderHostTextbox;
		private System.Windows.Forms.TextBox encoderPasswordTextbox;
		private System.Windows.Forms.TextBox encoderPortTextbox;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.TextBox encoderStressTextbox;
		private System.Windows.Forms.Button addNewEncoderButton;
		private System.Windows.Forms.Button removeEncoderButton;
		private System.Windows.Forms.Button testEncodersButton;
		private System.Windows.Forms.ColumnHeader locationColumn;
		private System.Windows.Forms.ColumnHeader locationMinimumSizeColumn;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.ColumnHeader locationTestColumn;
		internal System.Windows.Forms.ListView locationsList;
		private System.Windows.Forms.Label label26;
		internal System.Windows.Forms.TextBox locationDirTextbox;
		internal System.Windows.Forms.TextBox locationHttpTextbox;
		internal System.Windows.Forms.TextBox locationFreeTextbox;
		internal System.Windows.Forms.Button removeLocationButton;
		private System.Windows.Forms.Button locationsAddNewButton;
		private System.Windows.Forms.Button locationsTestButton;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.TextBox locationTestResultTextbox;
		private System.Windows.Forms.TabPage locationsTabPage;
		private System.Windows.Forms.TabControl mainTab;
        private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label encoderShortNameLabel;
		private System.Windows.Forms.Button configureEncoderButton;
		private System.Windows.Forms.Button changeEncoderButton;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.Button locationBrowseFolderButton;
		private System.Windows.Forms.TabPage advancedConfigTab;
		private System.Windows.Forms.LinkLabel etivoLink;
		private System.Windows.Forms.LinkLabel viewEtiVoLogLink;
		private System.Windows.Forms.LinkLabel viewSlaveEncoderLogLink;
		private System.Windows.Forms.TabPage videoProfileTabPage;
		private System.Windows.Forms.ColumnHeader encodingProfileFileName;
		private System.Windows.Forms.ListView encoderProfileList;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox encoderProfileFileNameTextbox;
		private System.Windows.Forms.Button encoderProfileBrowseButton;
		private System.Windows.Forms.Button encoderProfileTestButton;
		private System.Windows.Forms.Button encoderProfileRemoveButton;
		private System.Windows.Forms.Button encoderProfileAddNewButton;
		private System.Windows.Forms.OpenFileDialog openEncoderProfileFileDialog;
		private System.Windows.Forms.OpenFileDialog openReadyMailFileDialog;
		private System.Windows.Forms.ColumnHeader encoderProfileTestResults;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox passwordTextbox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox startupInIdleCheckBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button profileMoveDownButton;
        private System.Windows.Forms.Button profileMoveUpButton;
        private System.Windows.Forms.Button remoteEncoderMoveUpButton;
        private System.Windows.Forms.Button remoteEncoderMoveDownButton;
        private System.Windows.Forms.CheckBox autoTiVoOnCheckbox;
        private System.Windows.Forms.CheckBox transcodeAllCheckbox;
        private System.Windows.Forms.Button remoteEncoderTimeTable;
        private System.Windows.Forms.TabPage signaturePage;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Button signatureAddNewButton;
        internal System.Windows.Forms.Button signatureRemoveButton;
        internal System.Windows.Forms.ListView signaturesList;
        private System.Windows.Forms.ColumnHeader signatureNameColumn;
        private System.Windows.Forms.ColumnHeader signatureSignatureColumn;
        internal System.Windows.Forms.TextBox otherSignatureTextbox;
        internal System.Windows.Forms.RadioButton titleDefaultSignature;
        internal System.Windows.Forms.RadioButton titleRecordDateSignature;
        internal System.Windows.Forms.RadioButton titleEpisodeSignatureRadio;
        internal System.Windows.Forms.RadioButton otherSignatureRadio;
        private System.Windows.Forms.Label label11;
        internal System.Windows.Forms.TextBox signatureExampleTextbox;
        private System.Windows.Forms.Label label666;
        internal System.Windows.Forms.TextBox signatureTitleTextbox;
        private System.Windows.Forms.TextBox helpLabel;
        private System.Windows.Forms.Button autoDetectButton;
        private System.Windows.Forms.CheckBox autoResizePreviewImageCheckbox;
        private System.Windows.Forms.TabPage videoFormatTab;
        internal System.Windows.Forms.Button videoFormatRemoveButton;
        internal System.Windows.Forms.Button videoFormatAddButton;
        internal System.Windows.Forms.ListView videoFormatList;
        private System.Windows.Forms.ColumnHeader vfExtensionColumn;
        private System.Windows.Forms.ColumnHeader vfNameColumn;
        internal System.Windows.Forms.CheckBox videoFormatAvoidPreviewCheckbox;
        private System.Windows.Forms.Label label2143;
        internal System.Windows.Forms.TextBox videoFormatExtensionTextbox;
        private System.Windows.Forms.Label label47823;
        internal System.Windows.Forms.TextBox videoFormatNameTextbox;
        private System.Windows.Forms.Button testEtiVoButton;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox runStatusOnStartupCheckbox;
        internal System.Windows.Forms.Button testFormat;
        private System.Windows.Forms.OpenFileDialog openFormatTestFile;
        private System.Windows.Forms.Button testSourceEncodingButton;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ColumnHeader profileDescriptionColumn;
        internal System.Windows.Forms.TextBox encoderProfileDescriptionTextBox;
        private System.Windows.Forms.Button tivoToGoInfoButton;
		private System.ComponentModel.Container components = null;

		public ConfigForm()
		{
			// Builds and wires every control. Settings are not read here. That waits for the Load
			// event, which runs LoadSettings.
			InitializeComponent();
            System.Windows.Forms.Application.EnableVisualStyles();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The writer is released on both dispose paths, not only when disposing is true.
			if (m_writer != null)
				m_writer.Dispose();

			// Designer components are released only on the managed dispose path.
			if( disposing )
			{
				if ( components != null ) 
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigForm));
            this.mainTab = new System.Windows.Forms.TabControl();
            this.modeTab = new System.Windows.Forms.TabPage();
            this.testSourceEncodingButton = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.runStatusOnStartupCheckbox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.passwordTextbox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.viewSlaveEncoderLogLink = new System.Windows.Forms.LinkLabel();
            this.viewEtiVoLogLink = new System.Windows.Forms.LinkLabel();
            this.changeEncoderButton = new System.Windows.Forms.Button();
            this.configureEncoderButton = new System.Windows.Forms.Button();
            this.encoderShortNameLabel = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.listenTextbox = new System.Windows.Forms.TextBox();
            this.bridgeModeCheckbox = new System.Windows.Forms.CheckBox();
            this.logToFileCheckbox = new System.Windows.Forms.CheckBox();
            this.encodeOnIdleCheckbox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.advancedConfigTab = new System.Windows.Forms.TabPage();
            this.autoResizePreviewImageCheckbox = new System.Windows.Forms.CheckBox();
            this.transcodeAllCheckbox = new System.Windows.Forms.CheckBox();
            this.startupInIdleCheckBox = new System.Windows.Forms.CheckBox();
            this.checkNewVersionCheckBox = new System.Windows.Forms.CheckBox();
            this.previewImagesTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.keepSourceFilesCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.editReadyMailButton = new System.Windows.Forms.Button();
            this.browseNotificationMailButton = new System.Windows.Forms.Button();
            this.notificationEmailContents = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.etivoWebAddress = new System.Windows.Forms.TextBox();
            this.autoTiVoOnCheckbox = new System.Windows.Forms.CheckBox();
            this.sourcesPage = new System.Windows.Forms.TabPage();
            this.autoDetectButton = new System.Windows.Forms.Button();
            this.removeSourceButton = new System.Windows.Forms.Button();
            this.addSourceButton = new System.Windows.Forms.Button();
            this.configureVideoButton = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.videoSourceNameTextbox = new System.Windows.Forms.TextBox();
            this.sourcesList = new System.Windows.Forms.ListView();
            this.sourceNameColumn = new System.Windows.Forms.ColumnHeader();
            this.sourceTypeColumn = new System.Windows.Forms.ColumnHeader();
            this.locationsTabPage = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.locationBrowseFolderButton = new System.Windows.Forms.Button();
            this.locationTestResultTextbox = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.locationsTestButton = new System.Windows.Forms.Button();
            this.locationsAddNewButton = new System.Windows.Forms.Button();
            this.removeLocationButton = new System.Windows.Forms.Button();
            this.locationHttpTextbox = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.locationFreeTextbox = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.locationDirTextbox = new System.Windows.Forms.TextBox();
            this.locationsList = new System.Windows.Forms.ListView();
            this.locationColumn = new System.Windows.Forms.ColumnHeader();
            this.locationMinimumSizeColumn = new System.Windows.Forms.ColumnHeader();
            this.locationTestColumn = new System.Windows.Forms.ColumnHeader();
            this.signaturePage = new System.Windows.Forms.TabPage();
            this.label666 = new System.Windows.Forms.Label();
            this.signatureTitleTextbox = new System.Windows.Forms.TextBox();
            this.signatureExampleTextbox = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.otherSignatureRadio = new System.Windows.Forms.RadioButton();
            this.titleEpisodeSignatureRadio = new System.Windows.Forms.RadioButton();
            this.titleRecordDateSignature = new System.Windows.Forms.RadioButton();
            this.titleDefaultSignature = new System.Windows.Forms.RadioButton();
            this.signatureAddNewButton = new System.Windows.Forms.Button();
            this.signatureRemoveButton = new System.Windows.Forms.Button();
            this.otherSignatureTextbox = new System.Windows.Forms.TextBox();
            this.signaturesList = new System.Windows.Forms.ListView();
            this.signatureNameColumn = new System.Windows.Forms.ColumnHeader();
            this.signatureSignatureColumn = new System.Windows.Forms.ColumnHeader();
            this.videoProfileTabPage = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.encoderProfileDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.profileMoveUpButton = new System.Windows.Forms.Button();
            this.profileMoveDownButton = new System.Windows.Forms.Button();
            this.encoderProfileTestButton = new System.Windows.Forms.Button();
            this.encoderProfileRemoveButton = new System.Windows.Forms.Button();
            this.encoderProfileAddNewButton = new System.Windows.Forms.Button();
            this.encoderProfileBrowseButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.encoderProfileFileNameTextbox = new System.Windows.Forms.TextBox();
            this.encoderProfileList = new System.Windows.Forms.ListView();
            this.encodingProfileFileName = new System.Windows.Forms.ColumnHeader();
            this.profileDescriptionColumn = new System.Windows.Forms.ColumnHeader();
            this.encoderProfileTestResults = new System.Windows.Forms.ColumnHeader();
            this.videoFormatTab = new System.Windows.Forms.TabPage();
            this.testFormat = new System.Windows.Forms.Button();
            this.videoFormatAvoidPreviewCheckbox = new System.Windows.Forms.CheckBox();
            this.label47823 = new System.Windows.Forms.Label();
            this.videoFormatNameTextbox = new System.Windows.Forms.TextBox();
            this.videoFormatRemoveButton = new System.Windows.Forms.Button();
            this.videoFormatAddButton = new System.Windows.Forms.Button();
            this.label2143 = new System.Windows.Forms.Label();
            this.videoFormatExtensionTextbox = new System.Windows.Forms.TextBox();
            this.videoFormatList = new System.Windows.Forms.ListView();
            this.vfExtensionColumn = new System.Windows.Forms.ColumnHeader();
            this.vfNameColumn = new System.Windows.Forms.ColumnHeader();
            this.remoteEncodersPage = new System.Windows.Forms.TabPage();
            this.remoteEncoderTimeTable = new System.Windows.Forms.Button();
            this.remoteEncoderMoveUpButton = new System.Windows.Forms.Button();
            this.remoteEncoderMoveDownButton = new System.Windows.Forms.Button();
            this.testEncodersButton = new System.Windows.Forms.Button();
            this.removeEncoderButton = new System.Windows.Forms.Button();
            this.addNewEncoderButton = new System.Windows.Forms.Button();
            this.encoderStressTextbox = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.encoderPortTextbox = new System.Windows.Forms.TextBox();
            this.encoderPasswordTextbox = new System.Windows.Forms.TextBox();
            this.encoderHostTextbox = new System.Windows.Forms.TextBox();
            this.encoderNameTextbox = new System.Windows.Forms.TextBox();
            this.remoteEncodersList = new System.Windows.Forms.ListView();
            this.encoderNameColumn = new System.Windows.Forms.ColumnHeader();
            this.encoderHostColumn = new System.Windows.Forms.ColumnHeader();
            this.encoderTestColumn = new System.Windows.Forms.ColumnHeader();
            this.applyButton = new System.Windows.Forms.Button();
            this.okayButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.etivoLink = new System.Windows.Forms.LinkLabel();
            this.openReadyMailFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.openEncoderProfileFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.helpLabel = new System.Windows.Forms.TextBox();
            this.testEtiVoButton = new System.Windows.Forms.Button();
            this.openFormatTestFile = new System.Windows.Forms.OpenFileDialog();
            this.tivoToGoInfoButton = new System.Windows.Forms.Button();
            this.mainTab.SuspendLayout();
            this.modeTab.SuspendLayout();
            this.advancedConfigTab.SuspendLayout();
            this.sourcesPage.SuspendLayout();
            this.locationsTabPage.SuspendLayout();
            this.signaturePage.SuspendLayout();
            this.videoProfileTabPage.SuspendLayout();
            this.videoFormatTab.SuspendLayout();
            this.remoteEncodersPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTab
            // 
            this.mainTab.Controls.Add(this.modeTab);
            this.mainTab.Controls.Add(this.advancedConfigTab);
            this.mainTab.Controls.Add(this.sourcesPage);
            this.mainTab.Controls.Add(this.locationsTabPage);
            this.mainTab.Controls.Add(this.signaturePage);
            this.mainTab.Controls.Add(this.videoProfileTabPage);
            this.mainTab.Controls.Add(this.videoFormatTab);
            this.mainTab.Controls.Add(this.remoteEncodersPage);
            this.mainTab.Location = new System.Drawing.Point(8, 8);
            this.mainTab.Name = "mainTab";
            this.mainTab.SelectedIndex = 0;
            this.mainTab.Size = new System.Drawing.Size(536, 368);
            this.mainTab.TabIndex = 0;
            this.mainTab.Tag = "xxx";
            this.mainTab.SelectedIndexChanged += new System.EventHandler(this.mainTab_SelectedIndexChanged);
            // 
            // modeTab
            // 
            this.modeTab.Controls.Add(this.testSourceEncodingButton);
            this.modeTab.Controls.Add(this.pictureBox1);
            this.modeTab.Controls.Add(this.runStatusOnStartupCheckbox);
            this.modeTab.Controls.Add(this.label5);
            this.modeTab.Controls.Add(this.passwordTextbox);
            this.modeTab.Controls.Add(this.label3);
            this.modeTab.Controls.Add(this.viewSlaveEncoderLogLink);
            this.modeTab.Controls.Add(this.viewEtiVoLogLink);
            this.modeTab.Controls.Add(this.changeEncoderButton);
            this.modeTab.Controls.Add(this.configureEncoderButton);
            this.modeTab.Controls.Add(this.encoderShortNameLabel);
            this.modeTab.Controls.Add(this.label28);
            this.modeTab.Controls.Add(this.listenTextbox);
            this.modeTab.Controls.Add(this.bridgeModeCheckbox);
            this.modeTab.Controls.Add(this.logToFileCheckbox);
            this.modeTab.Controls.Add(this.encodeOnIdleCheckbox);
            this.modeTab.Controls.Add(this.label2);
            this.modeTab.Location = new System.Drawing.Point(4, 22);
            this.modeTab.Name = "modeTab";
            this.modeTab.Size = new System.Drawing.Size(528, 342);
            this.modeTab.TabIndex = 1;
            this.modeTab.Text = "General";
            this.modeTab.Click += new System.EventHandler(this.modeTab_Click);
            // 
            // testSourceEncodingButton
            // 
            this.testSourceEncodingButton.Location = new System.Drawing.Point(184, 136);
            this.testSourceEncodingButton.Name = "testSourceEncodingButton";
            this.testSourceEncodingButton.Size = new System.Drawing.Size(80, 24);
            this.testSourceEncodingButton.TabIndex = 26;
            this.testSourceEncodingButton.Text = "Test...";
            this.testSourceEncodingButton.Click += new System.EventHandler(this.testSourceEncodingButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(168, 304);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(56, 32);
            this.pictureBox1.TabIndex = 24;
            this.pictureBox1.TabStop = false;
            // 
            // runStatusOnStartupCheckbox
            // 
            this.runStatusOnStartupCheckbox.Location = new System.Drawing.Point(8, 312);
            this.runStatusOnStartupCheckbox.Name = "runStatusOnStartupCheckbox";
            this.runStatusOnStartupCheckbox.Size = new System.Drawing.Size(176, 16);
            this.runStatusOnStartupCheckbox.TabIndex = 25;
            this.runStatusOnStartupCheckbox.Text = "Run EtiVo Status on startup";
            this.runStatusOnStartupCheckbox.CheckedChanged += new System.EventHandler(this.runStatusOnStartupCheckbox_CheckedChanged);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.Red;
            this.label5.Location = new System.Drawing.Point(168, 208);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(336, 16);
            this.label5.TabIndex = 13;
            this.label5.Text = "Do not change this value unless you know what you are doing!";
            // 
            // passwordTextbox
            // 
            this.passwordTextbox.Location = new System.Drawing.Point(72, 176);
            this.passwordTextbox.Name = "passwordTextbox";
            this.passwordTextbox.PasswordChar = '*';
            this.passwordTextbox.Size = new System.Drawing.Size(128, 20);
            this.passwordTextbox.TabIndex = 11;
            this.passwordTextbox.Text = "";
            this.passwordTextbox.TextChanged += new System.EventHandler(this.EnableApply);
            this.passwordTextbox.Leave += new System.EventHandler(this.passwordTextbox_Leave);
            // 
            // label3
            // 
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(8, 176);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 16);
            this.label3.TabIndex = 10;
            this.label3.Text = "Pass&word:";
            // 
            // viewSlaveEncoderLogLink
            // 
            this.viewSlaveEncoderLogLink.Location = new System.Drawing.Point(248, 80);
            this.viewSlaveEncoderLogLink.Name = "viewSlaveEncoderLogLink";
            this.viewSlaveEncoderLogLink.Size = new System.Drawing.Size(144, 16);
            this.viewSlaveEncoderLogLink.TabIndex = 5;
            this.viewSlaveEncoderLogLink.TabStop = true;
            this.viewSlaveEncoderLogLink.Text = "View SlaveEncoder.log";
            this.viewSlaveEncoderLogLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.viewSlaveEncoderLogLink_LinkClicked);
            // 
            // viewEtiVoLogLink
            // 
            this.viewEtiVoLogLink.Location = new System.Drawing.Point(168, 80);
            this.viewEtiVoLogLink.Name = "viewEtiVoLogLink";
            this.viewEtiVoLogLink.Size = new System.Drawing.Size(88, 16);
            this.viewEtiVoLogLink.TabIndex = 4;
            this.viewEtiVoLogLink.TabStop = true;
            this.viewEtiVoLogLink.Text = "View EtiVo.log";
            this.viewEtiVoLogLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.viewEtiVoLogLink_LinkClicked);
            // 
            // changeEncoderButton
            // 
            this.changeEncoderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.changeEncoderButton.Location = new System.Drawing.Point(96, 136);
            this.changeEncoderButton.Name = "changeEncoderButton";
            this.changeEncoderButton.Size = new System.Drawing.Size(80, 24);
            this.changeEncoderButton.TabIndex = 9;
            this.changeEncoderButton.Text = "Chan&ge...";
            this.changeEncoderButton.Click += new System.EventHandler(this.changeEncoderButton_Click);
            // 
            // configureEncoderButton
            // 
            this.configureEncoderButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.configureEncoderButton.Location = new System.Drawing.Point(8, 136);
            this.configureEncoderButton.Name = "configureEncoderButton";
            this.configureEncoderButton.Size = new System.Drawing.Size(80, 24);
            this.configureEncoderButton.TabIndex = 8;
            this.configureEncoderButton.Text = "&Configure...";
            this.configureEncoderButton.Click += new System.EventHandler(this.configureEncoderButton_Click);
            // 
            // encoderShortNameLabel
            // 
            this.encoderShortNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.encoderShortNameLabel.Location = new System.Drawing.Point(136, 112);
            this.encoderShortNameLabel.Name = "encoderShortNameLabel";
            this.encoderShortNameLabel.Size = new System.Drawing.Size(368, 16);
            this.encoderShortNameLabel.TabIndex = 7;
            // 
            // label28
            // 
            this.label28.Location = new System.Drawing.Point(8, 112);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(136, 16);
            this.label28.TabIndex = 6;
            this.label28.Text = "Encoding method to use:";
            // 
            // listenTextbox
            // 
            this.listenTextbox.Location = new System.Drawing.Point(72, 16);
            this.listenTextbox.Name = "listenTextbox";
            this.listenTextbox.Size = new System.Drawing.Size(72, 20);
            this.listenTextbox.TabIndex = 1;
            this.listenTextbox.Text = "6969";
            this.listenTextbox.TextChanged += new System.EventHandler(this.EnableApply);
            this.listenTextbox.Leave += new System.EventHandler(this.listenTextbox_Leave);
            // 
            // bridgeModeCheckbox
            // 
            this.bridgeModeCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bridgeModeCheckbox.Location = new System.Drawing.Point(8, 208);
            this.bridgeModeCheckbox.Name = "bridgeModeCheckbox";
            this.bridgeModeCheckbox.Size = new System.Drawing.Size(160, 16);
            this.bridgeModeCheckbox.TabIndex = 12;
            this.bridgeModeCheckbox.Tag = "BridgeMode";
            this.bridgeModeCheckbox.Text = "&Run EtiVo in bridge mode.";
            this.bridgeModeCheckbox.Click += new System.EventHandler(this.SetBoolProperty);
            // 
            // logToFileCheckbox
            // 
            this.logToFileCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.logToFileCheckbox.Location = new System.Drawing.Point(8, 80);
            this.logToFileCheckbox.Name = "logToFileCheckbox";
            this.logToFileCheckbox.Size = new System.Drawing.Size(176, 16);
            this.logToFileCheckbox.TabIndex = 3;
            this.logToFileCheckbox.Tag = "LogToFile";
            this.logToFileCheckbox.Text = "&Log EtiVo activity to a file";
            this.logToFileCheckbox.Click += new System.EventHandler(this.SetBoolProperty);
            // 
            // encodeOnIdleCheckbox
            // 
            this.encodeOnIdleCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.encodeOnIdleCheckbox.Location = new System.Drawing.Point(8, 48);
            this.encodeOnIdleCheckbox.Name = "encodeOnIdleCheckbox";
            this.encodeOnIdleCheckbox.Size = new System.Drawing.Size(136, 16);
            this.encodeOnIdleCheckbox.TabIndex = 2;
            this.encodeOnIdleCheckbox.Tag = "IdleEncoding";
            this.encodeOnIdleCheckbox.Text = "&Encode in Idle priority.";
            this.encodeOnIdleCheckbox.Click += new System.EventHandler(this.SetBoolProperty);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "Listen &port:";
            // 
            // advancedConfigTab
            // 
            this.advancedConfigTab.Controls.Add(this.autoResizePreviewImageCheckbox);
            this.advancedConfigTab.Controls.Add(this.transcodeAllCheckbox);
            this.advancedConfigTab.Controls.Add(this.startupInIdleCheckBox);
            this.advancedConfigTab.Controls.Add(this.checkNewVersionCheckBox);
            this.advancedConfigTab.Controls.Add(this.previewImagesTextBox);
            this.advancedConfigTab.Controls.Add(this.label6);
            this.advancedConfigTab.Controls.Add(this.keepSourceFilesCheckBox);
            this.advancedConfigTab.Controls.Add(this.groupBox1);
            this.advancedConfigTab.Controls.Add(this.editReadyMailButton);
            this.advancedConfigTab.Controls.Add(this.browseNotificationMailButton);
            this.advancedConfigTab.Controls.Add(this.notificationEmailContents);
            this.advancedConfigTab.Controls.Add(this.label10);
            this.advancedConfigTab.Controls.Add(this.label8);
            this.advancedConfigTab.Controls.Add(this.etivoWebAddress);
            this.advancedConfigTab.Controls.Add(this.autoTiVoOnCheckbox);
            this.advancedConfigTab.Location = new System.Drawing.Point(4, 22);
            this.advancedConfigTab.Name = "advancedConfigTab";
            this.advancedConfigTab.Size = new System.Drawing.Size(528, 342);
            this.advancedConfigTab.TabIndex = 0;
            this.advancedConfigTab.Tag = "b";
            this.advancedConfigTab.Text = "Basic";
            // 
            // autoResizePreviewImageCheckbox
            // 
            this.autoResizePreviewImageCheckbox.Location = new System.Drawing.Point(8, 256);
            this.autoResizePreviewImageCheckbox.Name = "autoResizePreviewImageCheckbox";
            this.autoResizePreviewImageCheckbox.Size = new System.Drawing.Size(224, 16);
            this.autoResizePreviewImageCheckbox.TabIndex = 23;
            this.autoResizePreviewImageCheckbox.Tag = "AutoResizePreviewImages";
            this.autoResizePreviewImageCheckbox.Text = "Automatically Resize Preview Images";
            this.autoResizePreviewImageCheckbox.Click += new System.EventHandler(this.SetBoolProperty);
            // 
            // transcodeAllCheckbox
            // 
            this.transcodeAllCheckbox.Location = new System.Drawing.Point(8, 176);
            this.transcodeAllCheckbox.Name = "transcodeAllCheckbox";
            this.transcodeAllCheckbox.Size = new System.Drawing.Size(256, 24);
            this.transcodeAllCheckbox.TabIndex = 9;
            this.transcodeAllCheckbox.Tag = "AutoTiVoAllByDefault";
            this.transcodeAllCheckbox.Text = "Transcode all files off the sources by &default";
            this.transcodeAllCheckbox.Click += new System.EventHandler(this.SetBoolProperty);
            this.transcodeAllCheckbox.BackColorChanged += new System.EventHandler(this.SetBoolProperty);
            // 
            // startupInIdleCheckBox
            // 
            this.startupInIdleCheckBox.Location = new System.Drawing.Point(8, 208);
            this.startupInIdleCheckBox.Name = "startupInIdleCheckBox";
            this.startupInIdleCheckBox.Size = new System.Drawing.Size(144, 16);
            this.startupInIdleCheckBox.TabIndex = 10;
            this.startupInIdleCheckBox.Tag = "IdleStartup";
            this.startupInIdleCheckBox.Text = "&Startup in Idle priority.";
            this.startupInIdleCheckBox.Click += new System.EventHandler(this.SetBoolProperty);
            this.startupInIdleCheckBox.CheckedChanged += new System.EventHandler(this.startupInIdleCheckBox_CheckedChanged);
            // 
            // checkNewVersionCheckBox
            // 
            this.checkNewVersionCheckBox.Location = new System.Drawing.Point(8, 112);
            this.checkNewVersionCheckBox.Name = "checkNewVersionCheckBox";
            this.checkNewVersionCheckBox.Size = new System.Drawing.Size(208, 24);
            this.checkNewVersionCheckBox.TabIndex = 7;
            this.checkNewVersionCheckBox.Tag = "CheckVersion";
            this.checkNewVersionCheckBox.Text = "&Check for new version on startup";
            this.checkNewVersionCheckBox.Click += new System.EventHandler(this.SetBoolProperty);
            // 
            // previewImagesTextBox
            // 
            this.previewImagesTextBox.Location = new System.Drawing.Point(144, 232);
            this.previewImagesTextBox.Name = "previewImagesTextBox";
            this.previewImagesTextBox.Size = new System.Drawing.Size(48, 20);
            this.previewImagesTextBox.TabIndex = 12;
            this.previewImagesTextBox.Text = "";
            this.previewImagesTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ShortValidator);
            this.previewImagesTextBox.TextChanged += new System.EventHandler(this.EnableApply);
            this.previewImagesTextBox.Leave += new System.EventHandler(this.previewImagesTextBox_Leave);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 232);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(136, 16);
            this.label6.TabIndex = 11;
            this.label6.Text = "&Preview images per show:";
            this.label6.Click += new System.EventHandler(this.label6_Click);
            // 
            // keepSourceFilesCheckBox
            // 
            this.keepSourceFilesCheckBox.Location = new System.Drawing.Point(8, 88);
            this.keepSourceFilesCheckBox.Name = "keepSourceFilesCheckBox";
            this.keepSourceFilesCheckBox.Size = new System.Drawing.Size(160, 16);
            this.keepSourceFilesCheckBox.TabIndex = 6;
            this.keepSourceFilesCheckBox.Tag = "KeepTYFiles";
            this.keepSourceFilesCheckBox.Text = "&Keep source files fetched. ";
            this.keepSourceFilesCheckBox.Click += new System.EventHandler(this.SetBoolProperty);
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(8, 72);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(512, 8);
            this.groupBox1.TabIndex = 22;
            this.groupBox1.TabStop = false;
            // 
            // editReadyMailButton
            // 
            this.editReadyMailButton.Location = new System.Drawing.Point(384, 40);
            this.editReadyMailButton.Name = "editReadyMailButton";
            this.editReadyMailButton.Size = new System.Drawing.Size(52, 20);
            this.editReadyMailButton.TabIndex = 4;
            this.editReadyMailButton.Text = "&Edit";
            this.editReadyMailButton.Click += new System.EventHandler(this.editReadyMailButton_Click);
            // 
            // browseNotificationMailButton
            // 
            this.browseNotificationMailButton.Location = new System.Drawing.Point(440, 40);
            this.browseNotificationMailButton.Name = "browseNotificationMailButton";
            this.browseNotificationMailButton.Size = new System.Drawing.Size(52, 20);
            this.browseNotificationMailButton.TabIndex = 5;
            this.browseNotificationMailButton.Text = "&Browse";
            this.browseNotificationMailButton.Click += new System.EventHandler(this.browseNotificationMailButton_Click);
            // 
            // notificationEmailContents
            // 
            this.notificationEmailContents.Location = new System.Drawing.Point(152, 40);
            this.notificationEmailContents.Name = "notificationEmailContents";
            this.notificationEmailContents.Size = new System.Drawing.Size(216, 20);
            this.notificationEmailContents.TabIndex = 3;
            this.notificationEmailContents.Text = "";
            this.notificationEmailContents.TextChanged += new System.EventHandler(this.EnableApply);
            this.notificationEmailContents.Leave += new System.EventHandler(this.notificationEmailContents_Leave);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 40);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(144, 16);
            this.label10.TabIndex = 2;
            this.label10.Text = "&Notification email contents:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(40, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(104, 16);
            this.label8.TabIndex = 0;
            this.label8.Text = "EtiVo&Web Address:";
            // 
            // etivoWebAddress
            // 
            this.etivoWebAddress.Location = new System.Drawing.Point(152, 8);
            this.etivoWebAddress.Name = "etivoWebAddress";
            this.etivoWebAddress.Size = new System.Drawing.Size(344, 20);
            this.etivoWebAddress.TabIndex = 1;
            this.etivoWebAddress.Text = "";
            this.etivoWebAddress.TextChanged += new System.EventHandler(this.EnableApply);
            this.etivoWebAddress.Leave += new System.EventHandler(this.etivoWebAddress_Leave);
            // 
            // autoTiVoOnCheckbox
            // 
            this.autoTiVoOnCheckbox.Location = new System.Drawing.Point(8, 144);
            this.autoTiVoOnCheckbox.Name = "autoTiVoOnCheckbox";
            this.autoTiVoOnCheckbox.Size = new System.Drawing.Size(192, 24);
            this.autoTiVoOnCheckbox.TabIndex = 8;
            this.autoTiVoOnCheckbox.Tag = "AutoTiVo";
            this.autoTiVoOnCheckbox.Text = "Auto&TiVo on when starting up";
            this.autoTiVoOnCheckbox.Click += new System.EventHandler(this.SetBoolProperty);
            // 
            // sourcesPage
            // 
            this.sourcesPage.Controls.Add(this.tivoToGoInfoButton);
            this.sourcesPage.Controls.Add(this.autoDetectButton);
            this.sourcesPage.Controls.Add(this.removeSourceButton);
            this.sourcesPage.Controls.Add(this.addSourceButton);
            this.sourcesPage.Controls.Add(this.configureVideoButton);
            this.sourcesPage.Controls.Add(this.label13);
            this.sourcesPage.Controls.Add(this.videoSourceNameTextbox);
            this.sourcesPage.Controls.Add(this.sourcesList);
            this.sourcesPage.Location = new System.Drawing.Point(4, 22);
            this.sourcesPage.Name = "sourcesPage";
            this.sourcesPage.Size = new System.Drawing.Size(528, 342);
            this.sourcesPage.TabIndex = 2;
            this.sourcesPage.Text = "Video Sources";
            // 
            // autoDetectButton
            // 
            this.autoDetectButton.Location = new System.Drawing.Point(200, 168);
            this.autoDetectButton.Name = "autoDetectButton";
            this.autoDetectButton.Size = new System.Drawing.Size(88, 24);
            this.autoDetectButton.TabIndex = 3;
            this.autoDetectButton.Text = "Auto &Detect";
            this.autoDetectButton.Click += new System.EventHandler(this.autoDetectButton_Click);
            // 
            // removeSourceButton
            // 
            this.removeSourceButton.Location = new System.Drawing.Point(104, 168);
            this.removeSourceButton.Name = "removeSourceButton";
            this.removeSourceButton.Size = new System.Drawing.Size(88, 24);
            this.removeSourceButton.TabIndex = 2;
            this.removeSourceButton.Text = "&Remove";
            // 
            // addSourceButton
            // 
            this.addSourceButton.Location = new System.Drawing.Point(8, 168);
            this.addSourceButton.Name = "addSourceButton";
            this.addSourceButton.Size = new System.Drawing.Size(88, 24);
            this.addSourceButton.TabIndex = 1;
            this.addSourceButton.Text = "A&dd New...";
            this.addSourceButton.Click += new System.EventHandler(this.addSourceButton_Click);
            // 
            // configureVideoButton
            // 
            this.configureVideoButton.Location = new System.Drawing.Point(432, 168);
            this.configureVideoButton.Name = "configureVideoButton";
            this.configureVideoButton.Size = new System.Drawing.Size(88, 24);
            this.configureVideoButton.TabIndex = 4;
            this.configureVideoButton.Text = "&Configure...";
            this.configureVideoButton.Click += new System.EventHandler(this.configureVideoButton_Click);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(8, 224);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(112, 16);
            this.label13.TabIndex = 5;
            this.label13.Text = "&Video Source Name:";
            // 
            // videoSourceNameTextbox
            // 
            this.videoSourceNameTextbox.Location = new System.Drawing.Point(120, 224);
            this.videoSourceNameTextbox.Name = "videoSourceNameTextbox";
            this.videoSourceNameTextbox.Size = new System.Drawing.Size(120, 20);
            this.videoSourceNameTextbox.TabIndex = 6;
            this.videoSourceNameTextbox.Text = "";
            this.videoSourceNameTextbox.TextChanged += new System.EventHandler(this.videoSourceNameTextbox_TextChanged);
            // 
            // sourcesList
            // 
            this.sourcesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.sourceNameColumn,
            this.sourceTypeColumn});
            this.sourcesList.FullRowSelect = true;
            this.sourcesList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.sourcesList.HideSelection = false;
            this.sourcesList.Location = new System.Drawing.Point(8, 8);
            this.sourcesList.MultiSelect = false;
            this.sourcesList.Name = "sourcesList";
            this.sourcesList.Size = new System.Drawing.Size(512, 152);
            this.sourcesList.TabIndex = 0;
            this.sourcesList.View = System.Windows.Forms.View.Details;
            this.sourcesList.DoubleClick += new System.EventHandler(this.sourcesList_DoubleClick);
            // 
            // sourceNameColumn
            // 
            this.sourceNameColumn.Text = "Source Name";
            this.sourceNameColumn.Width = 143;
            // 
            // sourceTypeColumn
            // 
            this.sourceTypeColumn.Text = "Source Type";
            this.sourceTypeColumn.Width = 351;
            // 
            // locationsTabPage
            // 
            this.locationsTabPage.Controls.Add(this.label4);
            this.locationsTabPage.Controls.Add(this.locationBrowseFolderButton);
            this.locationsTabPage.Controls.Add(this.locationTestResultTextbox);
            this.locationsTabPage.Controls.Add(this.label27);
            this.locationsTabPage.Controls.Add(this.locationsTestButton);
            this.locationsTabPage.Controls.Add(this.locationsAddNewButton);
            this.locationsTabPage.Controls.Add(this.removeLocationButton);
            this.locationsTabPage.Controls.Add(this.locationHttpTextbox);
            this.locationsTabPage.Controls.Add(this.label26);
            this.locationsTabPage.Controls.Add(this.locationFreeTextbox);
            this.locationsTabPage.Controls.Add(this.label24);
            this.locationsTabPage.Controls.Add(this.label25);
            this.locationsTabPage.Controls.Add(this.locationDirTextbox);
            this.locationsTabPage.Controls.Add(this.locationsList);
            this.locationsTabPage.Location = new System.Drawing.Point(4, 22);
            this.locationsTabPage.Name = "locationsTabPage";
            this.locationsTabPage.Size = new System.Drawing.Size(528, 342);
            this.locationsTabPage.TabIndex = 4;
            this.locationsTabPage.Text = "Locations";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label4.Location = new System.Drawing.Point(32, 296);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(216, 16);
            this.label4.TabIndex = 24;
            this.label4.Text = "(i.e. http://MyWebServer/MyMovies)";
            // 
            // locationBrowseFolderButton
            // 
            this.locationBrowseFolderButton.Location = new System.Drawing.Point(288, 224);
            this.locationBrowseFolderButton.Name = "locationBrowseFolderButton";
            this.locationBrowseFolderButton.Size = new System.Drawing.Size(24, 24);
            this.locationBrowseFolderButton.TabIndex = 6;
            this.locationBrowseFolderButton.Text = "...";
            this.locationBrowseFolderButton.Click += new System.EventHandler(this.locationBrowseFolderButton_Click);
            // 
            // locationTestResultTextbox
            // 
            this.locationTestResultTextbox.Location = new System.Drawing.Point(320, 232);
            this.locationTestResultTextbox.Multiline = true;
            this.locationTestResultTextbox.Name = "locationTestResultTextbox";
            this.locationTestResultTextbox.ReadOnly = true;
            this.locationTestResultTextbox.Size = new System.Drawing.Size(184, 96);
            this.locationTestResultTextbox.TabIndex = 7;
            this.locationTestResultTextbox.Text = "";
            // 
            // label27
            // 
            this.label27.Location = new System.Drawing.Point(320, 208);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(104, 16);
            this.label27.TabIndex = 23;
            this.label27.Text = "Test Result:";
            // 
            // locationsTestButton
            // 
            this.locationsTestButton.Location = new System.Drawing.Point(440, 168);
            this.locationsTestButton.Name = "locationsTestButton";
            this.locationsTestButton.Size = new System.Drawing.Size(80, 24);
            this.locationsTestButton.TabIndex = 3;
            this.locationsTestButton.Text = "&Test...";
            this.locationsTestButton.Click += new System.EventHandler(this.locationsTestButton_Click);
            // 
            // locationsAddNewButton
            // 
            this.locationsAddNewButton.Location = new System.Drawing.Point(8, 168);
            this.locationsAddNewButton.Name = "locationsAddNewButton";
            this.locationsAddNewButton.Size = new System.Drawing.Size(88, 24);
            this.locationsAddNewButton.TabIndex = 1;
            this.locationsAddNewButton.Text = "A&dd New";
            this.locationsAddNewButton.Click += new System.EventHandler(this.locationsAddNewButton_Click);
            // 
            // removeLocationButton
            // 
            this.removeLocationButton.Location = new System.Drawing.Point(104, 168);
            this.removeLocationButton.Name = "removeLocationButton";
            this.removeLocationButton.Size = new System.Drawing.Size(88, 24);
            this.removeLocationButton.TabIndex = 2;
            this.removeLocationButton.Text = "&Remove";
            this.removeLocationButton.Click += new System.EventHandler(this.removeLocationButton_Click);
            // 
            // locationHttpTextbox
            // 
            this.locationHttpTextbox.Location = new System.Drawing.Point(120, 272);
            this.locationHttpTextbox.Name = "locationHttpTextbox";
            this.locationHttpTextbox.Size = new System.Drawing.Size(160, 20);
            this.locationHttpTextbox.TabIndex = 10;
            this.locationHttpTextbox.Text = "";
            this.locationHttpTextbox.TextChanged += new System.EventHandler(this.locationHttpTextbox_TextChanged);
            // 
            // label26
            // 
            this.label26.Location = new System.Drawing.Point(8, 272);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(104, 16);
            this.label26.TabIndex = 9;
            this.label26.Text = "Full &HTTP location:";
            this.label26.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // locationFreeTextbox
            // 
            this.locationFreeTextbox.Location = new System.Drawing.Point(120, 248);
            this.locationFreeTextbox.Name = "locationFreeTextbox";
            this.locationFreeTextbox.Size = new System.Drawing.Size(160, 20);
            this.locationFreeTextbox.TabIndex = 8;
            this.locationFreeTextbox.Text = "";
            this.locationFreeTextbox.Validating += new System.ComponentModel.CancelEventHandler(this.UIntValidator);
            this.locationFreeTextbox.TextChanged += new System.EventHandler(this.locationFreeTextbox_TextChanged);
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(8, 248);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(104, 16);
            this.label24.TabIndex = 7;
            this.label24.Text = "&Minumum Free GB:";
            this.label24.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(8, 224);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(104, 16);
            this.label25.TabIndex = 4;
            this.label25.Text = "D&irectory:";
            this.label25.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // locationDirTextbox
            // 
            this.locationDirTextbox.Location = new System.Drawing.Point(120, 224);
            this.locationDirTextbox.Name = "locationDirTextbox";
            this.locationDirTextbox.Size = new System.Drawing.Size(160, 20);
            this.locationDirTextbox.TabIndex = 5;
            this.locationDirTextbox.Text = "";
            this.locationDirTextbox.TextChanged += new System.EventHandler(this.locationDirTextbox_TextChanged);
            // 
            // locationsList
            // 
            this.locationsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.locationColumn,
            this.locationMinimumSizeColumn,
            this.locationTestColumn});
            this.locationsList.FullRowSelect = true;
            this.locationsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.locationsList.HideSelection = false;
            this.locationsList.Location = new System.Drawing.Point(8, 8);
            this.locationsList.Name = "locationsList";
            this.locationsList.Size = new System.Drawing.Size(512, 152);
            this.locationsList.TabIndex = 0;
            this.locationsList.View = System.Windows.Forms.View.Details;
            this.locationsList.SelectedIndexChanged += new System.EventHandler(this.locationsList_SelectedIndexChanged);
            // 
            // locationColumn
            // 
            this.locationColumn.Text = "Path";
            this.locationColumn.Width = 139;
            // 
            // locationMinimumSizeColumn
            // 
            this.locationMinimumSizeColumn.Text = "Min. Free";
            this.locationMinimumSizeColumn.Width = 89;
            // 
            // locationTestColumn
            // 
            this.locationTestColumn.Text = "Test result";
            this.locationTestColumn.Width = 261;
            // 
            // signaturePage
            // 
            this.signaturePage.Controls.Add(this.label666);
            this.signaturePage.Controls.Add(this.signatureTitleTextbox);
            this.signaturePage.Controls.Add(this.signatureExampleTextbox);
            this.signaturePage.Controls.Add(this.label11);
            this.signaturePage.Controls.Add(this.otherSignatureRadio);
            this.signaturePage.Controls.Add(this.titleEpisodeSignatureRadio);
            this.signaturePage.Controls.Add(this.titleRecordDateSignature);
            this.signaturePage.Controls.Add(this.titleDefaultSignature);
            this.signaturePage.Controls.Add(this.signatureAddNewButton);
            this.signaturePage.Controls.Add(this.signatureRemoveButton);
            this.signaturePage.Controls.Add(this.otherSignatureTextbox);
            this.signaturePage.Controls.Add(this.signaturesList);
            this.signaturePage.Location = new System.Drawing.Point(4, 22);
            this.signaturePage.Name = "signaturePage";
            this.signaturePage.Size = new System.Drawing.Size(528, 342);
            this.signaturePage.TabIndex = 6;
            this.signaturePage.Text = "Signatures";
            // 
            // label666
            // 
            this.label666.Location = new System.Drawing.Point(8, 208);
            this.label666.Name = "label666";
            this.label666.Size = new System.Drawing.Size(40, 16);
            this.label666.TabIndex = 43;
            this.label666.Text = "Title:";
            // 
            // signatureTitleTextbox
            // 
            this.signatureTitleTextbox.Location = new System.Drawing.Point(48, 208);
            this.signatureTitleTextbox.Name = "signatureTitleTextbox";
            this.signatureTitleTextbox.Size = new System.Drawing.Size(200, 20);
            this.signatureTitleTextbox.TabIndex = 42;
            this.signatureTitleTextbox.Text = "";
            this.signatureTitleTextbox.Validating += new System.ComponentModel.CancelEventHandler(this.NoneEmptyString_Validating);
            this.signatureTitleTextbox.TextChanged += new System.EventHandler(this.signatureTitleTextbox_TextChanged);
            // 
            // signatureExampleTextbox
            // 
            this.signatureExampleTextbox.Location = new System.Drawing.Point(312, 216);
            this.signatureExampleTextbox.Multiline = true;
            this.signatureExampleTextbox.Name = "signatureExampleTextbox";
            this.signatureExampleTextbox.ReadOnly = true;
            this.signatureExampleTextbox.Size = new System.Drawing.Size(200, 64);
            this.signatureExampleTextbox.TabIndex = 41;
            this.signatureExampleTextbox.Text = "";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(304, 192);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(88, 16);
            this.label11.TabIndex = 40;
            this.label11.Text = "Example:";
            // 
            // otherSignatureRadio
            // 
            this.otherSignatureRadio.Location = new System.Drawing.Point(8, 304);
            this.otherSignatureRadio.Name = "otherSignatureRadio";
            this.otherSignatureRadio.Size = new System.Drawing.Size(120, 16);
            this.otherSignatureRadio.TabIndex = 38;
            this.otherSignatureRadio.Tag = "";
            this.otherSignatureRadio.Text = "Custom signature:";
            this.otherSignatureRadio.CheckedChanged += new System.EventHandler(this.signatureCheckbox_CheckedChanged);
            // 
            // titleEpisodeSignatureRadio
            // 
            this.titleEpisodeSignatureRadio.Location = new System.Drawing.Point(8, 280);
            this.titleEpisodeSignatureRadio.Name = "titleEpisodeSignatureRadio";
            this.titleEpisodeSignatureRadio.Size = new System.Drawing.Size(96, 16);
            this.titleEpisodeSignatureRadio.TabIndex = 37;
            this.titleEpisodeSignatureRadio.Tag = "{Title}{Episode}";
            this.titleEpisodeSignatureRadio.Text = "Title/Episode";
            this.titleEpisodeSignatureRadio.CheckedChanged += new System.EventHandler(this.signatureCheckbox_CheckedChanged);
            // 
            // titleRecordDateSignature
            // 
            this.titleRecordDateSignature.Location = new System.Drawing.Point(8, 256);
            this.titleRecordDateSignature.Name = "titleRecordDateSignature";
            this.titleRecordDateSignature.Size = new System.Drawing.Size(120, 16);
            this.titleRecordDateSignature.TabIndex = 36;
            this.titleRecordDateSignature.Tag = "{Title}{RecordDate}";
            this.titleRecordDateSignature.Text = "Title/Record Date";
            this.titleRecordDateSignature.CheckedChanged += new System.EventHandler(this.signatureCheckbox_CheckedChanged);
            // 
            // titleDefaultSignature
            // 
            this.titleDefaultSignature.Location = new System.Drawing.Point(8, 232);
            this.titleDefaultSignature.Name = "titleDefaultSignature";
            this.titleDefaultSignature.Size = new System.Drawing.Size(216, 16);
            this.titleDefaultSignature.TabIndex = 35;
            this.titleDefaultSignature.Tag = "{Title}{AirDate}{Episode}{Channel}";
            this.titleDefaultSignature.Text = "Title/Air Date/Episode Name/Channel";
            this.titleDefaultSignature.CheckedChanged += new System.EventHandler(this.signatureCheckbox_CheckedChanged);
            // 
            // signatureAddNewButton
            // 
            this.signatureAddNewButton.Location = new System.Drawing.Point(8, 168);
            this.signatureAddNewButton.Name = "signatureAddNewButton";
            this.signatureAddNewButton.Size = new System.Drawing.Size(88, 24);
            this.signatureAddNewButton.TabIndex = 26;
            this.signatureAddNewButton.Text = "A&dd New";
            this.signatureAddNewButton.Click += new System.EventHandler(this.signatureAddNewButton_Click);
            // 
            // signatureRemoveButton
            // 
            this.signatureRemoveButton.Location = new System.Drawing.Point(104, 168);
            this.signatureRemoveButton.Name = "signatureRemoveButton";
            this.signatureRemoveButton.Size = new System.Drawing.Size(88, 24);
            this.signatureRemoveButton.TabIndex = 27;
            this.signatureRemoveButton.Text = "&Remove";
            // 
            // otherSignatureTextbox
            // 
            this.otherSignatureTextbox.Location = new System.Drawing.Point(128, 304);
            this.otherSignatureTextbox.Name = "otherSignatureTextbox";
            this.otherSignatureTextbox.Size = new System.Drawing.Size(272, 20);
            this.otherSignatureTextbox.TabIndex = 34;
            this.otherSignatureTextbox.Text = "";
            this.otherSignatureTextbox.Validating += new System.ComponentModel.CancelEventHandler(this.NoneEmptyString_Validating);
            this.otherSignatureTextbox.TextChanged += new System.EventHandler(this.otherSignatureTextbox_TextChanged);
            // 
            // signaturesList
            // 
            this.signaturesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.signatureNameColumn,
            this.signatureSignatureColumn});
            this.signaturesList.FullRowSelect = true;
            this.signaturesList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.signaturesList.HideSelection = false;
            this.signaturesList.Location = new System.Drawing.Point(8, 8);
            this.signaturesList.Name = "signaturesList";
            this.signaturesList.Size = new System.Drawing.Size(512, 152);
            this.signaturesList.TabIndex = 25;
            this.signaturesList.View = System.Windows.Forms.View.Details;
            // 
            // signatureNameColumn
            // 
            this.signatureNameColumn.Text = "Show Title";
            this.signatureNameColumn.Width = 125;
            // 
            // signatureSignatureColumn
            // 
            this.signatureSignatureColumn.Text = "Signature";
            this.signatureSignatureColumn.Width = 367;
            // 
            // videoProfileTabPage
            // 
            this.videoProfileTabPage.Controls.Add(this.label7);
            this.videoProfileTabPage.Controls.Add(this.encoderProfileDescriptionTextBox);
            this.videoProfileTabPage.Controls.Add(this.profileMoveUpButton);
            this.videoProfileTabPage.Controls.Add(this.profileMoveDownButton);
            this.videoProfileTabPage.Controls.Add(this.encoderProfileTestButton);
            this.videoProfileTabPage.Controls.Add(this.encoderProfileRemoveButton);
            this.videoProfileTabPage.Controls.Add(this.encoderProfileAddNewButton);
            this.videoProfileTabPage.Controls.Add(this.encoderProfileBrowseButton);
            this.videoProfileTabPage.Controls.Add(this.label1);
            this.videoProfileTabPage.Controls.Add(this.encoderProfileFileNameTextbox);
            this.videoProfileTabPage.Controls.Add(this.encoderProfileList);
            this.videoProfileTabPage.Location = new System.Drawing.Point(4, 22);
            this.videoProfileTabPage.Name = "videoProfileTabPage";
            this.videoProfileTabPage.Size = new System.Drawing.Size(528, 342);
            this.videoProfileTabPage.TabIndex = 5;
            this.videoProfileTabPage.Text = "Encoding Profiles";
            this.videoProfileTabPage.Click += new System.EventHandler(this.videoProfileTabPage_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(16, 232);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(64, 16);
            this.label7.TabIndex = 9;
            this.label7.Text = "&Description:";
            // 
            // encoderProfileDescriptionTextBox
            // 
            this.encoderProfileDescriptionTextBox.Location = new System.Drawing.Point(80, 232);
            this.encoderProfileDescriptionTextBox.Name = "encoderProfileDescriptionTextBox";
            this.encoderProfileDescriptionTextBox.Size = new System.Drawing.Size(136, 20);
            this.encoderProfileDescriptionTextBox.TabIndex = 10;
            this.encoderProfileDescriptionTextBox.Text = "";
            this.encoderProfileDescriptionTextBox.TextChanged += new System.EventHandler(this.encoderProfileDescriptionTextBox_TextChanged);
            // 
            // profileMoveUpButton
            // 
            this.profileMoveUpButton.Location = new System.Drawing.Point(200, 168);
            this.profileMoveUpButton.Name = "profileMoveUpButton";
            this.profileMoveUpButton.Size = new System.Drawing.Size(80, 24);
            this.profileMoveUpButton.TabIndex = 8;
            this.profileMoveUpButton.Text = "Move &Up";
            this.profileMoveUpButton.Click += new System.EventHandler(this.profileMoveUpButton_Click);
            // 
            // profileMoveDownButton
            // 
            this.profileMoveDownButton.Location = new System.Drawing.Point(288, 168);
            this.profileMoveDownButton.Name = "profileMoveDownButton";
            this.profileMoveDownButton.Size = new System.Drawing.Size(80, 24);
            this.profileMoveDownButton.TabIndex = 7;
            this.profileMoveDownButton.Text = "&Move Down";
            this.profileMoveDownButton.Click += new System.EventHandler(this.profileMoveDownButton_Click);
            // 
            // encoderProfileTestButton
            // 
            this.encoderProfileTestButton.Location = new System.Drawing.Point(440, 168);
            this.encoderProfileTestButton.Name = "encoderProfileTestButton";
            this.encoderProfileTestButton.Size = new System.Drawing.Size(80, 24);
            this.encoderProfileTestButton.TabIndex = 3;
            this.encoderProfileTestButton.Text = "&Test...";
            this.encoderProfileTestButton.Click += new System.EventHandler(this.encoderProfileTestButton_Click);
            // 
            // encoderProfileRemoveButton
            // 
            this.encoderProfileRemoveButton.Location = new System.Drawing.Point(104, 168);
            this.encoderProfileRemoveButton.Name = "encoderProfileRemoveButton";
            this.encoderProfileRemoveButton.Size = new System.Drawing.Size(88, 24);
            this.encoderProfileRemoveButton.TabIndex = 2;
            this.encoderProfileRemoveButton.Text = "&Remove";
            this.encoderProfileRemoveButton.Click += new System.EventHandler(this.encoderProfileRemoveButton_Click);
            // 
            // encoderProfileAddNewButton
            // 
            this.encoderProfileAddNewButton.Location = new System.Drawing.Point(8, 168);
            this.encoderProfileAddNewButton.Name = "encoderProfileAddNewButton";
            this.encoderProfileAddNewButton.Size = new System.Drawing.Size(88, 24);
            this.encoderProfileAddNewButton.TabIndex = 1;
            this.encoderProfileAddNewButton.Text = "A&dd New";
            this.encoderProfileAddNewButton.Click += new System.EventHandler(this.encoderProfileAddNewButton_Click);
            // 
            // encoderProfileBrowseButton
            // 
            this.encoderProfileBrowseButton.Location = new System.Drawing.Point(224, 208);
            this.encoderProfileBrowseButton.Name = "encoderProfileBrowseButton";
            this.encoderProfileBrowseButton.Size = new System.Drawing.Size(24, 24);
            this.encoderProfileBrowseButton.TabIndex = 6;
            this.encoderProfileBrowseButton.Text = "&...";
            this.encoderProfileBrowseButton.Click += new System.EventHandler(this.encoderProfileBrowseButton_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 208);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "&File name:";
            // 
            // encoderProfileFileNameTextbox
            // 
            this.encoderProfileFileNameTextbox.Location = new System.Drawing.Point(80, 208);
            this.encoderProfileFileNameTextbox.Name = "encoderProfileFileNameTextbox";
            this.encoderProfileFileNameTextbox.Size = new System.Drawing.Size(136, 20);
            this.encoderProfileFileNameTextbox.TabIndex = 5;
            this.encoderProfileFileNameTextbox.Text = "";
            this.encoderProfileFileNameTextbox.TextChanged += new System.EventHandler(this.encoderProfileFileNameTextbox_TextChanged);
            this.encoderProfileFileNameTextbox.Leave += new System.EventHandler(this.encoderProfileFileNameTextbox_Leave);
            // 
            // encoderProfileList
            // 
            this.encoderProfileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.encodingProfileFileName,
            this.profileDescriptionColumn,
            this.encoderProfileTestResults});
            this.encoderProfileList.FullRowSelect = true;
            this.encoderProfileList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.encoderProfileList.HideSelection = false;
            this.encoderProfileList.Location = new System.Drawing.Point(8, 8);
            this.encoderProfileList.MultiSelect = false;
            this.encoderProfileList.Name = "encoderProfileList";
            this.encoderProfileList.Size = new System.Drawing.Size(512, 152);
            this.encoderProfileList.TabIndex = 0;
            this.encoderProfileList.View = System.Windows.Forms.View.Details;
            this.encoderProfileList.SelectedIndexChanged += new System.EventHandler(this.encoderProfileList_SelectedIndexChanged);
            // 
            // encodingProfileFileName
            // 
            this.encodingProfileFileName.Text = "Profile File Name";
            this.encodingProfileFileName.Width = 138;
            // 
            // profileDescriptionColumn
            // 
            this.profileDescriptionColumn.Text = "Description";
            this.profileDescriptionColumn.Width = 219;
            // 
            // encoderProfileTestResults
            // 
            this.encoderProfileTestResults.Text = "Test Result";
            this.encoderProfileTestResults.Width = 129;
            // 
            // videoFormatTab
            // 
            this.videoFormatTab.Controls.Add(this.testFormat);
            this.videoFormatTab.Controls.Add(this.videoFormatAvoidPreviewCheckbox);
            this.videoFormatTab.Controls.Add(this.label47823);
            this.videoFormatTab.Controls.Add(this.videoFormatNameTextbox);
            this.videoFormatTab.Controls.Add(this.videoFormatRemoveButton);
            this.videoFormatTab.Controls.Add(this.videoFormatAddButton);
            this.videoFormatTab.Controls.Add(this.label2143);
            this.videoFormatTab.Controls.Add(this.videoFormatExtensionTextbox);
            this.videoFormatTab.Controls.Add(this.videoFormatList);
            this.videoFormatTab.Location = new System.Drawing.Point(4, 22);
            this.videoFormatTab.Name = "videoFormatTab";
            this.videoFormatTab.Size = new System.Drawing.Size(528, 342);
            this.videoFormatTab.TabIndex = 7;
            this.videoFormatTab.Text = "Formats";
            // 
            // testFormat
            // 
            this.testFormat.Location = new System.Drawing.Point(440, 168);
            this.testFormat.Name = "testFormat";
            this.testFormat.Size = new System.Drawing.Size(80, 24);
            this.testFormat.TabIndex = 17;
            this.testFormat.Text = "&Test...";
            this.testFormat.Click += new System.EventHandler(this.testFormat_Click);
            // 
            // videoFormatAvoidPreviewCheckbox
            // 
            this.videoFormatAvoidPreviewCheckbox.Location = new System.Drawing.Point(8, 264);
            this.videoFormatAvoidPreviewCheckbox.Name = "videoFormatAvoidPreviewCheckbox";
            this.videoFormatAvoidPreviewCheckbox.Size = new System.Drawing.Size(256, 16);
            this.videoFormatAvoidPreviewCheckbox.TabIndex = 16;
            this.videoFormatAvoidPreviewCheckbox.Text = "Avoid creating preview images for this source";
            this.videoFormatAvoidPreviewCheckbox.CheckedChanged += new System.EventHandler(this.videoFormatAvoidPreviewCheckbox_CheckedChanged);
            // 
            // label47823
            // 
            this.label47823.Location = new System.Drawing.Point(8, 232);
            this.label47823.Name = "label47823";
            this.label47823.Size = new System.Drawing.Size(64, 16);
            this.label47823.TabIndex = 14;
            this.label47823.Text = "&Name:";
            // 
            // videoFormatNameTextbox
            // 
            this.videoFormatNameTextbox.Location = new System.Drawing.Point(72, 232);
            this.videoFormatNameTextbox.Name = "videoFormatNameTextbox";
            this.videoFormatNameTextbox.Size = new System.Drawing.Size(248, 20);
            this.videoFormatNameTextbox.TabIndex = 15;
            this.videoFormatNameTextbox.Text = "";
            this.videoFormatNameTextbox.TextChanged += new System.EventHandler(this.videoFormatNameTextbox_TextChanged);
            // 
            // videoFormatRemoveButton
            // 
            this.videoFormatRemoveButton.Location = new System.Drawing.Point(104, 168);
            this.videoFormatRemoveButton.Name = "videoFormatRemoveButton";
            this.videoFormatRemoveButton.Size = new System.Drawing.Size(88, 24);
            this.videoFormatRemoveButton.TabIndex = 9;
            this.videoFormatRemoveButton.Text = "&Remove";
            // 
            // videoFormatAddButton
            // 
            this.videoFormatAddButton.Location = new System.Drawing.Point(8, 168);
            this.videoFormatAddButton.Name = "videoFormatAddButton";
            this.videoFormatAddButton.Size = new System.Drawing.Size(88, 24);
            this.videoFormatAddButton.TabIndex = 8;
            this.videoFormatAddButton.Text = "A&dd New...";
            this.videoFormatAddButton.Click += new System.EventHandler(this.videoFormatAddButton_Click);
            // 
            // label2143
            // 
            this.label2143.Location = new System.Drawing.Point(8, 208);
            this.label2143.Name = "label2143";
            this.label2143.Size = new System.Drawing.Size(64, 16);
            this.label2143.TabIndex = 12;
            this.label2143.Text = "&Extension:";
            // 
            // videoFormatExtensionTextbox
            // 
            this.videoFormatExtensionTextbox.Location = new System.Drawing.Point(72, 208);
            this.videoFormatExtensionTextbox.Name = "videoFormatExtensionTextbox";
            this.videoFormatExtensionTextbox.Size = new System.Drawing.Size(120, 20);
            this.videoFormatExtensionTextbox.TabIndex = 13;
            this.videoFormatExtensionTextbox.Text = "";
            this.videoFormatExtensionTextbox.TextChanged += new System.EventHandler(this.videoFormatExtensionTextbox_TextChanged);
            // 
            // videoFormatList
            // 
            this.videoFormatList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.vfExtensionColumn,
            this.vfNameColumn});
            this.videoFormatList.FullRowSelect = true;
            this.videoFormatList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.videoFormatList.HideSelection = false;
            this.videoFormatList.Location = new System.Drawing.Point(8, 8);
            this.videoFormatList.MultiSelect = false;
            this.videoFormatList.Name = "videoFormatList";
            this.videoFormatList.Size = new System.Drawing.Size(512, 152);
            this.videoFormatList.TabIndex = 7;
            this.videoFormatList.View = System.Windows.Forms.View.Details;
            // 
            // vfExtensionColumn
            // 
            this.vfExtensionColumn.Text = "Extension";
            this.vfExtensionColumn.Width = 71;
            // 
            // vfNameColumn
            // 
            this.vfNameColumn.Text = "Name";
            this.vfNameColumn.Width = 414;
            // 
            // remoteEncodersPage
            // 
            this.remoteEncodersPage.Controls.Add(this.remoteEncoderTimeTable);
            this.remoteEncodersPage.Controls.Add(this.remoteEncoderMoveUpButton);
            this.remoteEncodersPage.Controls.Add(this.remoteEncoderMoveDownButton);
            this.remoteEncodersPage.Controls.Add(this.testEncodersButton);
            this.remoteEncodersPage.Controls.Add(this.removeEncoderButton);
            this.remoteEncodersPage.Controls.Add(this.addNewEncoderButton);
            this.remoteEncodersPage.Controls.Add(this.encoderStressTextbox);
            this.remoteEncodersPage.Controls.Add(this.label21);
            this.remoteEncodersPage.Controls.Add(this.label17);
            this.remoteEncodersPage.Controls.Add(this.label16);
            this.remoteEncodersPage.Controls.Add(this.label15);
            this.remoteEncodersPage.Controls.Add(this.label14);
            this.remoteEncodersPage.Controls.Add(this.encoderPortTextbox);
            this.remoteEncodersPage.Controls.Add(this.encoderPasswordTextbox);
            this.remoteEncodersPage.Controls.Add(this.encoderHostTextbox);
            this.remoteEncodersPage.Controls.Add(this.encoderNameTextbox);
            this.remoteEncodersPage.Controls.Add(this.remoteEncodersList);
            this.remoteEncodersPage.Location = new System.Drawing.Point(4, 22);
            this.remoteEncodersPage.Name = "remoteEncodersPage";
            this.remoteEncodersPage.Size = new System.Drawing.Size(528, 342);
            this.remoteEncodersPage.TabIndex = 3;
            this.remoteEncodersPage.Text = "Remote Encoders";
            this.remoteEncodersPage.Click += new System.EventHandler(this.remoteEncodersPage_Click);
            // 
            // remoteEncoderTimeTable
            // 
            this.remoteEncoderTimeTable.Location = new System.Drawing.Point(424, 304);
            this.remoteEncoderTimeTable.Name = "remoteEncoderTimeTable";
            this.remoteEncoderTimeTable.Size = new System.Drawing.Size(96, 24);
            this.remoteEncoderTimeTable.TabIndex = 16;
            this.remoteEncoderTimeTable.Text = "T&ime Table";
            this.remoteEncoderTimeTable.Click += new System.EventHandler(this.remoteEncoderTimeTable_Click);
            // 
            // remoteEncoderMoveUpButton
            // 
            this.remoteEncoderMoveUpButton.Location = new System.Drawing.Point(200, 168);
            this.remoteEncoderMoveUpButton.Name = "remoteEncoderMoveUpButton";
            this.remoteEncoderMoveUpButton.Size = new System.Drawing.Size(80, 24);
            this.remoteEncoderMoveUpButton.TabIndex = 15;
            this.remoteEncoderMoveUpButton.Text = "Move &Up";
            this.remoteEncoderMoveUpButton.Click += new System.EventHandler(this.remoteEncoderMoveUpButton_Click);
            // 
            // remoteEncoderMoveDownButton
            // 
            this.remoteEncoderMoveDownButton.Location = new System.Drawing.Point(288, 168);
            this.remoteEncoderMoveDownButton.Name = "remoteEncoderMoveDownButton";
            this.remoteEncoderMoveDownButton.Size = new System.Drawing.Size(80, 24);
            this.remoteEncoderMoveDownButton.TabIndex = 14;
            this.remoteEncoderMoveDownButton.Text = "&Move Down";
            this.remoteEncoderMoveDownButton.Click += new System.EventHandler(this.remoteEncoderMoveDownButton_Click);
            // 
            // testEncodersButton
            // 
            this.testEncodersButton.Location = new System.Drawing.Point(440, 168);
            this.testEncodersButton.Name = "testEncodersButton";
            this.testEncodersButton.Size = new System.Drawing.Size(80, 24);
            this.testEncodersButton.TabIndex = 3;
            this.testEncodersButton.Text = "&Test...";
            this.testEncodersButton.Click += new System.EventHandler(this.testEncodersButton_Click);
            // 
            // removeEncoderButton
            // 
            this.removeEncoderButton.Location = new System.Drawing.Point(104, 168);
            this.removeEncoderButton.Name = "removeEncoderButton";
            this.removeEncoderButton.Size = new System.Drawing.Size(88, 24);
            this.removeEncoderButton.TabIndex = 2;
            this.removeEncoderButton.Text = "&Remove";
            this.removeEncoderButton.Click += new System.EventHandler(this.removeEncoderButton_Click);
            // 
            // addNewEncoderButton
            // 
            this.addNewEncoderButton.Location = new System.Drawing.Point(8, 168);
            this.addNewEncoderButton.Name = "addNewEncoderButton";
            this.addNewEncoderButton.Size = new System.Drawing.Size(88, 24);
            this.addNewEncoderButton.TabIndex = 1;
            this.addNewEncoderButton.Text = "A&dd New";
            this.addNewEncoderButton.Click += new System.EventHandler(this.addNewEncoderButton_Click);
            // 
            // encoderStressTextbox
            // 
            this.encoderStressTextbox.Location = new System.Drawing.Point(88, 304);
            this.encoderStressTextbox.Name = "encoderStressTextbox";
            this.encoderStressTextbox.Size = new System.Drawing.Size(136, 20);
            this.encoderStressTextbox.TabIndex = 13;
            this.encoderStressTextbox.Text = "";
            this.encoderStressTextbox.TextChanged += new System.EventHandler(this.encoderStressTextbox_TextChanged);
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(8, 304);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(72, 16);
            this.label21.TabIndex = 12;
            this.label21.Text = "&Stress Level:";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(8, 280);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(64, 16);
            this.label17.TabIndex = 10;
            this.label17.Text = "&Port";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(8, 256);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(64, 16);
            this.label16.TabIndex = 8;
            this.label16.Text = "Pass&word:";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(8, 232);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(64, 16);
            this.label15.TabIndex = 6;
            this.label15.Text = "&Host:";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(8, 208);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(64, 16);
            this.label14.TabIndex = 4;
            this.label14.Text = "&Name:";
            // 
            // encoderPortTextbox
            // 
            this.encoderPortTextbox.Location = new System.Drawing.Point(88, 280);
            this.encoderPortTextbox.Name = "encoderPortTextbox";
            this.encoderPortTextbox.Size = new System.Drawing.Size(136, 20);
            this.encoderPortTextbox.TabIndex = 11;
            this.encoderPortTextbox.Text = "";
            this.encoderPortTextbox.TextChanged += new System.EventHandler(this.encoderPortTextbox_TextChanged);
            // 
            // encoderPasswordTextbox
            // 
            this.encoderPasswordTextbox.Location = new System.Drawing.Point(88, 256);
            this.encoderPasswordTextbox.Name = "encoderPasswordTextbox";
            this.encoderPasswordTextbox.Size = new System.Drawing.Size(136, 20);
            this.encoderPasswordTextbox.TabIndex = 9;
            this.encoderPasswordTextbox.Text = "";
            this.encoderPasswordTextbox.TextChanged += new System.EventHandler(this.encoderPasswordTextbox_TextChanged);
            // 
            // encoderHostTextbox
            // 
            this.encoderHostTextbox.Location = new System.Drawing.Point(88, 232);
            this.encoderHostTextbox.Name = "encoderHostTextbox";
            this.encoderHostTextbox.Size = new System.Drawing.Size(136, 20);
            this.encoderHostTextbox.TabIndex = 7;
            this.encoderHostTextbox.Text = "";
            this.encoderHostTextbox.TextChanged += new System.EventHandler(this.encoderHostTextbox_TextChanged);
            // 
            // encoderNameTextbox
            // 
            this.encoderNameTextbox.Location = new System.Drawing.Point(88, 208);
            this.encoderNameTextbox.Name = "encoderNameTextbox";
            this.encoderNameTextbox.Size = new System.Drawing.Size(136, 20);
            this.encoderNameTextbox.TabIndex = 5;
            this.encoderNameTextbox.Text = "";
            this.encoderNameTextbox.TextChanged += new System.EventHandler(this.encoderNameTextbox_TextChanged);
            // 
            // remoteEncodersList
            // 
            this.remoteEncodersList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.encoderNameColumn,
            this.encoderHostColumn,
            this.encoderTestColumn});
            this.remoteEncodersList.FullRowSelect = true;
            this.remoteEncodersList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.remoteEncodersList.HideSelection = false;
            this.remoteEncodersList.Location = new System.Drawing.Point(8, 8);
            this.remoteEncodersList.MultiSelect = false;
            this.remoteEncodersList.Name = "remoteEncodersList";
            this.remoteEncodersList.Size = new System.Drawing.Size(512, 152);
            this.remoteEncodersList.TabIndex = 0;
            this.remoteEncodersList.View = System.Windows.Forms.View.Details;
            this.remoteEncodersList.SelectedIndexChanged += new System.EventHandler(this.remoteEncodersList_SelectedIndexChanged);
            // 
            // encoderNameColumn
            // 
            this.encoderNameColumn.Text = "Name";
            this.encoderNameColumn.Width = 74;
            // 
            // encoderHostColumn
            // 
            this.encoderHostColumn.Text = "Host";
            this.encoderHostColumn.Width = 165;
            // 
            // encoderTestColumn
            // 
            this.encoderTestColumn.Text = "Test Result";
            this.encoderTestColumn.Width = 253;
            // 
            // applyButton
            // 
            this.applyButton.Enabled = false;
            this.applyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.applyButton.Location = new System.Drawing.Point(472, 448);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(72, 24);
            this.applyButton.TabIndex = 3;
            this.applyButton.Text = "&Apply";
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // okayButton
            // 
            this.okayButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.okayButton.Location = new System.Drawing.Point(312, 448);
            this.okayButton.Name = "okayButton";
            this.okayButton.Size = new System.Drawing.Size(72, 24);
            this.okayButton.TabIndex = 1;
            this.okayButton.Text = "&OK";
            this.okayButton.Click += new System.EventHandler(this.okayButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(392, 448);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(72, 24);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // etivoLink
            // 
            this.etivoLink.Location = new System.Drawing.Point(8, 456);
            this.etivoLink.Name = "etivoLink";
            this.etivoLink.Size = new System.Drawing.Size(88, 16);
            this.etivoLink.TabIndex = 5;
            this.etivoLink.TabStop = true;
            this.etivoLink.Text = "EtiVo Web Site";
            this.etivoLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.etivoLink_LinkClicked);
            // 
            // openReadyMailFileDialog
            // 
            this.openReadyMailFileDialog.DefaultExt = "htm";
            this.openReadyMailFileDialog.Filter = "HTML files (*.htm)|*.htm|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            this.openReadyMailFileDialog.Title = "Notification Mail File";
            // 
            // openEncoderProfileFileDialog
            // 
            this.openEncoderProfileFileDialog.DefaultExt = "htm";
            this.openEncoderProfileFileDialog.Filter = "Windows Media Encoder files (*.wme)|*.wme|All files (*.*)|*.*";
            this.openEncoderProfileFileDialog.Title = "Encoder Profile File";
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Path";
            this.columnHeader1.Width = 139;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Min. Free";
            this.columnHeader2.Width = 89;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Test result";
            this.columnHeader3.Width = 261;
            // 
            // helpLabel
            // 
            this.helpLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.helpLabel.Location = new System.Drawing.Point(16, 384);
            this.helpLabel.Multiline = true;
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.ReadOnly = true;
            this.helpLabel.Size = new System.Drawing.Size(520, 56);
            this.helpLabel.TabIndex = 6;
            this.helpLabel.Text = "";
            // 
            // testEtiVoButton
            // 
            this.testEtiVoButton.Location = new System.Drawing.Point(232, 448);
            this.testEtiVoButton.Name = "testEtiVoButton";
            this.testEtiVoButton.Size = new System.Drawing.Size(72, 24);
            this.testEtiVoButton.TabIndex = 7;
            this.testEtiVoButton.Text = "Test EtiVo";
            this.testEtiVoButton.Click += new System.EventHandler(this.testEtiVoButton_Click);
            // 
            // tivoToGoInfoButton
            // 
            this.tivoToGoInfoButton.Location = new System.Drawing.Point(424, 312);
            this.tivoToGoInfoButton.Name = "tivoToGoInfoButton";
            this.tivoToGoInfoButton.Size = new System.Drawing.Size(96, 24);
            this.tivoToGoInfoButton.TabIndex = 7;
            this.tivoToGoInfoButton.Text = "TiVo To Go Info";
            this.tivoToGoInfoButton.Click += new System.EventHandler(this.tivoToGoInfoButton_Click);
            // 
            // ConfigForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(552, 478);
            this.Controls.Add(this.testEtiVoButton);
            this.Controls.Add(this.helpLabel);
            this.Controls.Add(this.etivoLink);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okayButton);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.mainTab);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigForm";
            this.Tag = "KeepTYFiles";
            this.Text = "EtiVo Configuration";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConfigForm_Closing);
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            this.TextChanged += new System.EventHandler(this.videoProfileTabPage_Click);
            this.mainTab.ResumeLayout(false);
            this.modeTab.ResumeLayout(false);
            this.advancedConfigTab.ResumeLayout(false);
            this.sourcesPage.ResumeLayout(false);
            this.locationsTabPage.ResumeLayout(false);
            this.signaturePage.ResumeLayout(false);
            this.videoProfileTabPage.ResumeLayout(false);
            this.videoFormatTab.ResumeLayout(false);
            this.remoteEncodersPage.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Accepts any unsigned 32-bit number and casts it to int. Negative or non-numeric text
		/// shows the valid range and returns false, leaving value untouched.
		/// </summary>
		private Boolean GetNumericValue(string name, string validValues, string st, ref int value)
		{
			try
			{
				// Any parse failure lands in the catch below. That includes empty text, text with
				// a minus sign, and values above 4294967295.
				uint v = uint.Parse(st);
				value = (int)v;
				return true;
			}
			catch
			{
				// The caller supplies both parts of the message. For example, the listen port box
				// shows "Invalid value for Listen Port", then "Valid values are: Numbers,
				// 1-65535".
				MessageBox.Show("Invalid value for " + name + Environment.NewLine + 
					"Valid values are: " + validValues);
				return false;
			}
		}

		private void modeTab_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// A null or empty string falls back to the help for the selected tab, looked up as "mc_"
		/// plus the page's Name. So renaming a page or control breaks its help lookup.
		/// </summary>
		private void ShowLabelHelp(string s)
		{
			if (Utils.IsNullOrEmpty(s))
			{
				TabPage p = this.mainTab.TabPages[this.mainTab.SelectedIndex];
				s = StringManager.GetString("mc_" + p.Name);
				if (Utils.IsNullOrEmpty(s))
					s = "No help on this item... Shame on the developer!";
			}

			// The box ends up with the control's help, the page's help, or the fallback sentence.
			// So it is never left blank.
			this.helpLabel.Text = s;
		}

		private void GenericMouseLeave(object sender, System.EventArgs e)
		{
			// Passing null makes ShowLabelHelp fall back to the help for the selected tab.
			this.ShowLabelHelp(null);
		}

		private void GenericMouseEnter(object sender, System.EventArgs e)
		{
			// Every control gets this handler from AttachEventsToChildren. The as-cast skips any
			// sender that is not a Control.
			Control c = sender as Control;
			if (c != null)
				DisplayDynamicHelp(c);
		}

		private void DisplayDynamicHelp(Control c)
		{
			// Keys are "mc_" plus the control Name, for example "mc_listenTextbox", or
			// "mc_sourcesPage" when mainTab_SelectedIndexChanged passes a page. An empty result
			// falls through to the tab help.
			string s = StringManager.GetString("mc_" + c.Name);
			ShowLabelHelp(s);
		}

		/// <summary>
		/// LoadSettings must run first because it creates m_writer, which the last line uses. Hover
		/// help is attached after all controls exist.
		/// </summary>
		private void ConfigForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);
			this.LoadSettings();
			this.AttachEventsToChildren(this);
            // The return value of this call is not used.
            this.m_writer.GetElement("beta", false);
        }

		/// <summary>
		/// Recurses through every descendant, so controls inside tab pages and group boxes also get
		/// hover help. Calling it twice would attach the handlers twice.
		/// </summary>
		private void AttachEventsToChildren(Control c)
		{
			if (c.Controls != null)
			{
				foreach (Control d in c.Controls)
				{
					if (d != null)
					{
						// Writes one trace line per control, so the full wiring shows up in trace
						// output.
						Trace.WriteLine("Attaching to " + d.Name);
						d.MouseEnter += new EventHandler(GenericMouseEnter);
						d.MouseLeave += new EventHandler(GenericMouseLeave);
						// Depth first: a control is wired, then its own children. For example,
						// modeTab is wired before listenTextbox, which it contains.
						AttachEventsToChildren(d);
					}
				}
			}
		}

		/// <summary>
		/// Also used to reload after an outside change. The previous writer is disposed first, so
		/// its change watching and events stop before the new one is loaded.
		/// </summary>
		private void LoadSettings()
		{
			if (this.m_writer != null)
			{
				this.m_writer.Dispose();
				this.m_writer = null;
			}
			// A brand new writer is created each time. So a reload discards every unsaved edit
			// held in the old writer's settings objects.
			this.m_writer = new ConfigWriter();
			this.m_writer.Load();
			// OnDirty and OnSave keep Apply in step with the writer's unsaved state. OnChanged
			// reports that the file changed on disk.
			this.m_writer.OnDirty+=new EventHandler(OnDirty);
			this.m_writer.OnSave+=new EventHandler(OnSave);
			this.m_writer.OnChanged+=new EventHandler(OnChanged);
			// Watching starts only after the handlers are attached, so an early change is not
			// missed.
			this.m_writer.WatchForChanges = true;

			// Setting Checked from code does not raise Click. So GetBoolProperty does not write
			// the value back through SetBoolProperty.
			this.m_initializing = true;
			// Each call reads the writer property named by that checkbox's Tag. For example,
			// bridgeModeCheckbox reads BridgeMode.
			this.GetBoolProperty(this.bridgeModeCheckbox);
			this.GetBoolProperty(this.encodeOnIdleCheckbox);
			this.GetBoolProperty(this.logToFileCheckbox);
			this.GetBoolProperty(this.keepSourceFilesCheckBox);
			this.GetBoolProperty(this.checkNewVersionCheckBox);
			this.GetBoolProperty(this.startupInIdleCheckBox);
			this.GetBoolProperty(this.autoTiVoOnCheckbox);
			this.GetBoolProperty(this.transcodeAllCheckbox);
			this.GetBoolProperty(this.autoResizePreviewImageCheckbox);
			// These assignments raise TextChanged on the top-level boxes. EnableApply ignores them
			// because m_initializing is still true.
			this.listenTextbox.Text = this.m_writer.ListenPort.ToString(CultureInfo.InvariantCulture);
			this.previewImagesTextBox.Text = this.m_writer.ImagesPerFile.ToString(CultureInfo.InvariantCulture);
			// Shown as plain text. etivoWebAddress_Leave checks it with System.Uri before writing
			// it back.
			this.etivoWebAddress.Text = this.m_writer.EtiVoWebUri.ToString();
			// ReadyMailFile holds only a file name in the server directory. DoLocalFile keeps it
			// that way when the user edits the box.
			this.notificationEmailContents.Text = this.m_writer.ReadyMailFile;
            this.passwordTextbox.Text = this.m_writer.Password;

			// Each handler gets this form and one of the writer's collections, then builds its
			// list in Setup. Rebuilding ties the lists to the new writer rather than the disposed
			// one.
			this.m_videoSourceListHandler = new VideoSourceListHandler(this, this.m_writer.VideoSourceSettingsCollection);
			this.m_videoSourceListHandler.Setup();
			this.m_signatureListHandler = new SignatureListHandler(this, this.m_writer.SignatureSettingsCollection);
			this.m_signatureListHandler.Setup();
			this.m_videoFormatListHandler = new VideoFormatListHandler(this, this.m_writer.VideoFormatSettingsCollection);
			this.m_videoFormatListHandler.Setup();

			// Each Fill method clears its list, adds one row per settings object in collection
			// order, and clears the current row. List index therefore equals collection index
			// after a fill.
			this.FillRemoteEncoderList();
			this.FillLocationsList();
			this.FillEncoder();
			this.FillEncoderProfilesList();
			// With false nothing is shown. This call only runs through the checks.
			this.VerifyConfigurations(false);

			this.m_initializing = false;

			// Both file dialogs open in the server directory, which is where DoLocalFile expects
			// chosen files to end up.
			this.openReadyMailFileDialog.InitialDirectory = Config.EtiVoServerDirectory;
			this.openEncoderProfileFileDialog.InitialDirectory = Config.EtiVoServerDirectory;

            // This runs after m_initializing is cleared. If it changes the box's state,
            // CheckedChanged fires and calls AddStartupProgram or RemoveStartupProgram to match.
            this.runStatusOnStartupCheckbox.Checked = UIUtils.IsStatusStartup;
		}

		private void FillEncoder()
		{
			// The label shows the current encoding method. changeEncoderButton_Click calls this
			// method again after the type changes.
			this.encoderShortNameLabel.Text = this.m_writer.EncoderMethodSettings.ShortName;
			IConfigureUI cnfgEnc = null;
			if (this.m_writer.EncoderMethodSettings.ConfigurationType != null)
			{
				// The true argument allows a non-public parameterless constructor. The button is
				// enabled only if the created object implements IConfigureUI.
				object obj = Activator.CreateInstance(this.m_writer.EncoderMethodSettings.ConfigurationType, true);
				cnfgEnc = obj as IConfigureUI;
			}

			this.configureEncoderButton.Enabled = (cnfgEnc != null);
		}

		private void FillLocationsList()
		{
			// Clearing the rows does not touch the writer's collection. The loop below rebuilds
			// the rows from it.
			this.locationsList.Items.Clear();
			foreach (LocationSettings s in this.m_writer.LocationSettingsCollection)
				AddLocation(s);
			// Passing null clears and disables the detail boxes until the user picks a row.
			this.SetCurrentLocation(null);
		}

		private void FillEncoderProfilesList()
		{
			this.encoderProfileList.Items.Clear();
			foreach (EncoderProfileSettings s in this.m_writer.EncoderProfileSettingsCollection)
				AddEncoderProfile(s);
			this.SetCurrentProfile(null);
		}

		private ListViewItem AddLocation(LocationSettings s)
		{
			string path = s.Dir;
			// There are three columns: directory, minimum free GB, and a test result placeholder
			// that locationsTestButton_Click overwrites.
			ListViewItem lvItem = new ListViewItem(new string[]{path, s.MinimumFreeSpaceGB.ToString(), "Not tested yet."});
			// The Tag links the row to its settings object. Every detail handler casts it back to
			// edit that object.
			lvItem.Tag = s;
			this.locationsList.Items.Add(lvItem);
			return lvItem;
		}


		private ListViewItem AddEncoderProfile(EncoderProfileSettings s)
		{
			// The columns are file name, description, and a test result placeholder that
			// encoderProfileTestButton_Click replaces.
			ListViewItem ls = new ListViewItem(new string[]{s.FileName, s.Description, "Not tested yet."});
			ls.Tag = s;
			this.encoderProfileList.Items.Add(ls);
			return ls;
		}


		private void FillRemoteEncoderList()
		{
			// Rebuilt in collection order. SwapRemoteEncoder and the test results rely on that
			// order.
			this.remoteEncodersList.Items.Clear();
			foreach (RemoteEncoderSettings s in this.m_writer.RemoteEncoderSettingsCollection)
				AddRemoteEncoder(s);
			this.SetCurrentRemoteEncoder(null);
		}

		private ListViewItem AddRemoteEncoder(RemoteEncoderSettings s)
		{
			string name = s.Name;
			// The placeholder is for display only. The settings object keeps the empty name.
			if (Utils.IsNullOrEmpty(name))
				name = "[No name]";
			// The columns are display name, host, and test result. encoderHostTextbox_TextChanged
			// updates column 1, and the test fills column 2.
			ListViewItem lvItem = new ListViewItem(new string[]{name, s.Host, "Not tested yet."});
			lvItem.Tag = s;
			this.remoteEncodersList.Items.Add(lvItem);
			return lvItem;
		}

		private void listenTextbox_Leave(object sender, System.EventArgs e)
		{
			// Starts at 0 and is overwritten only when parsing succeeds.
			int listenPort = 0;
			// On failure the box is reset to the port the writer already holds, so a bad entry
			// never reaches the settings.
			if (GetNumericValue("Listen Port", "Numbers, 1-65535", listenTextbox.Text, ref listenPort))
				this.m_writer.ListenPort = (short)listenPort;
			else
				this.listenTextbox.Text = this.m_writer.ListenPort.ToString(CultureInfo.InvariantCulture);
		}

		private void applyButton_Click(object sender, System.EventArgs e)
		{
			// OnSave disables Apply when the writer saves. This line disables it however
			// SaveConfig ended, including when the user declined the overwrite.
			SaveConfig();
			this.applyButton.Enabled = false;
		}

		/// <summary>
		/// If a TextBox has focus, focus moves on first so its Leave handler commits the value. The
		/// user then has to press OK again.
		/// </summary>
		private void okayButton_Click(object sender, System.EventArgs e)
		{
			TextBox t = this.ActiveControl as TextBox;
			if (t != null)
			{
				t.SelectNextControl(this.ActiveControl, true, false, false, true);
				return;
			}
			// True means the user chose to go back and fix a missing Sources, Locations or
			// Encoders page, so the dialog stays open.
			bool verify = this.VerifyConfigurations(true);
			// Stays true unless the user cancels the save question below.
			bool closeorno = true;
			if (!verify)
			{
				if (this.m_writer.IsDirty)
				{
					DialogResult res = this.ShowMessageBox("You changed the EtiVo Configuration - do you wish to save?",
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (res == DialogResult.Yes)
						this.SaveConfig();
					// Cancel keeps the dialog open. No discards the changes and closes.
					if (res == DialogResult.Cancel)
						closeorno = false;
				}
				if (closeorno)
				{
					this.m_closing = true;
					// OK reaches the caller of ShowDialog even when the user answered No and the
					// changes were dropped.
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
		}

		/// <summary>
		/// Marked internal so other types in the assembly can show messages titled "EtiVo" over
		/// this form.
		/// </summary>
		internal DialogResult ShowMessageBox(string message, MessageBoxIcon icon)
		{
			return MessageBox.Show(this, message, "EtiVo", MessageBoxButtons.OK, icon);
		}

		private DialogResult ShowMessageBox(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(this, message, "EtiVo", buttons, icon);
		}

		/// <summary>
		/// testFormat_Click uses this overload to show a message with no icon.
		/// </summary>
		private DialogResult ShowMesageBox(string message, MessageBoxButtons buttons)
		{
			return this.ShowMessageBox(message, buttons, MessageBoxIcon.None);
		}

		private DialogResult ShowMessageBox(string message)
		{
			return this.ShowMessageBox(message, MessageBoxButtons.OK, MessageBoxIcon.None);
		}

		/// <summary>
		/// Save(false) returns false when the file changed on disk since it was loaded. Only an
		/// explicit Yes forces the overwrite with Save(true). m_saving is cleared in finally so
		/// outside changes are reported again even if saving throws.
		/// </summary>
		private void SaveConfig()
		{
			try
			{
				// Set before saving so that a change notice the writer raises during this save
				// returns early in OnChanged.
				this.m_saving = true;
				if (!this.m_writer.Save(false))
				{
					// No skips the save and leaves the file on disk as it is.
					if (ShowMessageBox("The settings file has changed since you last opened it. Saving now will overwrite any changes made before. Do you still want to save it?",
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						this.m_writer.Save(true);
				}
			}
			finally
			{
				this.m_saving = false;
			}
		}

		/// <summary>
		/// Hooked to TextChanged of the top-level text boxes. It is ignored while LoadSettings is
		/// filling them.
		/// </summary>
		private void EnableApply(object sender, System.EventArgs e)
		{
			// Called by the TextChanged events of the top-level boxes that LoadSettings fills.
			if (!this.m_initializing)
				this.applyButton.Enabled = true;
		}

		private void OnDirty(object sender, EventArgs args)
		{
			// Runs whenever the writer raises OnDirty. Unlike EnableApply, it does not check
			// m_initializing.
			this.applyButton.Enabled = true;
		}

		private void OnSave(object sender, EventArgs args)
		{
			// Raised by the writer after a save, so Apply goes grey however the save was started.
			this.applyButton.Enabled = false;
		}

		/// <summary>
		/// The checkbox Tag holds the name of a public bool property on the writer, for example
		/// "LogToFile". A Tag that does not match a property makes InvokeMember throw.
		/// </summary>
		private void SetBoolProperty(object sender, System.EventArgs e)
		{
			CheckBox c = (CheckBox)sender;
			// A missing Tag gives a null name here, and InvokeMember then throws.
			string prop = (string)c.Tag;
			Type t = this.m_writer.GetType();
			// The name is matched against public instance properties. For example, Tag
			// "IdleEncoding" sets m_writer.IdleEncoding to the box's new Checked value.
			t.InvokeMember(prop, 
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty,
				null, this.m_writer, new object[]{c.Checked});
		}

		/// <summary>
		/// Reads the property named by the Tag and casts it to bool. The property must return bool,
		/// or the cast throws.
		/// </summary>
		private void GetBoolProperty(CheckBox sender)
		{
			string prop = (string)sender.Tag;
			Type t = this.m_writer.GetType();
			// Same lookup as SetBoolProperty, but it reads the property instead of setting it.
			object res = t.InvokeMember(prop,
				BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.Instance,
				null, this.m_writer, null);
			sender.Checked = (bool)res;
		}


		private void etivoWebAddress_Leave(object sender, System.EventArgs e)
		{
			try
			{
				// Only used to reject text that System.Uri cannot parse. An invalid entry is
				// replaced by the stored address.
				new Uri(this.etivoWebAddress.Text);
				// Stores the text exactly as typed, not the Uri's normalized form.
				this.m_writer.EtiVoWebUri = this.etivoWebAddress.Text;
			}
			catch
			{
				ShowMessageBox("You entered an invalid URI in the EtiVoWeb Address textbox. Please enter a valid one.", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Puts the previously stored address back into the box after the error.
				this.etivoWebAddress.Text = this.m_writer.EtiVoWebUri;
			}
		
		}

		private void notificationEmailContents_Leave(object sender, System.EventArgs e)
		{
			string final = "";
			// On success the box shows the bare file name. On any failure it reverts to the stored
			// ReadyMailFile. For example, a path to a missing file is replaced by the previous
			// name.
			if (this.DoLocalFile("Notification Email Contents", notificationEmailContents, out final))
				m_writer.ReadyMailFile = final;
			else
				final = m_writer.ReadyMailFile;
			this.notificationEmailContents.Text = final;
		}

		/// <summary>
		/// Stores only the bare file name, which the server resolves against its own directory. A
		/// file elsewhere must be copied there first, after the user agrees. For example,
		/// "D:\mail\ready.htm" is copied into the server directory and final becomes "ready.htm". A
		/// missing file gives final "" and false. A refused or failed copy gives null and false,
		/// and callers then restore the previous value.
		/// </summary>
		private bool DoLocalFile(string caption, TextBox textbox, out string final)
		{
			// Trimmed so that surrounding spaces do not end up in the path or the stored name.
			string name = textbox.Text.Trim();
			string dir = string.Empty;
			// Path.GetDirectoryName returns an empty string for a bare name such as "ready.htm".
			if (!Utils.IsNullOrEmpty(name))
				dir = Path.GetDirectoryName(name);
			// No directory part means the name is taken as already in the server directory.
			if (Utils.IsNullOrEmpty(dir))
				dir = Config.EtiVoServerDirectory;

			// The file name part is what gets stored. For example, "D:\mail\ready.htm" gives
			// "ready.htm".
			string onlyName = Path.GetFileName(name);
			// Path inside the server directory. It is used to see whether a copy already exists
			// there and as the copy destination.
			string fileName = Path.Combine(Config.EtiVoServerDirectory, onlyName);

			// A bare name is looked for in the server directory, not the working directory.
			if (!File.Exists(Path.Combine(dir, onlyName)))
			{
				final = "";
				return false;
			}

			// The directory comparison ignores case, as Windows paths do.
			if (String.Compare(dir, Config.EtiVoServerDirectory, true) != 0)
			{
				// The caption names the setting in the prompt, for example "Notification Email
				// Contents".
				string msg = string.Format("The file specified for {0} has to be in the directory on EtiVo Server.", caption);
				if (File.Exists(fileName))
					msg += Environment.NewLine + "The file already exists in the EtiVoServer directory - do you wish to copy and overwrite it?";
				else
					msg += Environment.NewLine + "Do you wish to copy the file to the correct location?";

				if (this.ShowMessageBox(msg,MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					try
					{
						// Copies from the text as typed, and the true argument overwrites any file
						// of that name already in the server directory.
						File.Copy(name, fileName, true);
					}
					catch
					{
						this.ShowMessageBox("Could not copy the file.", MessageBoxButtons.OK, MessageBoxIcon.Error);
						final = null;
						return false;
					}
				}
				else
				{
					final = null;
					return false;
				}
			}
			// Reached when the file already sits in the server directory or the copy succeeded.
			final = onlyName;
			return true;
		}

		/// <summary>
		/// Empty or invalid text is stored as 0 images. ShortValidator has already shown a message
		/// for non-numeric text.
		/// </summary>
		private void previewImagesTextBox_Leave(object sender, System.EventArgs e)
		{
			int images = 0;
			try
			{
				// Uses the invariant culture. For example, "12" gives 12, and the catch leaves 0
				// for "abc" or "".
				images = (int)uint.Parse(this.previewImagesTextBox.Text, CultureInfo.InvariantCulture);
			}
			catch
			{
			}
			this.m_writer.ImagesPerFile = images;
		}

		private void editReadyMailButton_Click(object sender, System.EventArgs e)
		{
			// ReadyMailFile holds only a file name, so it is combined with the server directory
			// before it is opened.
			string fileName = Path.Combine(Config.EtiVoServerDirectory, this.m_writer.ReadyMailFile);
			// Opens the file in Notepad as a separate process. The form does not wait for it.
			ProcessStartInfo psi = new ProcessStartInfo("notepad.exe", fileName);
			Process p = new Process();
			Process.Start(psi);
		}

		private void browseNotificationMailButton_Click(object sender, System.EventArgs e)
		{
			DialogResult res = this.openReadyMailFileDialog.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				string fileName = this.openReadyMailFileDialog.FileName;
				this.notificationEmailContents.Text = fileName;
				// Calls the Leave handler directly, so the chosen file is checked, copied if
				// needed and stored now. The box then shows only the bare name.
				notificationEmailContents_Leave(notificationEmailContents, new EventArgs());
			}
		}

		private void videoSourceNameTextbox_TextChanged(object sender, System.EventArgs e)
		{
			// CurrentItem is null when nothing is selected. Typing then changes nothing.
			VideoSourceSettings t = (VideoSourceSettings)m_videoSourceListHandler.CurrentItem;
			if (t != null)
			{
				// Renames the selected source as the user types, then asks the list handler to
				// update its current entry.
				t.Name = this.videoSourceNameTextbox.Text;
				this.m_videoSourceListHandler.UpdateCurrent();
			}
		}

		private DialogResult ConfigureVideoSource()
		{
			// Uses a cast rather than "as", so CurrentItem must be a VideoSourceSettings or null.
			VideoSourceSettings t = (VideoSourceSettings)m_videoSourceListHandler.CurrentItem;
			if (t != null)
			{
				// addSourceButton_Click keeps a new source only when this returns OK.
				DialogResult res = UIUtils.ConfigureVideoSource(this, t);
				if (res == DialogResult.Abort)
				{					
					this.ShowMessageBox("Unable to activate the configuration function.");
				}
				return res;
			}
			// Abort with no selection matches what UIUtils returns when configuration cannot
			// start.
			return DialogResult.Abort;
		}

		private void configureVideoButton_Click(object sender, System.EventArgs e)
		{
			// The result is ignored here. An Abort has already shown its message inside
			// ConfigureVideoSource.
			ConfigureVideoSource();
		}

		private bool ShouldClose()
		{
			// Asks only when the writer has unsaved changes. Yes returns true, and the changes are
			// dropped with the writer.
			if (this.m_writer.IsDirty)
			{
				DialogResult res = this.ShowMessageBox("You changed values in the EtiVo configuration. If you cancel, you will lose your changes. Are you sure you want to close?",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (res == DialogResult.No)
					return false;
				else
					return true;
			}
			else
				return true;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Reached from the Cancel button and from Esc, since the form's CancelButton is this
			// button.
			if (ShouldClose())
			{
				this.m_closing = true;
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
			else
			{
				// the button's own DialogResult would close the window, asking again
				this.DialogResult = DialogResult.None;
			}
		}

		private void addSourceButton_Click(object sender, System.EventArgs e)
		{
			// Asks the user for a name and a source type before anything is added to the writer.
			AddNewSourceForm f = new AddNewSourceForm();
			DialogResult res = f.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				string newName = f.SourceName;
				// An empty name is passed to Add so that a name is generated instead of creating a
				// duplicate.
				if (this.m_writer.VideoSourceSettingsCollection.Contains(newName))
				{
					this.ShowMessageBox("A source with that name already exists. Setting name to be autogenerated.", MessageBoxIcon.Information);
					newName = String.Empty;
				}
				VideoSourceSettings vss;
				try
				{
					// If Add throws, nothing is added to the list and the method returns after the
					// error message.
					vss = this.m_writer.VideoSourceSettingsCollection.Add(newName, f.SourceType);
				}
				catch
				{
					ShowMessageBox("Could not create the Source object.", MessageBoxIcon.Error);
					return;
				}

				// The handler adds the new source's row. ConfigureVideoSource below then works on
				// the handler's current item.
				this.m_videoSourceListHandler.Add(vss);
				// A new source that is not configured with OK is removed again, so the list never
				// keeps an unconfigured source.
				res = this.ConfigureVideoSource();
				if (res != DialogResult.OK)
				{					
					this.m_videoSourceListHandler.RemoveCurrent();
				}
			}
		
		}

		private void sourcesList_DoubleClick(object sender, System.EventArgs e)
		{
			// Same as the Configure button. With no current item it returns Abort without a
			// message.
			this.ConfigureVideoSource();
		}

		private void remoteEncodersPage_Click(object sender, System.EventArgs e)
		{
		
		}

		private void remoteEncodersList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListViewItem selected = null;
			// MultiSelect is off, so at most one row is selected. An empty selection passes null,
			// which clears and disables the boxes.
			if (this.remoteEncodersList.SelectedItems.Count > 0)
				selected = this.remoteEncodersList.SelectedItems[0];
			
			this.SetCurrentRemoteEncoder(selected);
		}

		/// <summary>
		/// Clearing Text raises the box's TextChanged handler. Callers null their current item
		/// first, so the handler does not write blanks into the settings.
		/// </summary>
		private void ResetTextbox(Control ctrl, bool enable)
		{
			ctrl.Text = "";
			ctrl.Enabled = enable;
		}

		private void SetCurrentRemoteEncoder(ListViewItem item)
		{
			// Cleared first and set only at the end, so the TextChanged events from filling the
			// boxes below are not written back into the item being shown.
			this.m_currentRemoteEncoder = null;
			// Each box is cleared, and it stays enabled only when a row is given.
			this.ResetTextbox(this.encoderNameTextbox, (item != null));
			this.ResetTextbox(this.encoderPortTextbox, (item != null));
			this.ResetTextbox(this.encoderHostTextbox, (item != null));
			this.ResetTextbox(this.encoderPasswordTextbox, (item != null));
			this.ResetTextbox(this.encoderStressTextbox, (item != null));
			// Both move buttons start disabled. Only a selected row can enable them again below.
			this.remoteEncoderMoveDownButton.Enabled = false;
			this.remoteEncoderMoveUpButton.Enabled = false;
			this.remoteEncoderTimeTable.Enabled = (item != null);
			this.removeEncoderButton.Enabled = (item != null);

			if (item != null)
			{
				// The row's Tag is the RemoteEncoderSettings that AddRemoteEncoder stored.
				RemoteEncoderSettings res = (RemoteEncoderSettings)item.Tag;
				this.encoderNameTextbox.Text = res.Name;
				this.encoderPortTextbox.Text = res.Port.ToString(CultureInfo.InvariantCulture);
				this.encoderHostTextbox.Text = res.Host;
				this.encoderPasswordTextbox.Text = res.Password;
				// A stress of 0 is shown as an empty box. Empty is read back as 0.
				if (res.Stress != 0)
					this.encoderStressTextbox.Text = res.Stress.ToString(CultureInfo.InvariantCulture);

				int index = item.Index;
				int max = this.remoteEncodersList.Items.Count;
				// For example, with 3 items, index 0 enables only Down and index 2 enables only
				// Up. A single item disables both.
				this.remoteEncoderMoveDownButton.Enabled = (index < (max - 1) && max > 1);
				this.remoteEncoderMoveUpButton.Enabled = (index > 0 && max > 1);
			}

			this.m_currentRemoteEncoder = item;
		}

		private void SetCurrentLocation(ListViewItem item)
		{
			// Same pattern as SetCurrentRemoteEncoder: null while the boxes are refilled, then set
			// at the end.
			this.m_currentLocation = null;
			this.ResetTextbox(this.locationDirTextbox, (item != null));
			this.ResetTextbox(this.locationHttpTextbox, (item != null));
			this.ResetTextbox(this.locationFreeTextbox, (item != null));
			this.locationBrowseFolderButton.Enabled = (item != null);
			this.removeLocationButton.Enabled = (item != null);
			// The result box is cleared even with no row, so an old result is not shown against
			// nothing.
			this.locationTestResultTextbox.Text = "";
			if (item != null)
			{
				LocationSettings res = (LocationSettings)item.Tag;
				this.locationDirTextbox.Text = res.Dir;
				this.locationHttpTextbox.Text = res.Http;
				// A minimum of 0 GB is shown as empty, which locationFreeTextbox_TextChanged reads
				// back as 0.
				if (res.MinimumFreeSpaceGB != 0)
					this.locationFreeTextbox.Text = res.MinimumFreeSpaceGB.ToString(CultureInfo.InvariantCulture);
				// Column 2 holds the last test result for the row.
				this.locationTestResultTextbox.Text = item.SubItems[2].Text;
			}
			this.m_currentLocation = item;
		}

		private void SetCurrentProfile(ListViewItem item)
		{
			// Kept null during the refill so the file name and description handlers ignore the
			// text set below.
			this.m_currentProfile = null;
			this.ResetTextbox(this.encoderProfileFileNameTextbox, (item != null));
			this.encoderProfileBrowseButton.Enabled = (item != null);
			this.encoderProfileRemoveButton.Enabled = (item != null);
			// These two lines enable both move buttons whenever a row exists. The lines below then
			// narrow that by position.
			this.profileMoveUpButton.Enabled = (item != null);
			this.profileMoveDownButton.Enabled = (item != null);
			this.encoderProfileDescriptionTextBox.Enabled = (item != null);

			if (item != null)
			{
				EncoderProfileSettings res = (EncoderProfileSettings)item.Tag;
				this.encoderProfileFileNameTextbox.Text = res.FileName;
				this.encoderProfileDescriptionTextBox.Text = res.Description;
				// For example, with 1 profile both buttons stay disabled, and with 3 profiles the
				// middle one (index 1) enables both.
				this.profileMoveUpButton.Enabled = (item.Index > 0 && this.encoderProfileList.Items.Count > 1);
				this.profileMoveDownButton.Enabled = (item.Index < (this.encoderProfileList.Items.Count - 1) && this.encoderProfileList.Items.Count > 1);
			}
			this.m_currentProfile = item;
		}

		private void encoderNameTextbox_TextChanged(object sender, System.EventArgs e)
		{
			// Null while SetCurrentRemoteEncoder refills the boxes, so those changes from code are
			// not written back.
			if (this.m_currentRemoteEncoder != null)
			{
				RemoteEncoderSettings res = (RemoteEncoderSettings)this.m_currentRemoteEncoder.Tag;
				string name = this.encoderNameTextbox.Text;
				// The settings get the raw text. Only the row shows the placeholder, matching
				// AddRemoteEncoder.
				res.Name = name;
				if (Utils.IsNullOrEmpty(name))
					name = "[No name]";
				// A ListViewItem's Text is its first column, the Name column.
				this.m_currentRemoteEncoder.Text = name;
			}
		}

		private void encoderHostTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentRemoteEncoder != null)
			{
				RemoteEncoderSettings res = (RemoteEncoderSettings)this.m_currentRemoteEncoder.Tag;
				string host = this.encoderHostTextbox.Text;
				res.Host = host;
				// Column 1 is the Host column.
				this.m_currentRemoteEncoder.SubItems[1].Text = host;
			}
		}

		private void encoderPasswordTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentRemoteEncoder != null)
			{
				RemoteEncoderSettings res = (RemoteEncoderSettings)this.m_currentRemoteEncoder.Tag;
				string pwd = this.encoderPasswordTextbox.Text;
				// The password is stored but not shown in any list column.
				res.Password = pwd;
			}
		}

		private void encoderPortTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentRemoteEncoder != null)
			{
				RemoteEncoderSettings res = (RemoteEncoderSettings)this.m_currentRemoteEncoder.Tag;
				string port = this.encoderPortTextbox.Text;
				// Empty or unparseable text falls back to 6969, the same default as the listen
				// port box.
				short pnum = 6969;
				if (!Utils.IsNullOrEmpty(port))
				{
					try
					{
						// short.Parse accepts -32768 to 32767. For example, "40000" or "abc"
						// throws and keeps 6969.
						pnum = short.Parse(port);
					}
					catch
					{
					}
				}
				res.Port = pnum;
			}
		}

		private void encoderStressTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentRemoteEncoder != null)
			{
				RemoteEncoderSettings res = (RemoteEncoderSettings)this.m_currentRemoteEncoder.Tag;
				string stressText = this.encoderStressTextbox.Text;
				int stress = 0;
				if (!Utils.IsNullOrEmpty(stressText))
				{
					try
					{
						// The text is parsed as a short, so values outside -32768..32767 keep the
						// default of 0.
						stress = short.Parse(stressText);
					}
					catch
					{
					}
				}
				res.Stress = stress;
			}
		}

		private void addNewEncoderButton_Click(object sender, System.EventArgs e)
		{
			// The new row is selected, which runs SetCurrentRemoteEncoder. Focus then goes to the
			// host box so the user can type straight away.
			RemoteEncoderSettings rs = this.m_writer.RemoteEncoderSettingsCollection.Add();
			ListViewItem item = this.AddRemoteEncoder(rs);
			item.Selected = true;
			this.encoderHostTextbox.Select();
		}

		private void removeEncoderButton_Click(object sender, System.EventArgs e)
		{
			if (this.m_currentRemoteEncoder != null)
			{
				// No leaves both the list and the collection untouched.
				if (DialogResult.No == this.ShowMessageBox("Are you sure you want to remove this remote encoder?",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					return;

				RemoteEncoderSettings res = (RemoteEncoderSettings)this.m_currentRemoteEncoder.Tag;
				// The settings object is removed from the collection as well as the list, keeping
				// their indexes aligned for the tests and for the move buttons.
				this.m_writer.RemoteEncoderSettingsCollection.Remove(res);

				this.remoteEncodersList.Items.Remove(this.m_currentRemoteEncoder);
			}
		}

		private void testEncodersButton_Click(object sender, System.EventArgs e)
		{
			// Results is indexed in list order, which must match the collection order. An empty
			// result means that entry passed.
			TestForm f = new TestForm(new EncodersTestClass(this.m_writer));
			DialogResult res = f.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				bool anyerrors = false;
				for (int i = 0; i < this.remoteEncodersList.Items.Count; i++)
				{
					// Results is read by list position. It needs at least as many entries as the
					// list has rows.
					string result = f.Results[i];
					if (Utils.IsNullOrEmpty(result))
						 result = "Success!";
					else
						anyerrors = true;
					// Column 2 shows "Success!" for an empty result, or the returned text as it is
					// otherwise.
					this.remoteEncodersList.Items[i].SubItems[2].Text = result;
				}

				if (anyerrors)
					ShowMessageBox("At least one of your remote encoders failed.\r\nCheck the following:\r\n- All the remote encoders are up and running.\r\n- The passwords you have in the configuration matches the passwords in the remote encoders.\r\n- You have network access to the remote encoders.");
				else
					ShowMessageBox("All tests seemed to have passed successfuly.");
			}
			else
				ShowMessageBox("Test was cancelled.");
		}

		private void locationsList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListViewItem selected = null;
			// Same selection handling as the remote encoder list, except that this list's
			// MultiSelect is left at its default.
			if (this.locationsList.SelectedItems.Count > 0)
				selected = this.locationsList.SelectedItems[0];
			
			this.SetCurrentLocation(selected);
		}

		private void locationDirTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentLocation != null)
			{
				LocationSettings res = (LocationSettings)this.m_currentLocation.Tag;
				// The settings get the raw text, with no check that the folder exists.
				res.Dir = this.locationDirTextbox.Text;
				// Column 0 follows the directory as the user types.
				this.m_currentLocation.Text = res.Dir;
			}
		}

		private void locationFreeTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentLocation != null)
			{
				LocationSettings res = (LocationSettings)this.m_currentLocation.Tag;
				int val = 0;
				if (!Utils.IsNullOrEmpty(this.locationFreeTextbox.Text))
				{
					try
					{
						val = int.Parse(this.locationFreeTextbox.Text, CultureInfo.InvariantCulture);
					}
					catch
					{
						// Unparseable text leaves both the setting and the column unchanged. The
						// Validating handler reports the error.
						return;
					}
				}
				// Empty text stores 0. For example, "5" stores 5 and shows "5" in the Min. Free
				// column.
				res.MinimumFreeSpaceGB = val;
				// The column shows the typed text, not the parsed number.
				this.m_currentLocation.SubItems[1].Text = this.locationFreeTextbox.Text;
			}
		}

		private void locationHttpTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentLocation != null)
			{
				LocationSettings res = (LocationSettings)this.m_currentLocation.Tag;
				// The HTTP address is stored but not shown in any list column.
				res.Http = this.locationHttpTextbox.Text;
			}
		}

		private void removeLocationButton_Click(object sender, System.EventArgs e)
		{
			if (this.m_currentLocation != null)
			{
				if (DialogResult.No == this.ShowMessageBox("Are you sure you want to remove this location?",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					return;

				// Removed from the collection as well as the list, so list and collection indexes
				// stay aligned for the location tests.
				LocationSettings res = (LocationSettings)this.m_currentLocation.Tag;
				this.m_writer.LocationSettingsCollection.Remove(res);

				this.locationsList.Items.Remove(this.m_currentLocation);
			}
		}

		private void locationsAddNewButton_Click(object sender, System.EventArgs e)
		{
			// The new settings object gets a row at the end of the list, and selecting it makes it
			// current so the directory can be typed straight away.
			LocationSettings rs = this.m_writer.LocationSettingsCollection.Add();
			ListViewItem item = this.AddLocation(rs);
			item.Selected = true;
			this.locationDirTextbox.Select();
		}

		private void locationsTestButton_Click(object sender, System.EventArgs e)
		{
			TestForm f = new TestForm(new LocationTestClass(this.m_writer));
			DialogResult res = f.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				bool anyerrors = false;
				for (int i = 0; i < this.locationsList.Items.Count; i++)
				{
					string result = f.Results[i];
					if (Utils.IsNullOrEmpty(result))
						result = "Success!";
					else
					{
						// Failures get a prefix. For example, a result "x" shows as "Failed: x".
						result = "Failed: " + result;
						anyerrors = true;
					}
					this.locationsList.Items[i].SubItems[2].Text = result;
				}
				if (anyerrors)
					ShowMessageBox("At least one of your locations potentially does not function well.\r\nMake sure of the following:\r\n\r\n- The computers on which the locations exist are up and running.\r\n- You have access to those locations.\r\n- If the HTTP address of the locations are password protected, EtiVo Control will not be able to test them - temporarily remove the password and try again.");
				else
					ShowMessageBox("All tests seemed to have passed successfuly.");
			}
			else
				ShowMessageBox("Test was cancelled.");

		}

		private void mainTab_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Runs silently on every tab change. It only refreshes the hover help for the new tab.
			this.VerifyConfigurations(false);
			// The selected TabPage is passed as a Control, so its help key is "mc_" plus the page
			// Name.
			Control c = this.mainTab.SelectedTab;
			this.DisplayDynamicHelp(c);
		}

		
		/// <summary>
		/// Only the first failing page asks. It switches to that tab and returns true when the user
		/// answers Yes (go back). Later failures in the same pass return false because
		/// showedMessage is already true.
		/// </summary>
		private bool VerifyPage(TabPage page, bool ok, string message, ref bool showedMessage)
		{
			if (!showedMessage && !ok)
			{
				DialogResult res = ShowMessageBox(message,
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				showedMessage = true;
				// Finds the page's index by walking TabPages. A page that is not in the control
				// leaves the selection unchanged.
				int index = 0;
				foreach (TabPage p in this.mainTab.TabPages)
				{
					if (p == page)
					{
						this.mainTab.SelectedIndex = index;
						break;
					}
					index++;
				}
				// The tab switch above happens whatever the answer is.
				return (res == DialogResult.Yes);
			}
			else
				return false;
		}

		private bool VerifyConfigurations(bool showMessage)
		{
			bool ok;
			// With showMessage false the flag starts as true, so no page asks and the result is
			// false.
			bool showedMessage = !showMessage;
			bool retval = false;

			// A page fails when its collection is empty. For example, no locations makes ok false
			// for the Locations page.
			ok = (this.m_writer.VideoSourceSettingsCollection.Count > 0);
			// Short-circuit: once one page returns true, the rest are not checked.
			retval = retval || this.VerifyPage(this.sourcesPage, ok, "You don't have any video Sources defined - do you want to go back and configure them?", ref showedMessage);

			ok = (this.m_writer.LocationSettingsCollection.Count > 0);
			retval = retval || this.VerifyPage(this.locationsTabPage, ok, "You don't have any Locations defined - do you want to go back and define them?", ref showedMessage);

			ok = (this.m_writer.RemoteEncoderSettingsCollection.Count > 0);
			retval = retval || this.VerifyPage(this.remoteEncodersPage, ok, "You don't have any encoders defined - do you want to go back and define them?", ref showedMessage);

			// True only when the user answered Yes on the first failing page. For example, with no
			// sources and a No answer, the Locations and Encoders checks stay silent and false is
			// returned.
			return retval;

		}

		private void configureEncoderButton_Click(object sender, System.EventArgs e)
		{
			EncoderMethodSettings ems = this.m_writer.EncoderMethodSettings;
			if (ems.ConfigurationType != null)
			{
				try
				{
					// A new configuration object is created on each click.
					object obj = Activator.CreateInstance(ems.ConfigurationType, true);
					IConfigureUI cnfgEnc = obj as IConfigureUI;
					// The throw sends a type without IConfigureUI to the same message as a
					// construction failure.
					if (cnfgEnc == null)
						throw new InvalidOperationException();
					// The object gets this form as owner and the writer's EncoderMethodSettings to
					// edit.
					cnfgEnc.ConfigureUI(this, ems);
				}
				catch
				{
					ShowMessageBox("Could not bring up the configuration dialog box.");
				}
			}
		}

		private void changeEncoderButton_Click(object sender, System.EventArgs e)
		{
			ChangeEncoderForm f = new ChangeEncoderForm();
			// The class name typed in that form is applied only on OK.
			DialogResult res = f.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				EncoderMethodSettings ems = this.m_writer.EncoderMethodSettings;

				try {
					// Setting TypeName may throw AddinException, whose own message is shown. The
					// label and Configure button are refreshed in either case.
					ems.TypeName = f.ClassName;
				}
				catch(AddinException ae)
				{
					ShowMessageBox(ae.Message, MessageBoxIcon.Error);
				}
				catch
				{
					ShowMessageBox("Was unable to change the type - make sure the name of the class is typed correctly.", MessageBoxIcon.Error);
				}
				this.FillEncoder();
			}
		}

		private void locationBrowseFolderButton_Click(object sender, System.EventArgs e)
		{
			// Starts the browser at the typed folder only if it exists.
			if (Directory.Exists(this.locationDirTextbox.Text))
				this.folderBrowserDialog.SelectedPath = this.locationDirTextbox.Text;

			DialogResult res = this.folderBrowserDialog.ShowDialog(this);
			// OK writes the chosen folder into the box, and its TextChanged handler stores it in
			// the current location.
			if (res == DialogResult.OK)
				this.locationDirTextbox.Text = this.folderBrowserDialog.SelectedPath;
		}

		private void etivoLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the web address through the shell's default handler.
			ProcessStartInfo psi = new ProcessStartInfo("http://etivo.example/");
			Process.Start(psi);
		}

		private void viewEtiVoLogLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Both log links open a file from the server directory in Notepad.
			ProcessStartInfo psi = new ProcessStartInfo("notepad.exe", Path.Combine(Config.EtiVoServerDirectory, "EtiVo.Log"));
			Process.Start(psi);
		}

		private void viewSlaveEncoderLogLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ProcessStartInfo psi = new ProcessStartInfo("notepad.exe", Path.Combine(Config.EtiVoServerDirectory, "SlaveEncoder.Log"));
			Process.Start(psi);
		}

		private void ConfigForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Moves focus to the next control (forward, nested, wrapping) and marks the key
			// handled.
			TextBox t = this.ActiveControl as TextBox;
			if (t != null)
			{
				t.SelectNextControl(this.ActiveControl, true, true, true, true);
				e.Handled = true;
			}
		}

		private void encoderProfileList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListViewItem selected = null;
			// A null selection disables the profile boxes and buttons.
			if (this.encoderProfileList.SelectedItems.Count > 0)
				selected = this.encoderProfileList.SelectedItems[0];

			this.SetCurrentProfile(selected);
		}

		private void encoderProfileRemoveButton_Click(object sender, System.EventArgs e)
		{
			if (this.m_currentProfile != null)
			{
				if (DialogResult.No == this.ShowMessageBox("Are you sure you want to remove this encoder profile?",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					return;

				// Removed from the collection as well as the list, so SwapProfile's index-based
				// lookups stay correct.
				EncoderProfileSettings eps = (EncoderProfileSettings)this.m_currentProfile.Tag;
				this.m_writer.EncoderProfileSettingsCollection.Remove(eps);

				this.encoderProfileList.Items.Remove(this.m_currentProfile);
			}
		}

		private void encoderProfileAddNewButton_Click(object sender, System.EventArgs e)
		{
			// The row is added and selected first, so the browse call below finds a current
			// profile.
			EncoderProfileSettings s = this.m_writer.EncoderProfileSettingsCollection.Add();
			ListViewItem item = this.AddEncoderProfile(s);
			item.Selected = true;
			this.encoderProfileFileNameTextbox.Select();
			// Clearing the box writes an empty FileName into the new profile, which is now
			// current.
			this.encoderProfileFileNameTextbox.Text = "";
			// Opens the file browser right away for the new profile. If the browser is cancelled
			// the new row keeps an empty file name.
			this.encoderProfileBrowseButton_Click(this.encoderProfileBrowseButton, System.EventArgs.Empty);
		}

		private void encoderProfileFileNameTextbox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentProfile != null)
			{
				EncoderProfileSettings res = (EncoderProfileSettings)this.m_currentProfile.Tag;
				res.FileName = this.encoderProfileFileNameTextbox.Text;
				this.m_currentProfile.Text = res.FileName;
			}

		}

		private void encoderProfileDescriptionTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_currentProfile != null)
			{
				EncoderProfileSettings res = (EncoderProfileSettings)this.m_currentProfile.Tag;
				res.Description = this.encoderProfileDescriptionTextBox.Text;
				this.m_currentProfile.SubItems[1].Text = res.Description;
			}
		}


		private void encoderProfileBrowseButton_Click(object sender, System.EventArgs e)
		{
			if (this.m_currentProfile != null)
			{
				EncoderProfileSettings res = (EncoderProfileSettings)this.m_currentProfile.Tag;
				// Does nothing without a current profile. That is why
				// encoderProfileAddNewButton_Click selects the new row before calling this.
				DialogResult dr = this.openEncoderProfileFileDialog.ShowDialog(this);
				if (dr == DialogResult.OK)
				{
					string fileName = this.openEncoderProfileFileDialog.FileName;
					// This raises TextChanged, which writes the full path into the profile until
					// the Leave handler below replaces it with the bare name.
					this.encoderProfileFileNameTextbox.Text = fileName;
					// Run directly so the chosen path goes through DoLocalFile now rather than on
					// the next focus change.
					encoderProfileFileNameTextbox_Leave(this.encoderProfileFileNameTextbox, new EventArgs());
				}
			}
		}

		private void encoderProfileFileNameTextbox_Leave(object sender, System.EventArgs e)
		{
			if (this.m_currentProfile != null)
			{
				EncoderProfileSettings res = (EncoderProfileSettings)this.m_currentProfile.Tag;
				string final;

				if (this.DoLocalFile("Encoder Profile File", encoderProfileFileNameTextbox, out final))
					res.FileName = final;
				else
					final = res.FileName;
				// On failure the previous FileName comes back. For example, a path to a missing
				// file reverts the box.
				this.encoderProfileFileNameTextbox.Text = final;
			}
		}

		private void encoderProfileTestButton_Click(object sender, System.EventArgs e)
		{
			TestForm f = new TestForm(new EncoderProfileTestClass(this.m_writer));
			DialogResult res = f.ShowDialog(this);
			if (res == DialogResult.OK)
			{
				bool anyerrors = false;
				for (int i = 0; i < this.encoderProfileList.Items.Count; i++)
				{
					// Read by list position, like the other tests.
					string result = f.Results[i];
					if (Utils.IsNullOrEmpty(result))
						result = "Success!";
					else
						anyerrors = true;
					this.encoderProfileList.Items[i].SubItems[2].Text = result;
				}

				if (anyerrors)
					ShowMessageBox("The Encoder Profiles test has failed.");
				else
					ShowMessageBox("All tests seemed to have passed successfuly.");
			}
			else
				ShowMessageBox("Test was cancelled.");
		}

		private void passwordTextbox_Leave(object sender, System.EventArgs e)
		{
			// Stored only on Leave. okayButton_Click moves focus first, so this runs before OK
			// goes ahead.
			this.m_writer.Password = this.passwordTextbox.Text;
		}

		/// <summary>
		/// Covers closing with the title bar or Esc, which leave DialogResult as Cancel. m_closing
		/// skips the question when Cancel or OK has already handled it.
		/// </summary>
		private void ConfigForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!this.m_closing && this.DialogResult == DialogResult.Cancel)
			{
				// Setting Cancel keeps the window open.
				if (!this.ShouldClose())
					e.Cancel = true;
			}
		}

		/// <summary>
		/// List index equals collection index. After swapping, the list is rebuilt and the moved
		/// item is reselected at its new position, which also updates the move buttons. For
		/// example, delta -1 on index 2 moves the item to index 1. Out-of-range moves are ignored.
		/// </summary>
		private void SwapProfile(int delta)
		{
			if (this.m_currentProfile == null)
				return;
			int source = this.m_currentProfile.Index;
			int target = source + delta;
			int max = this.encoderProfileList.Items.Count;
			if (source < 0 || source >= max || target < 0 || target >= max)
				return;

			// Both settings are taken by index, relying on list order matching collection order.
			EncoderProfileSettings src = this.m_writer.EncoderProfileSettingsCollection[source];
			EncoderProfileSettings dst = this.m_writer.EncoderProfileSettingsCollection[target];

			this.m_writer.EncoderProfileSettingsCollection.Swap(src, dst);
			// Rebuilding resets m_currentProfile to null. Selecting the item at target makes it
			// current again.
			this.FillEncoderProfilesList();
			this.encoderProfileList.Items[target].Selected = true;
		}

		private void profileMoveUpButton_Click(object sender, System.EventArgs e)
		{
			SwapProfile(-1);
		}

		private void profileMoveDownButton_Click(object sender, System.EventArgs e)
		{
			SwapProfile(1);
		}

		private void videoProfileTabPage_Click(object sender, System.EventArgs e)
		{
		
		}

		private void SwapRemoteEncoder(int delta)
		{
			if (this.m_currentRemoteEncoder == null)
				return;
			int source = this.m_currentRemoteEncoder.Index;
			int target = source + delta;
			int max = this.remoteEncodersList.Items.Count;
			if (source < 0 || source >= max || target < 0 || target >= max)
				return;

			// Same index-based lookup and rebuild as SwapProfile, for remote encoders.
			RemoteEncoderSettings src = this.m_writer.RemoteEncoderSettingsCollection[source];
			RemoteEncoderSettings dst = this.m_writer.RemoteEncoderSettingsCollection[target];

			this.m_writer.RemoteEncoderSettingsCollection.Swap(src, dst);
			this.FillRemoteEncoderList();
			this.remoteEncodersList.Items[target].Selected = true;
		}

		private void remoteEncoderMoveDownButton_Click(object sender, System.EventArgs e)
		{
			this.SwapRemoteEncoder(1);
		}

		private void remoteEncoderMoveUpButton_Click(object sender, System.EventArgs e)
		{
			this.SwapRemoteEncoder(-1);
		}

		private void UIntValidator(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Control c = (Control)sender;
			// Empty text passes. locationFreeTextbox_TextChanged reads it as 0.
			if (Utils.IsNullOrEmpty(c.Text)) return;
			try
			{
				// Parsed only as a check. For example, "-1" and "1.5" both fail.
				uint i = uint.Parse(c.Text, CultureInfo.InvariantCulture);
			}
			catch
			{
				// Cancelling keeps focus in the box until the text is fixed or cleared.
				e.Cancel = true;
				ShowMessageBox("You have entered an invalid value for this field. It needs to be a numeric value.", 
					MessageBoxIcon.Error);
			}
		}

		private void ShortValidator(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Control c = (Control)sender;
			if (Utils.IsNullOrEmpty(c.Text)) return;
			try
			{
				// The range is 0 to 65535. For example, "70000" is rejected.
				ushort s = ushort.Parse(c.Text, CultureInfo.InvariantCulture);
			}
			catch
			{
				e.Cancel = true;
				ShowMessageBox("You have entered an invalid value for this field. It needs to be a numeric value between 0 to 65535.", 
					MessageBoxIcon.Error);
			}
		}

        private void startupInIdleCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
		
        }

		private void label6_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// The dialog edits the live collection, so a clone is taken beforehand and restored when
		/// the dialog is cancelled.
		/// </summary>
		private void remoteEncoderTimeTable_Click(object sender, System.EventArgs e)
		{
			if (this.m_currentRemoteEncoder != null)
			{
				RemoteEncoderSettings res = (RemoteEncoderSettings)this.m_currentRemoteEncoder.Tag;
				TimeTableSettingsCollection st = res.TimeTableSettingsCollection;
				TimeTableSettingsCollection backup = st.Clone();
				// The form gets the live collection, not the clone.
				TimeTableForm f = new TimeTableForm(res.TimeTableSettingsCollection, this.m_writer);
				DialogResult r = f.ShowDialog(this);
				if (r == DialogResult.Cancel)
				{
					// Any other result keeps the edits made in the dialog.
					res.TimeTableSettingsCollection = backup;
				}
			}
		}

		/// <summary>
		/// Each preset radio carries its pattern in Tag. The custom radio has an empty Tag and uses
		/// the text box, seeded from the current signature when the box is empty. Picking a preset
		/// clears the custom text.
		/// </summary>
		private void signatureCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			SignatureSettings ss = this.m_signatureListHandler.CurrentItem as SignatureSettings;
			if (ss != null)
			{
				RadioButton r = sender as RadioButton;
				if (r != null)
				{
					// A preset tag such as "{Title}{RecordDate}" becomes the signature exactly as
					// written.
					string tag = (string)r.Tag;
					if (Utils.IsNullOrEmpty(tag))
					{
						if (Utils.IsNullOrEmpty(this.otherSignatureTextbox.Text))
							this.otherSignatureTextbox.Text = ss.Signature;
						tag = this.otherSignatureTextbox.Text;
					}
					else
						this.otherSignatureTextbox.Text = "";
					ss.Signature = tag;
				}
				// The custom box is editable only while the custom radio is checked and enabled.
				this.otherSignatureTextbox.Enabled = (this.otherSignatureRadio.Checked && this.otherSignatureRadio.Enabled);
				// The row is refreshed after the signature change, and the preview below is
				// rebuilt.
				this.m_signatureListHandler.UpdateCurrent();
				this.UpdateSignatureExample();
			}
		}

		private void signatureTitleTextbox_TextChanged(object sender, EventArgs e)
		{
			SignatureSettings ss = this.m_signatureListHandler.CurrentItem as SignatureSettings;
			if (ss != null)
			{
				// The title is written as typed. NoneEmptyString_Validating reports an empty title
				// when focus leaves.
				ss.Title = this.signatureTitleTextbox.Text;
				this.m_signatureListHandler.UpdateCurrent();
			}
		}

		private void NoneEmptyString_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Control c = sender as Control;
			// A disabled field (no signature selected) needs none: Mono validates every field
			// when the window closes.
			if (c.Enabled && Utils.IsNullOrEmpty(c.Text))
			{
				this.ShowMessageBox("This field needs to have a value.", MessageBoxIcon.Error);
				// Cancelling keeps focus in the empty field.
				e.Cancel = true;
			}
		}

		private void otherSignatureTextbox_TextChanged(object sender, EventArgs e)
		{
			SignatureSettings ss = this.m_signatureListHandler.CurrentItem as SignatureSettings;
			if (ss != null)
			{
				// Typing in the custom box replaces the signature directly and refreshes the
				// preview.
				ss.Signature = this.otherSignatureTextbox.Text;
				this.m_signatureListHandler.UpdateCurrent();
				this.UpdateSignatureExample();
			}
		}

		internal void UpdateSignatureExample()
		{
			SignatureSettings ss = this.m_signatureListHandler.CurrentItem as SignatureSettings;
			if (ss != null)
			{
				// Built from the current pattern each time, so the preview follows every edit.
				ShowSignature sig = new ShowSignature(ss.Signature);
				// Fixed sample show values, used only to preview how the pattern formats a name.
				string res = sig.GetSignatureForItem("The Simpsons", "11-09-2004", "Bart does something funny", 
					"KQPC", "06_00 AM Fri Oct 22, 2004", false);
				this.signatureExampleTextbox.Text = res;
			}
		}

		private void signatureAddNewButton_Click(object sender, System.EventArgs e)
		{
			SignatureSettings ss = this.m_writer.SignatureSettingsCollection.Add();
			// A placeholder title and the default pattern, so the new row has values for both
			// columns straight away.
			ss.Title = "[Show Title]";
			ss.Signature = ShowSignature.DefaultSignatureString;
			this.m_signatureListHandler.Add(ss);
			this.signatureTitleTextbox.Select();
		}

		private void autoDetectButton_Click(object sender, System.EventArgs e)
		{
			AutoDetectTiVoToGo.AutoDetect(this.m_writer, this);
			// Setup runs again so the list shows whatever AutoDetect changed in the writer's
			// sources.
			this.m_videoSourceListHandler.Setup();
		}

		private void videoFormatAddButton_Click(object sender, System.EventArgs e)
		{
			VideoFormatSettings s = this.m_writer.VideoFormatSettingsCollection.Add();
			// Placeholder values that the user replaces in the extension and name boxes.
			s.Extension = "Ext";
			s.Name = "Description here";
			this.m_videoFormatListHandler.Add(s);
			this.videoFormatExtensionTextbox.Select();
		}

		private void videoFormatAvoidPreviewCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
			VideoFormatSettings s = this.m_videoFormatListHandler.CurrentItem as VideoFormatSettings;
			if (s != null)
			{
				// Written straight into the selected format, then the row is refreshed.
				s.AvoidPreviews = this.videoFormatAvoidPreviewCheckbox.Checked;
				this.m_videoFormatListHandler.UpdateCurrent();
			}
		}

		private void videoFormatNameTextbox_TextChanged(object sender, System.EventArgs e)
		{
			VideoFormatSettings s = this.m_videoFormatListHandler.CurrentItem as VideoFormatSettings;
			if (s != null)
			{
				s.Name = this.videoFormatNameTextbox.Text;
				this.m_videoFormatListHandler.UpdateCurrent();
			}
		}

		private void videoFormatExtensionTextbox_TextChanged(object sender, System.EventArgs e)
		{
			VideoFormatSettings s = this.m_videoFormatListHandler.CurrentItem as VideoFormatSettings;
			if (s != null)
			{
				s.Extension = this.videoFormatExtensionTextbox.Text;
				this.m_videoFormatListHandler.UpdateCurrent();
			}
		}

		private void testEtiVoButton_Click(object sender, System.EventArgs e)
		{
			// The server test gets this form and the writer, and its results are not read back.
			TestForm f = new TestForm(new TestEtiVoServer(this, this.m_writer));
			f.ShowDialog(this);
		}

		private void runStatusOnStartupCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			// Runs on every change of Checked, including the one LoadSettings makes.
			if (this.runStatusOnStartupCheckbox.Checked)
				UIUtils.AddStartupProgram();
			else
				UIUtils.RemoveStartupProgram();
		}

		private void testFormat_Click(object sender, System.EventArgs e)
		{
			ShowMesageBox("In order for EtiVo to test if images can be properly generated off a format, you need to have a file accessible on your hard drive and tell EtiVo to use it. If you do not have a file of that format, you will need to manually retrieve one from your TiVo (or other source).", MessageBoxButtons.OK);

			VideoFormatSettings s = (VideoFormatSettings)this.m_videoFormatListHandler.CurrentItem;
			// The filter is built from the current format. For example, Name "MPEG" with Extension
			// "mpg" gives "MPEG files (*.mpg)|*.mpg".
			this.openFormatTestFile.Filter = string.Format("{0} files (*.{1})|*.{1}", s.Name, s.Extension);
			// Anything other than OK ends the test without running it.
			DialogResult r = this.openFormatTestFile.ShowDialog(this);
			if (r != DialogResult.OK) return;

			// The test gets the chosen file and this form.
			TestVideoFormat tvf = new TestVideoFormat(this.openFormatTestFile.FileName, this);
			tvf.RunTest();
            // A cancelled run is also reported below as a failure when Success is false.
            if (tvf.Cancelled)
            {
                ShowMessageBox("If the test took too long, it may be that your Decoder is not compatible enough to allow frame-by-frame extraction. You should disable creating images out of this format.",
                    MessageBoxIcon.Warning);
            }
			if (!tvf.Success)
			{
				string strError = string.Empty;
				// An exception, if any, is shown as its full text in the error report.
				if (tvf.Error != null)
					strError = tvf.Error.ToString();
				ErrorReportForm efm = new ErrorReportForm("There was a failure when trying to generate images for the given file format.",
					"Turn off preview image generation for this file format.", strError);
				efm.ShowDialog(this);
			}
			else
			{
				ImageViewerForm ivf = new ImageViewerForm();
				// Each image file the test produced is added to the viewer.
				foreach (string file in tvf.GetImages())
					ivf.AddImage(file);
				ivf.ShowDialog(this);
			}
		}

		private void testSourceEncodingButton_Click(object sender, System.EventArgs e)
		{
			// The test form gets the writer, as the other test forms do.
			SourceEncodingTestForm f = new SourceEncodingTestForm(this.m_writer); 
			f.ShowDialog(this);
		}

		/// <summary>
		/// Change notices during our own save are ignored. BeginInvoke posts the question to the UI
		/// thread after the current handler returns, and the flag keeps repeated notices from
		/// stacking up prompts.
		/// </summary>
		private void OnChanged(object sender, EventArgs e)
		{
			if (m_saving)
				return;
			if (!m_inReloadQuestion)
			{
				m_inReloadQuestion = true;
				// The flag is set before posting, so a second notice that arrives before the
				// prompt appears is dropped.
				BeginInvoke(new MethodInvoker(AskAboutReload));
			}
		}

		/// <summary>
		/// Yes reloads from disk, replacing the writer and every list, and drops unsaved edits. The
		/// flag is cleared in finally so later changes can prompt again.
		/// </summary>
		private void AskAboutReload()
		{
			try
			{
				DialogResult r = this.ShowMessageBox("The configuration file has changed. Do you wish to reload your settings (your current ones will be lost)?",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (r == DialogResult.Yes)
					LoadSettings();
			}
			finally
			{
				m_inReloadQuestion = false;
			}
		}

		private void tivoToGoInfoButton_Click(object sender, EventArgs e)
		{
			// The dialog edits the same writer, so its changes are saved or dropped with the rest
			// of this form.
			TiVoToGoInfoConfigForm form = new TiVoToGoInfoConfigForm(m_writer);
			form.ShowDialog(this);
		}

	}
}

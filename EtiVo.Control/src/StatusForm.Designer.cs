namespace EtiVo.Control {
    partial class StatusForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ContextMenu trayContextMenu;
        private NotifyIconEx statusNotification;
        private System.Windows.Forms.MenuItem trayShowStatus;
        private System.Windows.Forms.Timer statusTimer;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.ProgressBar startupProgress;
        private System.Windows.Forms.Label uptimeLabel;
        private System.Windows.Forms.MenuItem exitMenuItem;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Button startServiceButton;
        private System.Windows.Forms.Button stopServiceButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label totalShowsTextbox;
        private System.Windows.Forms.Label processedShowsTextbox;
        private System.Windows.Forms.Label failedShowsTextbox;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem startServiceMenu;
        private System.Windows.Forms.MenuItem stopServiceMenu;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem aboutMenu;
        private System.Windows.Forms.MenuItem exitMainMenu;
        private System.Windows.Forms.MenuItem aboutMainMenu;
        private System.Windows.Forms.MenuItem configureMenu;
        private System.Windows.Forms.MenuItem configureMainMenu;
        private System.Windows.Forms.MenuItem autoPasswordMenu;
        private System.Windows.Forms.MenuItem navigateEtiVoWebMenu;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem runAccTiVoMenu;
        private System.Windows.Forms.MenuItem runEtiVoFaceMenu;
        private System.Windows.Forms.MenuItem findProblematicShowsMenuItem;
        private System.Windows.Forms.MenuItem toolsPlaceHolder;
        private System.Windows.Forms.MenuItem toolsSubmenu;
        private System.Windows.Forms.MenuItem regenMetaDataMenuItem;
        private System.Windows.Forms.MenuItem queueShowsMenuItem;
        private System.Windows.Forms.MenuItem queueStatusMenuItem;
        private System.Windows.Forms.LinkLabel newVersionLink;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StatusForm));
            this.trayContextMenu = new System.Windows.Forms.ContextMenu();
            this.trayShowStatus = new System.Windows.Forms.MenuItem();
            this.queueShowsMenuItem = new System.Windows.Forms.MenuItem();
            this.queueStatusMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.startServiceMenu = new System.Windows.Forms.MenuItem();
            this.stopServiceMenu = new System.Windows.Forms.MenuItem();
            this.configureMenu = new System.Windows.Forms.MenuItem();
            this.toolsSubmenu = new System.Windows.Forms.MenuItem();
            this.findProblematicShowsMenuItem = new System.Windows.Forms.MenuItem();
            this.regenMetaDataMenuItem = new System.Windows.Forms.MenuItem();
            this.autoPasswordMenu = new System.Windows.Forms.MenuItem();
            this.navigateEtiVoWebMenu = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.runAccTiVoMenu = new System.Windows.Forms.MenuItem();
            this.runEtiVoFaceMenu = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.aboutMenu = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.exitMenuItem = new System.Windows.Forms.MenuItem();
            this.statusNotification = new NotifyIconEx();
            this.statusTimer = new System.Windows.Forms.Timer(this.components);
            this.statusLabel = new System.Windows.Forms.Label();
            this.startupProgress = new System.Windows.Forms.ProgressBar();
            this.uptimeLabel = new System.Windows.Forms.Label();
            this.startServiceButton = new System.Windows.Forms.Button();
            this.stopServiceButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.totalShowsTextbox = new System.Windows.Forms.Label();
            this.processedShowsTextbox = new System.Windows.Forms.Label();
            this.failedShowsTextbox = new System.Windows.Forms.Label();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.configureMainMenu = new System.Windows.Forms.MenuItem();
            this.exitMainMenu = new System.Windows.Forms.MenuItem();
            this.toolsPlaceHolder = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.aboutMainMenu = new System.Windows.Forms.MenuItem();
            this.newVersionLink = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // trayContextMenu
            // 
            this.trayContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.trayShowStatus,
                this.queueShowsMenuItem,
                this.queueStatusMenuItem,
                this.menuItem1,
                this.configureMenu,
                this.toolsSubmenu,
                this.autoPasswordMenu,
                this.navigateEtiVoWebMenu,
                this.menuItem3,
                this.menuItem2,
                this.aboutMenu,
                this.menuItem4,
                this.exitMenuItem});
            this.trayContextMenu.Popup += new System.EventHandler(this.trayContextMenu_Popup);
            // 
            // trayShowStatus
            // 
            this.trayShowStatus.DefaultItem = true;
            this.trayShowStatus.Index = 0;
            this.trayShowStatus.Text = "Show Status...";
            this.trayShowStatus.Click += new System.EventHandler(this.trayShowStatus_Click);
            // 
            // queueShowsMenuItem
            // 
            this.queueShowsMenuItem.Index = 1;
            this.queueShowsMenuItem.Text = "Queue Shows...";
            this.queueShowsMenuItem.Click += new System.EventHandler(this.queueShowsMenuItem_Click);
            // 
            // queueStatusMenuItem
            // 
            this.queueStatusMenuItem.Index = 2;
            this.queueStatusMenuItem.Text = "Queue Status...";
            this.queueStatusMenuItem.Click += new System.EventHandler(this.queueStatusMenuItem_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.startServiceMenu,
                this.stopServiceMenu});
            this.menuItem1.Text = "EtiVo Service";
            // 
            // startServiceMenu
            // 
            this.startServiceMenu.Index = 0;
            this.startServiceMenu.Text = "Start";
            this.startServiceMenu.Click += new System.EventHandler(this.startServiceButton_Click);
            // 
            // stopServiceMenu
            // 
            this.stopServiceMenu.Index = 1;
            this.stopServiceMenu.Text = "Stop";
            this.stopServiceMenu.Click += new System.EventHandler(this.stopServiceButton_Click);
            // 
            // configureMenu
            // 
            this.configureMenu.Index = 4;
            this.configureMenu.Text = "Configure...";
            this.configureMenu.Click += new System.EventHandler(this.configureMenu_Click);
            // 
            // toolsSubmenu
            // 
            this.toolsSubmenu.Index = 5;
            this.toolsSubmenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.findProblematicShowsMenuItem,
                this.regenMetaDataMenuItem});
            this.toolsSubmenu.Text = "Tools";
            // 
            // findProblematicShowsMenuItem
            // 
            this.findProblematicShowsMenuItem.Index = 0;
            this.findProblematicShowsMenuItem.Text = "Find problematic shows";
            this.findProblematicShowsMenuItem.Click += new System.EventHandler(this.findProblematicShowsMenuItem_Click);
            // 
            // regenMetaDataMenuItem
            // 
            this.regenMetaDataMenuItem.Index = 1;
            this.regenMetaDataMenuItem.Text = "Regenerate Metadata on Video Files";
            this.regenMetaDataMenuItem.Click += new System.EventHandler(this.regenMetaDataMenuItem_Click);
            // 
            // autoPasswordMenu
            // 
            this.autoPasswordMenu.Index = 6;
            this.autoPasswordMenu.Text = "AutoPassword TiVo To Go";
            this.autoPasswordMenu.Popup += new System.EventHandler(this.autoPasswordMenu_Popup);
            this.autoPasswordMenu.Click += new System.EventHandler(this.autoPasswordMenu_Click);
            // 
            // navigateEtiVoWebMenu
            // 
            this.navigateEtiVoWebMenu.Index = 7;
            this.navigateEtiVoWebMenu.Text = "Navigate to EtiVoWeb";
            this.navigateEtiVoWebMenu.Click += new System.EventHandler(this.navigateEtiVoWebMenu_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 8;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.runAccTiVoMenu,
                this.runEtiVoFaceMenu});
            this.menuItem3.Text = "Run Addins";
            // 
            // runAccTiVoMenu
            // 
            this.runAccTiVoMenu.Index = 0;
            this.runAccTiVoMenu.Text = "AccTiVo";
            this.runAccTiVoMenu.Click += new System.EventHandler(this.runAccTiVoMenu_Click);
            // 
            // runEtiVoFaceMenu
            // 
            this.runEtiVoFaceMenu.Index = 1;
            this.runEtiVoFaceMenu.Text = "EtiVoFace";
            this.runEtiVoFaceMenu.Click += new System.EventHandler(this.runEtiVoFaceMenu_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 9;
            this.menuItem2.Text = "-";
            // 
            // aboutMenu
            // 
            this.aboutMenu.Index = 10;
            this.aboutMenu.Text = "About";
            this.aboutMenu.Click += new System.EventHandler(this.aboutMenu_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 11;
            this.menuItem4.Text = "-";
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Index = 12;
            this.exitMenuItem.Text = "Exit";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // statusNotification
            // 
            this.statusNotification.ContextMenu = this.trayContextMenu;
            this.statusNotification.Icon = ((System.Drawing.Icon)(resources.GetObject("statusNotification.Icon")));
            this.statusNotification.Text = "EtiVo Status";
            this.statusNotification.Visible = true;
            this.statusNotification.DoubleClick += new System.EventHandler(this.statusNotification_DoubleClick);
            this.statusNotification.BalloonClick += new System.EventHandler(this.statusNotification_BalloonClick);
            // 
            // statusTimer
            // 
            this.statusTimer.Interval = 2000;
            this.statusTimer.Tick += new System.EventHandler(this.statusTimer_Tick);
            // 
            // statusLabel
            // 
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusLabel.Location = new System.Drawing.Point(8, 16);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(264, 24);
            this.statusLabel.TabIndex = 0;
            this.statusLabel.Text = "Checking EtiVo Status...";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // startupProgress
            // 
            this.startupProgress.Location = new System.Drawing.Point(8, 48);
            this.startupProgress.Name = "startupProgress";
            this.startupProgress.Size = new System.Drawing.Size(264, 16);
            this.startupProgress.TabIndex = 1;
            this.startupProgress.Visible = false;
            // 
            // uptimeLabel
            // 
            this.uptimeLabel.Location = new System.Drawing.Point(88, 48);
            this.uptimeLabel.Name = "uptimeLabel";
            this.uptimeLabel.Size = new System.Drawing.Size(112, 16);
            this.uptimeLabel.TabIndex = 2;
            this.uptimeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.uptimeLabel.Visible = false;
            // 
            // startServiceButton
            // 
            this.startServiceButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.startServiceButton.Enabled = false;
            this.startServiceButton.Location = new System.Drawing.Point(8, 80);
            this.startServiceButton.Name = "startServiceButton";
            this.startServiceButton.Size = new System.Drawing.Size(128, 32);
            this.startServiceButton.TabIndex = 3;
            this.startServiceButton.Text = "Start the EtiVo Service";
            this.startServiceButton.Click += new System.EventHandler(this.startServiceButton_Click);
            // 
            // stopServiceButton
            // 
            this.stopServiceButton.Enabled = false;
            this.stopServiceButton.Location = new System.Drawing.Point(144, 80);
            this.stopServiceButton.Name = "stopServiceButton";
            this.stopServiceButton.Size = new System.Drawing.Size(128, 32);
            this.stopServiceButton.TabIndex = 4;
            this.stopServiceButton.Text = "Stop the EtiVo Service";
            this.stopServiceButton.Click += new System.EventHandler(this.stopServiceButton_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 128);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "Total shows on EtiVo:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 160);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 16);
            this.label2.TabIndex = 7;
            this.label2.Text = "Shows processed this session:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 192);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(160, 16);
            this.label3.TabIndex = 9;
            this.label3.Text = "Failed shows this session:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // totalShowsTextbox
            // 
            this.totalShowsTextbox.Location = new System.Drawing.Point(168, 128);
            this.totalShowsTextbox.Name = "totalShowsTextbox";
            this.totalShowsTextbox.Size = new System.Drawing.Size(104, 16);
            this.totalShowsTextbox.TabIndex = 10;
            // 
            // processedShowsTextbox
            // 
            this.processedShowsTextbox.Location = new System.Drawing.Point(168, 160);
            this.processedShowsTextbox.Name = "processedShowsTextbox";
            this.processedShowsTextbox.Size = new System.Drawing.Size(104, 16);
            this.processedShowsTextbox.TabIndex = 10;
            // 
            // failedShowsTextbox
            // 
            this.failedShowsTextbox.Location = new System.Drawing.Point(168, 192);
            this.failedShowsTextbox.Name = "failedShowsTextbox";
            this.failedShowsTextbox.Size = new System.Drawing.Size(104, 16);
            this.failedShowsTextbox.TabIndex = 10;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItem5,
                this.toolsPlaceHolder,
                this.menuItem7});
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 0;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.configureMainMenu,
                this.exitMainMenu});
            this.menuItem5.Text = "File";
            // 
            // configureMainMenu
            // 
            this.configureMainMenu.Index = 0;
            this.configureMainMenu.Text = "Configure...";
            this.configureMainMenu.Click += new System.EventHandler(this.configureMainMenu_Click);
            // 
            // exitMainMenu
            // 
            this.exitMainMenu.Index = 1;
            this.exitMainMenu.Text = "Exit";
            this.exitMainMenu.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // toolsPlaceHolder
            // 
            this.toolsPlaceHolder.Index = 1;
            this.toolsPlaceHolder.Text = "Tools";
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 2;
            this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.aboutMainMenu});
            this.menuItem7.Text = "Help";
            // 
            // aboutMainMenu
            // 
            this.aboutMainMenu.Index = 0;
            this.aboutMainMenu.Text = "About";
            this.aboutMainMenu.Click += new System.EventHandler(this.aboutMenu_Click);
            // 
            // newVersionLink
            // 
            this.newVersionLink.Location = new System.Drawing.Point(8, 224);
            this.newVersionLink.Name = "newVersionLink";
            this.newVersionLink.Size = new System.Drawing.Size(264, 16);
            this.newVersionLink.TabIndex = 11;
            this.newVersionLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.newVersionLink_LinkClicked);
            // 
            // StatusForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(282, 251);
            this.Controls.Add(this.newVersionLink);
            this.Controls.Add(this.totalShowsTextbox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.stopServiceButton);
            this.Controls.Add(this.startServiceButton);
            this.Controls.Add(this.uptimeLabel);
            this.Controls.Add(this.startupProgress);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.processedShowsTextbox);
            this.Controls.Add(this.failedShowsTextbox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "StatusForm";
            this.ShowInTaskbar = false;
            this.Text = "EtiVo Status";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.StatusForm_Closing);
            this.Load += new System.EventHandler(this.StatusForm_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

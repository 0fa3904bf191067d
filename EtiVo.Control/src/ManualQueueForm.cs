/*
 * A dialog that lists a server's video sources and, for the one the user selects, the shows not
 * yet queued, which can be checked and sent to the server with a chosen encoder profile. UpdateJob
 * polls the server and stores what it gets through the VideoSourceResult and Shows properties,
 * whose setters use Invoke to run OnVideoSourceChanged and OnShowsChanged on the form's thread to
 * refresh the two lists. Selecting a source stores it in m_selectedSource and calls RunJob, and
 * the next UpdateJob uses that field to decide whose shows to fetch. OnConnectioInfoChanged
 * enables the controls and binds the profile list once the server is connected and ready; Process
 * enqueues each checked show under the selected source.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

using EtiVo.Lib;
using EtiVo.Lib.UI;
using static EtiVo.Lib.SharedUtils;
using EtiVo.Service.Api;
using System.Collections;

namespace EtiVo.Control
{
    internal class ManualQueueForm : ConnectedForm
    {
        /// <summary>
        /// Last source list returned by the server; replaced only by a non-null poll result.
        /// </summary>
        private VideoSourceListResult m_videoSourceList;
        /// <summary>
        /// Source whose shows are listed, or null when none is selected; UpdateJob matches against
        /// it and Process sends its Name.
        /// </summary>
        private VideoSourceItem m_selectedSource;
        /// <summary>
        /// Last not-queued list fetched for the selected source.
        /// </summary>
        private QueueListResult m_shows;
        /// <summary>
        /// Fetched on the first poll that finds it null and then reused; it becomes the profile
        /// combo's data source.
        /// </summary>
        private EncoderSettingListResult m_encoderSettingsResult;

        private Panel panel1;
        private ColumnHeader titleColumn;
        private ColumnHeader episodeColumn;
        private EtiVoStatusBar statusBar;
        private ListView showList;
        private System.Windows.Forms.Timer timer;
        private ListView sourceList;
        private ColumnHeader sourceNameColumn;
        private ColumnHeader sourceStatusColumn;
        private ColumnHeader progressColumn;
		private Splitter splitter1;
        private Button closeButton;
		private ComboBox profileCombo;
        private Label label1;
        private Button processButton;
		private IContainer components;
        public ManualQueueForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container, which owns the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ManualQueueForm));
			this.showList = new ListView();
			this.titleColumn = new ColumnHeader();
			this.episodeColumn = new ColumnHeader();
			this.panel1 = new Panel();
			this.label1 = new Label();
			this.profileCombo = new ComboBox();
			this.processButton = new Button();
			this.closeButton = new Button();
			this.statusBar = new EtiVoStatusBar();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.sourceList = new ListView();
			this.sourceNameColumn = new ColumnHeader();
			this.sourceStatusColumn = new ColumnHeader();
			this.progressColumn = new ColumnHeader();
			this.splitter1 = new Splitter();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// showList
			// 
			this.showList.CheckBoxes = true;
			this.showList.Columns.AddRange(new ColumnHeader[] {
																  this.titleColumn,
																  this.episodeColumn});
			this.showList.Dock = DockStyle.Fill;
			this.showList.FullRowSelect = true;
			this.showList.GridLines = true;
			this.showList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.showList.Location = new System.Drawing.Point(0, 59);
			this.showList.Name = "showList";
			this.showList.Size = new System.Drawing.Size(784, 331);
			this.showList.TabIndex = 1;
			this.showList.View = View.Details;
			this.showList.Click += new EventHandler(this.showList_Click);
			this.showList.ItemCheck += new ItemCheckEventHandler(this.showList_ItemCheck);
			// 
			// titleColumn
			// 
			this.titleColumn.Text = "Title";
			this.titleColumn.Width = 180;
			// 
			// episodeColumn
			// 
			this.episodeColumn.Text = "Episode";
			this.episodeColumn.Width = 566;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.profileCombo);
			this.panel1.Controls.Add(this.processButton);
			this.panel1.Controls.Add(this.closeButton);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 390);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(784, 40);
			this.panel1.TabIndex = 2;
			this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 24);
			this.label1.TabIndex = 3;
			this.label1.Text = "Profile to use:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// profileCombo
			// 
			this.profileCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.profileCombo.Location = new System.Drawing.Point(88, 8);
			this.profileCombo.Name = "profileCombo";
			this.profileCombo.Size = new System.Drawing.Size(200, 21);
			this.profileCombo.TabIndex = 2;
			// 
			// processButton
			// 
			this.processButton.Enabled = false;
			this.processButton.Location = new System.Drawing.Point(304, 8);
			this.processButton.Name = "processButton";
			this.processButton.Size = new System.Drawing.Size(88, 23);
			this.processButton.TabIndex = 1;
			this.processButton.Text = "Process";
			this.processButton.Click += new EventHandler(this.processButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(688, 8);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(88, 24);
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "Close";
			this.closeButton.Click += new EventHandler(this.closeButton_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 430);
			this.statusBar.Name = "statusBar";
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(784, 24);
			this.statusBar.TabIndex = 3;
			// 
			// sourceList
			// 
			this.sourceList.Columns.AddRange(new ColumnHeader[] {
																	this.sourceNameColumn,
																	this.sourceStatusColumn,
																	this.progressColumn});
			this.sourceList.Dock = DockStyle.Top;
			this.sourceList.FullRowSelect = true;
			this.sourceList.GridLines = true;
			this.sourceList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.sourceList.Location = new System.Drawing.Point(0, 0);
			this.sourceList.Name = "sourceList";
			this.sourceList.Size = new Size(784, 56);
			this.sourceList.TabIndex = 6;
			this.sourceList.View = View.Details;
			this.sourceList.SelectedIndexChanged += new EventHandler(this.sourceList_SelectedIndexChanged);
			// 
			// sourceNameColumn
			// 
			this.sourceNameColumn.Text = "Source Name";
			this.sourceNameColumn.Width = 190;
			// 
			// sourceStatusColumn
			// 
			this.sourceStatusColumn.Text = "Status";
			this.sourceStatusColumn.Width = 82;
			// 
			// progressColumn
			// 
			this.progressColumn.Text = "Progress";
			this.progressColumn.Width = 474;
			// 
			// splitter1
			// 
			this.splitter1.Dock = DockStyle.Top;
			this.splitter1.Location = new Point(0, 56);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new Size(784, 3);
			this.splitter1.TabIndex = 7;
			this.splitter1.TabStop = false;
			// 
			// ManualQueueForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(784, 454);
			this.Controls.Add(this.showList);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.sourceList);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar);
			this.Icon = (Icon)(resources.GetObject("$this.Icon"));
			this.MinimumSize = new System.Drawing.Size(792, 488);
			this.Name = "ManualQueueForm";
			this.Text = "Queue Shows";
			this.Load += new EventHandler(this.ManualQueueForm_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
        #endregion

        #region Event Handlers
        /// <summary>
        /// Controls start disabled and empty; OnConnectioInfoChanged enables them once the server
        /// is ready.
        /// </summary>
        private void ManualQueueForm_Load(object sender, System.EventArgs e)
        {
            SharedUIUtils.TurnFlat(this);
            EnableControls(false);

            new ColumnAdjuster(sourceList);
            new ColumnAdjuster(showList);
        }

        protected override EtiVoStatusBar StatusBar
        {
            get { return statusBar; }
        }

        /// <summary>
        /// Fetches all sources, then asks for the not-queued list of the selected source and of
        /// every Waiting or Idle one, keeping only the selected source's list. For example, with A
        /// selected and Running, B Idle and C Running, it makes two calls, for A and B, and
        /// discards B's result. Any exception is caught, so fields not yet assigned keep their
        /// previous values.
        /// </summary>
        protected override void UpdateJob()
        {
            try
            {
                VideoSourceListResult videoSourceResult = null;
                QueueListResult queueListResult = null;
                videoSourceResult = (VideoSourceListResult)Connection.Server.GetVideoSourceList();
				
                foreach (VideoSourceItem videoSourceItem in videoSourceResult)
                {
                    bool isSelected = false;
                    // Equals is called on the server's item, so it still works while
                    // m_selectedSource is null.
                    if (videoSourceItem.Equals(m_selectedSource))
                    {
                        isSelected = true;
                    }

                    if ( isSelected || videoSourceItem.SourceStatus == SourceStatus.Waiting || videoSourceItem.SourceStatus == SourceStatus.Idle)
                    {
                        // We only want to do this if we absolutely have to
                        QueueListResult notQueuedItems = Connection.Server.GetNotQueuedList(videoSourceItem.Name) as QueueListResult;
						
                        if (isSelected && notQueuedItems != null)
                        {
                            queueListResult = notQueuedItems;
                        }
                    }
                }

                // Never set back to null here, so after one successful fetch it is reused for the
                // life of the form.
                if (m_encoderSettingsResult == null)
                {
                    m_encoderSettingsResult = (EncoderSettingListResult)Connection.Server.GetEncoderSettingList();
                }

                // This has to stick around, just in case
                if (videoSourceResult != null)
                {
                    // Assigning the property refreshes the source rows on the UI thread.
                    VideoSourceResult = videoSourceResult;
                }

                if (queueListResult != null)
                {
                    // When the selected source yields no list, the rows already shown are left as
                    // they are.
                    Shows = queueListResult;
                }
            }
            catch
            {
            }
        }

		#region Properties
        /// <summary>
        /// The setter stores the value and then runs OnVideoSourceChanged through Invoke; it does
        /// nothing more once the form is disposed, since Invoke on a disposed control throws.
        /// </summary>
        private VideoSourceListResult VideoSourceResult
        {
			get {return m_videoSourceList;}
			set 
            {
                m_videoSourceList = value; 

                if(!IsDisposed)
                {
                    Invoke(new EventHandler(OnVideoSourceChanged), this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Works like VideoSourceResult, but runs OnShowsChanged.
        /// </summary>
        private QueueListResult Shows
        {
            get { return m_shows; }
			set 
            {
                m_shows = value; 

                if(!IsDisposed)
                {
                    Invoke(new EventHandler(OnShowsChanged), this, EventArgs.Empty);
                }
            }
        }
		#endregion

        /// <summary>
        /// The profile list is bound only while its DataSource is null, so one binding lasts until
        /// EnableControls(false) clears it. If no encoder settings have been fetched yet, it binds
        /// null and tries again on the next change.
        /// </summary>
        protected override void OnConnectioInfoChanged(object sender, EventArgs e)
        {
            base.OnConnectioInfoChanged(sender, e);
            bool enable = false;
            if (IsConnected && IsServerReady)
            {
                enable = true;

                if (profileCombo.DataSource == null)
                {
                    profileCombo.DataSource = m_encoderSettingsResult;
                }
            }

            EnableControls(enable);
        }

        /// <summary>
        /// The rows are rebuilt only if the count differs or an incoming ShowName is missing from
        /// the current rows; otherwise they are kept, together with their check marks. For example,
        /// rows {X, Y} and incoming {X, Z} cause a rebuild that clears every check, while incoming
        /// {Y, X} changes nothing.
        /// </summary>
        private void OnShowsChanged(object sender, EventArgs e)
        {
            using (Hourglass h = new Hourglass(this)) 
            {
                QueueListResult shows = Shows;
                
                if (shows != null)        
                {
                    // Is it worth doing this?  If we're just checking our state doesn't change, yes,
                    // but if we know from the start that we reset the entire state, I don't think
                    // it is...
                    bool needsUpdate = false;
                    if (shows.Count != showList.Items.Count)
                    {
                        needsUpdate = true;
                    }
                    else
                    {
                        Hashtable showTable = new Hashtable(showList.Items.Count);
                        foreach (ListViewItem lvi in showList.Items)
                        {
                            // Every row's Tag is the ShowQueueItem set when the rows are built
                            // below, and its ShowName is the key compared.
                            ShowQueueItem sqi = lvi.Tag as ShowQueueItem;
                            showTable[sqi.ShowName] = lvi;
                        }

                        // Something changed
                        foreach (ShowQueueItem sqi in shows)
                        {
                            if (!showTable.ContainsKey(sqi.ShowName))
                            {
                                needsUpdate = true;
                                break;
                            }
                        }
                    }

                    if (needsUpdate)
                    {
                        // Setup the array of ListViewItems
                        ListViewItem[] showItems = new ListViewItem[shows.Count];
                        // We go through this just in case we somehow changed, so we don't have
                        // to deal with adding/removing items
                        showList.Items.Clear();

                        // Each row shows Title and Episode, and keeps the item in Tag for
                        // comparison and enqueueing.
                        for(int i=0; i<shows.Count; i++) 
                        {
                            ShowQueueItem sqi = shows[i];
                            ListViewItem lvi = new ListViewItem(new string[] { sqi.Title, sqi.Episode });
                            lvi.Tag = sqi;
                            showItems[i] = lvi;
                        }
                        // Added in a single AddRange call after the clear.
                        showList.Items.AddRange(showItems);
                    }
                }
            }
        }

        /// <summary>
        /// Disabling also empties both lists and unbinds the profiles, so no data from before a
        /// disconnect stays shown. The Process button is not changed here.
        /// </summary>
        private void EnableControls(bool enable)
        {
            sourceList.Enabled = enable;
            showList.Enabled = enable;
            profileCombo.Enabled = enable;

            if (!enable)
            {
                sourceList.Items.Clear();
                showList.Items.Clear();
                profileCombo.DataSource = null;
            }
        }

        private void OnVideoSourceChanged(object sender, EventArgs e)
        {
            VideoSourceListResult videoSourceResult = VideoSourceResult;
			
            if (videoSourceResult != null)
            {
                // Rows are rebuilt when the count changes or a row's source is gone, as when a
                // source was replaced by another under the same count.
                bool changed = videoSourceResult.Count != sourceList.Items.Count;
                foreach (ListViewItem item in sourceList.Items)
                    changed |= videoSourceResult[((VideoSourceItem)item.Tag).Name] == null;
                if (changed)
                {
                    sourceList.Items.Clear();
                    foreach (VideoSourceItem videoSourceItem in videoSourceResult)
                    {
                        ListViewItem item = new ListViewItem(new string[]{ videoSourceItem.Name, "", ""});
                        item.Tag = videoSourceItem;
                        sourceList.Items.Add(item);
                    }
                }

                // Updates status text, row colour and progress for each row in place, writing each
                // only when it differs from what is shown.
                foreach (ListViewItem item in sourceList.Items)
                {
                    VideoSourceItem src = item.Tag as VideoSourceItem;
                    if (src != null)
                    {
                        VideoSourceItem videoSrc = videoSourceResult[src.Name];
                        if (videoSrc != null)
                        {
                            if (item.SubItems[1].Text != videoSrc.SourceStatusString)
                            {
                                item.SubItems[1].Text = videoSrc.SourceStatusString;
                            }

                            Color backColor = Color.White;
                            // Offline and Waiting are red, Running is green, and Paused, Idle and
                            // any other status are Moccasin.
                            switch(videoSrc.SourceStatus)
                            {
                                case SourceStatus.Offline:
                                case SourceStatus.Waiting:
                                {
                                    backColor = Color.IndianRed;
                                    break;
                                }

                                case SourceStatus.Running:
                                {
                                    backColor = Color.SpringGreen;
                                    break;
                                }

                                case SourceStatus.Paused:
                                case SourceStatus.Idle:
                                default:
                                {
                                    backColor = Color.Moccasin;
                                    break;
                                }
                            }
                            
                            if (item.BackColor != backColor)
                            {
                                item.BackColor = backColor;
                            }
                            
                            if (item.SubItems[2].Text != videoSrc.Progress)
                            {
                                item.SubItems[2].Text = videoSrc.Progress;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is checked after clearing, so Process is disabled.
        /// </summary>
        private void ClearShowList()
        {
            m_selectedSource = null;
            showList.Items.Clear();
            processButton.Enabled = false;
        }

        /// <summary>
        /// Exactly one selection clears the old shows, since ClearShowList nulls the field, then
        /// stores the new source and calls RunJob to fetch its shows. An empty selection only
        /// clears, and a multiple selection changes nothing.
        /// </summary>
        private void sourceList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (sourceList.SelectedItems.Count == 1)
            {
                ClearShowList();

                m_selectedSource = sourceList.SelectedItems[0].Tag as VideoSourceItem;
                RunJob();
            }
            else if (sourceList.SelectedItems.Count == 0)
            {
                ClearShowList();
            }
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so CheckedItems.Count does not yet
        /// include this change and the offset adds it. For example, one row checked and then
        /// unchecked gives 1 + (-1) = 0, which disables Process.
        /// </summary>
        private void showList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            int offset = -1;
            if (e.NewValue == CheckState.Checked)
            {
                offset = 1;
            }

            processButton.Enabled = (showList.CheckedItems.Count + offset) > 0;
       }

        /// <summary>
        /// Holds the Connection lock while connecting and enqueueing. Each checked row with a
        /// ShowQueueItem is sent with its ShowName, the profile combo's text and the selected
        /// source's name, followed by RunJob each time. If Connect fails, only a warning is shown.
        /// </summary>
        private void processButton_Click(object sender, System.EventArgs e)
        {
            using (Hourglass h = new Hourglass(this)) 
            {
                lock (Connection)
                {
                    if (!Connection.Connect())
                    {
                        MessageBox.Show(this, "Could not connect to the server.", "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        foreach (ListViewItem lvi in showList.CheckedItems)
                        {
                            ShowQueueItem sqi = lvi.Tag as ShowQueueItem;
                            if (sqi != null)
                            {
                                Connection.Server.UEnqueue(sqi.ShowName, profileCombo.Text, m_selectedSource.Name);

                                RunJob();
                            }
                        }
                    }
                }
            }
        }

        private void showList_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Close is also the form's CancelButton with DialogResult Cancel, so Escape closes the
        /// form as well.
        /// </summary>
        private void closeButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion	

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
        }
	}
}

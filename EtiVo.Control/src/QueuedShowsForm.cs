/*
 * A status form that shows two lists of a server's shows: those being processed, and those
 * completed or failed. On each update job while connected, UpdateJob fetches both lists from
 * Connection.Server and hands each to a ShowListWrapper. The wrapper moves the work onto the UI
 * thread and rebuilds the rows by ShowName, filling each row's cells through an adapter for that
 * list. Context menus read the selected row's Tag back as a ShowQueueItem to abort, requeue, play,
 * open folders or show the failure text. Each server command runs under a lock on Connection and
 * is followed by RunJob to refresh. The wrappers only exist once the Load handler has run, so
 * updates before that fail inside UpdateJob's empty catch.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using EtiVo.Service.Api;

namespace EtiVo.Control
{
	/// <summary>
	/// Summary description for QueuedShowsForm.
	/// </summary>
	internal class QueuedShowsForm : ConnectedForm
	{
		/// <summary>
		/// Merges each fetched queue list into processingShowsList; stays null until the Load
		/// handler creates it.
		/// </summary>
		ShowListWrapper		m_processingShows = null;
		/// <summary>
		/// Same as above for completedShowsList and the completed-list result.
		/// </summary>
		ShowListWrapper		m_completeShows = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel completedShowsPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label label3;
		private EtiVoStatusBar statusBar;
		private System.Windows.Forms.ColumnHeader processingTitleColumn;
		private System.Windows.Forms.ColumnHeader processingOperationColumn;
		private System.Windows.Forms.ColumnHeader processingStartcolumn;
		private System.Windows.Forms.ColumnHeader processingLastOperationColumn;
		private System.Windows.Forms.ColumnHeader processingCompleteColumn;
		private System.Windows.Forms.ColumnHeader processingEpisodeColumn;
		private System.Windows.Forms.ListView processingShowsList;
		private System.Windows.Forms.ColumnHeader processingExtraColumn;
		private System.Windows.Forms.ListView completedShowsList;
		private System.Windows.Forms.ColumnHeader completedShowsTitleColumn;
		private System.Windows.Forms.ColumnHeader completedShowsEpisodeColumn;
		private System.Windows.Forms.ColumnHeader completedShowsSizeColumn;
		private System.Windows.Forms.ColumnHeader completedShowsCompleteColumn;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Button clearFailedButton;
		private System.Windows.Forms.ContextMenu completedContextMenu;
		private System.Windows.Forms.ContextMenu queuedContextMenu;
		private System.Windows.Forms.MenuItem abortQueuedMenuItem;
		private System.Windows.Forms.MenuItem requeueShowMenuItem;
		private System.Windows.Forms.MenuItem openDirectoryMenuItem;
		private System.Windows.Forms.MenuItem openContainingDirectoryMenuItem;
		private System.Windows.Forms.MenuItem playMenuItem;
		private System.Windows.Forms.MenuItem playFromLanMenuItem;
		private System.Windows.Forms.MenuItem playFromWebMenuItem;
		private System.Windows.Forms.MenuItem failureInfoMenuItem;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public QueuedShowsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(QueuedShowsForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.processingShowsList = new System.Windows.Forms.ListView();
			this.processingTitleColumn = new System.Windows.Forms.ColumnHeader();
			this.processingEpisodeColumn = new System.Windows.Forms.ColumnHeader();
			this.processingOperationColumn = new System.Windows.Forms.ColumnHeader();
			this.processingExtraColumn = new System.Windows.Forms.ColumnHeader();
			this.processingStartcolumn = new System.Windows.Forms.ColumnHeader();
			this.processingLastOperationColumn = new System.Windows.Forms.ColumnHeader();
			this.processingCompleteColumn = new System.Windows.Forms.ColumnHeader();
			this.queuedContextMenu = new System.Windows.Forms.ContextMenu();
			this.abortQueuedMenuItem = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.completedShowsPanel = new System.Windows.Forms.Panel();
			this.completedShowsList = new System.Windows.Forms.ListView();
			this.completedShowsTitleColumn = new System.Windows.Forms.ColumnHeader();
			this.completedShowsEpisodeColumn = new System.Windows.Forms.ColumnHeader();
			this.completedShowsSizeColumn = new System.Windows.Forms.ColumnHeader();
			this.completedShowsCompleteColumn = new System.Windows.Forms.ColumnHeader();
			this.completedContextMenu = new System.Windows.Forms.ContextMenu();
			this.requeueShowMenuItem = new System.Windows.Forms.MenuItem();
			this.playMenuItem = new System.Windows.Forms.MenuItem();
			this.playFromLanMenuItem = new System.Windows.Forms.MenuItem();
			this.playFromWebMenuItem = new System.Windows.Forms.MenuItem();
			this.openDirectoryMenuItem = new System.Windows.Forms.MenuItem();
			this.openContainingDirectoryMenuItem = new System.Windows.Forms.MenuItem();
			this.failureInfoMenuItem = new System.Windows.Forms.MenuItem();
			this.label3 = new System.Windows.Forms.Label();
			this.statusBar = new EtiVo.Control.EtiVoStatusBar();
			this.panel4 = new System.Windows.Forms.Panel();
			this.clearFailedButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.completedShowsPanel.SuspendLayout();
			this.panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.processingShowsList);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(728, 136);
			this.panel1.TabIndex = 0;
			// 
			// processingShowsList
			// 
			this.processingShowsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								   this.processingTitleColumn,
																								   this.processingEpisodeColumn,
																								   this.processingOperationColumn,
																								   this.processingExtraColumn,
																								   this.processingStartcolumn,
																								   this.processingLastOperationColumn,
																								   this.processingCompleteColumn});
			this.processingShowsList.ContextMenu = this.queuedContextMenu;
			this.processingShowsList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.processingShowsList.FullRowSelect = true;
			this.processingShowsList.GridLines = true;
			this.processingShowsList.Location = new System.Drawing.Point(0, 24);
			this.processingShowsList.MultiSelect = false;
			this.processingShowsList.Name = "processingShowsList";
			this.processingShowsList.Size = new System.Drawing.Size(728, 112);
			this.processingShowsList.TabIndex = 1;
			this.processingShowsList.View = System.Windows.Forms.View.Details;
			// 
			// processingTitleColumn
			// 
			this.processingTitleColumn.Text = "A|Title";
			this.processingTitleColumn.Width = 124;
			// 
			// processingEpisodeColumn
			// 
			this.processingEpisodeColumn.Text = "Episode";
			// 
			// processingOperationColumn
			// 
			this.processingOperationColumn.Text = "A|Current Operation";
			this.processingOperationColumn.Width = 118;
			// 
			// processingExtraColumn
			// 
			this.processingExtraColumn.Text = "Extra Info";
			// 
			// processingStartcolumn
			// 
			this.processingStartcolumn.Text = "A|Started";
			this.processingStartcolumn.Width = 78;
			// 
			// processingLastOperationColumn
			// 
			this.processingLastOperationColumn.Text = "A|Last Operation";
			this.processingLastOperationColumn.Width = 120;
			// 
			// processingCompleteColumn
			// 
			this.processingCompleteColumn.Text = "A|Completed";
			this.processingCompleteColumn.Width = 67;
			// 
			// queuedContextMenu
			// 
			this.queuedContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.abortQueuedMenuItem});
			this.queuedContextMenu.Popup += new System.EventHandler(this.queuedContextMenu_Popup);
			// 
			// abortQueuedMenuItem
			// 
			this.abortQueuedMenuItem.Index = 0;
			this.abortQueuedMenuItem.Text = "&Abort";
			this.abortQueuedMenuItem.Click += new System.EventHandler(this.abortQueuedMenuItem_Click);
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(728, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Currently Queued Shows:";
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(0, 136);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(728, 3);
			this.splitter2.TabIndex = 3;
			this.splitter2.TabStop = false;
			// 
			// completedShowsPanel
			// 
			this.completedShowsPanel.Controls.Add(this.completedShowsList);
			this.completedShowsPanel.Controls.Add(this.label3);
			this.completedShowsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.completedShowsPanel.Location = new System.Drawing.Point(0, 139);
			this.completedShowsPanel.Name = "completedShowsPanel";
			this.completedShowsPanel.Size = new System.Drawing.Size(728, 245);
			this.completedShowsPanel.TabIndex = 4;
			// 
			// completedShowsList
			// 
			this.completedShowsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								  this.completedShowsTitleColumn,
																								  this.completedShowsEpisodeColumn,
																								  this.completedShowsSizeColumn,
																								  this.completedShowsCompleteColumn});
			this.completedShowsList.ContextMenu = this.completedContextMenu;
			this.completedShowsList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.completedShowsList.FullRowSelect = true;
			this.completedShowsList.GridLines = true;
			this.completedShowsList.Location = new System.Drawing.Point(0, 24);
			this.completedShowsList.MultiSelect = false;
			this.completedShowsList.Name = "completedShowsList";
			this.completedShowsList.Size = new System.Drawing.Size(728, 221);
			this.completedShowsList.TabIndex = 1;
			this.completedShowsList.View = System.Windows.Forms.View.Details;
			// 
			// completedShowsTitleColumn
			// 
			this.completedShowsTitleColumn.Text = "A|Title";
			this.completedShowsTitleColumn.Width = 126;
			// 
			// completedShowsEpisodeColumn
			// 
			this.completedShowsEpisodeColumn.Text = "Episode";
			this.completedShowsEpisodeColumn.Width = 460;
			// 
			// completedShowsSizeColumn
			// 
			this.completedShowsSizeColumn.Text = "A|Size";
			this.completedShowsSizeColumn.Width = 48;
			// 
			// completedShowsCompleteColumn
			// 
			this.completedShowsCompleteColumn.Text = "A|Complete at";
			this.completedShowsCompleteColumn.Width = 74;
			// 
			// completedContextMenu
			// 
			this.completedContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.requeueShowMenuItem,
																								  this.playMenuItem,
																								  this.openDirectoryMenuItem,
																								  this.openContainingDirectoryMenuItem,
																								  this.failureInfoMenuItem});
			this.completedContextMenu.Popup += new System.EventHandler(this.completedContextMenu_Popup);
			// 
			// requeueShowMenuItem
			// 
			this.requeueShowMenuItem.Index = 0;
			this.requeueShowMenuItem.Text = "&Requeue";
			this.requeueShowMenuItem.Click += new System.EventHandler(this.requeueShowMenuItem_Click);
			// 
			// playMenuItem
			// 
			this.playMenuItem.Index = 1;
			this.playMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.playFromLanMenuItem,
																						  this.playFromWebMenuItem});
			this.playMenuItem.Text = "&Play";
			// 
			// playFromLanMenuItem
			// 
			this.playFromLanMenuItem.Index = 0;
			this.playFromLanMenuItem.Text = "From the &LAN";
			this.playFromLanMenuItem.Click += new System.EventHandler(this.playFromLanMenuItem_Click);
			// 
			// playFromWebMenuItem
			// 
			this.playFromWebMenuItem.Index = 1;
			this.playFromWebMenuItem.Text = "From the &Web";
			this.playFromWebMenuItem.Click += new System.EventHandler(this.playFromWebMenuItem_Click);
			// 
			// openDirectoryMenuItem
			// 
			this.openDirectoryMenuItem.Index = 2;
			this.openDirectoryMenuItem.Text = "&Open Directory";
			this.openDirectoryMenuItem.Click += new System.EventHandler(this.openDirectoryMenuItem_Click);
			// 
			// openContainingDirectoryMenuItem
			// 
			this.openContainingDirectoryMenuItem.Index = 3;
			this.openContainingDirectoryMenuItem.Text = "Open &Containing Directory";
			this.openContainingDirectoryMenuItem.Click += new System.EventHandler(this.openContainingDirectoryMenuItem_Click);
			// 
			// failureInfoMenuItem
			// 
			this.failureInfoMenuItem.Index = 4;
			this.failureInfoMenuItem.Text = "&Failure Info";
			this.failureInfoMenuItem.Click += new System.EventHandler(this.failureInfoMenuItem_Click);
			// 
			// label3
			// 
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Location = new System.Drawing.Point(0, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(728, 24);
			this.label3.TabIndex = 0;
			this.label3.Text = "Completed shows:";
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 424);
			this.statusBar.Name = "statusBar";
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(728, 22);
			this.statusBar.TabIndex = 7;
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.clearFailedButton);
			this.panel4.Controls.Add(this.closeButton);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel4.Location = new System.Drawing.Point(0, 384);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(728, 40);
			this.panel4.TabIndex = 6;
			this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel4_Paint);
			// 
			// clearFailedButton
			// 
			this.clearFailedButton.Location = new System.Drawing.Point(16, 8);
			this.clearFailedButton.Name = "clearFailedButton";
			this.clearFailedButton.Size = new System.Drawing.Size(88, 24);
			this.clearFailedButton.TabIndex = 1;
			this.clearFailedButton.Text = "Clear Failed";
			this.clearFailedButton.Click += new System.EventHandler(this.clearFailedButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.closeButton.Location = new System.Drawing.Point(624, 8);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(88, 24);
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// QueuedShowsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(728, 446);
			this.Controls.Add(this.completedShowsPanel);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(736, 480);
			this.Name = "QueuedShowsForm";
			this.Text = "Queue Status";
			this.Load += new System.EventHandler(this.QueuedShowsForm_Load);
			this.panel1.ResumeLayout(false);
			this.completedShowsPanel.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void QueuedShowsForm_Load(object sender, System.EventArgs e)
		{
			EtiVo.Lib.UI.SharedUIUtils.TurnFlat(this);
			// The wrappers are built here, after InitializeComponent, because the adapters read
			// the form's column headers.
			m_processingShows = new ShowListWrapper(this.processingShowsList, new ProcessingListAdapter(this));
			new EtiVo.Lib.UI.ColumnAdjuster(this.processingShowsList);
			m_completeShows = new ShowListWrapper(this.completedShowsList, new CompletedListAdapter(this));
			new EtiVo.Lib.UI.ColumnAdjuster(this.completedShowsList);

		}

		/// Interesting stuff for the ConnectedForm
		protected override EtiVoStatusBar StatusBar
		{
			// Gives the base ConnectedForm the designer-created status bar to write into.
			get
			{
				return statusBar;
			}
		}
		
		/// <summary>
		/// Runs the base work first, then replaces both lists with fresh server results. An
		/// exception from either fetch or merge ends the tick at that point, so any list not yet
		/// updated keeps its previous rows.
		/// </summary>
		protected override void UpdateJob()
		{
			base.UpdateJob ();
			
			try
			{
				// Skips fetching while disconnected or while the server is not ready.
				if ( IsConnected && IsServerReady )
				{
					Service.Api.QueueListResult		showList;
					showList = Connection.Server.GetQueueList();
					// Setting ShowList performs the merge on the UI thread before the next fetch
					// starts.
					m_processingShows.ShowList = showList;

					showList = Connection.Server.GetCompletedList();
					m_completeShows.ShowList = showList;
				}
			}
			// ignore exceptions if our tivoserver is busy
			catch {}
		}

		/// <summary>
		/// Recomputes the enabled state on every connection change, so the lists and Clear Failed
		/// grey out when disconnected or not ready and come back when both conditions hold again.
		/// </summary>
		protected override void OnConnectioInfoChanged(object sender, System.EventArgs e)
		{
			base.OnConnectioInfoChanged (sender, e);
			bool enable = (IsConnected && IsServerReady);
			EnableControls(enable);
		}
		
		/// <summary>
		/// The Close button is not touched here, so it stays usable in every connection state.
		/// </summary>
		void EnableControls( bool enable )
		{
			this.processingShowsList.Enabled = enable;
			this.completedShowsList.Enabled = enable;
			this.clearFailedButton.Enabled = enable;
		}

		private void panel4_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		#region Easy fetch of selected show, menus
		ShowQueueItem GetSelectedShowFromList( ListView listView )
		{
			// Null unless exactly one row is selected; the lists do not allow multi-select.
			if (listView.SelectedItems.Count != 1 )
				return null;

			// The as cast gives null if the Tag holds anything other than a ShowQueueItem, which
			// the callers treat as no selection.
			ShowQueueItem		showItem = listView.SelectedItems[0].Tag as ShowQueueItem;

			return showItem;
		}

		ShowQueueItem SelectedProcessingShow
		{
			get
			{
				return GetSelectedShowFromList(this.processingShowsList);
			}
		}
		ShowQueueItem SelectedCompletedShow
		{
			get
			{
				return GetSelectedShowFromList(this.completedShowsList);
			}
		}
		#endregion Easy fetch of selected show, menus
		
		#region Popup menus
		/// <summary>
		/// Abort is enabled only for a selected row whose item reports itself abortable; the click
		/// handler still checks for null on its own.
		/// </summary>
		private void queuedContextMenu_Popup(object sender, System.EventArgs e)
		{
			ShowQueueItem	queueItem = SelectedProcessingShow;
			this.abortQueuedMenuItem.Enabled = ( queueItem != null && queueItem.Abortable );
		}

		private void completedContextMenu_Popup(object sender, System.EventArgs e)
		{
			ShowQueueItem	queueItem = SelectedCompletedShow;
			// Requeue and Failure Info are offered only for shows with a fail reason.
			this.failureInfoMenuItem.Enabled = this.requeueShowMenuItem.Enabled = ( queueItem != null && !EtiVo.Lib.SharedUtils.IsNullOrEmpty(queueItem.FailReason) );
		
			// The && short-circuits, so the VideoFileCollection[0] lookups below only run when at
			// least one file exists.
			bool	enableAll = ( queueItem != null && queueItem.VideoFileCollection.Count > 0 );
			this.playMenuItem.Enabled = enableAll;
			// Only the first video file's URIs are checked, matching what the play and open
			// handlers use.
			this.playFromLanMenuItem.Enabled = ( enableAll && queueItem.VideoFileCollection[0].ShowUriCollection["FILE"] != null );
			this.playFromWebMenuItem.Enabled = ( enableAll && queueItem.VideoFileCollection[0].ShowUriCollection["HTTP"] != null );
			// Both folder items need a FILE URI, since they derive a local path from it.
			this.openDirectoryMenuItem.Enabled = this.openContainingDirectoryMenuItem.Enabled = this.playFromLanMenuItem.Enabled;
		}

		private void abortQueuedMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQueueItem	queueItem = SelectedProcessingShow;
			if ( queueItem == null )
				return;
			// Server calls are made under the Connection lock so they don't overlap another job's
			// use of the connection.
			lock( Connection )
			{
				Connection.Server.Abort(queueItem.ShowName);
			}
			// Refreshes at once so the list reflects the change without waiting for the next tick.
			RunJob();
		}

		/// <summary>
		/// Sends the completed show's name back to Enqueue, using the same lock-then-refresh order
		/// as Abort.
		/// </summary>
		private void requeueShowMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQueueItem	queueItem = SelectedCompletedShow;
			if ( queueItem == null )
				return;
			lock( Connection )
			{
				Connection.Server.Enqueue( queueItem.ShowName );
			}
			RunJob();
		}

		/// <summary>
		/// Needs no selection; the server decides which failed entries to clear, and RunJob then
		/// redraws both lists.
		/// </summary>
		private void clearFailedButton_Click(object sender, System.EventArgs e)
		{
			lock( Connection )
			{
				Connection.Server.ClearFailed();
			}
			RunJob();
		}
		#endregion Popup menus

		#region Play menus
		/// <summary>
		/// Opens the first file's FILE URI through the shell. A missing URI or a shell failure is
		/// swallowed by the empty catch, so nothing is reported.
		/// </summary>
		private void playFromLanMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQueueItem		showItem = SelectedCompletedShow;
			if ( showItem == null )
				return;

			try
			{
				string				uri = showItem.VideoFileCollection[0].ShowUriCollection["FILE"].Uri;
				
				EtiVo.Lib.SharedUtils.ShellExecute(uri);
			}
			catch {}
		}

		/// <summary>
		/// Same as the LAN handler, but with the first file's HTTP URI.
		/// </summary>
		private void playFromWebMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQueueItem		showItem = SelectedCompletedShow;
			if ( showItem == null )
				return;

			try
			{
				string				uri = showItem.VideoFileCollection[0].ShowUriCollection["HTTP"].Uri;
				
				EtiVo.Lib.SharedUtils.ShellExecute(uri);
			}
			catch {}
		}

		private void openDirectoryMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQueueItem		showItem = SelectedCompletedShow;
			if ( showItem == null )
				return;

			// Assumes the popup handler enabled this item only when a FILE URI exists; otherwise
			// this throws.
			Uri		lanUri = new Uri( showItem.VideoFileCollection[0].ShowUriCollection["FILE"].Uri );
			string	dir = System.IO.Path.GetDirectoryName(lanUri.LocalPath);
			
			EtiVo.Lib.SharedUtils.ShellExecute(dir);
		}

		private void openContainingDirectoryMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQueueItem		showItem = SelectedCompletedShow;
			if ( showItem == null )
				return;

			// Unlike the play handlers, this has no try block, so a missing FILE URI throws out of
			// the click handler.
			Uri		lanUri = new Uri( showItem.VideoFileCollection[0].ShowUriCollection["FILE"].Uri );

			// the folder of the show's file, with the file selected
			EtiVo.Lib.SharedUtils.OpenDirectoryAndSelect(lanUri.LocalPath);
		}

		private void failureInfoMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowQueueItem	queueItem = SelectedCompletedShow;
			if ( queueItem == null )
				return;
			
			// The popup enables this item only when FailReason is non-empty; the dialog is modal
			// and owned by this form.
			FailureInfoForm	dialog = new FailureInfoForm(queueItem.FailReason);
			dialog.ShowDialog(this);
		}
		#endregion Play menus

		/// <summary>
		/// With a connection the lists refresh every 1000 ms.
		/// </summary>
		protected override int IntervalOnConnected { get { return 1000; } }

		#region Adapters for our ListViews
		/// <summary>
		/// Base for the two row fillers. It holds the form so subclasses can reach its column
		/// headers, whose Index chooses which sub-item cell each value lands in.
		/// </summary>
		private abstract class Adapter : IShowInfoAdapter
		{
			protected	QueuedShowsForm	m_frm;
			
			internal	Adapter(QueuedShowsForm frm)
			{
				m_frm = frm;
			}
			/// <summary>
			/// Fill a ListViewItem with all subitems needed to show our object
			/// </summary>
			public abstract void FillItem(ListViewItem item, ShowQueueItem show);

			/// <summary>
			/// Writes only when the text differs, so an unchanged cell is not reassigned on every
			/// one-second refresh.
			/// </summary>
			protected void EnsureSubItem( ListViewItem item, ColumnHeader column, string text )
			{
				if ( item.SubItems[column.Index].Text != text )
				{
					item.SubItems[column.Index].Text = text;
				}
			}
		}
		private sealed class ProcessingListAdapter : Adapter
		{
			internal ProcessingListAdapter(QueuedShowsForm frm) : base(frm) {}
			
			public override void FillItem(ListViewItem item, ShowQueueItem show)
			{
				// Pads to the seven processing columns so SubItems[column.Index] is always in
				// range.
				while (item.SubItems.Count < 7 )
					item.SubItems.Add("");

				EnsureSubItem( item, m_frm.processingTitleColumn, show.Title );
				EnsureSubItem( item, m_frm.processingEpisodeColumn, show.Episode);
				EnsureSubItem( item, m_frm.processingOperationColumn, show.ItemStatus.ToString() );
				EnsureSubItem( item, m_frm.processingExtraColumn, show.ExtraInfo );
				EnsureSubItem( item, m_frm.processingStartcolumn, show.StartDate.ToString() );
				EnsureSubItem( item, m_frm.processingLastOperationColumn, show.LastStatusChange.ToString() );
				string	completeness = "N/A";
				// Values outside 0..100 show as "N/A"; 57 becomes "57%".
				if ( show.PercentComplete >= 0 && show.PercentComplete <= 100 )
				{
					completeness = show.PercentComplete + "%";
				}
				EnsureSubItem( item, m_frm.processingCompleteColumn, completeness );
			}
		}
		private sealed class CompletedListAdapter : Adapter
		{
			internal CompletedListAdapter(QueuedShowsForm frm) : base(frm) {}
			
			public override void FillItem(ListViewItem item, ShowQueueItem show)
			{
				// Pads to the four completed columns for the same reason.
				while ( item.SubItems.Count < 4 )
					item.SubItems.Add("");

				EnsureSubItem( item, m_frm.completedShowsTitleColumn, show.Title );
				EnsureSubItem( item, m_frm.completedShowsEpisodeColumn, show.Episode);
				
				string		size = "";
				// Zero files show "[No files]" and more than one show "[Multiple]"; only a single
				// file gets a size.
				if ( show.VideoFileCollection.Count == 0 )
					size = "[No files]";
				else if ( show.VideoFileCollection.Count > 1) 
					size = "[Multiple]";
				else
				{
					long	fileSize = show.VideoFileCollection[0].Size;
					// Bytes to whole megabytes, rounded down: 5,767,168 bytes gives 5 and shows
					// "5Mb".
					fileSize /= 1024; fileSize /= 1024;
					size = fileSize.ToString() + "Mb";
				}
				EnsureSubItem( item, m_frm.completedShowsSizeColumn, size );

				// failed downloads have a highlite
				if ( EtiVo.Lib.SharedUtils.IsNullOrEmpty(show.FailReason) )
				{
					// an item reused for the same ShowName loses an earlier failure's highlight
					item.BackColor = Color.Empty;
					item.ForeColor = Color.Empty;
					EnsureSubItem( item, m_frm.completedShowsCompleteColumn, show.FinishDate.ToString() );
				}
				else
				{
					// Failed rows get white text on IndianRed, and the next fill resets these
					// colours if the show stops failing.
					item.BackColor = Color.IndianRed;
					item.ForeColor = Color.White;
					// For a failed show, the Complete at column holds the fail reason instead of
					// the finish time.
					EnsureSubItem( item, m_frm.completedShowsCompleteColumn, show.FailReason );
				}
			}
		}
		#endregion Adapters for our ListViews
	}
	
	#region ShowListWrapper for ticky updates
	/// <summary>
	/// Keeps a ListView in step with successive QueueListResult snapshots. It reuses each
	/// ListViewItem whose ShowName reappears and lets the adapter refill that item's cells.
	/// </summary>
	internal class ShowListWrapper
	{
		System.Windows.Forms.ListView				m_listView = null;
		/// <summary>
		/// The last snapshot applied; it is stored only after the merge into the view has returned.
		/// </summary>
		EtiVo.Service.Api.QueueListResult			m_showList = null;
		IShowInfoAdapter							m_adapter = null;

		internal ShowListWrapper(System.Windows.Forms.ListView listView, IShowInfoAdapter adapter )	{ m_listView = listView; m_adapter = adapter;}
		
		internal System.Windows.Forms.ListView	ListView
		{
			get { return m_listView; }
		}

		internal EtiVo.Service.Api.QueueListResult ShowList
		{
			get { return m_showList; }
			
			// The list is merged into the view before the stored reference changes.
			set { Update(value); m_showList = value; }
		}

		/// <summary>
		/// Control.Invoke needs the ListView's window handle to exist, so this is only usable once
		/// the list has been created on screen.
		/// </summary>
		internal void Update( EtiVo.Service.Api.QueueListResult newList )
		{
			// Called from the update job, so the ListView is only touched on its own UI thread;
			// Invoke blocks until the merge has run.
			ListView.Invoke( new UpdateHandler(UIUpdate), new object[] {newList}); 
		}

		void UIUpdate( EtiVo.Service.Api.QueueListResult newList )
		{
			// A null list clears the view outright instead of merging, so a failed fetch empties
			// it.
			if ( newList == null )
			{
				ListView.Items.Clear();
				return;
			}
			
			//build a dictionary of last items
			Hashtable		oldItemMap = new Hashtable(ListView.Items.Count);

			foreach(ListViewItem item in ListView.Items)
			{
				EtiVo.Service.Api.ShowQueueItem			showItem = item.Tag as EtiVo.Service.Api.ShowQueueItem;
				// Hashtable.Add throws on a duplicate key, so two rows with the same ShowName make
				// this update fail; a null Tag also throws here.
				oldItemMap.Add( showItem.ShowName, item );
			}
			// Rows are rebuilt in the server's order; rows whose show is gone are dropped by the
			// Clear below.
			ListViewItem[]	newItems = new ListViewItem[newList.Count];
			
			// For example, with old rows A and B and a new list of B and C, B's item is reused and
			// refilled, C gets a new item, and A is dropped.
			for( int i=0; i < newList.Count; i++ )
			{
				EtiVo.Service.Api.ShowQueueItem		showItem = newList[i];
				ListViewItem			item = oldItemMap[showItem.ShowName] as ListViewItem;
				if ( item == null )
				{
					item = new ListViewItem();
				}
				// Tag must be the ShowQueueItem, because GetSelectedShowFromList and the next
				// update both read it back from there.
				item.Tag = showItem;
				m_adapter.FillItem(item, showItem);
				newItems[i] = item;
			}
			ListView.Items.Clear();
			ListView.Items.AddRange(newItems);
		}
		
		/// <summary>
		/// Matches UIUpdate's signature so Invoke can pass the list as its single argument.
		/// </summary>
		private delegate void	UpdateHandler( EtiVo.Service.Api.QueueListResult newList );
	}
	#endregion
}

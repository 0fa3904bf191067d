/*
 * Keeps a hidden status window and a tray icon in step with a local Windows service and the server
 * status it reports. A WinForms timer calls UpdateUI, which renders the service status and
 * StatusResult snapshot last stored in fields, then queues RefreshUIJob on the thread pool to
 * fetch the next ones. Each tick therefore shows the previous refresh, and only one refresh runs
 * at a time. Balloons raised from any thread are marshalled with Invoke into a queue that shows
 * one at a time, moves on when a timeout job fires, and runs a stored action when clicked. A
 * background timer searches for problematic shows 20 seconds after load and then daily, while
 * closing only hides the window unless Exit or a session end allowed it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using EtiVo.Lib;
using EtiVo.Service;
using EtiVo.Service.Api;
using EtiVo.Service.Db;
using EtiVo.Service.Management;
using EtiVo.Service.UI;

using SharedUtils = EtiVo.Lib.SharedUtils;

namespace EtiVo.Control
{
    internal partial class StatusForm : Form
    {
        /// <summary>
        /// Created once in StatusForm_Load, so a non-null value also tells Load that its one-time
        /// work is done; RefreshUIJob reads it through the Connection property.
        /// </summary>
        private Connection m_connection;
        /// <summary>
        /// StatusForm_Closing cancels and hides the window unless this is true; the Exit menu items
        /// and the session-end message set it.
        /// </summary>
        private bool m_allowToClose = false;
        /// <summary>
        /// Long-lived controller for the service, refreshed and read by each RefreshUIJob;
        /// StartStopService builds its own instance instead.
        /// </summary>
        private ServiceController m_service;

        /// <summary>
        /// Written by RefreshUIJob on a pool thread and read by UpdateUI. It starts as StartPending
        /// because UpdateUI enables Stop only for Running and Start only for Stopped, so both stay
        /// disabled until the first refresh.
        /// </summary>
        private ServiceControllerStatus m_serviceStatus = ServiceControllerStatus.StartPending;
        /// <summary>
        /// True from the moment UpdateUI queues a RefreshUIJob until that job's finally block;
        /// UpdateUI queues no new job while it is set.
        /// </summary>
        private bool m_updatingUI;
        /// <summary>
        /// Latest snapshot from the server. UpdateUI shows null as "down", and a refresh that
        /// throws leaves the previous value in place.
        /// </summary>
        private StatusResult m_statusResult;

        /// <summary>
        /// Index of the frame last shown from LoadingSequence; it is advanced modulo the array
        /// length.
        /// </summary>
        private int m_loadingSequence = 0;
        /// <summary>
        /// Time the startup animation last changed frame. It is reset to MinValue while the server
        /// is down, so the first starting-up tick changes the frame at once.
        /// </summary>
        private DateTime m_lastLoadingIconChange = DateTime.MinValue;
        private ConfigForm m_configForm;
        private RedoMetadataForm m_regenForm;
        private ManualQueueForm m_manualQueueForm;
        private QueuedShowsForm m_queueStatusForm;


        /// <summary>
        /// Holding the timer in a field keeps it reachable; a System.Threading.Timer with no
        /// reference can be garbage collected and stop firing.
        /// </summary>
        private System.Threading.Timer m_timer;
        /// <summary>
        /// Set by the first RefreshUIJob, even a failed one; until then UpdateUI shows only the
        /// Unknown icon and keeps the designer's "Checking" text.
        /// </summary>
        private bool m_ranStatusOnce = false;
        /// <summary>
        /// True after a tick that rendered the running state. The "no encoded shows" balloon fires
        /// only on a tick that moves into that state, not on every tick.
        /// </summary>
        private bool m_wasUpLastTime;
        /// <summary>
        /// Blocks a second About dialog, for example one opened from the tray menu while the first
        /// is still modal.
        /// </summary>
        private bool m_dialogUp = false;


        /// <summary>
        /// Frames for the starting-up animation. Since the index starts at 0 and is advanced before
        /// use, the frames run Loading2, Loading3, Running, Loading1, then repeat.
        /// </summary>
        private static readonly TrayIcons[] LoadingSequence = 
        {
            TrayIcons.Loading1,
            TrayIcons.Loading2,
            TrayIcons.Loading3,
            TrayIcons.Running
        };

        private DateTime m_startup = DateTime.MinValue;

        /// <summary>
        /// Balloon currently on screen; null means the tray is free for the next queued balloon. It
        /// is cleared by a click or by the balloon's timeout job.
        /// </summary>
        private StatusForm.BaloonHolder m_currentBaloon;

        /// <summary>
        /// One queued balloon: the arguments for NotifyIconEx.ShowBalloon plus the action to run if
        /// the user clicks it.
        /// </summary>
        private sealed class BaloonHolder
        {
            public ActualBaloonAction Action;
            /// <summary>
            /// Milliseconds. The value is used both as the balloon timeout and as the delay before
            /// the queue moves to the next balloon.
            /// </summary>
            public int Delay;
            public string Title;
            public string Text;
            public NotifyIconEx.NotifyInfoFlags Icon;
        }

        /// <summary>
        /// FIFO queue of BaloonHolder objects; it is only touched from code run through Invoke on
        /// the UI thread.
        /// </summary>
        private System.Collections.ArrayList m_baloonActions = new System.Collections.ArrayList();
        private NewVersionForm m_newVersionForm;
        /// <summary>
        /// Highest new version seen during this run. The balloon logic runs only for a strictly
        /// greater version, so the same announcement is not repeated on every tick.
        /// </summary>
        private Version m_lastVersionThisRun = null;

        
        

        /// <summary>
        /// Only the service name is bound here; the controller is first queried in RefreshUIJob.
        /// </summary>
        internal StatusForm()
        {
            InitializeComponent();

            m_service = new ServiceController("EtiVoServer");
        }

        private void trayContextMenu_Popup(Object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Connection created in StatusForm_Load; it is null before Load has run.
        /// </summary>
        private Connection Connection
        {
            get
            {
                return this.m_connection;
            }
        }

        private void StatusForm_Load(object sender, EventArgs e)
        {
            // Mono raises Load again when ShowForm recreates the window; the work is done once.
            if (this.m_connection != null)
                return;
            // Applies the shared UI styling to this form's controls before anything is shown.
            EtiVo.Service.UI.UIUtils.TurnFlat(this);

            this.m_connection = new Connection();
            // The designer interval is 2000 ms, but HideForm and ShowForm both set it to 1000 ms,
            // so ticks come every second.
            this.statusTimer.Enabled = true;

            this.HideForm();

            // Queues the first RefreshUIJob at once instead of waiting a full tick; with
            // m_ranStatusOnce still false, only the Unknown icon is set.
            this.UpdateUI();
            // A MenuItem has a single parent, so the main menu gets a clone of the tray's Tools
            // submenu at the placeholder's position; the clone carries the same click handlers.
            int index = this.mainMenu1.MenuItems.IndexOf(this.toolsPlaceHolder);

            this.mainMenu1.MenuItems.Remove(this.toolsPlaceHolder);
            this.mainMenu1.MenuItems.Add(index, this.toolsSubmenu.CloneMenu());

            this.m_startup = DateTime.Now;

            // this thread checks for bad files
            this.StartSearchThread();
           
            
        }

       
        /// <summary>
        /// First search after 20 seconds, then once a day; each callback runs on a thread-pool
        /// thread.
        /// </summary>
        private void StartSearchThread()
        {
             m_timer = new System.Threading.Timer(SearchJob, null, 
                TimeSpan.FromSeconds(20.0), TimeSpan.FromDays(1.0));

        }

        /// <summary>
        /// Runs on a pool thread, so any exception is swallowed to keep the daily timer alive. The
        /// balloon goes through SafeShowBaloon, and clicking it runs a fresh search on the UI
        /// thread through SearchForBadFiles.
        /// </summary>
        private void SearchJob(Object o)
        {
            try
            {
                BadFilesSearch bfs = new BadFilesSearch();
                bfs.FindBadShows();

                // No balloon when the search finds nothing. With 3 directories, for example, the
                // text reads "EtiVo has detected 3 problematic show(s)", followed by their total
                // size.
                if (bfs.BadDirectories.Count > 0)
                {

                    string size = StatusUtils.GetSizeString(bfs.TotalSize);
                    string baloon = string.Format("EtiVo has detected {0} problematic show(s). "+
                        "These shows are taking up {1} on your harddrive(s) and are ignored by EtiVo. " +
                        "Click this baloon to see what these shows are.", bfs.BadDirectories.Count, size);

                    SafeShowBaloon("Found problematic shows", baloon, 
                        NotifyIconEx.NotifyInfoFlags.Warning, 10000, 
                        SearchForBadFiles);
                }

            }
            catch
            {
            }
        }

        private void trayShowStatus_Click(Object sender, EventArgs e)
        {
            ShowForm();
        }

        /// <summary>
        /// Activates the window if it is already visible, otherwise shows it, then restores it from
        /// the minimized state the designer starts it in.
        /// </summary>
        private void ShowForm()
        {
            this.ShowInTaskbar = true;
            if (this.Visible)
            {
                this.Activate();
            }
            else
            {
                this.Visible = true;
            }

            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }


            this.statusTimer.Interval = 1000;
        }

        private void HideForm()
        {
            this.ShowInTaskbar = false;
            this.Visible = false;

            this.statusTimer.Interval = 1000;
        }

        /// <summary>
        /// The title-bar close button only hides the window to the tray; Exit and the session end
        /// set m_allowToClose first so that Close really closes.
        /// </summary>
        private void StatusForm_Closing(object sender, CancelEventArgs e)
        {
            if (!this.m_allowToClose)
            {
                e.Cancel = true;
                this.HideForm();
            }
        }

        private void statusNotification_DoubleClick(object sender, EventArgs e)
        {
            this.ShowForm();
        }

        private void statusTimer_Tick(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Runs on the UI thread. It picks one of four states from the copied snapshot: no refresh
        /// yet, server down (null result), starting up (not ready) or running. It then applies
        /// buttons, labels, tray text, icon and link in one pass, and finally queues the next
        /// background refresh.
        /// </summary>
        private void UpdateUI()
        {

            bool showStartupProgress = false;
            bool showUptime = false;
            bool enableStopService = false;
            bool enableStartService = false;
            // These placeholders remain unless the server reports it is running.
            string totalShows = "[N/A]";
            string succeededShows = "[N/A]";
            string failedShows = "[N/A]";

            string trayText = null;
            string newVersionText = null;
            string newVersionLink = null;

            string trayString;
            // None leaves the tray icon unchanged, for example between animation frames while
            // starting up.
            TrayIcons iconOverride;

            DateTime lastLoadingIconChange;


            StatusResult statusResult;
            ServiceControllerStatus serviceStatus;

            trayString = "EtiVo Server Status";
            iconOverride = TrayIcons.None;
            lastLoadingIconChange = this.m_lastLoadingIconChange;
            statusResult = this.m_statusResult;
            serviceStatus = this.m_serviceStatus;
           

          


            // Before the first refresh completes, no status is known; the count labels still
            // receive "[N/A]" further down.
            if(!m_ranStatusOnce)
            {
                iconOverride = TrayIcons.Unknown;
            }
            else if (statusResult == null)
            {
                this.statusLabel.Text = "EtiVo is currently down";
                this.statusLabel.ForeColor = Color.Crimson;
                
                trayString = "EtiVo is currently down";
               
                // Resetting this makes the animation change frame on the very first starting-up
                // tick after an outage.
                lastLoadingIconChange = DateTime.MinValue;
                iconOverride = TrayIcons.Stopped;

                m_wasUpLastTime = false;
            }
            else if (!statusResult.IsReady)
            {

                this.statusLabel.Text = "EtiVo is starting up";
                this.statusLabel.ForeColor = Color.YellowGreen;
                
                // InitComplete is a fraction. For 0.42, the bar is set to 42 and the tray reads
                // "42% complete"; a value outside 0 to 1 leaves the bar at its previous value.
                if (statusResult.InitComplete >= 0 && statusResult.InitComplete <= 1)
                {
                    startupProgress.Value = (int)(statusResult.InitComplete * 100);
                    trayString = String.Format("EtiVo is starting up - {0}% complete", startupProgress.Value);
                }
                else
                {
                    trayString = "EtiVo is starting up.";
                }


                showStartupProgress = true;

                // With one-second ticks, a change at 0 s is skipped at 1 s (1 s is under 1.5 s)
                // and happens at 2 s, so the frame advances every other tick.
                if (DateTime.Now - lastLoadingIconChange > TimeSpan.FromSeconds(1.5))
                {
                    lastLoadingIconChange = DateTime.Now;
                    m_loadingSequence = (m_loadingSequence + 1) %
                        LoadingSequence.Length;
                    iconOverride = LoadingSequence[m_loadingSequence];
                }

                m_wasUpLastTime = false;
            }
            else
            {
                // m_wasUpLastTime is false on the first running tick, including the first one
                // after start, so this balloon appears once per move into the running state.
                if (!m_wasUpLastTime && statusResult.TotalEncodedShows == 0)
                {
                    string baloon = string.Format("You currently dont have any shows on your EtiVo, " +
                        "click this baloon to choose what shows to encode");

                    SafeShowBaloon("No encoded shows on EtiVo", baloon, NotifyIconEx.NotifyInfoFlags.Info,
                        30000, OpenQueueShowsForm);
                }

                this.statusLabel.Text = "EtiVo is up and running";
                this.statusLabel.ForeColor = Color.LimeGreen;

             
                showUptime = true;
              
                // For example, an uptime of 1 day, 2 h, 3 min and 4 s becomes "1 days, 02:03:04".
                string upTime = String.Format(CultureInfo.InvariantCulture, "{0} days, {1:00}:{2:00}:{3:00}",
                    statusResult.UpTime.Days, statusResult.UpTime.Hours, statusResult.UpTime.Minutes, statusResult.UpTime.Seconds);
                this.uptimeLabel.Text = upTime;

                trayString = String.Format("EtiVo is up and running - Uptime is: {0}", upTime);

                totalShows = statusResult.TotalEncodedShows.ToString();
                succeededShows = statusResult.SuccessfulEncodings.ToString();
                failedShows = statusResult.FailedEncodings.ToString();

                iconOverride = TrayIcons.Running;

               

                // A null link value makes the link label open the new-version window instead of a
                // web page; see newVersionLink_LinkClicked.
                if (!SharedUtils.IsNullOrEmpty(statusResult.NewVersion))
                {
                    newVersionText = "Version " + statusResult.NewVersion + " of EtiVo is available!";
                    newVersionLink = null;
                }

                string newVersion = statusResult.NewVersion;
                if (!SharedUtils.IsNullOrEmpty(newVersion))
                {
                    try
                    {
                        // A string that is not a valid version throws here, and the catch below
                        // skips the balloon for that tick.
                        Version v = new Version(newVersion);

                        if (m_lastVersionThisRun == null || v > m_lastVersionThisRun)
                        {
                            m_lastVersionThisRun = v;

                            // Both StatusUtils checks must pass for the balloon to be queued.
                            // m_lastVersionThisRun is already updated, so a refused version is not
                            // checked again on later ticks.
                            bool show= StatusUtils.ShouldShowVersionBaloon();

                            if (show && StatusUtils.ShouldShowThisVersion(newVersion))
                            {


                                string baloon = string.Format("New Version {0} is available!", newVersion);
                                string desc = statusResult.NewVersionDescription;

                                SafeShowBaloon(baloon, desc, NotifyIconEx.NotifyInfoFlags.Info, 30000, ShowNewVersionInfo);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                m_wasUpLastTime = true;
            }

            // The local copy may have been moved forward for the animation or reset for an outage;
            // it is stored back here.
            this.m_lastLoadingIconChange = lastLoadingIconChange;

            if (serviceStatus == ServiceControllerStatus.Running)
            {
                enableStopService = true;
            }
            // Start is offered only when the service reports Stopped and no status snapshot is
            // held.
            if (serviceStatus == ServiceControllerStatus.Stopped &&
                statusResult == null)
            {
                enableStartService = true;
            }

            this.startupProgress.Visible = showStartupProgress;
            this.uptimeLabel.Visible = showUptime;
            this.EnableStopService(enableStopService);
            this.EnableStartService(enableStartService);

            this.statusNotification.Text = trayString;

            this.totalShowsTextbox.Text = totalShows;
            this.processedShowsTextbox.Text = succeededShows;
            this.failedShowsTextbox.Text = failedShows;

            if (iconOverride != TrayIcons.None)
            {
                this.statusNotification.Icon = IconCollection.GetIcon(iconOverride);
            }
            // With no new version, the link points to the web site, and its non-null Tag sends
            // clicks to GenericLinkClick.
            if (newVersionText == null)
            {
                newVersionText = "Visit the EtiVo site.";
                newVersionLink = "http://www.etivo-home.example/etivo";
            }
            this.newVersionLink.Text = newVersionText;
            this.newVersionLink.Tag = newVersionLink;




            

            // The result of this refresh is shown by the next tick, not this one.
            if (!m_updatingUI)
            {
                m_updatingUI = true;
                ThreadPool.QueueUserWorkItem(RefreshUIJob);
            }
        }

        /// <summary>
        /// Keeps a single NewVersionForm, reusing the open one until it is disposed.
        /// </summary>
        private void ShowNewVersionInfo()
        {
           if (this.m_newVersionForm != null &&
                !this.m_newVersionForm.IsDisposed)
            {
                this.m_newVersionForm.BringToFront();
            }
            else
            {
                // This reads the latest status snapshot, which is gone when the server went down
                // since the new version was shown; then there is nothing to show.
                StatusResult sr = this.m_statusResult;
                if (sr == null)
                    return;
                this.m_newVersionForm = new NewVersionForm(sr.NewVersionHtml, sr.NewVersion);
                this.m_newVersionForm.Show();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. ServiceController caches Status until Refresh is called,
        /// so Refresh has to come before the read. Failures are ignored, and the finally block
        /// always frees the slot for the next job.
        /// </summary>
        private void RefreshUIJob(Object o)
        {
            try
            {
                m_service.Refresh();
                m_serviceStatus = m_service.Status;
                m_statusResult = this.Connection.GetStatusResult();
            }
            catch
            {
            }
            finally
            {
                m_updatingUI = false;
                // Marks the first refresh as done even when it failed, so UpdateUI moves out of
                // the Unknown state.
                m_ranStatusOnce = true;
            }
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            m_allowToClose = true;
            this.Close();
        }

        /// <summary>
        /// On failure, the user sees the exception message and the buttons are left as the last
        /// UpdateUI set them.
        /// </summary>
        private void StartStopService(bool start)
        {
            ServiceController controller = new ServiceController("EtiVoServer");
            try
            {
                if (start)
                {
                    controller.Start();
                    // Record the pending state at once, so the next UpdateUI keeps the buttons
                    // disabled until a refresh reads the real service status. Start and Stop throw
                    // if the service cannot make that change, and the user is told why.
                    m_serviceStatus = ServiceControllerStatus.StartPending;
                    this.EnableStartService(false);
                }
                else
                {
                    controller.Stop();
                    m_serviceStatus = ServiceControllerStatus.StopPending;
                    this.EnableStopService(false);
                }
            }
            catch (Exception e)
            {
                ShowMessageBox(e.Message, MessageBoxIcon.Error);
                return;
            }
            // After a successful request, both buttons stay disabled until later ticks read the
            // service's real status.
            this.stopServiceButton.Enabled = this.startServiceButton.Enabled = false;
        }

        private void startServiceButton_Click(object sender, EventArgs e)
        {
            StartStopService(true);
        }

        private void stopServiceButton_Click(object sender, EventArgs e)
        {
            StartStopService(false);
        }

        private void EnableStartService(bool enable)
        {
            this.startServiceButton.Enabled = enable;
            this.startServiceMenu.Enabled = enable;
        }

        private void EnableStopService(bool enable)
        {
            this.stopServiceButton.Enabled = enable;
            this.stopServiceMenu.Enabled = enable;
        }

        /// <summary>
        /// The form is shown first when hidden, so the modal dialog has a visible owner; it is
        /// hidden again only if it was hidden before.
        /// </summary>
        private void aboutMenu_Click(object sender, EventArgs e)
        {
            bool formUp = this.Visible;

            if (this.m_dialogUp)
            {
                return;
            }

            try
            {
                this.m_dialogUp = true;
                if (!formUp)
                {
                    this.ShowForm();
                }
              

                AboutForm about = new AboutForm();

                about.ShowDialog(this);

                if (!formUp)
                {
                    this.HideForm();
                }
                

            }
            finally
            {
                this.m_dialogUp = false;
            }
        }

        /// <summary>
        /// Keeps a single ConfigForm, bringing the open one to front until it is disposed.
        /// </summary>
        private void BringUpConfigurationForm()
        {
          if (this.m_configForm != null &&
                !this.m_configForm.IsDisposed)
            {
                this.m_configForm.BringToFront();
            }
            else
            {
                this.m_configForm = new ConfigForm();
                this.m_configForm.Show();
            }
        }

        private void configureMenu_Click(object sender, EventArgs e)
        {
            BringUpConfigurationForm();
        }

        /// <summary>
        /// Reads the password from the tivoToGo/password element of the configuration. An empty or
        /// missing password only shows a message. Otherwise the daemon is toggled; a start that
        /// returns false or throws leaves the item unchecked.
        /// </summary>
        private void autoPasswordMenu_Click(object sender, EventArgs e)
        {
            using (ConfigWriter writer = new ConfigWriter())
            {
                writer.Load();
                XmlElement element = writer.GetElement("tivoToGo", false);
                string pw = String.Empty;
                if (element != null)
                {
                    element = (XmlElement)element.SelectSingleNode("password");
                    if (element != null)
                    {
                        pw = element.InnerText;
                    }
                }

                if (SharedUtils.IsNullOrEmpty(pw))
                {
                    MessageBox.Show(this, "Cannot start the TiVo To Go Daemon until you set " +
                        "up your TiVo To Go password in EtiVo's configuration", "EtiVo");
                    return;
                }
                if (TtgPasswordDaemon.IsStarted)
                {
                    TtgPasswordDaemon.Stop();
                    this.autoPasswordMenu.Checked = false;
                }
                else
                {
                    try
                    {
                        if (TtgPasswordDaemon.Start(pw))
                        {
                            this.autoPasswordMenu.Checked = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Makes the check mark follow the daemon's actual state each time the menu is shown.
        /// </summary>
        private void autoPasswordMenu_Popup(object sender, EventArgs e)
        {
            this.autoPasswordMenu.Checked = TtgPasswordDaemon.IsStarted;
        }

        /// <summary>
        /// Uses the configured EtiVoWeb address, falling back to a localhost address. The address
        /// is quoted and passed as an argument to explorer.exe.
        /// </summary>
        private void navigateEtiVoWebMenu_Click(object sender, EventArgs e)
        {
            using (ConfigWriter writer = new ConfigWriter())
            {
                writer.Load();
                string uri = writer.EtiVoWebUri;
                if (SharedUtils.IsNullOrEmpty(uri))
                {
                    uri = "http://localhost/etivoweb";
                }
                ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe", "\"" + uri + "\"");

                Process.Start(startInfo);
            }
        }

        private DialogResult ShowMessageBox(String message, MessageBoxIcon icon)
        {
            return MessageBox.Show(this, message, "EtiVo", MessageBoxButtons.OK, icon);
        }

        private void configureMainMenu_Click(object sender, EventArgs e)
        {
            BringUpConfigurationForm();
        }

        /// <summary>
        /// If the add-in file exists under Program Files, it is opened through its shell
        /// association; otherwise a Yes/No box offers to open the download page in the browser.
        /// </summary>
        private void runAccTiVoMenu_Click(object sender, EventArgs e)
        {

            string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            path = Path.Combine(path, @"rivercode.example\AccTivo\AccTiVo.Mdb");

            if (File.Exists(path))
            {
                Process.Start(path);
            }
            else
            {
                DialogResult result = this.ShowMessageBox("AccEtiVo is an addin written by RiverCode. It allows you to sync " +
                    "shows from your EtiVo to a laptop or copy shows easily, among other things.\r\n\r\n" +
                    "To go to the web site that contains installation link, click Yes.",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    Process.Start("http://www.rivercode.example/AccTivo/");
                }
            }

        }

        /// <summary>
        /// Same flow as the AccTiVo entry: launch the executable under Program Files if present,
        /// otherwise offer the web page.
        /// </summary>
        private void runEtiVoFaceMenu_Click(object sender, EventArgs e)
        {

            string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            path = Path.Combine(path, @"EtiVoFace\EtiVoFace.exe");

            if (File.Exists(path))
            {
                Process.Start(path);
            }
            else
            {
                DialogResult result = this.ShowMessageBox("EtiVoFace is an addin written by Northbyte. " +
                    "It allows you to access EtiVo w/o using EtiVo Web.\r\n\r\n" +
                    "To go to the web site that contains installation link, click Yes.",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    Process.Start("http://www.northbyte.example/?q=taxonomy/term/36");
                }
            }

        }

        private DialogResult ShowMessageBox(String message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(this, message, "EtiVo", buttons, icon);
        }

        private DialogResult ShowMesageBox(String message, MessageBoxButtons buttons)
        {
            return ShowMessageBox(message, buttons, MessageBoxIcon.None);
        }

        private DialogResult ShowMessageBox(String message)
        {
            return ShowMessageBox(message, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Runs on the UI thread, so the window waits during the search; the Hourglass is disposed
        /// when the search ends. It is reached from both Tools menus and from the search balloon.
        /// </summary>
        private void SearchForBadFiles()
        {
            BadFilesSearch bfs = new BadFilesSearch();

            using (new Hourglass(this))
            {
                bfs.FindBadShows();
            }

            if (!bfs.HasBadShows)
            {
                ShowMessageBox("Could not find any problematic shows.",
                    MessageBoxIcon.Information);
            }
            else
            {
                BadShowsForm bsf = new BadShowsForm(bfs);
                bsf.Show();
            }
            
        }
        private void findProblematicShowsMenuItem_Click(object sender, EventArgs e)
        {
            SearchForBadFiles();
        }


        /// <summary>
        /// The flag is set before base handling, so a Closing raised while the session ends is not
        /// cancelled into a hide.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if(m.Msg == 0x11)
            {
                // this is a query end session! we need to respond to this to allow ourselves to shut down!
                m_allowToClose = true;
            }
            base.WndProc (ref m);
        }

        /// <summary>
        /// Parameterless callback run on the UI thread when the user clicks the balloon it belongs
        /// to.
        /// </summary>
        internal delegate void ActualBaloonAction();

        delegate void ShowBaloonDelegate(string title, string text, NotifyIconEx.NotifyInfoFlags type, Int32 timeout, ActualBaloonAction action);

        /// <summary>
        /// Callable from any thread. Invoke blocks the caller until PrivateShowBaloon has queued
        /// the balloon on the UI thread.
        /// </summary>
        internal void SafeShowBaloon(string title, string text, NotifyIconEx.NotifyInfoFlags type, int timeout,
            ActualBaloonAction action)
        {
            Object[] o = new Object[] { title, text, type, timeout, action };
            this.Invoke(new ShowBaloonDelegate(PrivateShowBaloon), o);
        }

        /// <summary>
        /// Queues the balloon, then shows it at once if no other balloon is on screen.
        /// </summary>
        private void PrivateShowBaloon(string title, string text, NotifyIconEx.NotifyInfoFlags type, int timeout,
            ActualBaloonAction action)
        {
            StatusForm.BaloonHolder h = new BaloonHolder();
            h.Action = action;
            h.Delay = timeout;
            h.Title = title;
            h.Text = text;
            h.Icon = type;

            this.m_baloonActions.Add(h);

            ProcessBaloons();

        }

        private void ProcessBaloonsTimer(Object o)
        {
            // The timer runs on a pool thread: the queue and the tray are handled on the UI
            // thread, as when a balloon is queued. A closed window shows no more balloons.
            try
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    // kill whatever balloon might be there right now
                    m_currentBaloon = null;

                    // With the slot cleared, the next queued balloon, if any, is shown and
                    // schedules its own timeout job; an empty queue ends the chain.
                    ProcessBaloons();
                }));
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Shows at most one balloon at a time and schedules ProcessBaloonsTimer after its Delay.
        /// For example, a 10000 ms search balloon followed by a version balloon queued during it:
        /// the version balloon appears when the 10-second job fires.
        /// </summary>
        private void ProcessBaloons()
        {


            // if there's a baloon right now, then we shouldnt do anything
            if (m_currentBaloon == null)
            {

                if (m_baloonActions.Count > 0)
                {
                    BaloonHolder h = (BaloonHolder)m_baloonActions[0];
                    m_baloonActions.RemoveAt(0);

                    m_currentBaloon = h;
                    statusNotification.ShowBalloon(h.Title, h.Text, h.Icon, h.Delay);
                    EtiVo.Lib.SharedUtils.SelfSustainingTimers.AddJob(ProcessBaloonsTimer, null, h.Delay);

                }
            }
        }
        /// <summary>
        /// The slot is cleared before the action runs; the queue itself moves on when the balloon's
        /// timeout job fires or another balloon is queued.
        /// </summary>
        private void statusNotification_BalloonClick(object sender, EventArgs e)
        {
            if (m_currentBaloon != null)
            {
                BaloonHolder h = m_currentBaloon;
                m_currentBaloon = null;

                h.Action();
            }
        }
        /// <summary>
        /// Keeps a single RedoMetadataForm, bringing the open one to front until it is disposed.
        /// </summary>
        private void regenMetaDataMenuItem_Click(object sender, EventArgs e)
        {
            if (this.m_regenForm != null &&
                !this.m_regenForm.IsDisposed)
            {
                this.m_regenForm.BringToFront();
            }
            else
            {
                this.m_regenForm = new RedoMetadataForm();
                this.m_regenForm.Show();
            }
        }

        /// <summary>
        /// Internal, because it is also the action of the "no encoded shows" balloon; it keeps a
        /// single ManualQueueForm.
        /// </summary>
        internal void OpenQueueShowsForm()
        {
            if (this.m_manualQueueForm != null &&
                !this.m_manualQueueForm.IsDisposed)
            {
                this.m_manualQueueForm.BringToFront();
            }
            else
            {
                this.m_manualQueueForm = new ManualQueueForm();
                this.m_manualQueueForm.Show();
            }
        }

        private void queueShowsMenuItem_Click(object sender, EventArgs e)
        {
            this.OpenQueueShowsForm();
        }

        /// <summary>
        /// Keeps a single QueuedShowsForm, bringing the open one to front until it is disposed.
        /// </summary>
        private void queueStatusMenuItem_Click(object sender, EventArgs e)
        {
             if (this.m_queueStatusForm != null &&
                !this.m_queueStatusForm.IsDisposed)
            {
                this.m_queueStatusForm.BringToFront();
            }
            else
            {
                this.m_queueStatusForm = new QueuedShowsForm();
                this.m_queueStatusForm.Show();
            }
        }

        /// <summary>
        /// UpdateUI leaves Tag null only when a new version is announced, which opens the version
        /// details; any other Tag is handed to GenericLinkClick.
        /// </summary>
        private void newVersionLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.newVersionLink.Tag == null)
            {
                this.ShowNewVersionInfo();
            }
            else
            {
                StatusUtils.GenericLinkClick(sender, e);
            }
            
        }
    }

   
}

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// A message with a Cancel button, shown modally while a job runs on another thread. The job
	/// ends it with Exit(), from any thread, and ShowDialog then answers OK. A user who cancels
	/// (button, Esc or the close box) closes it with Cancel and raises OnCancel.
	/// </summary>
	internal class CancelForm : System.Windows.Forms.Form
	{
		private object m_lock = new object();
		/// <summary>
		/// Exit may come before the window exists (a job that ends at once); the Load handler
		/// then closes it.
		/// </summary>
		private bool m_exit = false;
		private bool m_shown = false;

		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.ProgressBar progress;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Timer progressTimer;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Raised on the UI thread when the user cancels.
		/// </summary>
		internal event EventHandler OnCancel;

		internal CancelForm(string message)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.messageLabel.Text = message;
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
			this.components = new System.ComponentModel.Container();
			this.messageLabel = new System.Windows.Forms.Label();
			this.progress = new System.Windows.Forms.ProgressBar();
			this.cancelButton = new System.Windows.Forms.Button();
			this.progressTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			this.messageLabel.Location = new System.Drawing.Point(8, 8);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(392, 48);
			this.messageLabel.TabIndex = 0;
			this.messageLabel.Text = "Please wait...";
			this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progress
			// 
			this.progress.Location = new System.Drawing.Point(8, 64);
			this.progress.Maximum = 20;
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(392, 16);
			this.progress.Step = 1;
			this.progress.TabIndex = 1;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(304, 88);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(96, 24);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			// 
			// progressTimer
			// 
			this.progressTimer.Interval = 250;
			this.progressTimer.Tick += new System.EventHandler(this.progressTimer_Tick);
			// 
			// CancelForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(410, 120);
			this.ControlBox = true;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.progress);
			this.Controls.Add(this.messageLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CancelForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EtiVo";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CancelForm_Closing);
			this.Closed += new System.EventHandler(this.CancelForm_Closed);
			this.Load += new System.EventHandler(this.CancelForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closes the form with OK. Callable from any thread; does nothing once the form is closed
		/// or closing.
		/// </summary>
		internal void Exit()
		{
			lock (m_lock)
			{
				m_exit = true;
				// Not shown yet: the Load handler sees m_exit and closes the form.
				if (!m_shown)
					return;
			}

			try
			{
				this.BeginInvoke(new MethodInvoker(PrivateExit));
			}
			catch
			{
				// The window is gone already; Exit is often called from a pool thread, where an
				// exception would end the program.
			}
		}

		private void PrivateExit()
		{
			if (!this.IsDisposed && this.DialogResult == DialogResult.None)
				this.DialogResult = DialogResult.OK;
		}

		private void CancelForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);
			this.progressTimer.Start();
			lock (m_lock)
			{
				m_shown = true;
				if (m_exit)
					this.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Anything but Exit closes with Cancel: the Cancel button, Esc or the close box. That is
		/// the user cancelling.
		/// </summary>
		private void CancelForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
			{
				this.DialogResult = DialogResult.Cancel;
				if (OnCancel != null)
					OnCancel(this, EventArgs.Empty);
			}
		}

		private void CancelForm_Closed(object sender, System.EventArgs e)
		{
			this.progressTimer.Stop();
			lock (m_lock)
			{
				m_shown = false;
			}
		}

		/// <summary>
		/// The length of the job is unknown, so the bar only runs round to show that EtiVo is busy.
		/// </summary>
		private void progressTimer_Tick(object sender, System.EventArgs e)
		{
			if (this.progress.Value >= this.progress.Maximum)
				this.progress.Value = this.progress.Minimum;
			else
				this.progress.PerformStep();
		}
	}
}

/*
 * Dialog that asks the running local EtiVo server to regenerate metadata for finished shows,
 * either all of them or only those whose files changed on or after a chosen date. OK loads the
 * configuration, connects to the server, checks that it is ready and runs RunShows inside a
 * TestForm progress dialog. Failures are turned into a single message box: RegenException carries
 * text meant for the user, and any other exception gets a generic message. RunShows walks the
 * finished list, finds each video file's local path and asks the server to regenerate metadata for
 * files that are new enough.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EtiVo.Service.Api;
using EtiVo.Service.Management;
using System.IO;

namespace EtiVo.Service.UI
{
	public class RedoMetadataForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox regenAllShowsCheckbox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button okayButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.DateTimePicker fromDatePicker;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RedoMetadataForm()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RedoMetadataForm));
			this.fromDatePicker = new System.Windows.Forms.DateTimePicker();
			this.regenAllShowsCheckbox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.okayButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// fromDatePicker
			// 
			this.fromDatePicker.Enabled = false;
			this.fromDatePicker.Location = new System.Drawing.Point(48, 96);
			this.fromDatePicker.Name = "fromDatePicker";
			this.fromDatePicker.Size = new System.Drawing.Size(192, 20);
			this.fromDatePicker.TabIndex = 0;
			// 
			// regenAllShowsCheckbox
			// 
			this.regenAllShowsCheckbox.Checked = true;
			this.regenAllShowsCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.regenAllShowsCheckbox.Location = new System.Drawing.Point(8, 48);
			this.regenAllShowsCheckbox.Name = "regenAllShowsCheckbox";
			this.regenAllShowsCheckbox.Size = new System.Drawing.Size(240, 16);
			this.regenAllShowsCheckbox.TabIndex = 1;
			this.regenAllShowsCheckbox.Text = "Regenerate all shows";
			this.regenAllShowsCheckbox.CheckedChanged += new System.EventHandler(this.regenAllShowsCheckbox_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 32);
			this.label1.TabIndex = 2;
			this.label1.Text = "This dialog will allow you to regenerate  MetaData tags on your EtiVo shows.";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(232, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Only shows that have been modified since:";
			// 
			// okayButton
			// 
			this.okayButton.Location = new System.Drawing.Point(240, 128);
			this.okayButton.Name = "okayButton";
			this.okayButton.Size = new System.Drawing.Size(80, 24);
			this.okayButton.TabIndex = 4;
			this.okayButton.Text = "OK";
			this.okayButton.Click += new System.EventHandler(this.okayButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(152, 128);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// RedoMetadataForm
			// 
			this.AcceptButton = this.okayButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(328, 160);
			this.Controls.Add(this.okayButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.regenAllShowsCheckbox);
			this.Controls.Add(this.fromDatePicker);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "RedoMetadataForm";
			this.Text = "Redo MetaData On Existing Shows";
			this.Load += new System.EventHandler(this.RedoMetadataForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void regenAllShowsCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
  			// The date is ignored when all shows are chosen, so the picker is only usable with the
  			// box unchecked.
  			this.fromDatePicker.Enabled = ! this.regenAllShowsCheckbox.Checked;
		}

		private void RedoMetadataForm_Load(object sender, System.EventArgs e)
		{
			UIUtils.TurnFlat( this );
		}

		private void okayButton_Click(object sender, System.EventArgs e)
		{
			this.DoRegen();
			// DoRegen reports its own errors, so the dialog closes with OK even after a failure.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void DoRegen()
		{
			string error = null;
			try
			{
				using( ConfigWriter cw = new ConfigWriter() )
				{
					cw.Load();
					using( EtiVoServer server = EtiVoServer.CreateEtiVoServer( "localhost", cw.ListenPort, 20000, cw.Password ) )
					{
						// A null server means no connection could be made.
						if( server == null )
							throw new RegenException( "Could not connect to the EtiVo Server - it has to be up and running for this feature to work." );
						StatusResult sr = (StatusResult) server.GetStatus();
						if( !sr.IsReady )
							throw new RegenException( "EtiVo is still starting up. Wait for it to finish loading and then try again." );
						// Date drops the time of day, so every file changed on the chosen day
						// counts.
						DateTime from = this.fromDatePicker.Value.Date;
						if( this.regenAllShowsCheckbox.Checked )
							from = DateTime.MinValue;
						RunShows run = new RunShows( server, from );
						TestForm tform = new TestForm( run );
						tform.Text = "Regenerating Metadata...";
						tform.Description = "EtiVo is now trying to regenerate all meta-data on your files. This may take a while if you have a large catalog.";

						// ShowDialog blocks until the run ends or is cancelled, so the server
						// connection stays open for the whole job and is disposed afterwards.
						tform.ShowDialog( this );
					}
				}
			}
			catch( RegenException ex )
			{
				error = ex.Message;
			}
			catch( Exception )
			{
				error = "Operation failed for an unknwon reason (Worst error message - ever!)";
			}
			if( ! Utils.IsNullOrEmpty( error ) )
				MessageBox.Show( this, error, "EtiVo", 
					MessageBoxButtons.OK,
					MessageBoxIcon.Error );
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Used only to tell messages meant for the user apart from unexpected failures.
		/// </summary>
		private class RegenException : Exception
		{
			internal RegenException( string message ) : base( message )
			{
			}
		}

		private class RunShows : TestBaseClass
		{
			private EtiVoServer m_server;
			private DateTime m_from;
			private bool m_cancel;

			internal RunShows( EtiVoServer server, DateTime from )
			{
				m_server = server;
				m_from = from;
			}
			

			protected override void Job()
			{
				QueueListResult qlr = (QueueListResult) m_server.GetFinishedList();
				// An empty list skips the loop, so the percentage below never divides by zero.
				for( int i = 0; i < qlr.List.Count; i++ )
				{
					try
					{
						ShowQueueItem showItem = (ShowQueueItem) qlr.List[i];
						foreach( Api.VideoFile videoFile in showItem.VideoFileCollection )
						{
							string localPath = null;
							// Uses the first URI whose protocol is FILE, compared without regard
							// to case.
							foreach( ShowUri su in videoFile.ShowUriCollection )
							{
								if( String.Compare( su.Protocol, "FILE", true ) == 0 )
								{
									localPath = su.Uri;
									break;
								}
							}
							if( localPath == null )
								break;
							// Turns a file URI into a local path that File can use.
							localPath = new Uri( localPath ).LocalPath;
							if( File.Exists( localPath ) )
							{
								// Files changed on or after the start date are regenerated; older
								// ones are skipped.
								if( File.GetLastWriteTime( localPath ) >= m_from )
								{
									m_server.RegenerateMetaData( showItem.ShowName, Path.GetFileName( localPath ) );
									// Cancel is only noticed right after a regeneration request.
									if( m_cancel ) return;
								}
							}
						}
					}
					catch
					{
					}
					// Integer math: for 3 items this reports 33, 66 and 100.
					this.SetItem( (i + 1) * 100 / qlr.List.Count );
				}
			}

			internal override int TestCount
			{
				get
				{
					// SetItem gets percentages up to 100; 101 counts the values 0 through 100.
					return 101;
				}
			}

			internal override int Steps
			{
				get
				{
					return 1;
				}
			}

			internal override bool SafeCancel
			{
				get
				{
					return true;
				}
			}

			internal override void Cancel()
			{
				base.Cancel ();
				// Sets the flag that Job checks after each regeneration request.
				m_cancel = true;
			}
		}
	}
}

using System;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Form which drives a Test.
	/// </summary>
	internal class TestForm : System.Windows.Forms.Form
	{
		private int m_steps;
		private int m_item;
        private TestBaseClass m_test;
		private string[] m_result;
		private string m_description;
		private ManualResetEvent m_doneEvent = new ManualResetEvent(false);

		#region Designer
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ProgressBar progress;
		private System.Windows.Forms.Label descriptionLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="test">The Test to run. Note the Test will be disposed at the end.</param>
        internal TestForm(TestBaseClass test)
		{
			InitializeComponent();
			m_test = test;
		}

		/// <summary>
		/// Get the results of the Test.
		/// </summary>
		public string[] Results
		{
			get { return m_result; }
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The form owns the test and disposes it along with itself, as the constructor
			// documents.
			if (disposing)
			{
				if (m_test != null)
				{
					m_test.Dispose();
					m_test = null;
				}
                if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		//================================================================================
		#region Designer API
		//================================================================================
		private void InitializeComponent()
		{
			this.progress = new System.Windows.Forms.ProgressBar();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// progress
			// 
			this.progress.Location = new System.Drawing.Point(8, 40);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(392, 24);
			this.progress.TabIndex = 0;
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.Location = new System.Drawing.Point(8, 8);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(392, 32);
			this.descriptionLabel.TabIndex = 3;
			this.descriptionLabel.Text = "Performing tests...";
			this.descriptionLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(304, 72);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(96, 24);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// TestForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(418, 104);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.descriptionLabel);
			this.Controls.Add(this.progress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TestForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Testing...";
			this.Load += new System.EventHandler(this.TestForm_Load);
			this.ResumeLayout(false);

		}
		#endregion
		//================================================================================

		//--------------------------------------------------------------------------------
		// Properties
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Get or set the description of this dialog.
		/// </summary>
		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		//--------------------------------------------------------------------------------
		// Event handlers
		//--------------------------------------------------------------------------------
		private void TestForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);

			// The progress range covers every step of every item. For example, 3 items of 2 steps
			// give a maximum of 6.
			progress.Maximum = m_test.TestCount * m_test.Steps;
			progress.Minimum = 0;

			// There is one result slot per item, filled in item order; a null entry means the item
			// passed.
			m_result = new string[m_test.TestCount];

			m_test.SetForm(this);
			// If PreRun returns false, a Cancel result is set, and the dialog closes once Load
			// returns. RunTest is still called either way.
			if (!m_test.PreRun())
			{
				this.DialogResult = DialogResult.Cancel;
			}

            m_test.RunTest();

			if (!Utils.IsNullOrEmpty(Description))
			{
				descriptionLabel.Text = Description;
			}
		}

		//--------------------------------------------------------------------------------
		// API's for Tests.
		//--------------------------------------------------------------------------------

		/// <summary>
		/// Notify that one step has been completed. 
		/// </summary>
		internal void NextStep()
		{
			// Tests report from a worker thread, so every update is marshalled onto the UI thread
			// with Invoke, which blocks the caller until the form has applied it.
			this.Invoke(new MethodInvoker(PrivateNextStep));
		}

		/// <summary>
		/// Runs on the UI thread only, through NextStep.
		/// </summary>
		private void PrivateNextStep()
		{
			m_steps ++;
			UpdateProgress();
		}

		/// <summary>
		/// Set the inner text (description) of the form.
		/// </summary>
		/// <param name="msg">The text.</param>
		internal void SetInnerText(string msg)
		{
			this.Invoke(new SetStringDelegate(PrivateSetInnerText), new object[] { msg });
		}

		internal void PrivateSetInnerText(string msg)
		{
			descriptionLabel.Text = msg;
		}

		/// <summary>
		/// Notify that an item has completed.
		/// </summary>
		/// <param name="o">If an error occurred, then a string is passed back as the error message.
		/// If an error didn't occur, null is passed back.</param>
		internal void NextItem(object o)
		{
            this.Invoke(new WaitCallback(PrivateNextItem), new object[] { o });
		}

		/// <summary>
		/// Stores the current item's result and then advances. Steps reset to zero, so progress
		/// jumps to the start of the next item even if the finished item reported fewer steps. With
		/// Steps 2, finishing item 0 gives a value of 1*2+0=2.
		/// </summary>
		private void PrivateNextItem(object o)
		{
			//Add the result
			m_result[m_item] = (string) o;

			//The below assumes an item is the size of steps. When an item is done, we simply update
			//our progress as if this item is complete.

			//Update progress
			m_item ++;
			m_steps = 0;
			UpdateProgress();

			//Signal that we're done
			if (m_item >= m_test.TestCount - 1)
			{
				m_doneEvent.Set();
			}
		}

		/// <summary>
		/// Set the item to run next. This should only be used if you want to skip an item.
		/// </summary>
		/// <param name="o">The item. Typical item is an integer.</param>
		internal void SetItem(object o)
		{
			this.Invoke(new WaitCallback(PrivateSetItem), new object[] { o });
		}

		private void PrivateSetItem(object o)
		{
			// The item being left gets an empty string, which is distinct from null (passed) and
			// from an error message.
			m_result[m_item] = String.Empty;

			//The below assumes an item is the size of steps. When an item is done, we simply update
			//our progress as if this item is complete.

			//Update progress
			m_item = (int) o;
			m_steps = 0;
			UpdateProgress();

			//Signal that we're done
			if (m_item >= m_test.TestCount - 1)
			{
				m_doneEvent.Set();
			}
		}

		/// <summary>
		/// Wait until the Test is all done.
		/// </summary>
		/// <param name="timeout">The timeout</param>
		/// <returns>True if Test was done, otherwise false</returns>
		internal bool WaitUntilDone(int timeout)
		{
			// Returns false if the timeout passes before the done event is set by item completion
			// or by a forced cancel.
			return m_doneEvent.WaitOne(timeout, false);
		}

		private void UpdateProgress()
		{
			// The value is finished items times Steps plus steps done in the current item. Item 1
			// at step 1 with Steps 3 gives 4. It must stay within Maximum, or ProgressBar throws
			// ArgumentOutOfRangeException.
			progress.Value = m_item * m_test.Steps + m_steps;
		}

		/// <summary>
		/// Complete the dialog.
		/// </summary>
		/// <param name="dialogResult">The DialogResult</param>
		internal void Complete(DialogResult dialogResult)
		{
			this.Invoke(new CloseDelegate(PrivateComplete), new object[] { dialogResult });
		}

		/// <summary>
		/// Complete the dialog with an Ok button result.
		/// </summary>
		internal void Complete()
		{
			Complete(DialogResult.OK);
		}	

		private void PrivateComplete(DialogResult dialogResult)
		{
			// Setting DialogResult closes the modal dialog. PostRun then runs on the UI thread.
			this.DialogResult = dialogResult;
			m_test.PostRun();
		}

		//--------------------------------------------------------------------------------	
		// Button event handlers
		//--------------------------------------------------------------------------------	
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// A test with SafeCancel stops itself and finishes through Complete. The button is
			// disabled so cancel is requested only once.
			if (m_test.SafeCancel)
			{
				//Graceful shutdown
				m_test.Cancel();
				cancelButton.Enabled = false;
			}
			else
			{
				//Force a shutdown
				m_test.Dispose();
				// Otherwise the test is disposed at once, the done event is released so any waiter
				// returns, and the dialog closes with Cancel.
				m_test = null;
				m_doneEvent.Set();
				this.DialogResult = DialogResult.Cancel;
			}
		}

		//================================================================================
		private delegate void CloseDelegate(DialogResult dialogResult);
		private delegate void SetStringDelegate(string msg);
	}
}

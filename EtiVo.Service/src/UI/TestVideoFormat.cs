using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using Process=System.Diagnostics.Process;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Summary description for TestVideoFormat.
	/// </summary>
	internal class TestVideoFormat
	{
		private string m_file;
		private ConfigForm m_form;
		private CancelForm m_cancelForm;
		private bool m_success = false;
		private Exception m_error = null;
		private bool m_cancelled = false;
		private string[] m_images = null;

		internal TestVideoFormat(string file, ConfigForm frm)
		{
			m_file = file;
			m_form = frm;
		}

		internal bool Cancelled
		{
			get { return m_cancelled; }
		}

		internal bool Success
		{
			get { return m_success; }
		}

		internal Exception Error
		{
			get { return m_error; }
		}

		internal void RunTest()
		{
			// RunTest blocks in ShowDialog until the worker calls Exit on this form.
			m_cancelForm = new CancelForm("Testing the generation of images off the file: " + m_file);
			m_cancelForm.OnCancel += new EventHandler(CancelForm_OnCancel);

			//Run the test
			ThreadPool.QueueUserWorkItem(new WaitCallback(RunTestJob));

			//Show dialog to block here. When the dialog closes,
			//we're all done and will return.
			m_cancelForm.ShowDialog(m_form);
		}

		/// <summary>
		/// Runs on a thread pool thread. Whatever happens, it ends by closing the cancel form,
		/// which lets RunTest return.
		/// </summary>
		private void RunTestJob(object o)
		{
			System.Diagnostics.Process p = null;
			try
			{
				//---Create Temporary Folder---, emptied of an earlier run's images
				string localPath = Path.Combine(Path.GetTempPath(), "EtiVoTest");
				if (Directory.Exists(localPath))
				{
					Directory.Delete(localPath, true);
				}
				Directory.CreateDirectory(localPath);
			
				//---Process Start Info---
				string fullPath = Path.Combine(Config.EtiVoServerDirectory, "EtiVoSrv.exe");
				// The arguments take the form -TESTPREVIEWS "-PREVIEWSOURCE:file"
				// "-PREVIEWTARGET:dir". The quotes keep paths that contain spaces as single
				// arguments.
				string arguments = String.Format("-{0} \"-{1}{2}\" \"-{3}{4}\"", "TESTPREVIEWS", "PREVIEWSOURCE:", m_file, "PREVIEWTARGET:", localPath);
				ProcessStartInfo info = new ProcessStartInfo(fullPath, arguments);
				info.WindowStyle = ProcessWindowStyle.Hidden;

				//---Launch process---
				p = Process.Start(info);

				//---Wait for process to complete---
				//Also allow cancel
				while (!m_cancelled && !p.HasExited)
				{
					// Polls every 500 ms, so a cancel is noticed within about half a second.
					p.WaitForExit(500);
				}

				// After a cancel, images are not collected and Success stays false.
				if (!m_cancelled)
				{
					//---Grab the images---
					m_images = Directory.GetFiles(localPath);

					//---Check for success---
					if (p.HasExited && p.ExitCode == 0 && m_images.Length > 0)
					{
						m_success = true;
					}
				}
			}
			catch (Exception e)
			{
				m_error = e;
			}
			finally
			{
				if (p != null)
				{
					// A process still running after a cancel or an error is killed. Kill failures
					// are ignored, since the process may exit in between.
					if (!p.HasExited)
					{
						try
						{
							p.Kill();
						}
						catch
						{ }
					}
					p.Dispose();
				}
			}

			//Test is complete
			m_cancelForm.Exit();
		}

		private void CancelForm_OnCancel(object sender, EventArgs e)
		{
			// Set on the UI thread and read by the worker's polling loop.
			m_cancelled = true;
		}

		//--------------------------------------------------------------------------------
		// Access to images
		//--------------------------------------------------------------------------------
		internal string[] GetImages()
		{
			return m_images;
		}
	}
}

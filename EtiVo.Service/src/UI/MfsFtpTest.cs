/*
 * Checks an MfsFtp host from a thread-pool thread and reports each step to the config form. One
 * attempt logs in anonymously, changes to /xml, lists the files, downloads the first one to a temp
 * file, quits, and then looks up a registry key for TYShow. A failed attempt is retried, up to
 * three in all, and only the final outcome calls FinalizeTest. Dispose clears the form reference,
 * which the retry and failure paths check before reporting.
 */
using System;
using EnterpriseDT.Net.Ftp;
using System.Threading;
using System.IO;

namespace EtiVo.Service.UI
{
	internal class MfsFtpTest  : IDisposable
	{
		private MfsFtpConfigForm m_form;
		private short m_port;
		private string m_host;
		private bool m_passive;

		internal MfsFtpTest( MfsFtpConfigForm form, short port, string host, bool passive )
		{
			m_port = port;
			m_host = host;
			m_form = form;
			m_passive = passive;
		}

		internal void RunTest()
		{
			ThreadPool.QueueUserWorkItem( new WaitCallback( TestJob ) );
		}

		private void TestJob(object o)
		{
			// Decremented at the start of each pass: failures leave 2, then 1, then 0, so there
			// are three attempts at most.
			int tries = 3;
			do
			{
				tries--;
				try
				{
					m_form.AddText( "Starting test." );
					FTPClient c = null;

					try
					{
						c = new FTPClient( m_host, m_port, 120*1000 );
						if( m_passive ) c.ConnectMode = FTPConnectMode.PASV;
						m_form.AddText( "Trying to login.." );
						// Empty user name and password.
						c.Login( "", "" );
						m_form.AddText( "Success!" );
						m_form.AddText( "Trying to change directory to /xml.." );
						c.ChDir( "/xml" );
						m_form.AddText( "Success!" );
						m_form.AddText( "Trying to get file list.." );
						FTPFile[] list = c.DirDetails( "" );
						m_form.AddText( "Success!" );
						string download;
						if( list.Length == 0 )
						{
							m_form.AddText( "There were no files, so cannot check download." );
						}
						else
						{
							// Any file will do: the first entry only proves that downloads work.
							download = list[0].Name;
							m_form.AddText( "Trying to download:" + download );
							// The download goes to a new temp file, so no existing file is
							// overwritten.
							c.Get( Path.GetTempFileName(), download );
							m_form.AddText( "File downloaded successfully." );
						}

						m_form.AddText( "Trying to close connection to ftp." );
						c.Quit();
						m_form.AddText( "Success!" );

						m_form.AddText( "Checking if TYShow is installed." );
						// The key is only read: a missing key, or one without subkeys, means no
						// TYShow.
						Microsoft.Win32.RegistryKey tykey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( "CLSID\\{B7CC1E18-9090-4532-8BA1-8098F2DCDB0C}" );
						try
						{
							if( tykey == null || tykey.SubKeyCount == 0 )
							{
								m_form.AddText( "Could not find TYShow - this may not mean that EtiVo will not work - you may have a different version of TYShow." );
							}
							else
							{
								m_form.AddText( "Success!" );
							}
						}
						finally
						{
							if( tykey != null )
								tykey.Close();
						}
						m_form.AddText( "Success." );

					}
					catch
					{
						// Quitting is best effort; its own failure is ignored so the original
						// exception is the one rethrown.
						if( c != null )
						{
							try
							{
								c.Quit();
							}
							catch
							{
							}
						}
						// Rethrown so the outer catch counts this attempt and decides whether to
						// retry.
						throw;
					}

					if( m_form != null )
						m_form.FinalizeTest();
					// Success ends the loop without further attempts.
					tries = 0;
				}
				catch
				{
					// FinalizeTest is called only after the last attempt, so the Test button stays
					// disabled between retries. The form is read once: Dispose may clear it meanwhile.
					MfsFtpConfigForm form = m_form;
					if( tries == 0 )
					{
						if( form != null )
						{
							form.AddText( "Failed!" );
							form.ShowGenericMessage();
							form.FinalizeTest();
						}
					}
					else
					{
						if( form != null )
							form.AddText( "Retrying connection..." );
					}
				}
			}
			while( tries > 0 );
		}

		/// <summary>
		/// Does not stop a running test; it only detaches the form.
		/// </summary>
		public void Dispose()
		{
			m_form = null;
		}
	}
}

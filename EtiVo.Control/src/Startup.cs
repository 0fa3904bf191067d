using System;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Diagnostics;

using EtiVo.Service;
using EtiVo.Service.Api;
using EtiVo.Service.UI;
using EtiVo.Control;


namespace EtiVo.Control
{
	/// <summary>
	/// General starting point for our UI
	/// This functions as the stubs for the control service to call ConfigForm or StatusForm
	/// </summary>
	public class Startup
	{
		
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			Application.EnableVisualStyles();
			// Pumps pending messages so the visual styles setting is processed before any window
			// is created.
			for(int i = 0; i < 100; i++)
				Application.DoEvents();

			if ( args.Length > 0 )
			{
				// Arguments other than -initial and -status exit without showing any window.
				if ( args[0].ToUpper() == "-INITIAL" )
				{
					//wait for the calling process to exit before running the initial config
					int			pid = 0;
					if ( args.Length > 1 )
					{
						try
						{
							pid = int.Parse(args[1],System.Globalization.CultureInfo.InvariantCulture);
						}
						catch {}
					}
					Process		process;
					try
					{
						process = Process.GetProcessById(pid);
						// Waits at most two minutes for the calling process before continuing
						// anyway.
						process.WaitForExit(2*60*1000);
					}
					catch {}

					InitialConfig	frm = new InitialConfig();
					frm.ShowDialog(null);
				}
				else if ( string.Compare(args[0],"-status",true) == 0)
				{
					Form	frm = new StatusForm();
					Application.Run(frm);
				}
				return;
			}
		
			Form	configForm = new ConfigForm();
			configForm.ShowDialog(null);
		}
	}
}

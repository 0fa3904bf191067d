/*
 * Holds the startup and command-line logic of the EtiVo server executable. MainSurrogate turns the
 * switches into static flags, then either runs one one-shot mode and returns, or starts the
 * long-running server in console mode or through ServiceBase.Run. The one-shot modes are help,
 * maintenance, re-signature, slave encoder, restart, user encoder, compile test, TTG password
 * daemon and image test. When the service container calls OnStartSurrogate, it builds the
 * application, assembly manager, addin manager, listener and queue manager in that order, and the
 * last three receive this surrogate to reach the others through its properties. Everything shares
 * the static quit event and flag, and a background thread fills the new-version fields. Startup
 * errors pass through ProcessStartupError and SetStartupFailure, which set the quit event before
 * the error is rethrown.
 */
using System;
using System.Web;
using System.Collections;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Runtime.Remoting;
using System.Text;
using System.Globalization;
using System.Xml;

using EtiVo.Service.Addin;
using Microsoft.Win32;

namespace EtiVo.Service
{
	/// <summary>
	/// Service surrogate for EtiVo application.
	/// </summary>
	public class EtiVoServiceSurrogate
	{
		#region Data Members

		/// <summary>
		/// Set by -c; MainSurrogate then starts the surrogate in this process and blocks on
		/// QuitEvent instead of handing control to ServiceBase.Run.
		/// </summary>
		private static bool m_console = false;
		/// <summary>
		/// Set by -encoder; MainSurrogate then runs an OutOfProcEncoderSlave on m_port and exits.
		/// </summary>
		private static bool m_encoderMode = false;
		private static bool m_maintainance = false;
		/// <summary>
		/// Parsed from -P&lt;number&gt; with the invariant culture, e.g. "-P1234" gives 1234; a
		/// number outside the short range makes short.Parse throw while the switches are read.
		/// </summary>
		private static short m_port = 0;
		/// <summary>
		/// Becomes true only when MainSurrogate takes the service branch; ProcessStartupError and
		/// SetStartupFailure read it to decide on the message box and the stop request.
		/// </summary>
		private static bool m_runningAsService = false;
		private static bool m_showHelp = false;
		/// <summary>
		/// The instance members below stay null until OnStartSurrogate creates them, so the
		/// properties that return them give null before startup.
		/// </summary>
		private QueueServerListener m_listener;
		private Application m_appication;
		/// <summary>
		/// A manual-reset event stays signaled once set, so every waiter is released and later
		/// zero-timeout waits report true; SetStartupFailure relies on that.
		/// </summary>
		private static ManualResetEvent m_eventQuit = new ManualResetEvent(false);
		/// <summary>
		/// Polling copy of the quit event, set just before the event itself in SignalQuitEvent.
		/// </summary>
		private static bool m_quit = false;
		private QueueManager m_queueManager;
		private AssemblyManager m_assemblyManager;
		private AddinManager m_addinManager;
		private static string m_sourceFiles = string.Empty;
		private static string m_targetDir = string.Empty;
		private static bool m_commandLineEncoder = false;
		/// <summary>
		/// Last progress fraction printed by ReportPercentToConsole; reset to 0 before each file so
		/// every file starts its own progress line.
		/// </summary>
		private static double m_lastProgress = 0;
		/// <summary>
		/// Upper-cased letters after -M:; each letter is tested separately with IndexOf, so "-m:ai"
		/// runs both the XML fix and the bad-show search.
		/// </summary>
		private static string m_maintainanceOptions = string.Empty;
		private static bool m_resig = false;
		/// <summary>
		/// Stored upper-cased because it is cut from the upper-cased switch text; RunResignature
		/// compares it against upper-cased show titles.
		/// </summary>
		private static string m_resigTitle = string.Empty;
		/// <summary>
		/// Cut from the original argument, so the new signature keeps its case.
		/// </summary>
		private static string m_resigNewSignature = string.Empty;
		/// <summary>
		/// The four new-version fields stay empty until a check finds a newer version;
		/// HasNewVersion only tests m_newVersion.
		/// </summary>
		private static string m_newVersionLink = string.Empty;
		private static string m_newVersionDesc = string.Empty;
		private static string m_newVersion = string.Empty;
		private static string m_newVersionHtml = string.Empty;
		private static bool m_restart = false;
		private static string m_restoreFrom = string.Empty;
		private static bool m_verbose = false;
		private static bool m_compile = false;
		private static bool m_ttgPassword = false;
		/// <summary>
		/// Set by -TEST either in LoopArgs or among the service start arguments in
		/// OnStartSurrogate; it changes how startup failures are logged and reported.
		/// </summary>
		private static bool m_test = false;

		private static bool m_testImageGeneration = false;
		private static string m_testImageSource = string.Empty;
		private static string m_testImageTarget = string.Empty;
		
		/// <summary>
		/// True only after every step of OnStartSurrogate has finished; after ServiceBase.Run
		/// returns, MainSurrogate reads it to tell whether the service really started.
		/// </summary>
		private bool m_ranSuccessfully = false;

		#endregion

		#region Constructor

		/// <summary>
		/// Draws a new Surrogate.
		/// </summary>
		public EtiVoServiceSurrogate()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the queue manager.
		/// </summary>
		internal QueueManager QueueManager
		{
			get
			{
				return m_queueManager;
			}
		}

		/// <summary>
		/// Returns the assembly manager.
		/// </summary>
		internal AssemblyManager AssemblyManager
		{
			get
			{
				return m_assemblyManager;
			}
		}

		/// <summary>
		/// Returns the addin manager.
		/// </summary>
		internal AddinManager AddinManager
		{
			get
			{
				return m_addinManager;
			}
		}

        /// <summary>
        /// Exposes the -TEST flag to other classes of the service.
        /// </summary>
        internal static bool IsInTest
        {
            get
            {
                return m_test;
            }
        }

		/// <summary>
		/// Returns The application container.
		/// </summary>
		internal Application Application
		{
			get
			{
				return m_appication;
			}
		}

		#endregion

		#region Service Logic

		/// <summary>
		/// Starts the surrogate - loads the assemblies and addins and starts the listener and the queue.
		/// </summary>
		/// <param name="args">Start arguments.</param>
		public void OnStartSurrogate(string[] args)
		{
			// Start arguments are null in console mode. Service start parameters, such as the one
			// Restart can pass, never go through LoopArgs, so -TEST is checked here
			// case-insensitively.
			if (args != null)
			{
				foreach(string pArg in args)
				{
					if (string.Compare(pArg, "-TEST", true) == 0)
					{
						m_test = true;
					}
				}
			}

			try
			{
				// The process-wide certificate policy is installed before any component is created
				// that might open a web connection.
				System.Net.ServicePointManager.CertificatePolicy = new EtiVoCertificateManager();
				TtgTracker.Start();
				// The order matters: assemblies are loaded before addins are created, and the
				// listener and queue manager come last because they take this surrogate and reach
				// the managers through its properties.
				m_appication = new Application();
				m_assemblyManager = new AssemblyManager();
				m_assemblyManager.LoadAssemblies();
				m_addinManager = new AddinManager(this);
				m_addinManager.CreateAddins();
				m_listener = new QueueServerListener(this);
				m_listener.Start();
				m_queueManager = new QueueManager(this);
				m_queueManager.Start();
				// Reached only when no step threw, so a partial startup leaves RanSuccessfully
				// false.
				m_ranSuccessfully = true;
			}
			catch (Exception e)
			{
				// ProcessStartupError records the failure, sets the quit event and rethrows, so
				// the exception still leaves this method.
				ProcessStartupError(e);
			}
		}

		/// <summary>
		/// Stops the surrogate.
		/// </summary>
		public void OnStopSurrogate()
		{
			// Releases the console-mode wait in MainSurrogate and any other thread blocked on
			// QuitEvent.
			SignalQuitEvent();
		}

		#endregion

		#region Command line Logic

		/// <summary>
		/// Show the in-line help.
		/// </summary>
		private static void ShowHelp()
		{
			Console.WriteLine("EtiVoSrv.exe version {0}", Assembly.GetExecutingAssembly().GetName().Version);
			Console.WriteLine("Copyright: John Doe (c) 2004");
			Console.WriteLine("Usage: EtiVoSrv [[-c] | [-m:[a|i|p|m]] | [-s:<source files> -t:<target dir>] | [-compile] | [-ttgpassword]");
			Console.WriteLine("Usage: EtiVoSrv [-restart]");
			Console.WriteLine("-c\n\tRun EtiVo in console mode.");
			Console.WriteLine("-m:a\n\tRun EtiVo in maintainance mode - search for ampersands in\n\txml files and fix them.");
			Console.WriteLine("-m:i\n\tRun EtiVo in maintainance mode - search for illegal directories.");
			Console.WriteLine("-m:p\n\tRun EtiVo in maintainance mode - recreate all preview images.");
			Console.WriteLine("-m:m\n\tRun EtiVo in maintainance mode - generate preview images where missing.");
			Console.WriteLine("-restart\n\tRestarts the EtiVo service. Will bring the service up if it's down.");
			Console.WriteLine("-s/-t\n\tRuns EtiVo in TY conversion mode - it will simply take the file mask \n\tdefined by the -s switch and convert them into the directory\n\tdefined by the -t switch");
			Console.WriteLine("-resig\n\tChanges the signature of existing shows.");
			Console.WriteLine("\tUse -title:<show-title> to specify what shows you want to change\n\t\ti.e. -title:Monk.\n\t\ti.e. \"-title:The Simpsons\"");
		}

		/// <summary>
		/// Loop through the arguments.
		/// </summary>
		/// <param name="args"></param>
		private static void LoopArgs(string[] args)
		{
			string pTemp;

			// Arguments that start with neither '-' nor '/' are ignored. The checks run in order
			// and the first match wins, so a prefix test such as "P" takes any switch that begins
			// with P.
			foreach(string pArg in args)
			{
				if (pArg[0]=='-' || pArg[0]=='/')
				{
					// The upper-cased copy is used for matching. Values that must keep their case
					// are cut from pArg at the same offset: one for the switch character plus the
					// prefix length.
					pTemp = pArg.Substring(1).ToUpper();
					if (pTemp == "RESTART")
					{
						m_restart = true;
					}
					else if (pTemp == "C")
					{
						m_console = true;
					}
					else if (pTemp == "ENCODER")
					{
						m_encoderMode = true;
					}
					else if (pTemp == CommandLine.TestPreviewImage)
					{
						m_testImageGeneration = true;
					}
					else if (pTemp.StartsWith(CommandLine.TestPreviewImageSource))
					{
						// The offset skips the switch character and the prefix, so the path keeps
						// its original case.
						m_testImageSource = pArg.Substring(1 + CommandLine.TestPreviewImageSource.Length);
					}
					else if (pTemp.StartsWith(CommandLine.TestPreviewImageTarget))
					{
						m_testImageTarget = pArg.Substring(1 + CommandLine.TestPreviewImageTarget.Length);
					}
					else if (pTemp.StartsWith("P"))
					{
						m_port = short.Parse(pTemp.Substring(1), CultureInfo.InvariantCulture);
					}
					else if (pTemp.StartsWith("M:"))
					{
						// "-m:ap" is stored as "AP"; both P and A are later found by IndexOf.
						m_maintainanceOptions = pTemp.Substring(2);
						m_maintainance = true;
					}
					else if (pTemp.StartsWith("S:"))
					{
						// Substring(3) skips "-s:" in the original argument, e.g. "-s:C:\ty\*.ty"
						// gives "C:\ty\*.ty".
						m_sourceFiles = pArg.Substring(3);
						m_commandLineEncoder = true;
					}
					else if (pTemp.StartsWith("T:"))
					{
						// Either -s or -t alone already switches to user-encoder mode;
						// RunCommandLineEncoder then refuses to run unless both values are set.
						m_targetDir = pArg.Substring(3);
						m_commandLineEncoder = true;
					}
					else if (pTemp.StartsWith("RESIG"))
					{
						m_resig = true;
					}
					else if (pTemp.StartsWith("TITLE:"))
					{
						// Taken from the upper-cased text, e.g. "-title:Monk" stores "MONK".
						m_resigTitle = pTemp.Substring("TITLE:".Length);
					}
					else if (pTemp.StartsWith("SIG:"))
					{
						m_resigNewSignature = pArg.Substring(1 + "SIG:".Length);
					}
					else if (pTemp.StartsWith("RESTORE:"))
					{
						m_restoreFrom = pTemp.Substring("RESTORE:".Length);
					}
					else if (pTemp == "?")
					{
						m_showHelp = true;
					}
					else if (pTemp == "VERBOSE")
					{
						m_verbose = true;
					}
					else if (pTemp == "TTGPASSWORD")
					{
						m_ttgPassword = true;
					}
					else if (pTemp == "COMPILE")
					{
						m_compile = true;
						// LoggerService.Wait is called as soon as the switch is read, before any
						// mode has run.
						LoggerService.Wait();
					}
					else if (pTemp == "TEST")
					{
						m_test = true;
					}
				}
			}
		}

		private static void PercentComplete(double d)
		{
			Console.WriteLine(d.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The main thread of the program.
		/// </summary>
		/// <param name="args">Command Line Arguments.</param>
		/// <param name="serviceInstance">Instance of the EtiVo service.</param>
		public static int MainSurrogate(string[] args, ServiceBase serviceInstance)
		{
			// LoopArgs runs outside the inner try, so a switch that fails to parse is reported by
			// the outer catch.
			try
			{
				LoopArgs(args);

				try
				{
					// The modes are checked in a fixed priority and the first flag found wins,
					// e.g. "-m:a -resig" runs only maintenance and returns 0.
					if (m_showHelp)
					{
						ShowHelp();
						return 0;
					}

					if (m_maintainance)
					{
						RunMaintainance();
						return 0;
					}

					if (m_resig)
					{
						RunResignature();
						return 0;
					}

					if (m_encoderMode)
					{
						RunEncoder();
						return 0;
					}

					if (m_restart)
					{
						Restart();
						return 0;
					}

					if (m_restoreFrom != string.Empty)
					{
						return 0;
					}

					if (m_commandLineEncoder)
					{
						RunCommandLineEncoder();
						return 0;
					}

					if (m_compile)
					{
						TestCompilation();
						return 0;
					}

					if (m_ttgPassword)
					{
						// No return follows this call, so once BlockStart returns, control goes on
						// to the image-test check and then to the server start below.
						RunTTGPasswordDaemon();
					}

					if (m_testImageGeneration)
					{
						// The image test is the only path whose exit code can be nonzero: 1 on
						// failure.
						return TestImageGeneration();
					}
				}
				catch (Exception e)
				{
					// A failing one-shot mode is printed and the process still exits with 0.
					Console.Write("Failed to run EtiVo with supplied arguments. Error is : {0}", e.ToString());
					return 0;
				}

				try
				{
					ServiceBase[] serviceListing = new ServiceBase[] { serviceInstance };

					// Started before the console/service split, so version checks run in both
					// modes.
					IssueVersionCheckThread();

					// The cast gives null when the service instance does not implement the
					// container interface; only the service branch guards against that.
					IServiceSurrogateContainer container = serviceInstance as IServiceSurrogateContainer;

					if(m_console==true)
					{
						// Test the server as a console application
						Console.WriteLine("Starting in Console mode. Hit Ctrl-C to stop the program.");

						Utils.LogDevice = Utils.AddFileLogIfNeeded(new ConsoleLogDevice(), "EtiVo.log");

						// The surrogate starts with null arguments because -TEST was already read
						// by LoopArgs. The thread then blocks until OnStopSurrogate,
						// SetStartupFailure or another caller sets the quit event.
						container.GetSurrogate().OnStartSurrogate(null);
						QuitEvent.WaitOne();
					}
					else
					{
						// Register this as a real NT Service (so it can be managed from the Control Panel>Administration Tools)
						m_runningAsService = true;
						// A service has no console, so logging goes to the trace device, plus the
						// log file when needed.
						Utils.LogDevice = Utils.AddFileLogIfNeeded(new TraceLogDevice(), "EtiVo.log");

						// ServiceBase.Run blocks until the service stops. If OnStartSurrogate
						// never completed, for example because the executable was launched
						// directly rather than by the service control manager, RanSuccessfully
						// stays false and the hint below is printed.
						ServiceBase.Run(serviceListing);
						if(container != null && container.GetSurrogate().RanSuccessfully == false) 
						{
							Console.WriteLine("Cannot run EtiVoSrv.exe as a service from command line.\nTo run EtiVoSrv.exe from the command line, use the -c option.\nRun EtiVoSrv.exe -? for more information.");
						}
					}
				}
				finally
				{
					// Runs on every exit path, so threads waiting on QuitEvent are always
					// released.
					SignalQuitEvent();
				}
			}
			catch (Exception e)
			{
				string sErr = "Error while trying to run the server. \n" + e.Message + "\n Extra info: " + e.ToString();
				Console.WriteLine(sErr);
			}

			return 0;
		}

		internal static void SetStartupFailure(Exception e)
		{
			// The first startup failure stays in the log; one raised by the quit it started
			// (such as an aborted thread) does not write over it.
			if (m_test && !QuitEvent.WaitOne(0, false))
			{
				// WaitOne(0, false) tests the event without blocking; it is still unsignaled only
				// for the first failure.
				Utils.WriteTestErrorLog(e);
			}

			QuitEvent.Set();

			// NT support crash recovery for test instances.
			if (RunningAsService && m_test)
			{
				// Passes stop=true and restart=false, so this call only asks the service
				// controller to stop the running service; it issues no start request.
				Restart(true, false, string.Empty);
			}
		}

		#endregion

		#region Encoder Logic

		/// <summary>
		/// Read through container.GetSurrogate() from the static MainSurrogate, which can reach
		/// this private member because it is in the same class.
		/// </summary>
		private bool RanSuccessfully 
		{
			get
			{
				return m_ranSuccessfully;
			}
		}

		/// <summary>
		/// Run the EtiVo to perform out-of-proc encoding.
		/// </summary>
		private static void RunEncoder()
		{
			// The slave encoder logs to the console and to its own log file, apart from the server
			// log.
			Utils.LogDevice = Utils.AddFileLogIfNeeded(new ConsoleLogDevice(), "SlaveEncoder.log");
			OutOfProcEncoderSlave o = new OutOfProcEncoderSlave(m_port);
			o.Start();
		}

		/// <summary>
		/// This handle is set to signal the quit event.
		/// </summary>
		internal static ManualResetEvent QuitEvent
		{
			get
			{
				return m_eventQuit;
			}
		}

		/// <summary>
		/// Returns true if quit criteria was reached.
		/// </summary>
		internal static bool Quit
		{
			get
			{
				return m_quit;
			}
		}

		/// <summary>
		/// Signals the quit event.
		/// </summary>
		internal static void SignalQuitEvent()
		{
			// The flag is set before the event, so a thread woken by the event already sees Quit
			// as true.
			m_quit = true;
			m_eventQuit.Set();
		}

		internal static bool RunningAsService
		{
			get
			{
				return m_runningAsService;
			}
		}

		/// <summary>
		/// When true, the command line encoder has been operated.
		/// </summary>
		internal static bool CommandLineEncoder
		{
			get
			{
				return m_commandLineEncoder;
			}
		}

		#endregion

		#region Maintainance Logic

		/// <summary>
		/// Pairs a loaded show with the signature it would get. The same object goes into both the
		/// per-signature bucket and the flat list in RunResignature.
		/// </summary>
		private class ResigHelper
		{
			string m_newSig = string.Empty;

			internal string NewSig
			{
				get
				{
					return m_newSig;
				}
				set
				{
					m_newSig = value;
				}
			}

			QueueItem m_item = null;

			internal QueueItem Item
			{
				get
				{
					return m_item;
				}
				set
				{
					m_item = value;
				}
			}
		}

		/// <summary>
		/// Runs the EtiVo maintainance mode where EtiVo does some
		/// maintainance operations
		/// </summary>
		private static void RunMaintainance()
		{
			// Set logging to standard output.
			Utils.LogDevice = Utils.AddFileLogIfNeeded(new ConsoleLogDevice(), "EtiVoMaint.log");

			LoggerService.Log(LogType.Info, LogMod.Maintainance, "Starting EtiVo in maintainance mode.");

			// IsEtiVoUp counts processes named EtiVoSrv, and this maintenance process is one of
			// them.
			if (IsEtiVoUp())
			{
				Console.WriteLine("EtiVo detected another copy running currently in memory.\nRunning EtiVo maintainence while EtiVo is working is highly unadvised.\nPress 'y' to continue. Any other key to stop maintainence.");
				// Console.Read returns the first character typed; only 'y' or 'Y' continues.
				int i = Console.Read();
				if (i != 'y'  && i != 'Y')
				{
					return;
				}
				// the rest of the answer's line, so that the next question reads a new one
				Console.ReadLine();
				Console.WriteLine();
			}

			if (m_maintainanceOptions.IndexOf("A") > -1)
			{
				FixXmlFiles();
			}

			if (m_maintainanceOptions.IndexOf("I") > -1)
			{
				SearchForBadShows();
			}

			// P is tested before M in an else-if, so with both letters only the full regeneration
			// runs, which also covers shows that lack images.
			if (m_maintainanceOptions.IndexOf("P") > -1)
			{
				RegeneratePreviewImages(true);
			}
			else if (m_maintainanceOptions.IndexOf("M") > -1)
			{
				RegeneratePreviewImages(false);
			}
			// LoggerService.Wait is called last, after every selected task has logged.
			LoggerService.Wait();
		}

		/// <summary>
		/// Tests that EtiVo can in fact compile all its files.
		/// </summary>
		internal static void TestCompilation()
		{
			// Asks for confirmation with a whole line when another EtiVoSrv process is running.
			if (!ContinueWhenEtiVoUp())
			{
				return;
			}

			Utils.LogDevice = Utils.AddFileLogIfNeeded(new ConsoleLogDevice(), "EtiVoMaint.log");
			AssemblyManager am = new AssemblyManager();
			// Loading the assemblies is the whole compile test; an exception from it reaches
			// MainSurrogate's catch and is printed.
			am.LoadAssemblies();
			LoggerService.Wait();
		}

		/// <summary>
		/// Can you guess?
		/// </summary>
		private static void FixXmlFiles()
		{
			LoggerService.Log(LogType.Info, LogMod.Maintainance, "Searching for {0} files that has invalid chars in them.", "EtiVoInfo.Xml");
			// Every configured data location is scanned; each show lives in a sub-directory named
			// *.show that is expected to hold EtiVoInfo.Xml.
			foreach(LocationInfo li in Config.LocationInfo)
			{
				string sDir = li.Dir;

				LoggerService.Log(LogType.Info, LogMod.Maintainance, "Searching data directory {0}.", sDir);

				string[] oDirInfos = Directory.GetDirectories(sDir, "*.show");
				foreach(string sSubDir in oDirInfos)
				{
					string sFile = Path.Combine(sSubDir, "EtiVoInfo.Xml");
					// Only ReadWriteError and FileFixed are logged; every other FixResult passes
					// silently.
					FixResult fr = Utils.FixXmlFile(sFile);
					if (fr == FixResult.ReadWriteError)
					{
						LoggerService.Log(LogType.Error, LogMod.Maintainance, string.Format(CultureInfo.InvariantCulture, "Could not read or write file: {0}", sFile));
					}
					if (fr == FixResult.FileFixed)
					{
						LoggerService.Log(LogType.Info, LogMod.Maintainance, string.Format(CultureInfo.InvariantCulture, "Invalid file was found and fixed: {0}", sFile));
					}
				}
			}

			LoggerService.Log(LogType.Info, LogMod.Maintainance, "Finished searching for invalid {0}", "EtiVoInfo.Xml");
		}

		private static void Restore()
		{
		}

		/// <summary>
		/// Searches for bad shows and gets rid of them.
		/// </summary>
		private static void SearchForBadShows()
		{
			LoggerService.Log(LogType.Info, LogMod.Maintainance, "Searching for directories containing illegal shows in them.");

			// Bad directories are collected across all locations first so the user is asked only
			// once at the end.
			ArrayList arBadDirs = new ArrayList();

			foreach(LocationInfo li in Config.LocationInfo)
			{
				string sDir = li.Dir;

				LoggerService.Log(LogType.Info, LogMod.Maintainance, "Searching data directory {0}.", sDir);

				string[] oDirInfos = Directory.GetDirectories(sDir, "*.show");
				foreach(string sSubDir in oDirInfos)
				{
					string sInfoFile = Path.Combine(sSubDir, "EtiVoInfo.Xml");
					string sQueueInfoFile = Path.Combine(sSubDir, "QueueItemInfo3.Xml");
					string[] wmvFiles = Directory.GetFiles(sSubDir, "*.wmv");
					string[] tyFiles = Directory.GetFiles(sSubDir, "*.ty");
					// Each check below can set this, but each directory is added to the list at
					// most once.
					string sBadDir = null;

					// Directory missing a wmv file
					if (File.Exists(sInfoFile) && 
						!File.Exists(sQueueInfoFile) &&
						wmvFiles.Length == 0)
					{
						LoggerService.Log(LogType.Info, LogMod.Maintainance, string.Format(CultureInfo.InvariantCulture, "Directory missing a wmv file found in: {0}", sSubDir));
						sBadDir = sSubDir;
					}

					// Directory missing a queueInfoFile
					if (tyFiles.Length>0 &&
						!File.Exists(sQueueInfoFile))
					{
						LoggerService.Log(LogType.Info, LogMod.Maintainance, string.Format(CultureInfo.InvariantCulture, "Directory containing a ty file but missing a queueInfoFIle in: {0}", sSubDir));
						sBadDir = sSubDir;
					}

					// Check if the WMV file is a zero length file
					if (wmvFiles.Length>0 && !File.Exists(sQueueInfoFile))
					{
						foreach(string sWmvFileName in wmvFiles)
						{
							FileInfo fi = new FileInfo(sWmvFileName);
							if (fi.Length == 0)
							{
								LoggerService.Log(LogType.Info, LogMod.Maintainance, string.Format(CultureInfo.InvariantCulture, "Produced WMV file is of zero length: {0}", sWmvFileName));
								sBadDir = sSubDir;
							}				
						}
					}

					// The directory name without ".show" is the show name, e.g. "...\Monk_12.show"
					// gives "Monk_12".
					string sShowName = Path.GetFileNameWithoutExtension(sSubDir);
					try
					{
						QueueItem qi = null;
                        try
                        {
                            // Thread logging is switched off only while the show loads, and the
                            // finally turns it back on even when LoadQueueItem throws.
                            LoggerService.ThreadLogging = false;
                            qi = QueueItem.LoadQueueItem(li, sShowName, null);
                        }
                        finally
                        {
                            LoggerService.ThreadLogging = true;
                        }

						if (qi == null)
						{
							// A null result is turned into an exception so that both kinds of load
							// failure reach the same catch, which marks the directory bad.
							throw new InvalidOperationException("Could not intialize show info.");
						}
					}
					catch (Exception e)
					{
						sBadDir = sSubDir;
						LoggerService.Log(LogType.Info, LogMod.Maintainance, string.Format(CultureInfo.InvariantCulture, "Error: \"{0}\" When trying to load show {1}", e.Message, sShowName));
					}

					// Report the bad dir.
					if (sBadDir != null)
					{
						arBadDirs.Add(sBadDir);
					}
				}
			}
			
			if (arBadDirs.Count>0)
			{
				string pMessage = "Do you wish to delete these " + arBadDirs.Count.ToString(CultureInfo.InvariantCulture) + " directories?";
				Console.WriteLine(pMessage);
				// One character decides; any key except 'y' or 'Y' keeps every directory.
				int iKey = Console.Read();
				if (iKey == 'y' || iKey == 'Y')
				{
					foreach(string bd in arBadDirs)
					{
						try
						{
							// Recursive delete. A failure is logged as a warning and the loop goes
							// on with the remaining directories.
							Directory.Delete(bd, true);
							LoggerService.Log(LogType.Info, LogMod.Maintainance, "Deleted {0}.", bd);
						}
						catch (Exception e)
						{
							LoggerService.Log(LogType.Warning, LogMod.Maintainance, "Tried deleting {0}. Failed with exception {1}", bd, e);
						}
					}
				}
				Console.WriteLine();
			}

			LoggerService.Log(LogType.Info, LogMod.Maintainance, "Finished searching for invalid directories");
		}

		private static void RegeneratePreviewImages(bool all)
		{
			LoggerService.Log(LogType.Info, LogMod.Maintainance, "Regenerating images for shows.");

			// From here LoggerService messages go to a null device; progress is written with
			// Console.WriteLine instead.
			Utils.LogDevice = new NullLogDevice();

			int iCounter = 0;

			foreach(LocationInfo li in Config.LocationInfo)
			{
				string sDir = li.Dir;

				LoggerService.Log(LogType.Info, LogMod.Maintainance, "Searching data directory {0}.", sDir);

				string[] oDirInfos = Directory.GetDirectories(sDir, "*.show");
				foreach(string sSubDir in oDirInfos)
				{
					string sShowName = Path.GetFileNameWithoutExtension(Path.GetFileName(sSubDir));
					iCounter++;

					// The counter includes skipped shows, so "Processed 200 shows.." may appear
					// even when no image was made.
					if (iCounter %200 == 0)
					{
						Console.WriteLine("Processed {0} shows..", iCounter);
					}

					// With all=false, any Preview*.jpg file already in the directory makes the
					// show count as done.
					if (!all)
					{
						// Skip show if it appears to have images.
						string[] sFiles = Directory.GetFiles(sSubDir, "Preview*.jpg");
						if (sFiles.Length>0)
						{
							continue;
						}
					}

					Console.WriteLine("({0})Generating images for {1}.", iCounter, sShowName);
					QueueItem qi = QueueItem.LoadQueueItem(li, sShowName, null);
					// Only shows whose conversion succeeded get images; a generator failure is
					// printed and the next show is processed.
					if (qi != null && qi.Status == Lib.Status.Success)	// Don't try to generate preview for dailed converts.
					{
						try
						{
							WmvImageGenerator wi = new WmvImageGenerator(qi);
							wi.ImagesPerFile = Config.ImagesPerFile;
							wi.SecondsBetweenImages = Config.SecondsBetweenImages;
							wi.GeneratePictures();
						}
						catch (Exception e)
						{
							Console.WriteLine("Failed to generate images for {0} with {1}", sShowName, e.ToString());
						}
					}
				}
			}

			LoggerService.Log(LogType.Info, LogMod.Maintainance, "Finished searching for invalid directories");
		}
		#endregion

		#region Change Signature Logic

		/// <summary>
		/// Command line helper
		/// </summary>
		internal static void RunCommandLineEncoder()
		{
			if (m_verbose)
			{
				// Without -verbose all logging is discarded and only the console messages of this
				// method are shown.
				Utils.LogDevice = new ConsoleLogDevice();
			}
			else
			{
				Utils.LogDevice = new NullLogDevice();
			}

			Console.WriteLine("Running EtiVo in user-encoder mode.");
			try
			{
				// Both the source mask and the target directory are required.
				if (m_sourceFiles == string.Empty || m_targetDir == string.Empty)
				{
					Console.WriteLine("Need to specify both -S and -T when running in User encoder mode.\nPlease run EtiVoSrv.exe -? for more information.");
					return;
				}

				if (!Directory.Exists(m_targetDir))
				{
					Console.WriteLine("Target Dir does not exist.");
					return;
				}

				string[] files;
				try
				{
					// The wildcards are swapped for placeholder tokens while the mask is split
					// into directory and file parts, then restored in the file pattern only, e.g.
					// "C:\ty\*.ty" gives directory "C:\ty" and pattern "*.ty".
					string pReplaced = m_sourceFiles.Replace("*", "[ast]");
					pReplaced = pReplaced.Replace("?", "[qm]");
					string pNewPattern = Path.GetFileName(pReplaced);
					pNewPattern = pNewPattern.Replace("[ast]", "*");
					pNewPattern = pNewPattern.Replace("[qm]", "?");
					pReplaced = Path.GetDirectoryName(pReplaced);
					// A missing directory or bad pattern throws here; the message is printed and
					// the mode ends.
					files = Directory.GetFiles(pReplaced, pNewPattern);
				}
				catch (Exception e)
				{
					Console.WriteLine("Error occurred when trying to get files.\n{0}.", e.Message);
					return;
				}

				if (files.Length == 0)
				{
					Console.WriteLine("Could not match any files in the source mask.");
					return;
				}

				foreach(string fileName in files)
				{
					Console.WriteLine("Processing file: {0}", fileName);
					// Each file gets a new encoder. The result prefix is the source file name
					// without its extension, so "a.ty" produces output named from "a" in the
					// target directory.
					WM9Encoder encoder = new WM9Encoder();

					encoder.ProgressReportedEvent += new Addin.Encoder.ProgressReported(ReportPercentToConsole);
					m_lastProgress = 0;
					encoder.LocalTYFileName = fileName;
					encoder.LocalResultPrefix = Path.GetFileNameWithoutExtension(fileName);
					encoder.WorkDir = m_targetDir;
					// Always uses the first configured encoder setting file, resolved against the
					// server directory.
					encoder.EncoderFile = Path.Combine(Config.EtiVoServerDirectory, Config.EncoderSettingCollection[0].FileName);
					encoder.RunEncoderJob(null);
					Console.WriteLine("Complete!");
				}
			}
			finally
			{
				Console.WriteLine("User-encoder mode ended.");
			}
		}

		/// <summary>
		/// Runs the resignature command.
		/// </summary>
		private static void RunResignature()
		{
			if(!ContinueWhenEtiVoUp())
			{
				return;
			}
	
			Utils.LogDevice = new NullLogDevice();

			// allValidForResig holds every matching show. bySignature maps a new signature to
			// every show that would receive it, so any bucket with two entries would rename two
			// shows into the same directory.
			ArrayList allValidForResig = new ArrayList();
			Hashtable bySignature = new Hashtable();

			ShowSignature ss = new ShowSignature();
			ss.Signature = m_resigNewSignature;
			ss.Title = m_resigTitle;

			Console.WriteLine("Reading files for resignature operation.");
			int i = 0;
			foreach(LocationInfo dir in Config.LocationInfo)
			{
				string sDir = dir.Dir;

				Console.WriteLine("Reading shows from directory {0}", sDir);
				
				string[] oDirInfos = Directory.GetDirectories(sDir, "*.show");
				foreach(string subDir in oDirInfos)
				{
					string sShowName = Path.GetFileNameWithoutExtension(Path.GetFileName(subDir));
					i++;
					// Progress is printed every 200 shows, with extra remarks at 400, 800 and
					// 2000.
					if (i % 200 == 0)
					{
						Console.Write("Read {0} shows.", i);
						if (i == 400)
						{
							Console.WriteLine(" Wow.. You have lots of shows..");
						}
						else if (i == 800)
						{
							Console.WriteLine(" Geez.. How long have you had EtiVo for?!.");
						}
						else if (i == 2000)
						{
							Console.WriteLine(" You have more than 2000 shows?! That's just insane.");
						}
						else
						{
							Console.WriteLine("");
						}
					}

					QueueItem qi = QueueItem.LoadQueueItem(dir, sShowName, null);
					// The title is compared upper-cased with the upper-cased switch value, so
					// "-title:monk" matches a show titled "Monk".
					if (qi != null && qi.ShowInfo != null && qi.ShowInfo.Title.ToUpper() == m_resigTitle)
					{
						ResigHelper rh = new ResigHelper();
						rh.Item = qi;
						// The new signature is computed up front so that duplicates can be found
						// before anything is renamed.
						rh.NewSig = ss.GetSignatureForItem(qi, true);

						ArrayList arSigs = (ArrayList) bySignature[rh.NewSig];							
						if (arSigs == null)
						{
							arSigs = new ArrayList();
							bySignature.Add(rh.NewSig, arSigs);
						}

						arSigs.Add(rh);
						allValidForResig.Add(rh);
					}
				}
			}


			{
				StreamWriter sw = null;
				string sFile = Path.Combine(Config.EtiVoServerDirectory, "ResigResults.htm");
				// A duplicate needs at least two candidates, so the search is skipped otherwise.
				if (allValidForResig.Count > 1)
				{
					Console.WriteLine("Found {0} candidates for resignature. Searching for duplicates.", allValidForResig.Count);

					foreach (DictionaryEntry de in bySignature)
					{
						ArrayList ar = (ArrayList) de.Value;
						string key = (string) de.Key;
						if (ar.Count > 1)
						{
							if (sw == null)
							{
								// The report file is created only when the first duplicate group
								// is found, and it overwrites any earlier report.
								sw = new StreamWriter(sFile, false);
								sw.WriteLine("<HTML><BODY>");
							}
						
							sw.WriteLine("<H3>Signature {0} produced by:</H3>", key);

							Console.WriteLine("The following directories produce the same signature {0}:", key);
							foreach(ResigHelper rh in ar)
							{
								sw.WriteLine("<a href=\"{0}\">{0}</a><br>", rh.Item.FullDirectory);
								Console.WriteLine("\t{0}", rh.Item.FullDirectory);
							}
						}
					}
				}

				// Any duplicate stops the operation after writing the report; no directory is
				// renamed.
				if (sw != null)
				{
					sw.WriteLine("</BODY></HTML>");
					sw.Close();
					sw = null;
					Console.WriteLine("--------------------");
					Console.WriteLine("Created a file called {0} which contains links to all the dup directories.", sFile);
					Console.WriteLine("Exiting until problem is solved.");
				}
				else
				{
					// Can go on with changing signatures.
					Console.WriteLine("Didn't find any dups. Can go ahead with resignaturing.\nThis is an unreversible operation - if it fails in the middle, there's\na good chance your recorded shows will be in a wierd state.\n!!!IMPORTANT!!!\nMake sure that none of the files are currently opened or that you have any\nexplorer opened pointing to one of the directories.\nAre you sure you wish to go ahead and re-signature? Hit 'y' and enter if you do.", allValidForResig.Count);
					
					// Needs a whole line of exactly "y" or "Y".
					string optionString = Console.ReadLine();
					if (optionString == "y" || optionString == "Y")
					{
						Console.WriteLine("Applying new signature to shows...");
						foreach(ResigHelper rh in allValidForResig)
						{
							// The new directory follows the same "<signature>.show" naming that
							// the scan above looks for.
							string sNewDir = Path.Combine(rh.Item.LocationInfo.Dir, rh.NewSig + ".show");

							try
							{
								// A show whose directory already has the target name is skipped.
								// On the first failed move the method returns, and shows already
								// renamed keep their new names.
								if (rh.Item.FullDirectory != sNewDir)
								{
									Directory.Move(rh.Item.FullDirectory, sNewDir);
								}
							}
							catch (Exception ex)
							{
								Console.WriteLine("Failed to resignature. Exception:\n{0}", ex.ToString());
								return;
							}
						}
					}
				}
			}
		}


		#endregion

		#region Command Line Encoder Logic
		/// <summary>
		/// Reports progress to the console.
		/// </summary>
		/// <param name="d">a double percent value.</param>
		private static void ReportPercentToConsole(double d)
		{
			// Only fractions from 0 to 1 are printed, and only after an advance of more than 0.05,
			// e.g. 0.03 is skipped, 0.06 prints "6%..", and the next print needs more than 0.11.
			if (d >= 0 && d <= 1)
			{
				if (((d-m_lastProgress) > 0.05))
				{
					Console.Write("{0}%..", (int)(d*100));
					m_lastProgress = d;
				}
			}
		}
                
		#endregion
	
		#region Error Handling Logic

		/// <summary>
		/// Returns true if it is ok to coninue - when etivo is not up.
		/// </summary>
		/// <returns></returns>
		private static bool ContinueWhenEtiVoUp()
		{
			if (IsEtiVoUp())
			{
				Console.WriteLine("EtiVo detected another copy running currently in memory.\nRunning EtiVo maintainence while EtiVo is working is highly unadvised.\nPress 'y' and enter to continue. Any other key to stop maintainence.");
				// Unlike RunMaintainance, this reads a whole line, so the answer must be followed
				// by Enter.
				string option = Console.ReadLine();
				if (option != "y"  && option != "Y")
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Used in maintainance mode - to see that EtiVo 2 isn't running.
		/// </summary>
		/// <returns></returns>
		private static bool IsEtiVoUp()
		{
			Process[] oProcesses = Processes.GetProcessesByName("EtiVoSrv");
			// More than one is needed because the calling process is itself named EtiVoSrv.
			return (oProcesses.Length>1);
		}

		/// <summary>
		/// Displays error message to the screen and sets service status accordingly/
		/// </summary>
		/// <param name="e">The exception.</param>
		private static void ProcessStartupError(Exception e)
		{
			// One level of type-initialization wrapping and then one level of reflection wrapping
			// are removed, so the message shows the underlying cause.
			if (e is TypeInitializationException)
			{
				e = e.InnerException;
			}

			if (e is TargetInvocationException)
			{
				e = e.InnerException;
			}

			string sErr = "Error while trying to run the server. \n" + e.Message + "\n Extra info: " + e.ToString();
			// The failure is recorded and the quit event set before the message box, which blocks
			// until it is dismissed.
			SetStartupFailure(e);
			
			if (m_runningAsService && !m_test)
			{
				// The ServiceNotification option lets a service show the box on the active
				// desktop; test instances and console runs skip it.
				System.Windows.Forms.MessageBox.Show(sErr, "EtiVo encountered an error.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.ServiceNotification);
			}

			// Rethrowing the unwrapped exception makes OnStartSurrogate fail for its caller.
			throw e;
		}

		#endregion

		#region New Version Check Logic

		/// <summary>
		/// Issues a thread to check new versions.
		/// </summary>
		private static void IssueVersionCheckThread()
		{
			// Version checks run only when enabled in the configuration. As a background thread,
			// the checker does not keep the process alive.
			if (Config.CheckVersion)
			{
				Thread versionCheck = new Thread(VersionCheckThread);
				versionCheck.Name = "VersionCheckThread";
				versionCheck.IsBackground = true;
				versionCheck.Start();
			}
		}

		private static void VersionCheckThread()
		{
			while(true)
			{
				try
				{
					// Every exception is swallowed so that one failed check does not end the loop;
					// the next attempt comes six hours later.
					CheckNewVersion();
				}
				catch
				{
				}

				Thread.Sleep(TimeSpan.FromHours(6));
			}
		}

		private static XmlDocument LoadWellKnownVersions()
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the downloaded document
			// are not fetched.
			doc.XmlResolver = null;
			string strUrl = @"http://updates.example/etivo/versions.xml";
			doc.Load(strUrl);
			return doc;
		}

		/// <summary>
		/// Checks for a new version of EtiVo.
		/// </summary>
		internal static void CheckNewVersion()
		{
			XmlDocument doc = null;

			// Defaults to the configured info service. When none is configured, the address comes
			// from the EtiVoInfoAddress element of the versions document, which is kept for the
			// fallback below.
			string url = Config.InfoWebService;
			
			if (!Config.HasInfoWebService)
			{
				// we don't have any info web URLs to use, so we look for the well known versions.xml to find out
				// the URL it specifies
				try
				{
					doc = LoadWellKnownVersions();
					XmlNode urlNode = doc.DocumentElement.SelectSingleNode("EtiVoInfoAddress");
					if (urlNode != null)
					{
						url = urlNode.InnerText;
					}
				}
				catch
				{
					// drop on floor
				}
			}

			// we've got a URL, go ahead and use the version web service
			try
			{
				EtiVoCenterInfo.Info info = new EtiVoCenterInfo.Info();
				info.Url = url;

				string version, description, html, link;

				// The new-version fields are overwritten only when the service reports a newer
				// version, so an earlier result survives a check that finds nothing.
				if ( info.GetNewVersionInfo("EtiVo2", Config.Version.ToString(), out version, out description, out html, out link) )
				{
					// we've got a new version

					m_newVersion = version;
					m_newVersionDesc = description;
					m_newVersionHtml = html;
					m_newVersionLink = link;
				}
			}
			catch(Exception err)
			{
				// if the check fails, we can't do much about it
				LoggerService.Log(LogType.Warning, LogMod.General, "Could not connect to check for new version via EtiVoCenter. Error Was: {0}", err.ToString());

				// fallback to the old method (assume the version service could be there)
				OldCheckNewVersion(doc);
			}
		}

		internal static void OldCheckNewVersion(XmlDocument doc)
		{
			try
			{
				if (doc == null)
				{
					doc = LoadWellKnownVersions();
				}
				
				// Reads the Entry whose Prod attribute is EtiVo2 and compares its Ver attribute as
				// a Version, e.g. "2.5.1" is newer than "2.4.9".
				XmlElement oEtiVo2 = (XmlElement) doc.DocumentElement.SelectSingleNode("Entry[@Prod='EtiVo2']");
				if (oEtiVo2 != null)
				{
					Version oOnline = new Version(oEtiVo2.GetAttribute("Ver"));
					Version oLocal = Config.Version;
	
					if (oOnline > oLocal)
					{
						string sLink = oEtiVo2.GetAttribute("link");
						if (Utils.IsNullOrEmpty(sLink))
						{
							sLink = "http://updates.example/etivo/EtiVo_ChangeList.htm";
						}

						string sText = string.Empty, sHtml = string.Empty;
						XmlNode oText = oEtiVo2.SelectSingleNode("Text");
						if (oText != null)
						{
							sText = oText.InnerText;
						}

						XmlNode oHtml = oEtiVo2.SelectSingleNode("Html");
						if (oHtml != null)
						{
							// InnerXml keeps the markup of the Html element, while Text uses
							// InnerText.
							sHtml = oHtml.InnerXml;
						}
					
						m_newVersionLink = sLink;
						m_newVersionDesc = sText;
						m_newVersionHtml = sHtml;
						m_newVersion = oOnline.ToString();
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Is there a new version of EtiVo?
		/// </summary>
		internal static bool HasNewVersion
		{
			get
			{
				return m_newVersion != string.Empty;
			}
		}

		/// <summary>
		/// Returns the new version.
		/// </summary>
		internal static string NewVersion
		{
			get 
			{
				return m_newVersion;
			}
		}

		/// <summary>
		/// Returns the new version description.
		/// </summary>
		internal static string NewVersionDescription
		{
			get 
			{
				return m_newVersionDesc;
			}
		}

		/// <summary>
		/// Returns the new version link.
		/// </summary>
		internal static string NewVersionLink
		{
			get 
			{
				return m_newVersionLink;
			}
		}

		/// <summary>
		/// Returns the HTML version of the whats new section.
		/// </summary>
		internal static string NewVersionHtml
		{
			get 
			{
				return m_newVersionHtml;
			}
		}

		#endregion
		
		#region Restart Logic

		private static bool Restart()
		{
			// The command-line restart stops the service if needed and then starts it without
			// arguments.
			return Restart(true, true, string.Empty);
		}

		/// <summary>
		/// Restarts the EtiVo 2 service.
		/// </summary>
		internal static bool Restart(bool stop, bool restart, string arg)
		{
			Console.WriteLine("Attempting to restart the EtiVo Service.");

			ServiceController oController = null;

			try
			{
				oController = new ServiceController();
				oController.ServiceName = "EtiVoServer";
				// "." addresses the local machine.
				oController.MachineName = ".";
			}
			catch (Exception e)
			{
				Console.WriteLine("Unable to access the EtiVoServer service. Are you sure that it is installed properly?");
				Console.WriteLine("Error message is: {0}", e.Message);
				return false;
			}

			if (stop)
			{
				// The stop is only attempted when the service is not already stopped. The wait
				// lasts up to 20 seconds, and Refresh reloads the status before it is checked.
				if (oController.Status!=ServiceControllerStatus.Stopped)
				{
					Console.WriteLine("Attempting to stop...");
					try
					{
						oController.Stop();
						oController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(20000));
						oController.Refresh();
						if (oController.Status!=ServiceControllerStatus.Stopped)
						{
							Console.WriteLine("Operation timedout. Unable to stop the service. Exiting.");
							return false;
						}
					}
					catch (Exception e)
					{
						// A failed stop is printed but not returned, so the start is still
						// attempted.
						Console.WriteLine("Unable to stop service. Error message is: {0}",e.Message);
					}
				}
			}

			if (restart)
			{
				Console.WriteLine("Attempting to start...");
				try
				{
					string[] cmds = new string[0];
					if (!Utils.IsNullOrEmpty(arg))
					{
						// A non-empty arg becomes the single service start parameter, which
						// OnStartSurrogate then scans for -TEST.
						cmds = new string[1]{arg};					
					}
					
					oController.Start(cmds);
					// WaitForStatus throws when the 20-second wait runs out; the catch below turns
					// that into false.
					oController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(20000));
					if (oController.Status!=ServiceControllerStatus.Running)
					{
						Console.WriteLine("Operation timed out. Unable to restart EtiVo.");
						return false;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Unable to start service. Error message is: {0}",e.Message);
					return false;
				}

				Console.WriteLine("Service restarted successfuly.");
			}

			return true;
		}

		#endregion

		#region TTG password daemon

		/// <summary>
		/// Starts the ttg password daemon.
		/// </summary>
		internal static void RunTTGPasswordDaemon()
		{
			Utils.LogDevice = new ConsoleLogDevice();
			Console.WriteLine("Waiting for TTG password dialogs to pop up... Press Ctrl-C to stop this test procedure.");
			// Runs until BlockStart returns; the console message tells the user to end it with
			// Ctrl-C.
			TtgPasswordDaemon.BlockStart();
		}

		#endregion

		#region Test Image Generation
		private static int TestImageGeneration()
		{
			try
			{
				// The generator gets no queue item and makes 10 images from the source file into
				// the target; any exception gives exit code 1.
				WmvImageGenerator wgi = new WmvImageGenerator(null);
				wgi.ImagesPerFile = 10;
				wgi.GeneratePictures(m_testImageTarget, m_testImageSource);
			}
			catch
			{
				return 1;
			}

			return 0;
		}

		#endregion

	}//EtiVoServiceSurrogate
}//namespace

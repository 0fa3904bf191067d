// Stand-in for the Windows service manager (System.ServiceProcess.ServiceController, which throws
// NotImplementedException on Mono). It lives in the namespace EtiVo, so the project's unqualified
// ServiceController calls (in EtiVo.Service and EtiVo.Control) reach it before their
// `using System.ServiceProcess`. It runs the service of the program folder it sits in with Mono's
// own mono-service, whose lock file in that folder holds the service's process id.
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace EtiVo
{
	public class ServiceController
	{
		private string m_serviceName = string.Empty;
		private string m_machineName = ".";

		public ServiceController()
		{
		}

		public ServiceController(string name)
		{
			m_serviceName = name;
		}

		public string ServiceName
		{
			get { return m_serviceName; }
			set { m_serviceName = value; }
		}

		public string MachineName
		{
			get { return m_machineName; }
			set { m_machineName = value; }
		}

		private static string ProgramDirectory
		{
			get { return Path.GetDirectoryName(typeof(ServiceController).Assembly.Location); }
		}

		private string LockFile
		{
			get { return Path.Combine(ProgramDirectory, m_serviceName + ".lock"); }
		}

		/// <summary>Running while the process named in the lock file lives, else Stopped.</summary>
		public ServiceControllerStatus Status
		{
			get
			{
				int pid = ServiceProcessId;
				return (pid > 0 && Directory.Exists("/proc/" + pid)) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
			}
		}

		private int ServiceProcessId
		{
			get
			{
				try
				{
					int pid;
					return int.TryParse(File.ReadAllText(LockFile).Trim(), out pid) ? pid : 0;
				}
				catch (IOException)
				{
					return 0;
				}
			}
		}

		/// <summary>The status is read afresh on every call, so there is nothing to refresh.</summary>
		public void Refresh()
		{
		}

		public void Start()
		{
			Start(new string[0]);
		}

		public void Start(string[] args)
		{
			if (Status == ServiceControllerStatus.Running)
				throw new InvalidOperationException("The service " + m_serviceName + " is already running.");
			string arguments = string.Format("-l:\"{0}\" -d:\"{1}\" -n:{2} EtiVoSrv.exe", LockFile, ProgramDirectory, m_serviceName);
			foreach (string arg in args)
				arguments += " " + arg;
			ProcessStartInfo info = new ProcessStartInfo("mono-service", arguments);
			info.UseShellExecute = false;
			Process.Start(info).WaitForExit();
		}

		/// <summary>mono-service stops the service (OnStop) on SIGTERM.</summary>
		public void Stop()
		{
			int pid = ServiceProcessId;
			if (Status != ServiceControllerStatus.Running)
				throw new InvalidOperationException("The service " + m_serviceName + " is not running.");
			ProcessStartInfo info = new ProcessStartInfo("kill", pid.ToString());
			info.UseShellExecute = false;
			Process.Start(info).WaitForExit();
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime end = DateTime.Now + timeout;
			while (Status != desiredStatus)
			{
				if (DateTime.Now > end)
					throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
				Thread.Sleep(250);
			}
		}
	}
}

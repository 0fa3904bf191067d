/*
 * Installs the EtiVoServer Windows service to run as LocalSystem, depending on lanmanserver.
 * Before install, the StartType install parameter picks the start mode. After install, the
 * AfterInstall handler adds a startup program and runs the status UI, and then EtiVoControl.exe is
 * launched with -initial from this assembly's folder. Before uninstall, named processes are
 * killed, and after uninstall the startup program is removed.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace EtiVo.Service
{
	/// <summary>
	/// Summary description for ProjectInstaller.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
		private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private ServiceController serviceController1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ProjectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceController1 = new ServiceController();
			// 
			// serviceProcessInstaller1
			// 
			this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			// 
			// serviceInstaller1
			// 
			this.serviceInstaller1.ServiceName = "EtiVoServer";
            this.serviceInstaller1.ServicesDependedOn = new string[] { "lanmanserver" };
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // serviceController1
            // 
            this.serviceController1.ServiceName = "EtiVoServer";
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																					   this.serviceProcessInstaller1,
																					   this.serviceInstaller1});
            this.AfterUninstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_AfterUninstall);
            this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_BeforeUninstall);
            this.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_AfterInstall);
		}
		#endregion

        protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
        {
            string startupType = this.Context.Parameters["StartType"];

            // The comparison is exact and case-sensitive, so any other value or a missing
            // parameter (null) gives Manual, replacing the Automatic default set in
            // InitializeComponent.
            if (startupType == "Automatic")
            {
                serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            }
            else
            {
                serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Manual;
            }

            // The mode is set before the base call, so the value chosen here is the one in force
            // when the service installer registers the service.
            base.OnBeforeInstall(savedState);
        }

        protected override void OnAfterInstall(System.Collections.IDictionary savedState)
        {
 	        // The base call raises the AfterInstall event first, so ProjectInstaller_AfterInstall
 	        // finishes before EtiVoControl.exe is started.
 	        base.OnAfterInstall(savedState);

            System.Reflection.Assembly currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // EtiVoControl.exe must sit in the same directory as this assembly.
            string strDirName = System.IO.Path.GetDirectoryName(currentAssembly.Location);
            string fileName = System.IO.Path.Combine(strDirName, "EtiVoControl.exe");

            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(fileName, "-initial ");
            System.Diagnostics.Process.Start(startInfo);
        }
        private void ProjectInstaller_Committed(object sender, System.Configuration.Install.InstallEventArgs e)
        {
        }

        private void ProjectInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            EtiVo.Service.UI.UIUtils.AddStartupProgram();
            EtiVo.Service.UI.UIUtils.RunEtiVoStatus();
        }

        private void ProjectInstaller_AfterUninstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            EtiVo.Service.UI.UIUtils.RemoveStartupProgram();
        }

        private void ProjectInstaller_BeforeUninstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            string[] processesToKill = new string[] {"GarneNor", "EtiVoControl", "EtiVoBackup"};
            foreach (string pname in processesToKill)
            {
                // Each name is wrapped in its own try, so a failed lookup does not stop the
                // remaining names.
                try
                {
                    System.Diagnostics.Process[] procs = EtiVo.Processes.GetProcessesByName(pname);
                    foreach (System.Diagnostics.Process p in procs)
                    {
                        // A process that cannot be killed, for example one that has already
                        // exited, is skipped silently so the remaining processes are still killed.
                        try
                        {
                            p.Kill();
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }





	}
}

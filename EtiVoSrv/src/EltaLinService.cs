using System.ServiceProcess;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EtiVo.Service;

namespace EtiVo.Service
{
	/// <summary>
	/// Windows service that delegates its work to the service surrogate.
	/// </summary>
	public class EltaLinService : System.ServiceProcess.ServiceBase, IServiceSurrogateContainer
	{
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Static, so every service instance and the static entry point share one surrogate, and it
        /// exists before Main runs.
        /// </summary>
        private static EtiVoServiceSurrogate m_surrogate = new EtiVoServiceSurrogate();

		public EltaLinService()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

        /// <summary>
        /// return surrogate object
        /// </summary>
        /// <returns></returns>
        public EtiVoServiceSurrogate GetSurrogate()
        {
            return m_surrogate;
        }


		// The main entry point for the process
		static int Main(string[] args)
		{
            // The surrogate decides how to run the process; this instance is passed so it can be
            // handed to the service host. Its result is the exit code (-testpreviews reports 1).
            return EtiVoServiceSurrogate.MainSurrogate(args, new EltaLinService());
		}

		private void InitializeComponent()
		{
            // 
            // EltaLin
            // 
            this.ServiceName = "EtiVoServer";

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

		/// <summary>
		/// Set things in motion so your service can do its work.
		/// </summary>
		protected override void OnStart(string[] args)
		{
            // Start and stop are forwarded unchanged, so startup arguments reach the surrogate as
            // given.
            m_surrogate.OnStartSurrogate( args );
		}
 
		/// <summary>
		/// Stop this service.
		/// </summary>
		protected override void OnStop()
		{
            m_surrogate.OnStopSurrogate();
		}

	}
}

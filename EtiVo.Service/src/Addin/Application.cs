using System.ServiceProcess;
using Microsoft.Win32;
using EtiVo.Service.Api;

namespace EtiVo.Service.Addin
{
	#region class Application
	/// <summary>
	/// Hands add-ins a logger and a way to reach the local service API.
	/// </summary>
	public class Application
	{
		private Logger m_logger = new Logger(LogMod.Addin);

		internal Application()
		{
		}

		public EtiVoServer CreateApiConnection()
		{
			// Create the connection
			EtiVoServer connection = EtiVoServer.CreateEtiVoServer("localhost", Config.ListenPort, 120000, Config.Password);
			return connection;
		}

		public Logger Logger
		{
			get { return m_logger; }
		}
	}
	#endregion
}

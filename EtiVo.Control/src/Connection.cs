using System;

using EtiVo.Service.Api;
using EtiVo.Service.Management;

namespace EtiVo.Control
{
	/// <summary>
	/// One connection of the control program to the local EtiVo service, on the listen port and
	/// with the password of Settings.Xml. The windows lock on it around their use of Server.
	/// </summary>
	internal class Connection
	{
		/// <summary>How long one command may wait for the service, in milliseconds.</summary>
		private const int Timeout = 20000;

		private EtiVoServer m_server;

		internal Connection()
		{
		}

		/// <summary>The open connection, or null while not connected.</summary>
		internal EtiVoServer Server
		{
			get { return m_server; }
		}

		/// <summary>
		/// Connects unless connected already. The settings are read afresh, so a changed port or
		/// password is used on the next connect. False when the service can't be reached or refuses
		/// the password.
		/// </summary>
		internal bool Connect()
		{
			lock (this)
			{
				if (m_server == null)
				{
					try
					{
						using (ConfigWriter writer = new ConfigWriter())
						{
							writer.Load();
							m_server = EtiVoServer.CreateEtiVoServer("localhost", writer.ListenPort, Timeout, writer.Password);
						}
					}
					catch (Exception)
					{
						m_server = null;
					}
				}
				return m_server != null;
			}
		}

		/// <summary>Closes the connection; the next Connect opens a new one.</summary>
		internal void Disconnect()
		{
			lock (this)
			{
				if (m_server != null)
				{
					EtiVoServer server = m_server;
					m_server = null;
					server.Dispose();
				}
			}
		}

		/// <summary>
		/// The service's status (STAT), or null while it is down. A connection that broke (the
		/// service restarted) is dropped and opened once more.
		/// </summary>
		internal StatusResult GetStatusResult()
		{
			lock (this)
			{
				for (int attempt = 0; attempt < 2; attempt++)
				{
					if (!Connect())
						return null;
					try
					{
						return m_server.GetStatus() as StatusResult;
					}
					catch (Exception)
					{
						Disconnect();
					}
				}
				return null;
			}
		}
	}
}

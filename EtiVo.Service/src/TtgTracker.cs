using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EtiVo.Service
{
	/// <summary>
	/// A TiVo found on the network by its discovery announcement: its name and the address its TiVo
	/// To Go web server answers on ("a.b.c.d", or "a.b.c.d:port" when that server is not on port
	/// 80).
	/// </summary>
	internal class DiscoveredMachine
	{
		private string m_name;
		private string m_ip;

		internal DiscoveredMachine(string name, string ip)
		{
			m_name = name;
			m_ip = ip;
		}

		internal string Name	{ get { return m_name; } }
		internal string IP		{ get { return m_ip; } }
	}

	/// <summary>
	/// The discovery of TiVos on the network. A TiVo announces itself in a TiVo Connect beacon, one
	/// UDP datagram of "key=value" lines (tivoconnect, machine, platform, services...) sent to port
	/// 2190 (the <c>ttgTrackerPort</c> setting). The tracker listens for them from the moment it
	/// starts (with the service, or on first use in the configuration program) and records the
	/// name and address of every TiVo that serves TiVo To Go.
	/// </summary>
	internal class TtgTracker
	{
		private const string MediaServer = "TiVoMediaServer";

		private static Hashtable m_machines = new Hashtable();
		private static DateTime m_startedAt = DateTime.MinValue;
		private static Thread m_thread = null;
		private static object m_lock = new object();
		private static Logger m_logger = new Logger(LogMod.TiVoToGo);

		private TtgTracker() {}

		/// <summary>Starts listening once; later calls do nothing.</summary>
		internal static void Start()
		{
			lock (m_lock)
			{
				if (m_thread != null)
					return;
				m_startedAt = DateTime.Now;
				m_thread = new Thread(new ThreadStart(Listen));
				m_thread.IsBackground = true;
				m_thread.Name = "TtgTracker";
				m_thread.Start();
			}
		}

		/// <summary>When the tracker began to listen; TiVos announce themselves about once a minute.</summary>
		internal static DateTime StartedAt
		{
			get
			{
				Start();
				return m_startedAt;
			}
		}

		/// <summary>The TiVo of that name (case ignored), or null when none has announced itself.</summary>
		internal static DiscoveredMachine MachineFromName(string name)
		{
			Start();
			if (name == null)
				return null;
			lock (m_machines)
			{
				return (DiscoveredMachine)m_machines[name.Trim().ToUpper(CultureInfo.InvariantCulture)];
			}
		}

		internal static DiscoveredMachine[] GetMachinesSnapshot()
		{
			Start();
			lock (m_machines)
			{
				DiscoveredMachine[] machines = new DiscoveredMachine[m_machines.Count];
				m_machines.Values.CopyTo(machines, 0);
				return machines;
			}
		}

		private static void Listen()
		{
			UdpClient udp = null;
			try
			{
				// Shared with other listeners on this machine (the service and the configuration
				// program both track); broadcasts reach each of them.
				udp = new UdpClient();
				udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				udp.Client.Bind(new IPEndPoint(IPAddress.Any, Config.TtgTrackerPort));
				m_logger.Log("Listening for TiVos on UDP port {0}.", Config.TtgTrackerPort);
			}
			catch (Exception e)
			{
				m_logger.Log(LogType.Error, "Cannot listen for TiVos on UDP port {0}: {1}", Config.TtgTrackerPort, e.Message);
				return;
			}

			while (true)
			{
				try
				{
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					byte[] data = udp.Receive(ref from);
					Record(Encoding.ASCII.GetString(data), from.Address);
				}
				catch (Exception e)
				{
					m_logger.Log(LogType.Warning, "Bad TiVo announcement: {0}", e.Message);
				}
			}
		}

		/// <summary>
		/// Records the sender of a beacon that names a machine and offers the TiVo To Go server,
		/// e.g. "services=TiVoMediaServer:80/http".
		/// </summary>
		private static void Record(string beacon, IPAddress from)
		{
			string name = null;
			string port = null;
			foreach (string line in beacon.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq < 0)
					continue;
				string key = line.Substring(0, eq).Trim().ToLower(CultureInfo.InvariantCulture);
				string value = line.Substring(eq + 1).Trim();
				if (key == "machine")
				{
					name = value;
				}
				else if (key == "services")
				{
					foreach (string service in value.Split(','))
					{
						string[] parts = service.Trim().Split(':', '/');
						if (parts.Length > 1 && parts[0] == MediaServer)
							port = parts[1];
					}
				}
			}

			if (Utils.IsNullOrEmpty(name) || port == null)
				return;

			string ip = from.ToString();
			if (port != "80")
				ip += ":" + port;

			string nameKey = name.ToUpper(CultureInfo.InvariantCulture);
			lock (m_machines)
			{
				DiscoveredMachine known = (DiscoveredMachine)m_machines[nameKey];
				if (known != null && known.IP == ip)
					return;
				m_machines[nameKey] = new DiscoveredMachine(name, ip);
			}
			m_logger.Log("Found the TiVo {0} at {1}.", name, ip);
		}
	}
}

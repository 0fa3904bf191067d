// Stand-in for the TiVo DVR: its TiVo Connect discovery beacon. A TiVo broadcasts it over UDP to
// port 2190 of its network; this stand-in sends it only to 127.0.0.1 (the port given on the command
// line), at once and then every few seconds. One datagram, ASCII, "key=value" lines ending in "\n":
//   tivoconnect=1
//   swversion=9.3.2-01-2-649
//   method=broadcast
//   identity=<15-character TSN>
//   machine=<name>
//   platform=tcd/Series3
//   services=TiVoMediaServer:<web port>/http
// The sender's address is the TiVo's address; services names the port of its web server.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TiVoStandIn
{
	class Beacon
	{
		byte[] m_packet;
		IPEndPoint m_target;
		int m_interval;

		internal Beacon(string machine, int webPort, int port, int intervalSeconds)
		{
			string text =
				"tivoconnect=1\n" +
				"swversion=9.3.2-01-2-649\n" +
				"method=broadcast\n" +
				"identity=" + Identity(machine) + "\n" +
				"machine=" + machine + "\n" +
				"platform=tcd/Series3\n" +
				"services=TiVoMediaServer:" + webPort + "/http\n";
			m_packet = Encoding.ASCII.GetBytes(text);
			m_target = new IPEndPoint(IPAddress.Loopback, port);
			m_interval = Math.Max(1, intervalSeconds);
			Thread t = new Thread(Send);
			t.IsBackground = true;
			t.Start();
		}

		void Send()
		{
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
				while (true) {
					try {
						udp.Send(m_packet, m_packet.Length, m_target);
					} catch (SocketException e) {
						// Nobody listening yet (ICMP port unreachable): try again next time.
						Program.Log("[beacon] {0}", e.Message);
					}
					Thread.Sleep(TimeSpan.FromSeconds(m_interval));
				}
			}
		}

		// A TiVo service number (TSN) of 15 hex digits, the same for the same machine name.
		static string Identity(string machine)
		{
			uint h = 2166136261;
			foreach (char c in machine) {
				h = (h ^ c) * 16777619;
			}
			return "649" + h.ToString("X8") + "0000";
		}
	}
}

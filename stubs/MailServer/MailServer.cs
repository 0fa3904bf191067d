// Stand-in for the mail server (SMTP) that the service's notifications are sent through. It serves
// on 127.0.0.1 and keeps every mail it receives as a file, mail-<n>.eml, in a folder.
//   mono MailServer.exe --port <port> --dir <folder>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class MailServer
{
	static string m_dir;
	static int m_count;

	static void Main(string[] args)
	{
		int port = 25;
		m_dir = ".";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--dir") m_dir = args[i + 1];
		}
		Directory.CreateDirectory(m_dir);
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("ready");
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(delegate() { Serve(client); }).Start();
		}
	}

	static void Serve(TcpClient client)
	{
		using (client)
		{
			NetworkStream stream = client.GetStream();
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
			writer.NewLine = "\r\n";
			writer.AutoFlush = true;
			writer.WriteLine("220 localhost stand-in mail server");
			StringBuilder mail = new StringBuilder();
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string verb = line.Split(' ')[0].ToUpperInvariant();
				// An SMTP server answers DATA sent before any RCPT with 503; this stub accepts
				// DATA at any point. It saves the MAIL and RCPT lines that came before DATA at the
				// top of the mail file.
				if (verb == "DATA")
				{
					writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
					while ((line = reader.ReadLine()) != null && line != ".")
						mail.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
					string file = Path.Combine(m_dir, "mail-" + Interlocked.Increment(ref m_count) + ".eml");
					File.WriteAllText(file, mail.ToString());
					mail.Length = 0;
					writer.WriteLine("250 OK: queued");
				}
				else if (verb == "MAIL" || verb == "RCPT")
				{
					mail.AppendLine(line);
					writer.WriteLine("250 OK");
				}
				else if (verb == "QUIT")
				{
					writer.WriteLine("221 Bye");
					return;
				}
				else if (verb == "HELO" || verb == "EHLO" || verb == "RSET" || verb == "NOOP")
				{
					writer.WriteLine("250 localhost");
				}
				else
				{
					writer.WriteLine("502 Command not implemented");
				}
			}
		}
	}
}

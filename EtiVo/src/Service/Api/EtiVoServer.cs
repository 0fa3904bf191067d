using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml;

using EtiVo.Lib;

namespace EtiVo.Service.Api
{
	/// <summary>
	/// Client of the service's TCP protocol: one connection per instance, one command a line, each
	/// reply read up to its NUL char and parsed into a Result (null when the reply holds none).
	/// </summary>
	public class EtiVoServer : IDisposable
	{
		private TcpClient m_client;
		private NetworkStream m_stream;
		private SafeTextReader m_reader;
		private int m_timeout;

		private EtiVoServer(TcpClient client, int timeout)
		{
			m_client = client;
			m_timeout = timeout;
			m_stream = client.GetStream();
			m_reader = new SafeTextReader(m_stream);
		}

		/// <summary>
		/// Connects, switches the prompt off and logs in when a password is given. Returns null when
		/// the service can't be reached; throws EtiVoException when it refuses the password.
		/// </summary>
		public static EtiVoServer CreateEtiVoServer(string host, int port, int timeout, string password)
		{
			TcpClient client;
			try
			{
				client = new TcpClient(host, port);
			}
			catch (SocketException)
			{
				return null;
			}
			client.SendTimeout = timeout;
			client.ReceiveTimeout = timeout;
			EtiVoServer server = new EtiVoServer(client, timeout);
			try
			{
				server.ReadReply('\n');	// the banner
				server.Execute(Commands.Prompt);
				if (password != null && password.Length > 0)
				{
					CodeResult result = server.Execute(Commands.Password + " " + password) as CodeResult;
					if (result != null && result.ResultNumber == (int)ReturnCode.IncorrectPassword)
						throw new EtiVoException("The password was refused by the EtiVo service.");
				}
			}
			catch
			{
				server.Close();
				throw;
			}
			return server;
		}

		/// <summary>A query-string pair; the pairs are joined by concatenation.</summary>
		public static string UrlPair(string key, string value)
		{
			return key + "=" + Utils.UrlEncode(value) + "&";
		}

		public Result GetStatus()							{ return Execute(Commands.Status); }
		public QueueListResult GetQueueList()				{ return (QueueListResult)Execute(Commands.ListQueue); }
		public QueueListResult GetCompletedList()			{ return (QueueListResult)Execute(Commands.ListComplete); }
		public Result GetFinishedList()						{ return Execute(Commands.ListReady); }
		public Result GetVideoSourceList()					{ return Execute(Commands.ListVideoSources); }
		public Result GetEncoderSettingList()				{ return Execute(Commands.EncoderSettingList); }
		public Result Enqueue(string showName)				{ return Execute(Commands.Enqueue + " " + showName); }
		public Result Abort(string showName)				{ return Execute(Commands.Abort + " " + showName); }
		public Result ClearFailed()							{ return Execute(Commands.ClearFailed); }
		public Result RunEncoder()							{ return Execute(Commands.EncoderCommand + " " + Commands.EncoderStart); }
		public Result AbortEncoder()						{ return Execute(Commands.EncoderCommand + " " + Commands.EncoderAbort); }
		public Result GetEncoderStatus()					{ return Execute(Commands.EncoderCommand + " " + Commands.EncoderStatus); }
		public Result GetEncoderAvailability()				{ return Execute(Commands.EncoderCommand + " " + Commands.EncoderAvail); }

		public Result SetEncoderDetail(string name, string value)
		{
			return Execute(Commands.EncoderCommand + " " + name + " " + value);
		}

		public Result GetNotQueuedList(string sourceName)
		{
			return Execute(Commands.UList + " " + UrlPair(Commands.Source, sourceName));
		}

		public Result UEnqueue(string showName, string wmeFile, string sourceName)
		{
			return Execute(Commands.UEnqueue + " " + UrlPair(Commands.ShowName, showName)
				+ UrlPair(Commands.WmeFile, wmeFile) + UrlPair(Commands.Source, sourceName));
		}

		public Result RegenerateMetaData(string showName, string fileName)
		{
			return Execute(Commands.URegenerateMetaData + " " + UrlPair(Commands.ShowName, showName)
				+ UrlPair(Commands.FileName, fileName));
		}

		/// <summary>
		/// Sends one command line and parses its reply. One command at a time: the control
		/// program's windows share a connection between their worker and their buttons.
		/// </summary>
		private Result Execute(string command)
		{
			byte[] line = Encoding.UTF8.GetBytes(command + "\r\n");
			string reply;
			lock (this)
			{
				m_stream.Write(line, 0, line.Length);
				reply = ReadReply('\0');
			}
			// A fragment reader takes a leading prompt, data followed by a <Result> and empty replies.
			XmlTextReader reader = new XmlTextReader(reply, XmlNodeType.Element, null);
			return Result.CreateResult(reader);
		}

		/// <summary>Reads UTF-8 text up to the given end char, waiting at most the timeout for each byte.</summary>
		private string ReadReply(char end)
		{
			MemoryStream bytes = new MemoryStream();
			char[] c = new char[1];
			while (true)
			{
				if (!m_stream.DataAvailable)
				{
					if (!m_client.Client.Poll(m_timeout * 1000, SelectMode.SelectRead))
						throw new EtiVoException("Timeout waiting for the EtiVo service.");
					if (!m_stream.DataAvailable)
						throw new EtiVoException("The EtiVo service closed the connection.");
				}
				m_reader.Read(c, 0, 1);
				if (c[0] == end)
					return Encoding.UTF8.GetString(bytes.ToArray());
				bytes.WriteByte((byte)c[0]);
			}
		}

		private void Close()
		{
			m_reader.Dispose();
			m_client.Close();
		}

		public void Dispose()
		{
			try
			{
				Execute(Commands.Quit);
			}
			catch (Exception)
			{
				// the session may be gone already
			}
			Close();
		}
	}
}

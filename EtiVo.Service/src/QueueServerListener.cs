namespace EtiVo.Service
{
	using System;
	using System.Threading;
	using System.Net.Sockets;

	/// <summary>
	/// This class is in charge of listening operations. It initializes
	/// the TCP port and accepts connections.
	/// </summary>
	internal class QueueServerListener
	{
		private Thread m_listenThread;

		// hacked to make use of service properties
		private EtiVoServiceSurrogate m_service;

		// each session is then enlisted on td hashTable
		private SessionCollection m_sessionCollection = new SessionCollection();

		private DateTime m_availableForEncoding = DateTime.MinValue;
		private Logger Logger = new Logger(LogMod.Session);

        internal QueueServerListener(EtiVoServiceSurrogate service)
		{
			m_service = service;
		}

		private void SignalEvent(IAsyncResult result)
		{
			ManualResetEvent e = (ManualResetEvent) result.AsyncState;
			e.Set();
		}

		/// <summary>
		/// method run by the listening thread... waits for a new client connection to start
		/// a session.
		/// </summary>
		private void ThreadStartListening()
		{

			Socket sck = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				try
				{
					sck.Bind(Utils.GetListenEndPoint());
					// A backlog of 10 pending connections is allowed.
					sck.Listen(10);
				}
				catch(SocketException sex)
				{
					// 10048 is the Winsock code for an address already in use, and it is reported
					// as a port conflict with advice for the user.
					if (sex.ErrorCode == 10048)
						throw new EtiVoException("Could not initialize EtiVos comminication layer. " +
							"The port seems to be in use.",
							"Make sure the port you choose for EtiVo in your configuration is not used by any other process.",
							sex);
					throw new EtiVoException("Could not initialize EtiVo's communication layer.", sex);
				}

				ManualResetEvent listenKeepAlive = new ManualResetEvent(false);
				
				// Index 0 is signalled when an accept completes and index 1 when the service
				// quits, and this order is what the WaitAny checks rely on.
				WaitHandle[] handleArray = {listenKeepAlive, EtiVoServiceSurrogate.QuitEvent};

				#region acceptLoop

				while (true)
				{
					try
					{
						// Accepting asynchronously lets the loop also wake on the quit event
						// instead of blocking on the socket.
						IAsyncResult result = sck.BeginAccept(new AsyncCallback(SignalEvent), listenKeepAlive);

						int index = WaitHandle.WaitAny(handleArray);
						// 0 == TC_ListenEvent
						if (index == 0) 
							listenKeepAlive.Reset();
						else if (index == 1)
							break;

						Socket acceptedSocket = sck.EndAccept(result);

						if (acceptedSocket != null)
						{
							// on future version, a thread handle this client			
							Session session = new Session(acceptedSocket, this);
							SessionCollection.Add(session);
							session.Start();
						}
					}
					catch(Exception ex)
					{
						// Errors from a single accept are logged and the loop continues, so one
						// bad client does not stop the listener.
						Logger.Log(LogType.Error, "Could not accept connection. Exception was {0}", ex.ToString());
					}
				}
				#endregion

			}
			catch(Exception ex)
			{
				EtiVoServiceSurrogate.SetStartupFailure(ex);
			}
			finally
			{
				// Every session is killed however the loop ends, including on a bind failure.
				SessionCollection.KillSessions();
			}

		}

		/// <summary>
		/// Force abort quit conditions... used by the CCDX...
		/// </summary>
		internal void ForceAbort()
		{
			m_listenThread.Abort();
		}

		internal void Start()
		{
			if (!Config.EncoderBridgeMode)
			{
				Config.CopyTransformationFiles();
			}

			// start listening thread
			Thread thread = new Thread(new ThreadStart(ThreadStartListening));
			// ForceAbort relies on this field, so it must be set before the thread starts and
			// Start must run before ForceAbort.
			m_listenThread = thread; // necessary for abort to work.
			thread.Start();
		}

		internal QueueManager QueueManager
		{
			get
			{ return m_service.QueueManager;}
		}


		internal SessionCollection SessionCollection
		{
			get { return m_sessionCollection;}
		}

		#region AvailableForEncoding
		internal DateTime AvailableForEncoding
		{
			get
			{
				return m_availableForEncoding;
			}
			set
			{
				m_availableForEncoding = value;
			}
		}
		#endregion

	}
}

/*
 * Serves one client connection using a line-based text protocol. Each line is a command word
 * followed by arguments, and every reply ends with a NUL character so the client can find where it
 * stops. Start runs ThreadStartWorking on a background thread; that method greets the client,
 * reads lines, and passes each one to ProcessCommand. ProcessCommand first tries the general
 * commands (prompt, password, status, encoder control). It falls through to the full command set
 * only outside encoder bridge mode and once the queue manager is ready. Handlers write XML or text
 * straight to the shared m_textWriter, and the loop adds an error line derived from the returned
 * ReturnCode.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using System.Xml;
using EtiVo.Lib;
using EtiVo.Service;
using EtiVo.Service.Addin;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;

namespace EtiVo.Service
{
	/// <summary>
	/// Handles connections to the EtiVo server.
	/// </summary>
	class Session
	{
		/// <summary>
		/// Shared by all sessions and incremented atomically, so sessions built concurrently still
		/// get distinct ids: the first construction gets 1, the next 2, and so on.
		/// </summary>
		static int m_lastId = 0;
		/// <summary>
		/// Only assigns the id; the internal constructor chains here so every session is numbered.
		/// </summary>
		Session() 
		{
			m_id = Interlocked.Increment(ref m_lastId);
		}
		/// <summary>
		/// Stores the accepted socket and the listener whose QueueManager serves the queue
		/// commands; no I/O happens until Start runs the thread body.
		/// </summary>
		internal Session(Socket socket, QueueServerListener listener) : this()
		{
			m_socket = socket;
			m_listener = listener;
		}
		Logger Logger { get { return m_logger; } }

		int Id { get { return m_id; } }

		/// <summary>
		/// Thread body that owns the socket for the whole session; the finally block closes every
		/// stream however the loop ends.
		/// </summary>
		void ThreadStartWorking()
		{
			Logger.VLog("Session {0} created.", Id);
			try
			{
				// The stream is told it owns the socket, so closing the stream also closes the
				// socket.
				m_stream = new NetworkStream(m_socket, true);
				m_textReader = new StreamReader(m_stream);
				m_textWriter = new StreamWriter(m_stream);

				// get the version of this executable
				Assembly thisAssembly = Assembly.GetExecutingAssembly();
				Version version = thisAssembly.GetName().Version;

				// greet user
				string welcomeText = string.Format(
					CultureInfo.InvariantCulture, "Welcome to EtiVo! (ver. {0})", version.ToString()
					);
				// Bridge mode is announced because in that mode only the general commands are
				// served.
				if (Config.EncoderBridgeMode)
					welcomeText += " Running in Encoder Bridge Mode.";
				m_textWriter.WriteLine(welcomeText);
				ReturnCode ret = ReturnCode.CommandOkay;
				// An empty configured password skips authentication; otherwise every general
				// command except PROMPT and PASSWORD returns IncorrectPassword until a correct
				// PASSWORD arrives.
				passwordPassed = Config.Password == string.Empty;

				// One iteration per request line; the loop ends on QUIT or when the client
				// disconnects.
				while (ret != ReturnCode.QuitSession)
				{
					// After PROMPT with no argument the prompt is empty, so nothing is printed
					// before each read.
					if (m_prompt != string.Empty)
					{
						m_textWriter.Write(m_prompt);
						m_textWriter.Flush();
					}

					// ReadLine returns null once the client has closed its side of the connection.
					string command = m_textReader.ReadLine();
					string loggedCommand = command;
					// Masks the argument so the password never reaches the log; the test ignores
					// case and leading whitespace, matching the Trim and ToUpper in
					// ProcessCommand.
					if (command != null && command.TrimStart().ToUpper().StartsWith("PASSWORD"))
						loggedCommand = "PASSWORD *****";
					Logger.Log(LogType.Details, "Session {0} got request: {1}", Id, loggedCommand);
					if (command != null)
					{
						ret = ProcessCommand(command);
						// Codes with no message text, such as DataFollows after a handler's XML,
						// give an empty string, so nothing extra is printed.
						string error = Utils.GetErrorFromEnum(ret);
						if (error.Length > 0)
						{
							m_textWriter.WriteLine(Utils.GetErrorFromEnum(ret));
						}

						// finished
						m_textWriter.Write((char)0);
						m_textWriter.Flush();
					}
					else
					{
						// A null line means end of stream and is treated like QUIT.
						ret = ReturnCode.QuitSession;
					}
				}
			}
			catch(Exception e)
			{
				// Any exception ends the session, for example an I/O error on a dropped connection
				// or an abort from ForceAbort, and it is logged with the session id.
				Logger.Log(LogType.Essential, "Session {2} caused exception {0}. Message is: {1}", e.ToString(), e.Message, Id);
			}
			finally
			{
				try
				{
					// Each close is guarded because a failure during setup can leave the later
					// fields null.
					if (m_textReader != null)
						m_textReader.Close();
					if (m_textWriter != null)
						m_textWriter.Close();
					if (m_stream != null)
						m_stream.Close();
				}
				catch
				{
					// we are shutting down, so trap any exceptions
				}

				Logger.VLog("Session {0} closing down.", Id);
			}
		}

		/// <summary>
		/// Set once per connection; after one successful PASSWORD the rest of the session stays
		/// authorized.
		/// </summary>
		bool passwordPassed = false;

		/// <summary>
		/// Returns UnknownCommand for verbs it does not handle so ProcessCommand can try the full
		/// set. While unauthenticated, every verb except PROMPT yields IncorrectPassword instead,
		/// which also blocks that fallthrough.
		/// </summary>
		ReturnCode ProcessGeneralCommands(string cmd, string args)
		{
			ReturnCode ret = ReturnCode.UnknownCommand;

			// PROMPT is accepted before authentication.
			if (cmd == "PROMPT")
			{
				ret = ProcessPrompt(args);
			}
			else
			{
				// handle "Encoder only" commands
				if (!passwordPassed)
				{
					// The default for any command while locked, unknown verbs included.
					ret = ReturnCode.IncorrectPassword;
					if (cmd == "PASSWORD")
					{
						// Exact, case-sensitive comparison with everything after the first space
						// of the line.
						if (args == Config.Password)
						{
							passwordPassed = true;
							ret = ReturnCode.CommandOkay;
						}
						else
						{
							// delay a bit if wrong
							// the purpose is to make the password harder 
							// to crack through brute-force
							Thread.Sleep(2000);
						}
					}
				}
				else if (cmd == "STAT")
				{
					// STAT writes its XML directly; the bool result of ProcessStatus is not used.
					ProcessStatus();
					ret = ReturnCode.DataFollows;
				}
                else if (cmd == "NOOP")
                {
                    ret = ReturnCode.CommandOkay;
                }
				else if (cmd == "RESTART")
				{
					ret = ProcessRestart();
				}
				else if (cmd == "QUIT")
				{
					ret = ReturnCode.QuitSession;
				}
				else if (cmd == "ENCODER")
				{
					// ENCODER subcommands configure and drive this session's own encoder instance.
					ret = ProcessEncoder(args);
                }
			}
			return ret;
		}

		/// <summary>
		/// Reached only after the general set returned UnknownCommand, outside bridge mode, with
		/// the queue ready. Unrecognized verbs still return UnknownCommand.
		/// </summary>
		ReturnCode ProcessFullEtiVoCommands(string cmd, string args)
		{
			ReturnCode ret = ReturnCode.UnknownCommand;
			if (cmd == "LIST")
			{
				ret = ProcessList(args);
			}
			else if (cmd == "ULIST")
			{
				ret = ProcessUList(args);
			}
			else if (cmd == "ENQ")
			{
				ret = ProcessEnqueue(args);
			}
			else if (cmd == "LQ")
			{
				// The ReturnCode of ProcessListQueue is discarded and DataFollows is returned
				// instead.
				ProcessListQueue(args);
				ret = ReturnCode.DataFollows;
			}
			else if (cmd == "LC")
			{
				// LC lists finished items. The array is sized to all processing items, and unused
				// trailing slots stay null; WriteQueueItemList skips nulls when counting and
				// writing.
				QueueItem[] items = Listener.QueueManager.GetProcessingItems();
				QueueItem[] finishedItems = new QueueItem[items.Length];
				int count = 0;
				// only include failed and success
				foreach (QueueItem item in items)
				{
					if (item.Status == Status.Failed || item.Status == Status.Success)
					{
						finishedItems[count] = item;
						count++;
					}
				}
				// do not use filtering
				ProcessQueueItems(finishedItems, "");
				ret = ReturnCode.DataFollows;
			}
			else if (cmd == "LR")
			{
				// LR lists the ready queue, filtered by a case-insensitive substring of each
				// item's signature taken from args.
				ProcessSingleQueueList(QueueManager.QueueID.Ready, args);
				ret = ReturnCode.DataFollows;
			}
			else if (cmd == "RESAUTOTIVO")
			{
				m_listener.QueueManager.ResetListReloadTimer();
				ret = ReturnCode.CommandOkay;
			}
			else if (cmd == "AUTOTIVO")
			{
				ret = ProcessAutoTivo(args);
			}
			else if (cmd == "PRI")
			{
				ret = ProcessPriority(args);
			}
			else if (cmd == "CN")
			{
				ret = ProcessCreateNotification();
			}
			else if (cmd == "SN")
			{
				ret = ProcessSetNotification(args);
			}
			else if (cmd == "LN")
			{
				ret = ProcessListNotifications();
			}
			else if (cmd == "DN")
			{
				ret = ProcessDeleteNotification(args);
			}
			else if (cmd == "ULR")
			{
				ret = ProcessUListQueue(QueueManager.QueueID.Ready, args);
			}
			else if (cmd == "CAT")
			{
				ret = ProcessCreateAutoTiVoEntry();
			}
			else if (cmd == "SAT")
			{
				ret = ProcessSetAutoTiVoEntry(args);
			}
			else if (cmd == "LAT")
			{
				ret = ProcessListAutoTiVo(args);
			}
			else if (cmd == "DAT")
			{
				ret = ProcessDeleteAutoTiVoEntry(args);
			}
			else if (cmd == "SETAUTOTIVO")
			{
				ret = ProcessSetAutoTiVo(args);
			}
			else if (cmd == "SHUTDOWN")
			{
				// SHUTDOWN works only when not running as a service. It signals the surrogate's
				// quit event and returns DataFollows, and the session keeps reading until the
				// process ends or the client quits.
				if (!EtiVoServiceSurrogate.RunningAsService)
				{
					EtiVoServiceSurrogate.SignalQuitEvent();
					return ReturnCode.DataFollows;
				}
				ret = ReturnCode.NotRunningAsService;
			}
			else if (cmd == "DEL")
			{
				ret = ProcessDeleteCommand(args);
			}
			else if (cmd == "LT")
			{
				ret = ProcessListTitles(args);
			}
			else if (cmd == "LE")
			{
				ret = ProcessEncoderSettingList();
			}
			else if (cmd == "UENQ")
			{
				ret = ProcessUEnqueue(args);
			}
			else if (cmd == "LVS")
			{
				ret = ProcessListVideoSources();
			}
			else if (cmd == "BAN")
			{
				ret = ProcessBan(args);
			}
			else if (cmd == "CLEARFAILED")
			{
				ret = ProcessClearFailed();
			}
			else if (cmd == "ABORT")
				ret = ProcessAbort(args);
			else if (cmd == "REGENMETADATA")
				ret = ProcessURegenerateMetaData(args);
			return ret;
		}

		
		/// <summary>
		/// Splits at the first space and upper-cases only the verb, so "list Foo Bar" gives cmd
		/// "LIST" and args "Foo Bar" with their case kept.
		/// </summary>
		ReturnCode ProcessCommand(string commandLine)
		{
			ReturnCode ret = ReturnCode.UnknownCommand;
			commandLine = commandLine.Trim();

			// A blank line returns DataFollows, which prints no error text, so the client receives
			// only the terminator.
			if (commandLine.Length == 0)
			{
				ret = ReturnCode.DataFollows;
			}
			else
			{
				int index = commandLine.IndexOf(" ");
				string cmd = commandLine;
				string args = string.Empty;

				if (index > -1)
				{
					cmd = commandLine.Substring(0, index);
					args = commandLine.Substring(index + 1);
				}
				cmd = cmd.ToUpper();

				ret = ProcessGeneralCommands(cmd, args);
				// In bridge mode, or while the queue is still initializing, full commands end as
				// UnknownCommand.
				if (ret == ReturnCode.UnknownCommand && !Config.EncoderBridgeMode)
				{
					if (Listener.QueueManager.IsReady)
					{
						ret = ProcessFullEtiVoCommands(cmd, args);
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Wraps the session writer rather than a new stream, and the writer is never closed, so
		/// the connection stays open. Callers write one top-level element and then a newline to
		/// finish the reply.
		/// </summary>
		private XmlTextWriter CreateXmlWriter()
		{
			XmlTextWriter writer = new XmlTextWriter(m_textWriter);
			writer.Formatting = Formatting.Indented;
			return writer;
		}

		/// <summary>
		/// Creates an empty notification and replies with its id, which the client then passes to
		/// SN to fill in fields.
		/// </summary>
		private ReturnCode ProcessCreateNotification()
		{
			NotificationItem item = Listener.QueueManager.NotificationQueue.CreateNewNotification();
			XmlTextWriter writer = CreateXmlWriter();
			writer.WriteElementString("NotificationCreated", item.Id);
			m_textWriter.WriteLine("");
			return ReturnCode.DataFollows;
		}

		/// <summary>
		/// The list's XML text is sent verbatim without passing through an XmlWriter.
		/// </summary>
		private ReturnCode ProcessListAutoTiVo(string args)
		{
			string xml = Listener.QueueManager.AutoTiVoList.Xml;
			m_textWriter.WriteLine(xml);
			return ReturnCode.DataFollows;
		}

		/// <summary>
		/// Starts EtiVoSrv.exe from the server directory with -restart in a hidden window and
		/// returns at once without waiting for it.
		/// </summary>
		private ReturnCode ProcessRestart()
		{
			if (!EtiVoServiceSurrogate.RunningAsService)
				return ReturnCode.NotRunningAsService;
			ProcessStartInfo info = new ProcessStartInfo();
			info.FileName = Path.Combine(Config.EtiVoServerDirectory, "EtiVoSrv.exe");
			info.Arguments = "-restart";
			info.WindowStyle = ProcessWindowStyle.Hidden;

			Process process = new Process();
			process.StartInfo = info;
			process.Start();
			return ReturnCode.CommandOkay;
		}

		/// <summary>
		/// SAT takes a query string such as "ID=3&amp;ACTIVE=True&amp;MOVETO=0". ID is required and
		/// must exist; every other key is optional, and only keys that are present change the
		/// entry.
		/// </summary>
		private ReturnCode ProcessSetAutoTiVoEntry(string args)
		{
			ReturnCode ret = ReturnCode.CommandOkay;
			NameValueCollection coll = GetQueryString(args);
			string id, value;
			id = coll["ID"];
			if (id == null)
				return ReturnCode.CustomFormattingError;

			if (!Listener.QueueManager.AutoTiVoList.Contains(id))
				return ReturnCode.ItemNotFound;

			AutoTiVoItem item = Listener.QueueManager.AutoTiVoList[id];

			// A bad date in a filter key surfaces as FormatException; filter keys applied before
			// the failing one keep their new values.
			try
			{
				SetFilterFromCollection(coll, item.ShowFilter);
			}
			catch (FormatException)
			{
				return ReturnCode.CustomFormattingError;
			}
			value = coll["ACTIVE"];
			// Only the exact text "True" activates; "true" or "1" deactivate.
			if (value != null)
				item.Active = (value == bool.TrueString);
			value = coll["WMEFILE"];
			if (value != null)
				item.WmeFileToUse = Config.EncoderSettingCollection[value];
			value = coll["MOVETO"];
			if (value != null)
			{
				// A non-integer or out-of-range MOVETO sets the error code, but the changes
				// already applied stay and the item is still marked dirty.
				try
				{
					int placeInQueue = int.Parse(value);
					Listener.QueueManager.AutoTiVoList.MoveItem(item, placeInQueue);
				}
				catch (IndexOutOfRangeException)
				{
					ret = ReturnCode.CustomFormattingError;
				}
				catch (FormatException)
				{
					ret = ReturnCode.CustomFormattingError;
				}
			}
			// Marks the entry changed so the edits persist; this runs even when MOVETO failed.
			item.SetDirty();
			return ret;
		}

		/// <summary>
		/// Applies only the keys present. An empty date value opens that side of a range: an empty
		/// start becomes DateTime.MinValue and an empty end DateTime.MaxValue. Non-empty dates are
		/// parsed with the invariant culture and throw FormatException if unreadable.
		/// </summary>
		private void SetFilterFromCollection(NameValueCollection coll, ShowFilter filter)
		{
			string val;

			val = coll["AIRSTART"];
			if (val != null)
			{
				if (val.Length == 0)
					filter.AirRange.Start = DateTime.MinValue;
				else
					filter.AirRange.Start = DateTime.Parse(val, CultureInfo.InvariantCulture);
			}

			val = coll["AIREND"];
			if (val != null)
			{
				if (val.Length == 0)
					filter.AirRange.End = DateTime.MaxValue;
				else
					filter.AirRange.End = DateTime.Parse(val, CultureInfo.InvariantCulture);
			}

			val = coll["COMPLETESTART"];
			if (val != null)
			{
				if (val.Length == 0)
					filter.CompleteRange.Start = DateTime.MinValue;
				else
					filter.CompleteRange.Start = DateTime.Parse(val, CultureInfo.InvariantCulture);
			}
			val = coll["COMPLETEEND"];
			if (val != null)
			{
				if (val.Length == 0)
					filter.CompleteRange.End = DateTime.MaxValue;
				else
					filter.CompleteRange.End = DateTime.Parse(val, CultureInfo.InvariantCulture);
			}
			// Text fields are copied as given, already URL-decoded by GetQueryString; an empty
			// value stores an empty string.
			val = coll["TITLE"];
			if (val != null)
				filter.Title = val;

			val = coll["EPISODENAME"];
			if (val != null)
				filter.Episode = val;

			val = coll["CHANNEL"];
			if (val != null)
				filter.Channel = val;

			val = coll["SOURCENAME"];
			if (val != null)
				filter.SourceName = val;

			// INCLUDE sets FilterIn true only for the exact text "True"; any other value sets it
			// false.
			val = coll["INCLUDE"];
			if (val != null)
				filter.FilterIn = (val == bool.TrueString);
		}

		/// <summary>
		/// With no arguments it reports both flags as XML. With arguments it updates only
		/// QUEUEALLBYDEFAULT and AUTOTIVO, each true only for "True".
		/// </summary>
		private ReturnCode ProcessSetAutoTiVo(string args)
		{
			ReturnCode ret = ReturnCode.DataFollows;

			AutoTiVoList list = Listener.QueueManager.AutoTiVoList;
			if (args.Length == 0)
			{
				// display whether it's on or not
				XmlTextWriter writer = CreateXmlWriter();
				writer.WriteStartElement("AutoTiVoInfo");
				writer.WriteElementString("QueueAllByDefaults", list.AllByDefault.ToString());
				writer.WriteElementString("AutoTivo", Config.AutoTivo.ToString());
				writer.WriteEndElement();
				m_textWriter.WriteLine("");
			}
			else
			{
				NameValueCollection coll = GetQueryString(args);
				string val;
				val = coll["QUEUEALLBYDEFAULT"];
				if (val != null)
					list.AllByDefault = (val == bool.TrueString);
				val = coll["AUTOTIVO"];
				if (val != null)
					Config.AutoTivo = (val == bool.TrueString);

				// Marks the list dirty even when no recognized key was given.
				list.SetDirty();
				ret = ReturnCode.CommandOkay;
			}
			return ret;
		}

		/// <summary>
		/// The whole argument string is the entry key exactly as sent.
		/// </summary>
		private ReturnCode ProcessDeleteAutoTiVoEntry(string args)
		{
			ReturnCode ret = ReturnCode.CommandOkay;

			if (Listener.QueueManager.AutoTiVoList.Contains(args))
				Listener.QueueManager.AutoTiVoList.RemoveItem(args);
			else
				ret = ReturnCode.ItemNotFound;
			return ret;
		}

		/// <summary>
		/// Adds a new entry with default settings and returns its key for later SAT or DAT calls.
		/// </summary>
		private ReturnCode ProcessCreateAutoTiVoEntry()
		{
			AutoTiVoItem item = Listener.QueueManager.AutoTiVoList.AddItem();
			XmlTextWriter writer = CreateXmlWriter();

			writer.WriteElementString("AutoTiVoEntryCreated", item.Key);
			m_textWriter.WriteLine("");

			return ReturnCode.DataFollows;
		}

		private ReturnCode ProcessDeleteNotification(string args)
		{
			string id = args;
			NotificationItem item = Listener.QueueManager.NotificationQueue.FindNotification(id);
			if (item == null)
			{
				return ReturnCode.ItemNotFound;
			}
			Listener.QueueManager.NotificationQueue.Remove(item);
			return ReturnCode.CommandOkay;
		}

		/// <summary>
		/// BAN takes "PERM name" or "SPEC name". The split keeps at most two parts, so the name may
		/// contain spaces, and the mode word is case-insensitive.
		/// </summary>
		private ReturnCode ProcessBan(string arg)
		{
			string[] args = arg.Split(new char[] { ' ' }, 2);

			if (args.Length != 2)
			{
				return ReturnCode.CustomFormattingError;
			}
			args[0] = args[0].ToUpper();

			DeleteMethod method;
			if (args[0] == "PERM")
				method = DeleteMethod.Permanent;
			else if (args[0] == "SPEC")
				method = DeleteMethod.Specific;
			else
			{
				return ReturnCode.CustomFormattingError;
			}
			// Looks only in the first video source; an unknown name still returns CommandOkay
			// without banning anything.
			QueueItem item = Listener.QueueManager.GetUnencodedItem(args[1], Listener.QueueManager.VideoSourceCollection[0]);
			if (item != null)
			{
				// The ban is recorded before the item is removed from the system.
				Listener.QueueManager.BanItem(item, method);
				Listener.QueueManager.RemoveItemFromSystem(item);
			}
			return ReturnCode.CommandOkay;
		}

		private ReturnCode ProcessClearFailed()
		{
			Listener.QueueManager.ClearFailed();
			return ReturnCode.CommandOkay;
		}

		/// <summary>
		/// DEL takes a mode word and a name. Unlike BAN the mode is case-sensitive, so "PERM Show"
		/// works and "perm Show" is a formatting error. The result maps as true to CommandOkay,
		/// false to NothingDeleted, and ItemNotInQueueException to RemoveFromQueueFailed.
		/// </summary>
		private ReturnCode ProcessDeleteCommand(string args)
		{
			int index = args.IndexOf(" ");
			if (index == -1)
				return ReturnCode.CustomFormattingError;
			string method = args.Substring(0, index);
			args = args.Substring(index + 1);
			DeleteMethod meth;
			if (method == "PERM")
				meth = DeleteMethod.Permanent;
			else if (method == "SPEC")
				meth = DeleteMethod.Specific;
			else if (method == "REMOVE")
				meth = DeleteMethod.Remove;
			else
				return ReturnCode.CustomFormattingError;

			bool ret = false;
			try
			{
				ret = Listener.QueueManager.DeleteItem(args, meth);
			}
			catch (ItemNotInQueueException)
			{
				return ReturnCode.RemoveFromQueueFailed;
			}
			if (ret)
				return ReturnCode.CommandOkay;
			return ReturnCode.NothingDeleted;
		}

		private ReturnCode ProcessListNotifications()
		{
			string xml = Listener.QueueManager.NotificationQueue.GetNotificationXmlList();
			m_textWriter.WriteLine(xml);
			return ReturnCode.DataFollows;
		}

		/// <summary>
		/// The first word is the upper-cased subcommand and the rest, trimmed, is its value. For
		/// example "WORK some dir" gives cmd "WORK" and val "some dir", and "START" gives an empty
		/// val.
		/// </summary>
		private ReturnCode ProcessEncoder(string args)
		{
			int index = args.IndexOf(" ");
			if (index == -1)
				index = args.Length;
			string cmd = args.Substring(0, index).ToUpper();
			string val = args.Substring(cmd.Length).Trim();
			
			ReturnCode ret = ReturnCode.CommandOkay;
			if (cmd == "SRC")
			{
				// SRC, RESULT, WORK and TRANS only store settings on the session; they take effect
				// when START creates the encoder.
				m_encoderSource = val;
			}
			else if (cmd == "RESULT")
			{
				m_encoderResultPrefix = val;
			}
			else if (cmd == "WORK")
			{
				m_encoderWorkDir = val;
			}
			else if (cmd == "TRANS")
			{
				m_encoderTransformationFile = val;
			}
			else if (cmd == "START")
			{
				// One encoder per session. A second START returns EncoderAlreadyStarted even after
				// the first has finished, because m_encoder is never cleared here.
				if (m_encoder == null)
				{
					m_encoder = Utils.CreateEncoder();
					m_encoder.Configure(Config.EncoderClassParameters);
					m_encoder.EncoderFile = m_encoderTransformationFile;
					m_encoder.LocalResultPrefix = m_encoderResultPrefix;
					m_encoder.LocalTYFileName = m_encoderSource;
					m_encoder.WorkDir = m_encoderWorkDir;
					m_encoder.RunEncoder();
				}
				else
				{
					ret = ReturnCode.EncoderAlreadyStarted;
				}
			}
			else if (cmd == "AVAIL")
			{
				// With no value this is a query, and the encoder counts as available once the
				// current time is past Listener.AvailableForEncoding.
				if (val == string.Empty)
				{
					// query
					if (DateTime.Now > Listener.AvailableForEncoding)
						ret = ReturnCode.EncoderAvailable;
					else
						ret = ReturnCode.EncoderUnavailable;
				}
				else
				{
					val = val.ToUpper();
					ret = ReturnCode.CommandOkay;
					// ALWAYS stores DateTime.MinValue so queries always report available, and
					// NEVER stores DateTime.MaxValue so they never do. Any other value must parse
					// as an invariant-culture date.
					if (val == "ALWAYS")
						Listener.AvailableForEncoding = DateTime.MinValue;
					else if (val == "NEVER")
						Listener.AvailableForEncoding = DateTime.MaxValue;
					else
					{
						try
						{
							DateTime date = DateTime.Parse(val, CultureInfo.InvariantCulture);
							Listener.AvailableForEncoding = date;
						}
						catch (FormatException)
						{
							ret = ReturnCode.CustomFormattingError;
						}
					}
				}
			}
			else if (cmd == "STATUS")
			{
				// STATUS needs a started encoder. FailReason and OutputFileName are written only
				// when they have content.
				if (m_encoder == null)
				{
					ret = ReturnCode.EncoderNotStarted;
				}
				else
				{
					XmlWriter writer = CreateXmlWriter();
					writer.WriteStartElement("EncoderStatus");
					writer.WriteElementString("PercentComplete", m_encoder.PercentComplete.ToString(CultureInfo.InvariantCulture));
					writer.WriteElementString("Status", m_encoder.EncoderStatus.ToString(CultureInfo.InvariantCulture));
					if (m_encoder.FailureReason != string.Empty)
						writer.WriteElementString("FailReason", m_encoder.FailureReason);
					if (!Utils.IsNullOrEmpty(m_encoder.OutputFileName))
						writer.WriteElementString("OutputFileName", m_encoder.OutputFileName);
					writer.WriteEndElement();
					m_textWriter.WriteLine("");
					ret = ReturnCode.DataFollows;
				}
			}
			else if (cmd == "ABORT")
			{
				if (m_encoder == null)
				{
					ret = ReturnCode.EncoderNotStarted;
				}
				else
				{
					// Only encoders that implement IAbortable can be stopped, but CommandOkay is
					// returned either way.
					IAbortable abortable = m_encoder as IAbortable;
					if (abortable != null)
					{
						abortable.Abort();
					}
					ret = ReturnCode.CommandOkay;
				}
			}
			else
			{
				ret = ReturnCode.UnknownCommand;
			}
			return ret;
		}
		

		/// <summary>
		/// SN takes "id property value". The id is the first word and the property the second,
		/// case-insensitive; the value is the rest and may contain spaces. "SN 5 TITLE The News"
		/// sets the title to "The News", and "SN 5 ACTIVE" has an empty value and so deactivates.
		/// </summary>
		private ReturnCode ProcessSetNotification(string args)
		{
			int lastindex = 0;
			int index = args.IndexOf(" ");
			if (index == -1)
				return ReturnCode.CustomFormattingError;
			string id = args.Substring(lastindex, index - lastindex);
			lastindex = index + 1;
			index = args.IndexOf(" ", lastindex);
			if (index == -1)
				index = args.Length;
			string property = args.Substring(lastindex, index - lastindex).ToUpper();
			string value = string.Empty;
			if (index != args.Length)
				value = args.Substring(index + 1);
			NotificationItem item = Listener.QueueManager.NotificationQueue.FindNotification(id);
			if (item == null)
			{
				return ReturnCode.ItemNotFound;
			}

			if (property == "TITLE")
			{
				item.ShowName = value;
			}
			else if (property == "EPISODENAME")
			{
				item.Episode = value;
			}
			else if (property == "CHANNEL")
			{
				item.Channel = value;
			}
			else if (property == "ACTIVE")
			{
				item.Active = value == bool.TrueString;
			}
			else if (property == "OPTIONS")
			{
				// The value must match an enum name exactly; anything else, including an empty
				// value, falls back to Once.
				if (Enum.IsDefined(typeof(NotificationOptions), value))
					item.NotificationOptions = (NotificationOptions)Enum.Parse(typeof(NotificationOptions), value);
				else
					item.NotificationOptions = NotificationOptions.Once;
			}
			else if (property == "EMAIL")
			{
				item.Email = value;
			}
			else
			{
				return ReturnCode.CustomFormattingError;
			}

			// now has to save change
			item.Save();
			return ReturnCode.CommandOkay;
		}

		/// <summary>
		/// When the queue is not ready, it reports initialization progress and the failure reason
		/// instead of statistics. Version is written in both cases.
		/// </summary>
		bool ProcessStatus()
		{
			// if queue is not ready, give some info
			XmlTextWriter writer = CreateXmlWriter();
			writer.WriteStartElement("Status");
			if (Listener.QueueManager.IsReady)
			{
				writer.WriteElementString("UpTime", Listener.QueueManager.UpTime.ToString());
				writer.WriteElementString("SuccessfulEncodings", Listener.QueueManager.SuccessfulEncodings.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("FailedEncodings", Listener.QueueManager.FailedEncodings.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("TotalFetchedMegabytes",
					((Listener.QueueManager.FetchedData / (1024*1024))).ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("AverageTransfer", (Listener.QueueManager.BytesPerSecond / 1024).ToString(CultureInfo.InvariantCulture));
				// TotalEncodedShows is simply the number of items in the ready queue.
				writer.WriteElementString("TotalEncodedShows", Listener.QueueManager.ReadyQueue.Count.ToString(CultureInfo.InvariantCulture));

				if (EtiVoServiceSurrogate.HasNewVersion)
				{
					writer.WriteStartElement("NewVersion");
					writer.WriteAttributeString("Version", EtiVoServiceSurrogate.NewVersion);
					writer.WriteAttributeString("Link", EtiVoServiceSurrogate.NewVersionLink);
					writer.WriteStartElement("Html");
					writer.WriteString(EtiVoServiceSurrogate.NewVersionHtml);
					writer.WriteEndElement();
					writer.WriteStartElement("Description");
					writer.WriteString(EtiVoServiceSurrogate.NewVersionDescription);
					writer.WriteEndElement();
					writer.WriteString(EtiVoServiceSurrogate.NewVersionDescription);
					writer.WriteEndElement();
				}
				// One Location element per configured directory, with its free space as an
				// attribute and the directory as text.
				writer.WriteStartElement("LocationCollection");
				foreach (LocationInfo info in Config.LocationInfo)
				{
					writer.WriteStartElement("Location");
					writer.WriteAttributeString("FreeSpace", info.FreeSpace.ToString(CultureInfo.InvariantCulture));
					writer.WriteString(info.Dir);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			else
			{
				writer.WriteElementString("EtiVoReady", Listener.QueueManager.IsReady.ToString());
				writer.WriteElementString("InitComplete", Listener.QueueManager.InitCompletePercent.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("FailReason", Listener.QueueManager.InitErrorString);
			}
			writer.WriteElementString("Version", Config.Version.ToString());
			writer.WriteEndElement();
			m_textWriter.WriteLine("");
			return true;
		}

		/// <summary>
		/// The argument is trimmed; an empty result disables the prompt in the read loop.
		/// </summary>
		ReturnCode ProcessPrompt(string args)
		{
			m_prompt = args.Trim();
			return ReturnCode.CommandOkay;
		}

		void WriteQueueItemList(QueueItem[] list)
		{
			WriteQueueItemList(list, null);
		}

		/// <summary>
		/// Writes the extra attributes and then Count before any child element, since XmlWriter
		/// accepts attributes only before content. Count includes only non-null entries, so
		/// pre-sized arrays with null slots report correctly.
		/// </summary>
		void WriteQueueItemList(QueueItem[] list, NameValueCollection attributes)
		{
			XmlWriter writer = CreateXmlWriter();
			writer.WriteStartElement("QueueList");
			if (attributes != null)
			{
				foreach (string key in attributes.AllKeys)
				{
					writer.WriteAttributeString(key, attributes[key]);
				}
			}
			int count = 0;
			foreach (QueueItem item in list)
			{
				if (item != null)
					count++;
			}
			writer.WriteAttributeString("Count", count.ToString(CultureInfo.InvariantCulture));
			foreach (QueueItem item in list)
			{
				if (item != null)
					item.Output(writer);
			}
			writer.WriteEndElement();
			m_textWriter.WriteLine();
		}

		/// <summary>
		/// Writes each source's name, type, progress and status as attributes.
		/// </summary>
		ReturnCode ProcessListVideoSources()
		{
			XmlWriter writer = CreateXmlWriter();
			writer.WriteStartElement("VideoSourceList");
			foreach (VideoSource source in Listener.QueueManager.VideoSourceCollection)
			{
				writer.WriteStartElement("VideoSource");
				writer.WriteAttributeString("Name", source.Name);
				writer.WriteAttributeString("Type", source.TypeName);
				writer.WriteAttributeString("Progress", source.Progress);
				writer.WriteAttributeString("SourceStatus", source.Status.ToString());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			m_textWriter.WriteLine();
			return ReturnCode.CommandOkay;
		}

		ReturnCode ProcessEncoderSettingList()
		{
			XmlWriter writer = CreateXmlWriter();
			writer.WriteStartElement("EncoderSettingList");
			foreach (EncoderSetting set in Config.EncoderSettingCollection)
			{
				writer.WriteElementString("EncoderSetting", set.FileName);
			}
			writer.WriteEndElement();
			m_textWriter.WriteLine();
			return ReturnCode.DataFollows;
		}

		/// <summary>
		/// LT groups ready items by title without regard to case and counts each group; a group's
		/// show type comes from the first item seen. Items titled "News", "news" and "Film" give
		/// two titles, News with count 2.
		/// </summary>
		ReturnCode ProcessListTitles(string args)
		{
			NameValueCollection queryCollection = GetQueryString(args);

			string sortBy = queryCollection["SORTBY"];
			string sortDir = queryCollection["SORTDIR"];
			string showType = queryCollection["SHOWTYPE"];

			// Any SORTDIR other than the exact text "ASC" sorts descending.
			bool ascending = sortDir == "ASC";

			// filter arguments
			QueueItem[] items = m_listener.QueueManager.GetQueue(QueueManager.QueueID.Ready).GetList();
			Hashtable map = new Hashtable(50, new CaseInsensitiveHashCodeProvider(CultureInfo.InvariantCulture), new CaseInsensitiveComparer(CultureInfo.InvariantCulture));
			ArrayList titles = new ArrayList();
			foreach (QueueItem item in items)
			{
				if (item == null || item.ShowInfo == null)
					continue;
				TitleInfo tinfo = (TitleInfo)map[item.ShowInfo.Title];
				if (tinfo == null)
				{
					tinfo = new TitleInfo(item.ShowInfo.Title, item.ShowInfo.ShowType);
					map.Add(tinfo.Title, tinfo);
					titles.Add(tinfo);
				}
				tinfo.AdvanceCount();
			}

			// A SHOWTYPE equal to the name of ShowType.Movie keeps movies; any other value keeps
			// TV titles, and the comparison is case-sensitive.
			if (showType != null)
			{
				ShowType type = ShowType.TV;
				if (showType == ShowType.Movie.ToString())
				{
					type = ShowType.Movie;
				}
				ArrayList filteredTitles = new ArrayList(titles.Count);
				foreach (TitleInfo info in titles)
				{
					if (info.ShowType == type)
						filteredTitles.Add(info);
				}
				titles = filteredTitles;
			}
			if (sortBy != null)
			{
				// sort 
				IComparer comparer = null;
				if (sortBy == "TITLE")
					comparer = new TitleInfo.Comparer(TitleInfo.Comparer.Title, ascending);
				else if (sortBy == "COUNT")
					comparer = new TitleInfo.Comparer(TitleInfo.Comparer.Count, ascending);

				titles.Sort(comparer);
			}

			XmlWriter writer = CreateXmlWriter();
			writer.WriteStartElement("Titles");
			foreach (TitleInfo info in titles)
			{
				if (info == null)
					continue;

				writer.WriteStartElement("Title");
				writer.WriteAttributeString("TotalCount", info.Count.ToString());
				writer.WriteAttributeString("ShowType", info.ShowType.ToString());
				writer.WriteString(info.Title);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			m_textWriter.WriteLine();
			return ReturnCode.CommandOkay;
		}

		/// <summary>
		/// ULR filters a queue with query-string keys: TITLE, EPISODE, SHOWTYPE and RECENTDAYS
		/// filter, SORTBY and SORTDIR order, FROM and COUNT page, and SEARCH searches. An empty
		/// numeric value means no limit, and a non-numeric one returns CustomFormattingError.
		/// </summary>
		ReturnCode ProcessUListQueue(QueueManager.QueueID id, string args)
		{
			NameValueCollection queryCollection = GetQueryString(args);
			QueueItem[] items = m_listener.QueueManager.GetQueue(id).GetList();

			string title = queryCollection["TITLE"];
			string episode = queryCollection["EPISODE"];
			string showType = queryCollection["SHOWTYPE"];
			string recent = queryCollection["RECENTDAYS"];
			string sortBy = queryCollection["SORTBY"];
			string from = queryCollection["FROM"];
			string count = queryCollection["COUNT"];
			string sortDir = queryCollection["SORTDIR"];
			string search = queryCollection["SEARCH"];
			bool ascending = sortDir == "ASC";

			int dayfilter = -1;
			int fromindex = -1;
			int listlength = -1;
			try
			{
				if (recent != null && recent != string.Empty)
					dayfilter = int.Parse(recent, CultureInfo.InvariantCulture);
				if (from != null && from != string.Empty)
					fromindex = int.Parse(from, CultureInfo.InvariantCulture);
				if (count != null && count != string.Empty)
					listlength = int.Parse(count, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return ReturnCode.CustomFormattingError;
			}

			ShowType type = ShowType.TV;
			// Here SHOWTYPE is matched to "MOVIE" ignoring case; any other value means TV.
			if (showType != null && String.Compare(showType, "MOVIE", true) == 0)
			{
				type = ShowType.Movie;
			}

			// filter arguments
			ArrayList list = new ArrayList();
			foreach (QueueItem item in items)
			{
				if (item == null)
					continue;

				// TITLE and EPISODE must match exactly, including case; a missing key matches all
				// items.
				if (title == null || title == item.ShowInfo.Title)
				{
					if (episode == null || episode == item.ShowInfo.Episode)
					{
						if (showType == null || type == item.ShowInfo.ShowType)
						{
							// RECENTDAYS keeps items finished at most that many days ago, compared
							// in fractional days: with 7, an item finished 7.5 days ago is
							// dropped.
							if (dayfilter != -1)
							{
								TimeSpan span = DateTime.Now - item.ShowInfo.FinishDate;
								double val = span.TotalDays;
								if (val > dayfilter)
									continue;
							}
							list.Add(item);
						}
					}
				}
			}


			// perform sorting and paging arguments
			QueueItem[] newlist;
			if (sortBy != null && sortBy != string.Empty)
			{
				IComparer comparer = null;
				if (sortBy == "AIRDATE")
					comparer = new QueueItem.Comparer(QueueItem.Comparer.AirDate, ascending);
				if (sortBy == "FINISHDATE")
					comparer = new QueueItem.Comparer(QueueItem.Comparer.FinishDate, ascending);
				if (sortBy == "TITLE")
					comparer = new QueueItem.Comparer(QueueItem.Comparer.Title, ascending);
				if (sortBy == "EPISODE")
					comparer = new QueueItem.Comparer(QueueItem.Comparer.Episode, ascending);
				list.Sort(comparer);
			}

			// perform list adjusting
			int totalcount = list.Count;
			// Clamps the page to the list. With 10 items, FROM=8&COUNT=5 gives start 8 and length
			// 2, and FROM=20 moves the start to 9. COUNT=3 alone gives items 0 to 2, and an empty
			// list gives start 0 and length 0.
			if (fromindex > -1 || listlength > -1)
			{
				// set up range
				if (list.Count <= fromindex)
					fromindex = list.Count - 1;
				if (fromindex < 0)
					fromindex = 0;
				if (listlength < 0 || listlength + fromindex > list.Count)
					listlength = list.Count - fromindex;
				list = list.GetRange(fromindex, listlength);
			}

			// now copy into new array
			newlist = new QueueItem[list.Count];
			list.CopyTo(newlist);

			// perform search
			if (!Utils.IsNullOrEmpty(search))
			{
				SearchEngine engine = new SearchEngine();
				newlist = engine.Search(newlist, search);
			}

			// write out the result
			NameValueCollection attributes = new NameValueCollection();
			// Offset is the clamped start and is written only when paging was requested.
			if (fromindex > -1)
				attributes["Offset"] = fromindex.ToString(CultureInfo.InvariantCulture);
			attributes["TotalCount"] = totalcount.ToString(CultureInfo.InvariantCulture);
			WriteQueueItemList(newlist, attributes);
			return ReturnCode.DataFollows;
		}

		bool ProcessSingleQueueList(QueueManager.QueueID id)
		{
			return ProcessSingleQueueList(id, string.Empty);
		}

		bool ProcessSingleQueueList(QueueManager.QueueID id, string filter)
		{
			QueueItem[] items = m_listener.QueueManager.GetQueue(id).GetList();
			return ProcessQueueItems(items, filter);
		}

		/// <summary>
		/// Keeps items whose signature contains the filter, ignoring case. Matches are packed at
		/// the front of a same-size array and the rest stay null, which WriteQueueItemList skips.
		/// </summary>
		bool ProcessQueueItems(QueueItem[] items, string filter)
		{
			// filter
			if (filter != string.Empty && filter != null)
			{
				filter = filter.ToUpper();
				QueueItem[] newitems = new QueueItem[items.Length];
				int index = 0;
				foreach (QueueItem item in items)
				{
					if (item == null)
						continue;
					if (item.Signature.ToUpper().IndexOf(filter) != -1)
					{
						newitems[index] = item;
						index++;
					}
				}
				items = newitems;
			}
			WriteQueueItemList(items);
			return true;
		}

		/// <summary>
		/// ULIST fetches the file list from the source named by SOURCE and filters it by SIGSEARCH,
		/// ignoring case. Any fetch exception is logged and returned as ListQueryFailure.
		/// </summary>
		ReturnCode ProcessUList(string args)
		{
			ArrayList list = null;
			NameValueCollection nvc = GetQueryString(args);
			string filter = nvc["SIGSEARCH"];
			VideoSource source = SourceFromCollection(nvc);
			try
			{
				list = m_listener.QueueManager.QueryFileList(source);
			}
			catch (Exception e)
			{
				// The source name is logged so failures can be traced to the source that was
				// queried.
				Logger.Log(LogType.Essential, "Error when trying to fetch list from {0}. Error was: {1}", source.Name, e.ToString());
				return ReturnCode.ListQueryFailure;
			}

			// parse the verb
			QueueItem[] items;
			if (Utils.IsNullOrEmpty(filter))
			{
				items = new QueueItem[list.Count];
				list.CopyTo(items);
			}
			else
			{
				ArrayList matches = null;
				matches = new ArrayList(list.Count);
				filter = filter.ToUpper();
				foreach (QueueItem item in list)
				{
					if (item.Signature.ToUpper().IndexOf(filter) > -1)
						matches.Add(item);
				}
				items = new QueueItem[matches.Count];
				matches.CopyTo(items);
			}
			WriteQueueItemList(items);
			return ReturnCode.DataFollows;
		}

		/// <summary>
		/// LIST always uses the first video source, and the whole argument is the signature filter,
		/// ignoring case. Only InvalidOperationException during the fetch is turned into
		/// ListQueryFailure.
		/// </summary>
		ReturnCode ProcessList(string args)
		{
			ArrayList list = null;
			ArrayList newlist = null;
			try
			{
				list = m_listener.QueueManager.QueryFileList(Listener.QueueManager.VideoSourceCollection[0]);
			}
			catch (InvalidOperationException)
			{
				return ReturnCode.ListQueryFailure;
			}

			// parse the verb
			args = args.ToUpper();
			newlist = new ArrayList(list.Count);

			foreach (QueueItem item in list)
			{
				if (args != string.Empty)
				{
					if (item.Signature.ToUpper().IndexOf(args) > -1)
						newlist.Add(item);
				}
				else
					newlist.Add(item);
			}

			QueueItem[] items = new QueueItem[newlist.Count];
			newlist.CopyTo(items);
			WriteQueueItemList(items);

			return ReturnCode.DataFollows;
		}

		/// <summary>
		/// REGENMETADATA locates the item by SHOWNAME. If FORCE is present with any value, the
		/// ignore list is cleared first. Any exception during regeneration becomes MissingFileData,
		/// and a file that does not exist becomes NoFileFound.
		/// </summary>
		private ReturnCode ProcessURegenerateMetaData(string args)
		{
			ReturnCode ret = ReturnCode.CommandOkay;

			NameValueCollection coll = GetQueryString(args);
			string showname = coll["SHOWNAME"];
			string filename = coll["FILENAME"];
			bool force = coll["FORCE"] != null;
			QueueItem item = Listener.QueueManager.GetQueueItem(showname);
			if (item == null)
			{
				return ReturnCode.ItemNotFound;
			}
			if (force)
				item.ShowInfo.ClearIgnoreList();
			// get the filename
			filename = Path.GetFileName(filename);
			string fqFileName = Path.Combine(item.FullDirectory, filename);
			if (File.Exists(fqFileName))
			{
				try
				{
					item.RegenerateMetaData(filename, true);
					item.ShowInfo.UpdateVideoFiles();
				}
				catch
				{
					return ReturnCode.MissingFileData;
				}
			}
			else
			{
				return ReturnCode.NoFileFound;
			}
			return ret;
		}

		/// <summary>
		/// UENQ finds an unencoded item by SHOWNAME in the source given by SOURCE. It removes the
		/// item from its queues before starting processing, and applies WMEFILE only when it names
		/// a known encoder setting.
		/// </summary>
		ReturnCode ProcessUEnqueue(string args)
		{
			ReturnCode ret = ReturnCode.CommandOkay;
			NameValueCollection coll = GetQueryString(args);
			string name, enc;
			name = coll["SHOWNAME"];
			enc = coll["WMEFILE"];

			VideoSource source = SourceFromCollection(coll);

			QueueItem item = Listener.QueueManager.GetUnencodedItem(name, source);
			if (item == null)
			{
				ret = ReturnCode.ItemNotFound;
			}
			else
			{
				Listener.QueueManager.RemoveItemFromQueues(item);
				if (Config.EncoderSettingCollection.Contains(enc))
					item.WmeFileToUse = enc;

				try
				{
					Listener.QueueManager.StartProcessing(item);
				}
				catch (AlreadyQueuedException)
				{
					ret = ReturnCode.ItemAlreadyQueued;
				}
			}
			return ret;
		}

		/// <summary>
		/// Splits on '&amp;' and then on '='; only the value is URL-decoded and any text after a
		/// second '=' is dropped. "TITLE=A%20B&amp;FORCE" gives TITLE "A B" and FORCE "". Empty
		/// args give an empty collection, and a repeated name such as "A=1&amp;A=2" reads back as
		/// "1,2".
		/// </summary>
		private NameValueCollection GetQueryString(string args)
		{
			string[] queries = args.Split('&');
			NameValueCollection coll = new NameValueCollection();
			if (queries[0] == string.Empty)
				return coll;

			foreach (string q in queries)
			{
				string[] nv = q.Split('=');
				string name = nv[0];
				string val = nv.Length > 1 ? nv[1] : string.Empty;
				coll.Add(name, HttpUtility.UrlDecode(val));
			}
			return coll;
		}

		/// <summary>
		/// Falls back to the first source when SOURCE is absent or empty, or when the named lookup
		/// gives null.
		/// </summary>
		VideoSource SourceFromCollection(NameValueCollection coll)
		{
			string source = coll["SOURCE"];
			VideoSource vid = null;
			if (!Utils.IsNullOrEmpty(source))
				vid = Listener.QueueManager.VideoSourceCollection[source];
			if (vid == null)
				vid = Listener.QueueManager.VideoSourceCollection[0];
			return vid;
		}

		/// <summary>
		/// ENQ treats the whole argument as the show name and looks only in the first video source,
		/// with no choice of encoder setting.
		/// </summary>
		ReturnCode ProcessEnqueue(string args)
		{
			ReturnCode ret = ReturnCode.CommandOkay;

			// find entry in queue with given name
			QueueItem item = Listener.QueueManager.GetUnencodedItem(args, Listener.QueueManager.VideoSourceCollection[0]);
			if (item == null)
			{
				ret = ReturnCode.ItemNotFound;
			}
			else
			{
				Listener.QueueManager.RemoveItemFromQueues(item);
				try
				{
					Listener.QueueManager.StartProcessing(item);
				}
				catch (AlreadyQueuedException)
				{
					ret = ReturnCode.ItemAlreadyQueued;
				}
			}

			return ret;
		}

		/// <summary>
		/// PRI moves the item forward in whichever queue holds it and flags it as a priority item.
		/// </summary>
		ReturnCode ProcessPriority(string args)
		{
			ReturnCode ret = ReturnCode.CommandOkay;
			QueueItem item = Listener.QueueManager.GetQueueItem(args);
			if (item == null)
			{
				ret = ReturnCode.ItemNotFound;
			}
			else
			{
				Queue queue = item.Queue;
				queue.BoostItem(item);
				item.PriorityItem = true;
			}
			return ret;
		}

		/// <summary>
		/// ABORT returns CouldNotDelete when the item refuses to abort.
		/// </summary>
		private ReturnCode ProcessAbort(string args)
		{
			ReturnCode ret = ReturnCode.CommandOkay;
			QueueItem item = Listener.QueueManager.GetQueueItem(args);
			if (item == null)
			{
				ret = ReturnCode.ItemNotFound;
			}
			else
			{
				bool success = item.Abort();
				if (!success)
					ret = ReturnCode.CouldNotDelete;
			}
			return ret;
		}

		/// <summary>
		/// With no argument, LQ lists every unfinished item. With an argument, only items whose
		/// status equals it ignoring case are listed, finished ones included. For "" the test
		/// reduces to "not finished"; for "Failed" the first part becomes false, so only status
		/// matches remain.
		/// </summary>
		ReturnCode ProcessListQueue(string args)
		{
			QueueItem[] queueItems = Listener.QueueManager.GetProcessingItems();
			ArrayList filteredItems = new ArrayList();
			bool emptyArgs = Utils.IsNullOrEmpty(args);
			foreach (QueueItem item in queueItems)
			{
				if (item == null)
					continue;
				bool condition = item.Status != Status.Failed && item.Status != Status.Success;
				condition = condition && emptyArgs;
				condition = condition || String.Compare(item.Status, args, true) == 0;
				if (condition)
					filteredItems.Add(item);
			}

			// sort them
			filteredItems.Sort(new QueueItemStatusComparer());

			queueItems = new QueueItem[filteredItems.Count];
			filteredItems.CopyTo(queueItems);
			WriteQueueItemList(queueItems);
			return ReturnCode.DataFollows;
		}

		/// <summary>
		/// ON and OFF are case-insensitive and change the global setting; no argument reports the
		/// current state as XML.
		/// </summary>
		ReturnCode ProcessAutoTivo(string args)
		{
			args = args.ToUpper();
			if (args == "ON")
			{
				Config.AutoTivo = true;
			}
			else if (args == "OFF")
			{
				Config.AutoTivo = false;
			}
			else if (args == string.Empty)
			{
				// display whether it's on or not
				XmlWriter writer = CreateXmlWriter();
				writer.WriteElementString("AutoTivo", Config.AutoTivo ? "On" : "Off");
				m_textWriter.WriteLine("");
				return ReturnCode.DataFollows;
			}
			else
			{
				return ReturnCode.CustomFormattingError;
			}

			return ReturnCode.CommandOkay;
		}

		/// <summary>
		/// A background thread does not keep the process alive at exit; m_thread is stored so
		/// ForceAbort can stop it.
		/// </summary>
		internal void Start()
		{
			Thread newthread = new Thread(new ThreadStart(ThreadStartWorking));
			newthread.IsBackground = true;
			m_thread = newthread;

			newthread.Name = "Session";
			newthread.Start();
		}

		QueueServerListener Listener { get { return m_listener; } }

		/// <summary>
		/// Closes the socket first so a read blocked in ReadLine fails, then aborts the thread. It
		/// does nothing before Start has run.
		/// </summary>
		internal void ForceAbort()
		{
			if (m_thread != null)
			{
				m_socket.Close();
				m_thread.Abort();
			}
		}


		private Socket m_socket;
		private Thread m_thread;
		private NetworkStream m_stream;
		private TextReader m_textReader;
		private TextWriter m_textWriter;
		private QueueServerListener m_listener;
		private int m_id;
		/// <summary>
		/// Written before every read until PROMPT changes it.
		/// </summary>
		private string m_prompt = ">";

		// these handle encoder commands
		private string m_encoderSource = string.Empty;
		private string m_encoderResultPrefix = string.Empty;
		private string m_encoderWorkDir = string.Empty;
		private string m_encoderTransformationFile = string.Empty;
		private Addin.Encoder m_encoder = null;
		private Logger m_logger = new Logger(LogMod.Session);

		/// <summary>
		/// Sorts by status according to a fixed priority list, and among items with the same status
		/// by their index in their own queue.
		/// </summary>
		private class QueueItemStatusComparer : IComparer
		{
			/// <summary>
			/// Earlier entries sort first; statuses not listed here sort after all listed ones and
			/// equal to each other.
			/// </summary>
			static readonly string[] m_priorities = new string[] 
			{
					Status.GeneratingPreviews, 
					Status.Encoded,
					Status.Encoding,
					Status.Fetched,
					Status.Fetching,
					Status.Pending
			};
			public int Compare(object x, object y)
			{
				QueueItem item1 = (QueueItem)x;
				QueueItem item2 = (QueueItem)y;

				// For equal statuses the indices come from each item's own queue, so items in
				// different queues are still compared by position number alone; if either queue is
				// null they count as equal.
				if (item1.Status == item2.Status)
				{
					Queue queue1 = item1.Queue;
					Queue queue2 = item2.Queue;

					if (queue1 != null && queue2 != null)
					{
						int index1 = queue1.IndexOf(item1);
						int index2 = queue2.IndexOf(item2);
						if (index1 == index2)
							return 0;
						else if (index1 > index2)
							return 1;
						else
							return -1;
					}
					else
						return 0;	// can't compare
				}

				// The first listed status matching either item decides the order: Encoding against
				// Pending meets Encoding first, so the Encoding item sorts ahead.
				foreach (string status in m_priorities)
				{
					if (item1.Status == status)
						return -1;
					if (item2.Status == status)
						return 1;
				}

				return 0;
			}
		}
	}

}

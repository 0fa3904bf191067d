/*
 * Parses XML responses into typed result objects. CreateResult reads forward to the first element
 * whose name is in its table and creates the matching Result subclass. It hands that object the
 * shared reader through Init and, unless reading is delayed, calls its Read and drains the rest of
 * the stream. Each Read starts with the reader on its own start element and advances the same
 * forward-only reader, so list results parse their children by passing them that reader in turn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using System.Globalization;

using EtiVo.Lib;

namespace EtiVo.Service.Api
{
	public abstract class Result
	{
		private XmlTextReader m_reader;

		/// <summary>
		/// Parses at once and drains the reader, but does not close it.
		/// </summary>
		public static Result CreateResult(XmlTextReader reader)
		{
			return CreateResult(reader, false);
		}

		/// <summary>
		/// With delayedRead set, the reader is left on the matched start element, and the caller
		/// must call Read and then FinishReading, which drains and closes it. Returns null when the
		/// stream ends before any listed element appears.
		/// </summary>
		public static Result CreateResult(XmlTextReader reader, bool delayedRead)
		{
			// Create Result based on the element that we find
			// XmlReader reader will only move ahead, it cannot go back when listening to events
			Result result = null;
			while (reader.Read())   // read until we find an element
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						string name = reader.Name;
						// Names outside this table leave result null, so the loop keeps reading;
						// the first listed name wins, even when it sits inside an unlisted
						// element.
						switch (name)
						{
							case "Result":
								result = new CodeResult(); break;
							case "QueueList":
								result = new QueueListResult(); break;
							case "AutoTivo":
								result = new AutoTivoResult(); break;
							case "Status":
								result = new StatusResult(); break;
							case "Notifications":
								result = new NotificationListResult(); break;
							case "NotificationCreated":
								result = new NotificationCodeResult(); break;
							case "EncoderStatus":
								result = new EncoderStatusResult(); break;
							case "Titles":
								result = new TitleListResult(); break;
							case "AutoTiVoEntryCreated":
								result = new AutoTiVoEntryCreatedResult(); break;
							case "AutoTiVoEntryCollection":
								result = new AutoTiVoListResult(); break;
							case "AutoTiVoInfo":
								result = new AutoTiVoInfoResult(); break;
							case "EncoderSettingList":
								result = new EncoderSettingListResult(); break;
							case "VideoSourceList":
								result = new VideoSourceListResult(); break;
						}
						break;

				}
				if (result != null)
				{
					result.Init(reader);
					if (!delayedRead)
					{
						result.Read();
						while (reader.Read()) { }	// read till the end
					}
					return result;
				}
			}
			return null;
		}

		public abstract void Read();

		protected Result()
		{
		}

		internal void Init(XmlTextReader reader)
		{
			m_reader = reader;
		}

		/// <summary>
		/// Drains whatever Read left unread, closes the reader and drops it, so Reader is null
		/// afterwards.
		/// </summary>
		public virtual void FinishReading()
		{
			while(Reader.Read()){}
			Reader.Close();
			m_reader = null;
		}

		protected XmlTextReader Reader
		{
			get { return m_reader; }
		}
	}

	/// <summary>
	/// One entry in an AutoTiVoEntryCollection, parsed by AutoTiVoListResult with the shared reader
	/// rather than through CreateResult.
	/// </summary>
	public class AutoTiVoEntry : Result
	{
		public override void Read()
		{
			string elementName = Reader.Name;
			m_id = Reader.GetAttribute("Id");
			// Active is true only for the exact text True, so a lower-case true reads as false.
			m_active = (Reader.GetAttribute("Active") == Boolean.TrueString);
			m_wmeFile = Reader.GetAttribute("Wme");
			string strIndex = Reader.GetAttribute("Index");
			// int.Parse uses the current culture and throws when Index is missing or is not a
			// number.
			m_index = int.Parse(strIndex);
			while (Reader.Read()) 
			{
				switch(Reader.NodeType)
				{
					case XmlNodeType.Element:
						switch(Reader.Name)
						{
							case "Filter":
								// ShowFilter.Load gets the shared reader and has to leave it
								// inside this entry for the end-tag check below to stop the loop.
								m_showFilter.Load(Reader);
								break;
						}
						break;
					case XmlNodeType.EndElement:
						// Stopping on this entry's own end tag leaves the reader there, so the
						// list's loop resumes with the next sibling.
						if(Reader.Name == elementName)
						{
							return;
						}
						break;
				}
			}
		}

		public string Id			{get {return m_id;}}
		public bool Active			{get {return m_active;}}
		public ShowFilter ShowFilter{get {return m_showFilter;}}
		public string WmeFileToUse	{get {return m_wmeFile;}}
		public int Index			{get {return m_index;}}

		private string m_id = string.Empty;
		private ShowFilter m_showFilter = new ShowFilter();
		private bool m_active = false;
		private string m_wmeFile = string.Empty;
		private int m_index = 0;
	}

	public class AutoTiVoEntryCreatedResult : Result
	{
		public string Id {get {return m_id;}}

		/// <summary>
		/// Keeps the last text node and stops at the first end tag of any name.
		/// </summary>
		public override void Read()
		{
			while (Reader.Read()) 
			{
				switch(Reader.NodeType)
				{
					case XmlNodeType.Text:
						m_id = Reader.Value;
						break;
					case XmlNodeType.EndElement:
						return;
				}
			}
		}

		private string m_id = string.Empty;
	}

	public class AutoTiVoInfoResult : Result
	{
		public AutoTiVoInfoResult()
		{
		}
		public override void Read()
		{
			string elementName = Reader.Name;
			while (Reader.Read()) 
			{
				string val = null;
				switch(Reader.NodeType)
				{
					case XmlNodeType.Element:
						// The text of each recognised child goes through bool.Parse, which accepts
						// True or False in any case and throws on any other text.
						if(Utils.ReadStringElement(Reader, "AutoTivo", ref val))
						{
							m_autoTiVoOn = bool.Parse(val);
						}
						else if (Utils.ReadStringElement(Reader, "QueueAllByDefaults", ref val))
						{
							m_queueByDefault = bool.Parse(val);
						}
						break;
					case XmlNodeType.EndElement:
						if(elementName == Reader.Name)
						{
							return;
						}
						break;
				}
			}
		}

		public bool AutoTiVoOn {get {return m_autoTiVoOn;}}
		public bool QueueByDefault {get {return m_queueByDefault;}}

		private bool m_autoTiVoOn = false;
		private bool m_queueByDefault = false;
	}

	public class AutoTiVoListResult : Result
	{
		public override void Read()
		{
			string elementName = Reader.Name;
			while (Reader.Read()) 
			{
				switch(Reader.NodeType)
				{
					case XmlNodeType.Element:
						// Elements other than AutoTiVoEntry are passed over, but the loop still
						// walks through their content.
						if(Reader.Name == "AutoTiVoEntry")
						{
							AutoTiVoEntry entry = new AutoTiVoEntry();
							entry.Init(Reader);
							entry.Read();
							m_autoTiVoList.Add(entry);
						}
						break;
					case XmlNodeType.EndElement:
						if(Reader.Name == elementName)
						{
							return;
						}
						break;
				}
			}
		}

		public ArrayList List {get {return m_autoTiVoList;}}

		private ArrayList m_autoTiVoList = new ArrayList();
	}

	public class AutoTivoResult : Result
	{
		public override void Read()
		{
			while (Reader.Read()) 
			{
				switch(Reader.NodeType)
				{
					case XmlNodeType.Text:
						// On is true only when the text is exactly On; any other text, or none,
						// leaves it false.
						m_on = (Reader.Value == "On");
						break;
					case XmlNodeType.EndElement:
						return;
				}
			}
		}

		public bool On {get {return m_on;}}

		private bool m_on = false;
	}
	public class CodeResult : Result
	{
		public override void Read()
		{
			// The Code attribute is parsed with invariant digits; a missing attribute makes
			// int.Parse throw.
			m_resultNumber = int.Parse(Reader.GetAttribute("Code"), NumberFormatInfo.InvariantInfo);
			while (Reader.Read()) 
			{
				switch(Reader.NodeType)
				{
					case XmlNodeType.Text:
						m_resultString = Reader.Value;
						break;
					case XmlNodeType.EndElement:
						return;
				}
			}
		}

		public int ResultNumber		{ get { return m_resultNumber; }}
		public string ResultString	{ get { return m_resultString; }}

		private int		m_resultNumber = 0;
		private string	m_resultString = string.Empty;
	}

	public class EncoderSettingItem
	{
		public EncoderSettingItem()
		{
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		public override string ToString()
		{
			return this.Name;
		}

		private string		m_name = string.Empty;
	}

	/// <summary>
	/// GetList and List return the same live ArrayList that Read fills, not a copy.
	/// </summary>
	public class EncoderSettingListResult : Result, IEnumerable, IListSource
	{
		private ArrayList m_list = new ArrayList();

		public EncoderSettingListResult()
		{
		}

		public override void Read()
		{
			string elementName = Reader.Name;
			while (Reader.Read()) 
			{
				switch(Reader.NodeType)
				{
					case XmlNodeType.Element:
						if(Reader.Name == "EncoderSetting")
						{
							// ReadString stops on the end tag, so the loop's Read moves to the next
							// sibling.
							string name = Reader.ReadString();
							EncoderSettingItem setting = new EncoderSettingItem();
							setting.Name = name;
							m_list.Add(setting);
						}
						break;
					case XmlNodeType.EndElement:
						if(Reader.Name == elementName)
						{
							return;
						}
						break;
				}
			}
		}

		public ArrayList List {get { return m_list; }}

		public int Count
		{
			get { return m_list.Count; }
		}

		/// <summary>
		/// The indexer casts the stored item, so only EncoderSettingItem objects may be added to
		/// List.
		/// </summary>
		public EncoderSettingItem this[int index]    
		{       
			get { return (EncoderSettingItem)m_list[index]; }
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		#endregion
		#region IListSource Members

		public IList GetList()
		{
			return m_list;
		}

		/// <summary>
		/// Returning false tells data binding that the list holds the settings themselves.
		/// </summary>
		public bool ContainsListCollection
		{
			get
			{
				return false;
			}
		}
		#endregion

	}
	public class EncoderStatusResult : Result
	{
		private EncoderStatus m_encoderStatus;

		public override void Read()
		{
			string elementName = Reader.Name;
			string strPercentComplete = null;
			bool bFinished = false;
			while (Reader.Read() && !bFinished)
			{
				switch(Reader.NodeType)
				{
					case XmlNodeType.Element:
						if(Utils.ReadStringElement(Reader, "FailReason", ref m_failureString))
						{
						}
						else if(Utils.ReadStringElement(Reader, "OutputFileName", ref m_outputFileName))
						{
						}
						else if(Utils.ReadStringElement(Reader, "PercentComplete", ref strPercentComplete))
						{
							double ftmp = double.Parse(strPercentComplete, NumberFormatInfo.InvariantInfo);
							// The server sends a fraction, so 0.457 becomes (int)45.7 = 45.
							m_percentComplete = (int)(ftmp * 100.0);
						}
						else if(Utils.ReadStringElement(Reader, "Status", ref m_encoderStatusString))
						{
						}
						break;
					case XmlNodeType.EndElement:
						if(elementName == Reader.Name)
						{
							bFinished = true;
						}
						break;
				}
			}
			if(m_encoderStatusString == string.Empty)
			{
				//no status means not running
				m_encoderStatusString = "NotRunning";
			}
			// Enum.Parse is case-sensitive and throws when the status text is not an EncoderStatus
			// name.
			m_encoderStatus = (EncoderStatus)Enum.Parse(typeof(EncoderStatus), m_encoderStatusString);
		}

		public EncoderStatus EncoderStatus	{ get { return m_encoderStatus; }}
		public int PercentComplete			{ get { return m_percentComplete; } }
		public string EncoderStatusString	{ get { return m_encoderStatusString; }}
		public string FailureString			{ get { return m_failureString; }}
		public string OutputFileName		{ get { return m_outputFileName; }}
		
		/// <summary>
		/// -1 means no PercentComplete element was read.
		/// </summary>
		private int m_percentComplete = -1;
		private string m_encoderStatusString = string.Empty;
		private string m_failureString = string.Empty;
		private string m_outputFileName = string.Empty;
	}
}

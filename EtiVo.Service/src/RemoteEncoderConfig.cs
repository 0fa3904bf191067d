namespace EtiVo.Service
{
	using System;
	using System.Xml;
	using System.Globalization;
	using System.Collections;

	/// <summary>
	/// Description of available remote encoders.
	/// </summary>
	internal class RemoteEncoderInfo
	{
		#region XML names
		internal const string HostAttribute = "host";
		internal const string PortAttribute = "port";
		internal const string StressAttribute = "stress";
		internal const string PasswordAttribute = "password";
		internal const string FriendlyNameAttribute = "friendlyName";
		#endregion

		private string m_hostName = string.Empty;
		private int m_port = 0;
		private int m_stress = 0;
		private bool m_valid = false;
		private string m_password = string.Empty;
		private string m_friendlyName = string.Empty;
		private TimeTable m_timeTable = new TimeTable();

		internal RemoteEncoderInfo()
		{}



		#region properties
		/// <summary>
		/// if two servers are available, they'll be used in relation so
		/// -2 != 1; -1 != 2; 0 is unlimited. -1 means the queue has to wait until
		/// the other queue deletes that, and so on... You usually leave 0 unless
		/// working with ULTRA constrained devices.
		/// </summary>
		internal int Stress
		{	
			get { return m_stress;}
			set { m_stress = value;}
		}

		/// <summary>
		/// server to encode on or to fetch from
		/// </summary>
		internal string HostName
		{
			get { return m_hostName; }
			set { m_hostName = value;}
		}

		internal int Port
		{
			get { return m_port;}
			set { m_port = value;}
		}

		internal bool Valid
		{
			get { return m_valid;}
			set { m_valid = value;}
		}

		internal string Password
		{
			get { return m_password; }
			set { m_password = value; }
		}

		internal string FriendlyName
		{
			get
			{
				if (m_friendlyName != string.Empty)
					return m_friendlyName;
				return string.Format(CultureInfo.InvariantCulture, "{0}({1})", m_hostName, m_port);
			}
			set
			{
				m_friendlyName = value;
			}
		}
		#endregion

		internal void ReadFromNode(XmlElement element)
		{
			HostName = element.GetAttribute(HostAttribute);
			// The port falls back to the service's own listen port.
			Port = Utils.Xml.ReadAttribute(element, PortAttribute, Config.ListenPort);
			Stress = Utils.Xml.ReadAttribute(element, StressAttribute, 0);
			Password = element.GetAttribute(PasswordAttribute);
			FriendlyName = element.GetAttribute(FriendlyNameAttribute);
			XmlElement timeTableElement = (XmlElement) element.SelectSingleNode("timeTable");
			if (timeTableElement != null)
			{
				m_timeTable.ReadFromNode(timeTableElement);
			}

			// A localhost encoder with no password uses the service's own password.
			if (Utils.IsNullOrEmpty(Password) && HostName.ToLower() == "localhost")
				Password = Config.Password;

			Valid = true;
		}

		internal bool CanUseNow()
		{
			return m_timeTable.TimeFits(DateTime.Now);
		}
	}

	#region TimeTable
	/// <summary>
	/// Description of time of the day when the remote encoding server can be used
	/// </summary>
	internal class TimeTable
	{
		internal const string TimeTableElement = "timeTable";
		internal const string TimeSlotElement = "timeSlot";

		internal const string DayListAttribute = "days";
		internal const string FromTimeAttribute = "from";
		internal const string ToTimeAttribute = "to";


		ArrayList m_timeSlots = new ArrayList();

		private class TimeSlot
		{
			/// <summary>
			/// Days are digits 1 to 7, where 1 is Sunday because DayOfWeek.Sunday is 0 and one is
			/// added to it.
			/// </summary>
			private string m_days = "1234567";
			private TimeSpan m_fromTime = TimeSpan.MinValue;
			private TimeSpan m_toTime = TimeSpan.MaxValue;

			internal bool TimeFits(DateTime time)
			{
				string day = ((int)(time.DayOfWeek) + 1).ToString(CultureInfo.InvariantCulture);
				// Both bounds are exclusive. A time exactly equal to "from" or "to" does not fit,
				// and with the default bounds every time of day fits.
				if (m_days.IndexOf(day) > -1 && time.TimeOfDay < m_toTime && time.TimeOfDay > m_fromTime)
					return true;
				return false;
			}

			internal void ReadFromNode(XmlElement element)
			{
				string def = element.GetAttribute(DayListAttribute);
				if (!Utils.IsNullOrEmpty(def))
					m_days = def;

				def = element.GetAttribute(FromTimeAttribute);
				try
				{
					DateTime time = DateTime.Parse(def, CultureInfo.InvariantCulture);
					m_fromTime = time.TimeOfDay;
				}
				catch(FormatException)
				{}

				def = element.GetAttribute(ToTimeAttribute);
				try
				{
					DateTime time = DateTime.Parse(def, CultureInfo.InvariantCulture);
					m_toTime = time.TimeOfDay;
				}
				catch(FormatException)
				{}
			}
		}

		/// <summary>
		/// returns whether this slot can be used at the given time.
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		internal bool TimeFits(DateTime time)
		{
			if (m_timeSlots.Count == 0) // it was not specified, so it can always be used.
				return true;
			foreach (TimeSlot slot in m_timeSlots)
			{
				if (slot.TimeFits(time))
					return true;
			}
			return false;
		}

		internal void ReadFromNode(XmlElement element)
		{
			XmlNodeList list = element.SelectNodes(TimeSlotElement);
			foreach (XmlElement timeSlotElement in list)
			{
				TimeSlot slot = new TimeSlot();
				slot.ReadFromNode(timeSlotElement);
				m_timeSlots.Add(slot);
			}
		}

	}
	#endregion
}

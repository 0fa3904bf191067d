using System;
using System.Collections;
using System.Xml;
using System.Globalization;

namespace EtiVo.Service.Management
{
	#region TimeTableSettings and Collection classes
	/// <summary>
	/// Wraps one "timeSlot" element of a remote encoder's "timeTable", as TimeTable reads it:
	/// days="1234567" (1 is Sunday), from="HH:mm", to="HH:mm". A missing bound means the slot is
	/// open on that side (MinValue / MaxValue).
	/// </summary>
	public class TimeTableSettings
	{
		/// <summary>
		/// "No start time" and "no end time" (a missing bound, open for the service), as times of
		/// day: TimeTableForm adds them to DateTime.MinValue to show them.
		/// </summary>
		public static readonly TimeSpan MinValue = TimeSpan.Zero;
		public static readonly TimeSpan MaxValue = new TimeSpan(23, 59, 59);

		private XmlElement m_xmlElement;
		private ConfigWriter m_writer;

		internal TimeTableSettings(ConfigWriter writer, XmlElement el)
		{
			m_xmlElement = el;
			m_writer = writer;
		}

		internal XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		/// <summary>
		/// The days as digits '1' (Sunday) to '7' (Saturday). A slot without the attribute is used
		/// on every day by the service, so it reads as all seven days.
		/// </summary>
		public string Days
		{
			get
			{
				if (!m_xmlElement.HasAttribute(TimeTable.DayListAttribute))
					return "1234567";
				return m_xmlElement.GetAttribute(TimeTable.DayListAttribute);
			}
			set
			{
				m_xmlElement.SetAttribute(TimeTable.DayListAttribute, value);
				m_writer.SetDirty();
			}
		}

		public TimeSpan From
		{
			get { return GetTime(TimeTable.FromTimeAttribute, MinValue); }
			set { SetTime(TimeTable.FromTimeAttribute, value, MinValue); }
		}

		public TimeSpan To
		{
			get { return GetTime(TimeTable.ToTimeAttribute, MaxValue); }
			set { SetTime(TimeTable.ToTimeAttribute, value, MaxValue); }
		}

		/// <summary>
		/// A missing or unreadable time gives the open bound, as in the service.
		/// </summary>
		private TimeSpan GetTime(string attribute, TimeSpan defaultValue)
		{
			string val = m_xmlElement.GetAttribute(attribute);
			if (Utils.IsNullOrEmpty(val))
				return defaultValue;
			try
			{
				return StringToTimeSpan(val);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// The open bound is stored by removing the attribute.
		/// </summary>
		private void SetTime(string attribute, TimeSpan value, TimeSpan openValue)
		{
			if (value == openValue)
				m_xmlElement.RemoveAttribute(attribute);
			else
				m_xmlElement.SetAttribute(attribute, TimeSpanToString(value));
			m_writer.SetDirty();
		}

		/// <summary>
		/// Reads a time of day written as hh:mm in 24-hour form, e.g. "15:33". Throws
		/// FormatException for anything else, including an empty string.
		/// </summary>
		public static TimeSpan StringToTimeSpan(string time)
		{
			if (time == null)
				throw new FormatException("No time given.");
			DateTime dt = DateTime.ParseExact(time.Trim(), "H:mm", CultureInfo.InvariantCulture);
			return dt.TimeOfDay;
		}

		/// <summary>
		/// Writes a time of day as HH:mm, e.g. "07:05"; the open bounds give an empty string.
		/// </summary>
		public static string TimeSpanToString(TimeSpan time)
		{
			if (time == MinValue || time == MaxValue)
				return string.Empty;
			DateTime dt = DateTime.MinValue + time;
			return dt.ToString("HH:mm", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// The "timeSlot" children of one "timeTable" element. No slot at all means the encoder can be
	/// used at any time.
	/// </summary>
	public class TimeTableSettingsCollection : IEnumerable
	{
		private ConfigWriter m_writer;
		private XmlElement m_xmlElement;
		private ArrayList m_list = new ArrayList();

		internal TimeTableSettingsCollection(XmlElement element, ConfigWriter writer)
		{
			m_xmlElement = element;
			m_writer = writer;

			// Populate the collection from the XML element
			XmlNodeList nodes = m_xmlElement.SelectNodes(TimeTable.TimeSlotElement);
			foreach (XmlElement el in nodes)
			{
				TimeTableSettings settings = new TimeTableSettings(m_writer, el);
				InternalAdd(settings);
			}
		}

		/// <summary>
		/// The "timeTable" element; RemoteEncoderSettings puts it in place of its current one.
		/// </summary>
		internal XmlElement XmlElement
		{
			get { return m_xmlElement; }
		}

		// Properties
		public int Count { get { return m_list.Count; } }
		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

		/// <summary>
		/// Internal add method to add a setting to the data model
		/// </summary>
		internal void InternalAdd(TimeTableSettings settings)
		{
			m_list.Add(settings);
		}

		public TimeTableSettings Add()
		{
			// Adds an empty "timeSlot" element and takes it back out if wrapping it fails.
			XmlElement xmlEl = m_xmlElement.OwnerDocument.CreateElement(TimeTable.TimeSlotElement);
			m_xmlElement.AppendChild(xmlEl);
			TimeTableSettings settings = null;

			try
			{
				settings = new TimeTableSettings(m_writer, xmlEl);
				InternalAdd(settings);
			}
			catch
			{
				m_xmlElement.RemoveChild(xmlEl);
				throw;
			}

			m_writer.SetDirty();

			return settings;
		}

		public void Remove(TimeTableSettings settings)
		{
			m_list.Remove(settings);
			m_xmlElement.RemoveChild(settings.XmlElement);
			m_writer.SetDirty();
		}

		/// <summary>
		/// Removes every slot, which leaves the encoder usable at any time.
		/// </summary>
		public void Clear()
		{
			foreach (TimeTableSettings settings in m_list)
				m_xmlElement.RemoveChild(settings.XmlElement);
			m_list.Clear();
			m_writer.SetDirty();
		}

		/// <summary>
		/// A copy on a deep clone of the element that is not in the document, kept to put back
		/// when an edit is cancelled.
		/// </summary>
		public TimeTableSettingsCollection Clone()
		{
			XmlElement el = (XmlElement)m_xmlElement.CloneNode(true);
			return new TimeTableSettingsCollection(el, m_writer);
		}
	}
	#endregion
}

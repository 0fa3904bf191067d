/*
 * Holds the criteria for one show filter loaded from XML: text fields for channel, title, episode
 * and source name, an in-or-out flag, and two date ranges for air and completion dates.
 * ShowFilter.Load walks the child elements of its container and hands the date elements to
 * DateRange.Load, which reads their start and end attributes. An unloaded DateRange spans every
 * representable date, so Contains is true for any date and its Has properties report no bound.
 */
using System;
using System.Globalization;
using System.Xml;

namespace EtiVo.Service.Api
{
    /// <summary> Simple in memory representation of a date range</summary>
    public class DateRange
    {
        #region Private member variables
        private DateTime m_start = DateTime.MinValue;
        private DateTime m_end = DateTime.MaxValue;
        #endregion
        #region Constructors
        public DateRange(DateTime start, DateTime end)
        {
            m_start = start;
            m_end = end;
        }
        public DateRange()
        {
        }
        #endregion
        #region Methods
        public DateTime Start
        {
            get
            {
                return m_start;
            }
            set
            {
                m_start = value;
            }
        }
        public DateTime End
        {
            get
            {
                return m_end;
            }
            set
            {
                m_end = value;
            }
        }
        public bool Contains(DateTime date)
        {
            // Both ends are inclusive: with Start and End equal, only that exact instant matches.
            return  date >= m_start && date <= m_end;
        }
        private static void ReadAttribute(XmlReader reader, string attribute, ref DateTime date)
        {
            string val = reader.GetAttribute(attribute);
            if (Utils.IsNullOrEmpty(val)) return;
            // Text that DateTime.Parse cannot read throws FormatException; the invariant culture
            // reads month before day.
            date = DateTime.Parse(val, CultureInfo.InvariantCulture);
            
        }
        public void Load(XmlReader reader)
        {
            ReadAttribute(reader, "start", ref m_start);
            // Attribute names are matched exactly as written here, "start" lower case and "End"
            // capitalised, since XML names are case-sensitive.
            ReadAttribute(reader, "End", ref m_end);
        }
        public bool HasStart
        {
            get
            {
                // Compares calendar days, so any start falling on the first representable day
                // counts as no start.
                return m_start.Date > DateTime.MinValue.Date;
            }
        }
        public bool HasEnd
        {
            get
            {
                // Likewise, any end on the last representable day counts as no end.
                return m_end.Date < DateTime.MaxValue.Date;
            }
        }
        public bool HasRange
        {
            get
            {
                return HasEnd || HasStart;
            }
        }
        #endregion
    }

    /// <summary> We poll tivo's metawarehouse at 16001 and engage the show detection 
    /// within this watcher process.  We make a choice one way or the other about
    /// whether we think the show is worth queueing.  This filter is the heuristic evaluator
    /// that filters out all of the garbage.
    /// We look at channel, time, duration, etc.  We're not quite ready to play CSI but
    /// in a few years I would not be surprised if there's some attempt to catch
    /// a show by the script narritive</summary>
    public class ShowFilter
    {
        #region Private member variables
        private string m_title = string.Empty;
        private string m_episode = string.Empty;
        private string m_channel = string.Empty;
        private string m_sourceName = string.Empty;
        private DateRange m_airRange = new DateRange();
        private DateRange m_completeRange = new DateRange();
        /// <summary>
        /// Stays true when the XML has no FilterIn element.
        /// </summary>
        private bool m_filterIn = true;
        #endregion
        #region Constructors
        public ShowFilter()
        {
        }
        #endregion
        #region Methods
        public string Title
        {
            get
            {
                return m_title;
            }
        }
        public string Episode
        {
            get
            {
                return m_episode;
            }
        }
        public string Channel
        {
            get
            {
                return m_channel;
            }
        }
        public string SourceName
        {
            get
            {
                return m_sourceName;
            }
        }
        public DateRange AirRange
        {
            get
            {
                return m_airRange;
            }
        }
        public DateRange CompleteRange
        {
            get
            {
                return m_completeRange;
            }
        }
        public bool FilterIn
        {
            get
            {
                return m_filterIn;
            }
        }
        public void Load(XmlTextReader reader)
        {
            string startElement = reader.Name;
            while(reader.Read())
            {
                // Reset for every node so a FilterIn value never carries over from an earlier
                // element.
                string v = null;
                switch(reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The && chain stops at the first call that returns true, so each element
                        // is offered to these names in this order; only when none returns true are
                        // FilterIn and the date elements tried.
                        if (!Utils.ReadStringElement(reader, "Channel", ref m_channel)
                            && !Utils.ReadStringElement(reader, "Title", ref m_title)
                            && !Utils.ReadStringElement(reader, "Episode", ref m_episode)
                            && !Utils.ReadStringElement(reader, "SourceName", ref m_sourceName))
                        {
                            if (Utils.ReadStringElement(reader, "FilterIn", ref v))
                                m_filterIn = v == bool.TrueString;
                            else if (reader.Name == "AirDate")
                                m_airRange.Load(reader);
                            else if (reader.Name == "CompleteDate")
                                m_completeRange.Load(reader);
                        }
                        break;                            
                    case XmlNodeType.EndElement:
                        // Ends at the end tag bearing the container's name; if the input runs out
                        // first, the method returns with whatever was read.
                        if (reader.Name == startElement)
                            return;
                        break;
                }
            }
        }
        #endregion
    }
}

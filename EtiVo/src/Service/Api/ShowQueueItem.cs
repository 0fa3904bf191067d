/*
 * Parses one show's queue entry from XML into read-only status, timing, metadata and video-file
 * data. Read walks the nodes under the reader's current element and passes each start tag to
 * ProcessBaseInfo, which matches it by name against the known fields. VideoFiles and the three
 * people lists go to helpers that consume their whole subtree up to its own end tag. When the walk
 * ends, Read fills in defaults and turns the collected status and show-type text into enum values.
 * Equality and hashing use ShowName alone.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;

namespace EtiVo.Service.Api
{
    /// <summary>
    /// Description of ShowQueueItem.
    /// </summary>
    public class ShowQueueItem : Result
    {
        /// <summary>
        /// ShowName is the item's identity for Equals and GetHashCode; starting at String.Empty
        /// keeps GetHashCode from failing on an item that never saw a ShowName element.
        /// </summary>
        private string m_showName = String.Empty;
        public string ShowName
        {
            get { return m_showName; }
        }

        /// <summary>
        /// The member names match the Lib.Status strings, and Read converts the raw status text to
        /// this enum only when the text is exactly one of these names.
        /// </summary>
        public enum Status
        {
            NotInQueue,
            Pending,
            Preparing,
            Fetching,
            Fetched,
            Encoding,
            Encoded,
            GeneratingPreviews,
            Success,
            Failed
        }

        /// <summary>
        /// Raw status text as received; it is kept even when it is not an enum name, in which case
        /// ItemStatus stays NotInQueue.
        /// </summary>
        private string m_statusString = String.Empty;
        private Status m_status = Status.NotInQueue;

        public Status ItemStatus
        {
            get { return m_status; }
        }

		private Lib.ShowType m_showType = Lib.ShowType.Episodic;
        public Lib.ShowType ShowType
        {
            get { return m_showType; }
        }

        string m_showTypeString = String.Empty;
        public string ShowTypeString
        {
            get { return m_showTypeString; }
        }

        public string ItemStatusString
        {
            get { return m_statusString; }
        }

        /// <summary>
        /// -1 means no PercentComplete element was read; EstimatedTime returns null for it.
        /// </summary>
        private int m_percentComplete = -1;
        public int PercentComplete
        {
            get { return m_percentComplete; }
        }

        private string m_startDate = String.Empty;
        public string StartDate
        {
            get { return  m_startDate; }
        }

        private string m_source = String.Empty;
        public string Source
        {
            get { return m_source; }
        }

        private string m_lastStatusChange = String.Empty;
        public string LastStatusChange
        {
            get { return m_lastStatusChange; }
        }

        private string m_failReason = String.Empty;
        public string FailReason
        {
            get { return m_failReason; }
        }

        /// <summary>
        /// Set only from the LastStatusChange element; MinValue means it was never read and makes
        /// EstimatedTime return null.
        /// </summary>
        private DateTime m_lastStatusChangeDate = DateTime.MinValue;

        private string m_extraInfo = String.Empty;
        public string ExtraInfo
        {
            get { return m_extraInfo; }
        }

#region Extended Info
        private string m_title = String.Empty;
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        private string m_episode = String.Empty;
        public string Episode
        {
            get { return m_episode; }
            set { m_episode = value; }
        }

        private string m_description = String.Empty;
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        private string m_channel = String.Empty;
        public string Channel
        {
            get { return m_channel; }
            set { m_channel = value; }
        }

        /// <summary>
        /// True only when the Abortable text equals "True" ignoring case; any other text gives
        /// false.
        /// </summary>
        private bool m_abortable = false;
        public bool Abortable
        {
            get { return m_abortable; }
		}


        private int m_year = 0;
        public int MovieYear
		{
			get { return m_year; }
			set { m_year = value; }
		}

        private DateTime m_finishDate = DateTime.MinValue;
        public DateTime FinishDate
        {
            get { return m_finishDate; }
            set { m_finishDate = value; }
        }

        private DateTime m_airDate = DateTime.MinValue;
        public DateTime AirDate
        {
            get { return m_airDate; }
            set { m_airDate = value; }
        }

        /// <summary>
        /// This returns the highest quality show.
        /// </summary>

        [ Obsolete("ShowQueueItem now has a collection of available files. Please use the VideoFileCollection to get to the available files.") ]
        public long FileSize
        {
            // Takes the first VideoFile in parse order, or 0 when no VideoFile element was read.
            get
            {
                return ( VideoFileCollection.Count == 0 ? 0 : VideoFileCollection[ 0 ].Size );
            }
        }

        private VideoFileCollection m_videoFiles = new VideoFileCollection();
        public VideoFileCollection VideoFileCollection
        {
            get { return m_videoFiles; }
        }

        /// <summary>
        /// These stay null until ReadCollection fills them or Read puts in empty collections, and
        /// the null test in ProcessBaseInfo means only the first element of each list name is read.
        /// </summary>
        private StringCollection m_actors = null;
        private StringCollection m_guestStars = null;
        private StringCollection m_execProducers = null;

#endregion

#region Helper Methods
        /// <summary>
        /// Estimates the remaining time, assuming progress has run at a steady rate since the last
        /// status change. For example, 25 percent after 10 minutes projects 40 minutes in all, so
        /// 30 minutes remain and "00:30:00" is returned. It returns null when no LastStatusChange
        /// was parsed, or when PercentComplete is below 0, above 100 or exactly 0, which also
        /// avoids dividing by zero.
        /// </summary>
        public string EstimatedTime
        {
            get
            {
                if ( m_lastStatusChangeDate == DateTime.MinValue )
                    return null;
                if ( this.PercentComplete < 0 || this.PercentComplete > 100 )
                    return null;

                TimeSpan elapsed = DateTime.Now - m_lastStatusChangeDate;
                double percentComplete = this.PercentComplete / 100.0;
                if ( percentComplete == 0 )
                    return null;
                TimeSpan estimated = TimeSpan.FromSeconds( elapsed.TotalSeconds / percentComplete );
                estimated = estimated - elapsed;

                return String.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", estimated.Hours, estimated.Minutes, estimated.Seconds);
            }
        }
#endregion

        /// <summary>
        /// This returns the highest quality show
        /// </summary>
        [ Obsolete("ShowQueueItem now has a collection of available files. Please use the VideoFileCollection to get to the available files.") ]
        public ShowUriCollection ShowUriCollection
        {
            // Returns a new empty collection when there are no video files, so callers never get
            // null.
            get
            {
                return ( VideoFileCollection.Count == 0 ? new ShowUriCollection() : VideoFileCollection[ 0 ].ShowUriCollection );
            }
        }

        public StringCollection GuestStars
        {
            get { return m_guestStars; }
            set { m_guestStars = value; }
        }

        public StringCollection ExecProducers
        {
            get { return m_execProducers; }
            set { m_execProducers = value; }
        }

        public StringCollection Actors
        {
            get { return m_actors; }
            set { m_actors = value; }
        }

        /// <summary>
        /// Set when a ShowInfo element appears; that element is not consumed, so its children still
        /// reach ProcessBaseInfo one by one through the loop in Read.
        /// </summary>
        private bool m_hasExtendedInfo = false;
        public bool HasExtendedInfo
        {
            get { return m_hasExtendedInfo; }
        }

        private string m_remoteShowDirectory = String.Empty;
        public string RemoteShowDirectory
        {
            get { return m_remoteShowDirectory; }
        }

        /// <summary>
        /// Starts at the not-ready value and changes only when a PreviewPictureImageCount element
        /// is parsed.
        /// </summary>
        private int m_previewImageCount = Lib.XmlStrings.Session.PreviewImageCountNotReady;
        public int PreviewImageCount
        {
            get { return m_previewImageCount; }
        }

        private string m_previewImagePrefix = String.Empty;
        public string PreviewImagePrefix
        {
            get { return m_previewImagePrefix; }
        }

        public bool IsPreviewImagesReady
        {
            // True once a parsed count differs from the not-ready value.
            get { return m_previewImageCount != Lib.XmlStrings.Session.PreviewImageCountNotReady; }
        }

#region private parser methods

        /// <summary>
        /// Called once for each start tag met by Read. Each branch tries one element name, and
        /// ReadStringElement consumes the element's text only when the name matches and the target
        /// is still empty. The first occurrence of a string element therefore wins, and a repeat
        /// falls through with nothing stored. valStr starts null on every call, so numeric and date
        /// elements are parsed again on each occurrence, and a later one overwrites an earlier one.
        /// </summary>
        private void ProcessBaseInfo(XmlTextReader reader)
        {
            string valStr = null;

            if (Utils.ReadStringElement(reader, "ShowName", ref m_showName))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "Status", ref m_statusString))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "PercentComplete", ref valStr))
            {
                // Parsed with the invariant culture; text that is not an integer throws out of
                // Read.
                m_percentComplete = Int32.Parse(valStr, CultureInfo.InvariantCulture);
                return;
            }
            else if (Utils.ReadStringElement(reader, "MovieYear", ref valStr))
			{
				m_year = Int32.Parse( valStr );
			}
            else if (Utils.ReadStringElement(reader, "Abortable", ref valStr))
            {
                m_abortable = String.Compare( valStr, Boolean.TrueString, true ) == 0;
                return;
            }
            else if (Utils.ReadStringElement(reader, "StartTime", ref valStr))
            {
                // StartTime is kept only in the display form that CalcEasyDate produces.
                m_startDate = Utils.CalcEasyDate(valStr);

                return;
            }
            else if (Utils.ReadStringElement(reader, "Source", ref m_source))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "LastStatusChange", ref valStr))
            {
                // Both the parsed DateTime, which EstimatedTime uses, and the display text are
                // kept.
                m_lastStatusChangeDate = DateTime.Parse(valStr, CultureInfo.InvariantCulture);
                m_lastStatusChange = Utils.CalcEasyDate(valStr);
                return;
            }
            else if (Utils.ReadStringElement(reader, "FailReason", ref m_failReason))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "ExtraInfo", ref m_extraInfo))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "ShowType", ref m_showTypeString))
            {
                return;
            }
            else if (reader.Name == "ShowInfo")
            {
                m_hasExtendedInfo = true;
                return;
            }
            else if (Utils.ReadStringElement(reader, "Title", ref m_title))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "Episode", ref m_episode))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "Description", ref m_description))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "Channel", ref m_channel))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "FinishDate", ref valStr))
            {
                m_finishDate = DateTime.Parse(valStr, CultureInfo.InvariantCulture);
                return;
            }
            else if (Utils.ReadStringElement(reader, "AirDate", ref valStr))
            {
                m_airDate = DateTime.Parse(valStr, CultureInfo.InvariantCulture);
                return;
            }
            else if (Utils.ReadStringElement(reader, "ExtraInfo", ref m_extraInfo))
            {
                return;
            }
            else if ( reader.Name == "VideoFiles" )
            {
                ProcessVideoFiles( reader );
                return;
            }
            else if (m_actors == null && reader.Name == "Actors")
            {
                ReadCollection(reader, ref m_actors);
                return;
            }
            else if (m_guestStars == null && reader.Name == "GuestStars")
            {
                ReadCollection(reader, ref m_guestStars);
                return;
            }
            else if (m_execProducers == null && reader.Name == "ExecProducers")
            {
                ReadCollection(reader, ref m_execProducers);
                return;
            }
            else if (Utils.ReadStringElement(reader, "ShowBaseUri", ref m_remoteShowDirectory))
            {
                // A trailing slash is added so a file name can be appended straight after it, for
                // example "shows" becomes "shows/".
                if (!m_remoteShowDirectory.EndsWith("/"))
                {
                    m_remoteShowDirectory += '/';
                }
                return;
            }
            else if (Utils.ReadStringElement(reader, "PreviewImagePrefix", ref m_previewImagePrefix))
            {
                return;
            }
            else if (Utils.ReadStringElement(reader, "PreviewPictureImageCount", ref valStr))
            {
                m_previewImageCount = Int32.Parse(valStr, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Adds one VideoFile for each VideoFile element until the end tag named like the starting
        /// element is reached; an empty VideoFiles element adds nothing.
        /// </summary>
        private void ProcessVideoFiles( XmlTextReader reader )
        {
            if ( reader.IsEmptyElement )
                return;

            string rootName = reader.Name;
            VideoFile videoFile = null;

            while ( reader.Read() )
            {
                switch ( reader.NodeType )
                {
                    case XmlNodeType.Element:
                        {
                            if ( reader.Name == "VideoFile" )
                            {
                                // The file is added as soon as its start tag is read, so a later
                                // Uris element can still fill in its addresses.
                                videoFile = new VideoFile();
                                string fileSize = reader.GetAttribute( "FileSize" );

                                try
                                {
                                    // NumberStyles.Number accepts group separators and surrounding
                                    // whitespace, so "1,048,576" gives 1048576; other text throws
                                    // FormatException, which is swallowed and leaves Size at 0.
                                    videoFile.Size = Int64.Parse( fileSize, NumberStyles.Number, CultureInfo.InvariantCulture );
                                }
                                catch ( FormatException ) { }

                                videoFile.FormatName = reader.GetAttribute( "Type" );
                                videoFile.EncoderSettingsDescription = reader.GetAttribute( "EncoderSettingsDescription" );
                                m_videoFiles.Add( videoFile );
                            }
                            else
                                if ( reader.Name == "Uris" && videoFile != null )
                                {
                                    videoFile.ReadUris( reader );
                                }

                            break;
                        }
                    case XmlNodeType.EndElement:
                        if ( reader.Name == rootName )
                            return;
                        break;
                }
            }
        }

        /// <summary>
        /// Each child element's text becomes one entry, in document order, until the end tag of the
        /// starting element. An empty element leaves coll null, which Read then replaces with an
        /// empty collection.
        /// </summary>
        private void ReadCollection(XmlTextReader reader, ref StringCollection coll)
        {
            if (reader.IsEmptyElement)
                return;

            String rootName = reader.Name;

            coll = new StringCollection();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            string data = reader.ReadString();
                            coll.Add(data);
                            break;
                        }
                    case XmlNodeType.EndElement:
                        if (reader.Name == rootName)
                            return;
                        break;
                }
            }
        }
        /// <summary>
        /// Reads from the current position of Reader, whose name on entry is the end tag that stops
        /// the loop, so the reader must sit on this item's element when Read is called.
        /// </summary>
        public override void Read()
        {
            string rootName = Reader.Name;
            bool done = false;

            while ( !done && Reader.Read() )
            {
                switch ( Reader.NodeType )
                {
                    case XmlNodeType.Element:
                        {
                            ProcessBaseInfo( Reader );
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            if ( Reader.Name == rootName )
                                done = true;
                            break;
                        }
                }
            }

            // fill in our blanks in case anything is null
            if (m_statusString == String.Empty)
            {
                m_statusString = Lib.Status.NotInQueue;
            }

            if (m_actors == null)
            {
                m_actors = new StringCollection();
            }

            if (m_execProducers == null)
            {
                m_execProducers = new StringCollection();
            }

            if (m_guestStars == null)
            {
                m_guestStars = new StringCollection();
            }

			// Enum.IsDefined with a string matches exact, case-sensitive names only, so "Encoding"
			// becomes Status.Encoding while "encoding" or unknown text leaves ItemStatus at
			// NotInQueue.
			if ( Enum.IsDefined( typeof( Status ), m_statusString ) )
				m_status = ( Status )Enum.Parse( typeof( Status ), m_statusString );

			// Empty or unknown show-type text leaves ShowType at Episodic.
			if ( Enum.IsDefined( typeof( Lib.ShowType ), m_showTypeString ) )
				m_showType = ( Lib.ShowType )Enum.Parse( typeof( Lib.ShowType ), m_showTypeString );
              
        }
#endregion
        /// <summary>
        /// Two items are equal when their ShowName matches, whatever their status or files;
        /// GetHashCode uses the same field, so hashed collections agree with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            ShowQueueItem sqi = obj as ShowQueueItem;
            if (sqi == null)
                return false;

            return (sqi.ShowName == this.ShowName);
        }

        public override int GetHashCode()
        {
            return this.ShowName.GetHashCode();
        }
    }
}

using System;

namespace EtiVo.Lib
{
    // The XmlStrings class is used for all of the element and attribute names
    // used to compose the objects in the configuration and status files.  They
    // are used by convention only.
    //
    // The attributes that are the generic ones, or pretty sparsely used are as
    // class members directly.  Those that are used in several objects
    // (typically from among the common ones listed at the beginning of this class)
    // are in regions corresponding to the objects.
    //
    // These are all objects that are part of the configuration or status file
    // with possibly some few exceptions as documented with the associated
    // members.
    public class XmlStrings
    {
        /// <summary>
        /// The private constructor keeps this holder of constants from being created.
        /// </summary>
        private XmlStrings() {}

        // The ErrorLogs class
        public class EtiVoErrorLog
        {
            public const string Top = "EtiVoErrorLog";
            public const string Message = "Message";
            public const string Action = "Action";
            public const string Details = "Details";
            public const string Help = "Help";
        }

        // The NotificationSettings class
        public class Notification
        {
            // The top-level element name of the node that comprises a sub-tree in
            // the configuration document's XML.
            public const string DocumentElement = "NotificationSettings";

            // The section element that contains all Notification entries.
            public const string NotificationsElement = "Notifications";

            // The top-level element for a single Notification item.
            public const string NotificationElement = "Notification";

            // The show name (part of the filter info)
            public const string ShowName = "ShowName";

            // The episode name (also part of the filter info)
            public const string Episode = "Episode";

            // The channel name (also part of the filter info).
            public const string Channel = "Channel";

            // The type of notification (either "Once" or "Permanent")
            public const string Type = "Type";

            // The email address to send notifications to.
            public const string Email = "Email";

            // The id for a particular item - used to remove items from the list.
            public const string Id = "Id";

            // The enabled/disabled state
            public const string Active = "Active";

            private Notification() {}
        }

        // The BanList class
        public class BanList
        {
			// The top-level element name of the node that comprises a sub-tree in
			// the configuration document's XML.
			public const string DocumentElement = "BanListSettings";
			
			// The section element that contains all Signature entries.
			public const string SignaturesElement = "Signatures";
			
			// The element that represents a single Signature.
			public const string SignatureElement = "Signature";

			// The Id attribute for a single signature
			public const string Id = "Id";

			// How to delete a signature
			public const string DeleteMethod = "DeleteMethod";
        }

        // The AutoTiVoList class
        public class AutoTiVoList
        {
			// The top-level element name of the node that comprises a sub-tree in
			// the configuration document's XML.
			public const string DocumentElement = "AutoTiVoSettings";
			
			// The section element that contains all AutoTiVoEntries.
			public const string AutoTiVoEntryCollection = "AutoTiVoEntryCollection";
			
			// The element that represents a single AutoTiVo entry.
			public const string AutoTiVoEntry = "AutoTiVoEntry";

			// The attribute that contains the id for a single AutoTiVo entry.
			public const string Id = "Id";

			// The collection of in/out filtering criteria
			public const string Filter = "Filter";

			// Whether to download all by default
			public const string AllByDefault = "AllByDefault";

			// Whether the entry is active
			public const string Active = "Active";

			// The WME file to use
			public const string WmeFileToUse = "Wme";

			// the index for the autotivoentry
			public const string Index = "Index";
        }

        // This class provides the element names used for a Filter criteria for
        // AutoTiVo entries.
        public class ShowFilter
        {
            // The title of a show
            public const string Title = "Title";

            // The episode name of one or more channels
            public const string Episode = "Episode";

            // The channel name (includes "All Channels")
            public const string Channel = "Channel";

            // The original best-guess air date given by tivo.
            public const string AirDate = "AirDate";

            // The actual completed recording date from the Tivo (best guess).
            public const string CompleteDate = "CompleteDate";

            // The starting time of the show
            public const string Start = "start";

            // The ending time of the show
            public const string End = "End";

            // Whether a given filter element should be included or excluded
            // from being considered.
            public const string FilterIn = "FilterIn";

            // The Tivo name
            public const string SourceName = "SourceName";
        }

        // The InstanceSessionData and SessionData classes
        public class Session
        {
            /////////////////////////////////////////////////////////////////////
            // For the InstanceSessionData class only.

            public const string NotificationCreated = "NotificationCreated";
            /// <summary>
            /// These names are also element or attribute names on the wire, so changing a value
            /// breaks both sides unless both change together.
            /// </summary>
            public const string AutoTiVoEntryCreated = "AutoTiVoEntryCreated";
            public const string AutoTivo = "AutoTivo";

            /////////////////////////////////////////////////////////////////////
            // For the SessionData class only.

            public const string Status = "Status";
            public const string UpTime = "UpTime";
            public const string SuccessfulEncodings = "SuccessfulEncodings";
            public const string FailedEncodings = "FailedEncodings";
            public const string TotalFetchedMegabytes = "TotalFetchedMegabytes";
            public const string AverageTransfer = "AverageTransfer";
            public const string TotalEncodedShows = "TotalEncodedShows";
            public const string QueueList = "QueueList";
            public const string ShowQueueItem = "ShowQueueItem";
            public const string ShowName = "ShowName";
            public const string Source = "Source";
            /// <summary>
            /// This has the same value as Status, so the two differ only by the element they are
            /// used under.
            /// </summary>
            public const string QueueItemStatus = "Status";
            public const string PercentComplete = "PercentComplete";
            public const string FailReason = "FailReason";
            public const string StartTime = "StartTime";
            public const string LastStatusChange = "LastStatusChange";
            public const string EncoderStatus = "EncoderStatus";
            public const string ExtraInfo = "ExtraInfo";
            public const string ShowInfo = "ShowInfo";
            public const string Title = "Title";
            public const string Episode = "Episode";
            public const string Description = "Description";
            public const string Channel = "Channel";
            public const string Uris = "Uris";
            public const string Uri = "Uri";
            public const string Protocol = "Protocol";
            public const string FinishDate = "FinishDate";
            public const string AirDate = "AirDate";
            public const string Actor = "Actor";
            public const string Actors = "Actors";
            public const string GuestStar = "GuestStar";
            public const string GuestStars = "GuestStars";
            public const string ExecProducer = "ExecProducer";
            public const string ExecProducers = "ExecProducers";
            public const string Director = "Director";
            public const string Directors = "Directors";
            /// <summary>
            /// The field name and its value differ, and the value is what appears in the XML.
            /// </summary>
            public const string PreviewImageCount = "PreviewPictureImageCount";
			/// <summary>
			/// Unlike the others this is an int: an image count of -1 means the images are not
			/// ready yet.
			/// </summary>
			public const int PreviewImageCountNotReady = -1;
            public const string PreviewImagePrefix = "PreviewImagePrefix";
            public const string ShowBaseUri = "ShowBaseUri";
            public const string Code = "Code";
            public const string Result = "Result";
            public const string Titles = "Titles";
            public const string NewVersion = "NewVersion";
            /// <summary>
            /// Several names here share one value, such as Description and NewVersionDescription,
            /// and are told apart only by their parent element.
            /// </summary>
            public const string NewVersionDescription = "Description";
            public const string NewVersionHtml = "Html";
            public const string Version = "Version";
            public const string Link = "Link";
            public const string EtiVoReady = "EtiVoReady";
            public const string InitComplete = "InitComplete";
            public const string AutoTiVoInfo = "AutoTiVoInfo";
            /// <summary>
            /// The value has a trailing 's' that the field name lacks, and it must stay as written
            /// to match the other side.
            /// </summary>
            public const string QueueAllByDefault = "QueueAllByDefaults";
            public const string EncoderSettingList = "EncoderSettingList";
            public const string EncoderSetting = "EncoderSetting";
			public const string LocationCollection = "LocationCollection";
			public const string Location = "Location";
			public const string FreeSpace = "FreeSpace";
			public const string FileSize = "FileSize";
			public const string ShowType = "ShowType";
			public const string VideoFiles = "VideoFiles";
			public const string VideoFile = "VideoFile";
			public const string EncoderSettingsDescription = "EncoderSettingsDescription";
			public const string Type = "Type";
			public const string SourceStatus = "SourceStatus";
			public const string VideoSourceList = "VideoSourceList";
			public const string VideoSource = "VideoSource";
			public const string Name = "Name";
			public const string Progress = "Progress";
			public const string Abortable = "Abortable";
			public const string OutputFileName = "OutputFileName";
			public const string TotalCount = "TotalCount";
			public const string MovieYear = "MovieYear";
			public const string Offset = "Offset";
			public const string Count = "Count";

            private Session() {}
        }

        // The ShowInfo class
        public class EtiVoInfo
        {
			// The root node for the element.
			public const string EtiVoRuntimeInfo = "EtiVoRuntimeInfo";
			/// <summary>
			/// These names describe one show's runtime state under the EtiVoRuntimeInfo root.
			/// </summary>
			public const string NeedToDelete = "NeedToDelete";
			public const string Status = "Status";
			public const string FailureReason = "FailureReason";
			public const string OriginalVideoFile = "OriginalVideoFile";
			public const string LocalXmlFileName = "LocalXmlFileName";
			public const string RemoteTYFileName = "RemoteTYFileName";
			public const string RemoteXmlFileName = "RemoteXmlFileName";
			public const string PriorityItem = "PriorityItem";
			public const string EncoderSettings = "EncoderSettings";
			public const string SkipEncoding = "SkipEncoding";
			public const string MfsFtpFileSize = "MfsFtpFileSize";
			public const string VideoSource = "VideoSource";

	        /// <summary>
	        /// The value matches the ShowInfo element used in Session, so both refer to the same
	        /// element.
	        /// </summary>
	        public const string TopElement = "ShowInfo";

			public const string Title = "Title";
			public const string Episode = "Episode";
			public const string Description = "Description";
			public const string AirDate = "AirDate";
			/// <summary>
			/// It has to keep the same value as ShowFilter.Channel.
			/// </summary>
			public const string Channel = "Channel"; // same as ShowFilter.Channel
			public const string ChannelCallsign = "ChannelCallsign";
			public const string ShowLength = "ShowLength";
			public const string Type = "Type";
			public const string EpisodeNumber = "EpisodeNumber";
			public const string RecordDate = "RecordDate";

			// actors 
			public const string Actors = "Actors";
			public const string Actor = "Actor";

			public const string GuestStars = "GuestStars";
			public const string GuestStar = "GuestStar";

			public const string ExecProducers = "ExecProducers";
			public const string ExecProducer = "ExecProducer";

			public const string Directors = "Directors";
			public const string Director = "Director";

			public const string MovieYear = "MovieYear";

			public const string Writers = "Writers";
			public const string Writer = "Writer";

			public const string Producers = "Producers";
			public const string Producer = "Producer";

			// The element used to collect the list of files (if any) that are
			// being ignored for MetaData reasons.
			public const string MDIgnoredFiles = "MetaDataIgnoredFiles";
			/// <summary>
			/// The field names are shortened, but the full MetaData names are what appear in the
			/// XML.
			/// </summary>
			public const string MDIgnoredFile = "MetaDataIgnoredFile";

            private EtiVoInfo() {}
        }
    }

}

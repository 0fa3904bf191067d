using System;
using System.Collections.Generic;

namespace EtiVo.Lib
{
    /// <summary>
    /// A bunch of strings defining the verbs in the command control protocol
    /// </summary>
    public sealed class Commands
    {
        /// <summary>
        /// Server verb that asks for show metadata to be built again; the U prefix marks it as one
        /// of the newer verbs alongside ULIST.
        /// </summary>
        public const string URegenerateMetaData = "REGENMETADATA";

        /// <summary>
        /// No-op verb; it sends nothing but a verb and only makes the server answer.
        /// </summary>
        public const string NoOp = "NOOP";
        
        /// <summary> Legacy list command (ascii verb frame):  LIST </summary>
        public const string List = "LIST";

        /// <summary>
        /// Newer list verb; it sits beside the legacy LIST verb and does not replace it, so both
        /// strings must stay as they are.
        /// </summary>
        public const string UList = "ULIST";

        /// <summary>
        /// Keyword naming the source of a list entry or command.
        /// </summary>
        public const string Source = "SOURCE";

        /// <summary> Empty list entry:  UListListStatus </summary>
        public const string UListStatus = "STATUS";

        /// <summary>
        /// Keyword for a signature search within a ULIST exchange.
        /// </summary>
        public const string UListSignatureSearch = "SIGSEARCH";

        /// <summary> Enqueue a given meta uri (http://ve/meta/#####):  ENQ h:mm:ss.ffff Id == </summary>
        public const string Enqueue = "ENQ";

        /// <summary> Legacy Empty List commandd for the queued programs list (not really used)
        public const string ListQueue = "LQ";

        /// <summary> Exit the command frame and close the connection:  QUIT info[optional info to broadcast] </summary>
        public const string Quit = "QUIT";

        /// <summary> Empty list entry:  UListComplete </summary>
        public const string ListComplete = "LC";

        /// <summary> Refresh the auto tivo server timer:  RESAUTOTIVO</summary>
        public const string ResetAutoTivoTimer = "RESAUTOTIVO";

        /// <summary> Gets the status of the encoder:  STAT</summary>
        public const string Status = "STAT";

        /// <summary> Queries the status of the auto queue (live tv checking service):  AUTOTIVO status == ON|OFF </summary>
        public const string AutoTivo = "AUTOTIVO";

        /// <summary>
        /// Value word for the AUTOTIVO status argument; it is compared as exact text, so keep it in
        /// upper case.
        /// </summary>
        public const string On = "ON";

        /// <summary>
        /// Value word for the AUTOTIVO status argument, paired with On.
        /// </summary>
        public const string Off = "OFF";

        /// <summary> Empty list entry:  LR UrlListReady</summary>
        public const string ListReady = "LR";

        /// <summary> Toggle prompt between active and inactive state:  PROMPT TO|TOGGLE ACTIVE|STANDBY INACTIVE|BUSY|NOSTATUSDISPLAY</summary>
        public const string Prompt = "PROMPT";

        /// <summary> Prioritizes a meta uri to be worked on with high priority:  PRI id == </summary>
        public const string Prioritize = "PRI";

        /// <summary> Create a notification handler:  CN id == </summary>
        public const string CreateNotification = "CN";

        /// <summary> Sets the options based on the id:  SN id == active == options == </summary>
        public const string SetNotification = "SN";

        /// <summary> The notification id (a * is all of them):  id == </summary>
        public const string NotificationId = "ID";

        /// <summary> The notification last active timer id (a * is all of them):  id == </summary>
        public const string NotificationActive = "ACTIVE";

        /// <summary> The notification options (events that the notification should take interest in):  options == {ALL|ENCODER_STATUS|QUEUE_STATUS|LIVE_TV_STATUS|COWARD_MODE_STATUS} </summary>
        public const string NotificationOptions = "OPTIONS";

        /// <summary> Retrieve the current notification list:  LN </summary>
        public const string NotificationList = "LN";

        /// <summary> Indicates that we have an email notification handler:  SN ... EMAIL==... </summary>
        public const string NotificationEmail = "EMAIL";

        /// <summary> Delete an existing notification, using the id as the match:  DN id == </summary>
        public const string DeleteNotification = "DN";

        /// <summary> Sets the encryption password for the notifications:  PASSWORD pass == </summary>
        public const string Password = "PASSWORD";

        /// <summary> Turn off all encoding processes and shutdown service:  SHUTDOWN </summary>
        public const string Shutdown = "SHUTDOWN";



        /// <summary> Run an encoder process:  ENCODER src == [dst == ][trans == ][work ==] {START|ABORT|STATUS} </summary>
        public const string EncoderCommand = "ENCODER";

        /// <summary> THe source file on which to act:  src == </summary>
        public const string EncoderSource = "SRC";

        /// <summary> Holds the result of the last encoder command, the result remains after the encoder has finished:  RESULT(:src) message </summary>
        public const string EncoderResultPrefix = "RESULT";

        /// <summary> The transformation file (.xsl) for the start command:  trans == </summary>
        public const string EncoderTransformationFile = "TRANS";

        /// <summary> The work directory for the start command:  work == </summary>
        public const string EncoderWorkDir = "WORK";

        /// <summary> Start the parameter based encoding process:  START </summary>
        public const string EncoderStart = "START";

        /// <summary> Query the state of the parameter based encoding process:  STATUS </summary>
        public const string EncoderStatus = "STATUS";

        /// <summary> Abort the parameter based encoding process:   ABORT</summary>
        public const string EncoderAbort = "ABORT";

        /// <summary> Query the availablity of the parameter based encoding to run a given command string</summary>
        public const string EncoderAvail = "AVAIL";

        /// <summary> The encoder settings list can be applied to any tivo/machine</summary>
        public const string EncoderAvailAlways = "ALWAYS";
        
        /// <summary> The encoder settings list can only be applied to a single tivo/machine</summary>
        public const string EncoderAvailNever = "NEVER";

        /// <summary> Empty list entry:  ULR url</summary>
        public const string UListReady = "ULR";

        /// <summary> The showname (title of the show)</summary>
        public const string TitleArg = "TITLE";

        /// <summary> Type title of the show (from showtype enum field)
        public const string ShowTypeArg = "SHOWTYPE";
        
        /// <summary> Type title of the show (from showtype enum field)
        public const string ShowTypeMovie = "MOVIE";
        
        /// <summary> Type title of the show (from showtype enum field)
        public const string ShowTypeSeries = "SERIES";

        /// <summary> The episode name</summary>
        public const string EpisodeArg = "EPISODE";

        /// <summary> The number of recent days back that we want, excluding any date ranges below</summary>
        public const string RecentDaysArg = "RECENTDAYS";
        
        /// <summary> The from query index, index into the results if you wish to get a given range of the results</summary>
        public const string FromIndexArg = "FROM";

        /// <summary> The from query count, only this many results are returned</summary>
        public const string CountIndexArg = "COUNT";

        /// <summary> Used to specify the column used to sort the results, defaults to finishdate of flag missing </summary>
        public const string SortByArg = "SORTBY";

        /// <summary> Used to specify the direction used to sort, defaults to descending date if flag missing </summary>
        public const string SortDirArg = "SORTDIR";

        /// <summary> Value used to sort by title </summary>
        public const string SortByFinishDateVal = "FINISHDATE";

        /// <summary> Value used to sort by title </summary>
        public const string SortByTitleVal = "TITLE";

        /// <summary> Value used to sort by airdate</summary>
        public const string SortByAirDateVal = "AIRDATE";
        
        /// <summary> Value used to sort by episode</summary>
        public const string SortByEpisodeVal = "EPISODE";

        /// <summary> Value used to sort by title </summary>
        public const string SortByTotalCount = "COUNT";

        /// <summary> Value to sort followed by asc or desc direction </summary>
        public const string SortDirAscVal = "ASC";

        /// <summary> Value to sort followed by asc or desc direction </summary>
        public const string SortDirDescVal = "DESC";

        /// <summary> Empty list entry:  UListTitle title</summary>
        public const string ListTitles = "LT";

        /// <summary> Delete the give url:  DEL url [PERM]</summary>
        public const string Delete = "DEL";

        /// <summary> Delete permanetely</summary>
        public const string DeletePermanent = "PERM";

        /// <summary> Delete an resource associated with the particular episode </summary>
        public const string DeleteSpecific = "SPEC";

        /// <summary> Delete an resource associated with the particular episode </summary>
        public const string DeleteRemove = "REMOVE";
        
        /// <summary> Set the Auto Tivo params (deprecated)</summary>
        public const string SetAutoTiVoInfo = "SETAUTOTIVO";

        /// <summary> set the queue all flag</summary>
        public const string QueueAllByDefault = "QUEUEALLBYDEFAULT";

        /// <summary> Empty list entry:  LE</summary>
        public const string EncoderSettingList = "LE";

        /// <summary> Empty list entry:  LVS</summary>
        public const string ListVideoSources = "LVS";

        /// <summary> Empty list entry:  UENQ</summary>
        public const string UEnqueue = "UENQ";

        /// <summary> Show name on Tivo</summary>
        public const string ShowName = "SHOWNAME";

        /// <summary> Get/Set/Create WME file</summary>
        public const string WmeFile = "WMEFILE";

        /// <summary> Move TD list entry</summary>
        public const string MoveTo = "MOVETO";

        /// <summary> Search on TD with regex</summary>
        public const string Search = "SEARCH";

        /// <summary> Ban Show from TD list</summary>
        public const string Ban = "BAN";

        /// <summary> Clear Failed entries from TD</summary>
        public const string ClearFailed = "CLEARFAILED";

        /// <summary> Abort </summary>
        public const string Abort = "ABORT";

        /// <summary> File Name </summary>
        public const string FileName = "FILENAME";

        /// <summary> Force </summary>
        public const string Force = "FORCE";

        /// <summary> Create AutoTivo </summary>
        public const string CreateAutoTiVo = "CAT";

        /// <summary> Set AutoTivo </summary>
        public const string SetAutoTiVo = "SAT";

        /// <summary> Delete AutoTivo </summary>
        public const string DeleteAutoTiVo = "DAT";

        /// <summary> List AutoTivo </summary>
        public const string ListAutoTiVo = "LAT";

        /// <summary> Title filter </summary>
        public const string FilterTitle = "TITLE";

        /// <summary> Episode name filter </summary>
        public const string FilterEpisode = "EPISODENAME";

        /// <summary> Channel filter </summary>
        public const string FilterChannel = "CHANNEL";

        /// <summary> Airdate min </summary>
        public const string FilterAirDateStart = "AIRSTART";

        /// <summary> Airdate max </summary>
        public const string FilterAirDateEnd = "AIREND";

        /// <summary> Complete date min </summary>
        public const string FilterCompleteDateStart = "COMPLETESTART";

        /// <summary> Complete date max </summary>
        public const string FilterCompleteDateEnd = "COMPLETEEND";

        /// <summary> Include flag </summary>
        public const string FilterInclusion = "INCLUDE";

        /// <summary> Source file name </summary>
        public const string FilterSourceName = "SOURCENAME";

        /// <summary> Show Type </summary>
        public const string FilterShowType = "SHOWTYPE";

        /// <summary> Active </summary>
        public const string AutoTiVoEntryActive = "ACTIVE";

        /// <summary> Autotivo Entry Id </summary>
        public const string AutoTiVoEntryId = "ID";

        /// <summary> Restart an existing task (PENDING, RUNNING, or FAILED </summary>
        public const string Restart = "RESTART";

        #region Constructors
        /// <summary>
        /// Private constructor, so the class is never created and only holds constants. Several
        /// values repeat across verbs (TITLE, STATUS, ABORT, ID, ACTIVE, SHOWTYPE, COUNT), so the
        /// meaning of a word comes from where it sits in the command.
        /// </summary>
        private Commands()
        {
        }
        #endregion
    }
}

namespace EtiVo.Service.Api
{
    // Options for deleting a sig
    public enum DeleteMethod
    {
        /// <summary>
        /// Values are counted from zero in this order, so members can only be added at the end if
        /// the numbers are stored or sent.
        /// </summary>
        Remove = 0,
        Specific,
        Permanent
    }
}

namespace EtiVo.Lib
{
    // Abstraction of all the status values that might be in a ShowInfo structure
    public enum EncoderStatus
    {
        /// <summary>
        /// The numbers are given explicitly so a stored or sent value keeps its meaning even if the
        /// members are reordered.
        /// </summary>
        NotRunning = 0,
        No = 0,

        Running = 1,

        Success = 2,
        Done = 2,
        Finished = 2,

        Failure = 3,
        Failed = 3
    }

    // Return Codes
    public enum ReturnCode
    {
        // Success codes, with result data
        SilentSuccess = 100,
        CommandOkay = SilentSuccess,
        /// <summary>
        /// Codes from 100 up mean success and codes from 400 up mean failure, so a new code must go
        /// into the matching range.
        /// </summary>
        Success = 101,
        DataFollows = Success,
        DeletionDeferred = 102,
        NothingDeleted = DeletionDeferred,

        // Failures
        UnknownCommand = 401,
        CantFindItem   = 402,
        ItemNotFound = CantFindItem,
        ErrorGettingList = 403,
        ListQueryFailure = ErrorGettingList,
        BadParams = 404,
        CustomFormattingError = BadParams,
        AlreadyEnqueued = 405,
        ItemAlreadyQueued = AlreadyEnqueued,
        NeedPassword = 406,
        IncorrectPassword = NeedPassword,
        CantShutdown = 407,
        NotRunningAsService = CantShutdown,
        EncoderStarted = 408,
        EncoderAlreadyStarted = EncoderStarted,
        NoEncoder = 409,
        EncoderNotStarted = NoEncoder,
        EncoderAvailable = 410,
        EncoderUnavailable = 411,
        NoShowOrBadState = 412,
        RemoveFromQueueFailed = NoShowOrBadState,
        AbortFailed = 413,
        CouldNotDelete = AbortFailed,
        CantSetMetadata = 414,
        MissingFileData = CantSetMetadata,
        CantFindFile = 415,
        NoFileFound = CantFindFile,

        // Session is ended.
        Goodbye = 999,
        QuitSession = Goodbye
    }

    // The two possible show types (Movie or Episodic)
    public enum ShowType
    {
        Movie,
        Episodic,
        Unknown,
        TV
    }

	// The states of a video source
	public enum SourceStatus
    {
        // Not specified
        Unknown,

        // Not ready for use
        NotReady,

        // Ready, but out of date
        Stale,

        // Being updated right now
        Updating,

        // Ready to use
        Ready,

        // The names the sources (EtiVoSrvDll) and the queue window (EtiVoControl) use
        None, Initializing, Initialized, Ok, NotOk, Bad, Completed, Error, Fatal, Paused,
        Offline, Waiting, Running, Idle
    }
}

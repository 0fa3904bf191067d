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

        Running = 1,

        Success = 2,

        Failure = 3
    }

    // Return Codes
    public enum ReturnCode
    {
        // Success codes, with result data
        SilentSuccess = 100,
        /// <summary>
        /// Codes from 100 up mean success and codes from 400 up mean failure, so a new code must go
        /// into the matching range.
        /// </summary>
        Success = 101,
        DeletionDeferred = 102,

        // Failures
        UnknownCommand = 401,
        CantFindItem   = 402,
        ErrorGettingList = 403,
        BadParams = 404,
        AlreadyEnqueued = 405,
        NeedPassword = 406,
        CantShutdown = 407,
        EncoderStarted = 408,
        NoEncoder = 409,
        EncoderAvailable = 410,
        EncoderUnavailable = 411,
        NoShowOrBadState = 412,
        AbortFailed = 413,
        CantSetMetadata = 414,
        CantFindFile = 415,

        // Session is ended.
        Goodbye = 999
    }

    // The two possible show types (Movie or Episodic)
    public enum ShowType
    {
        Movie,
        Episodic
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
        Ready
    }
}

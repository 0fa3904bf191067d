namespace EtiVo.Service {
	/// <summary>
	/// The values are fixed explicitly, so stored levels keep their meaning; the member names are
	/// used exactly as spelled.
	/// </summary>
	public enum LogType {
		Error = 0,
		Warnning = 1,
		Info = 2,
		Verbose = 3
	}
}

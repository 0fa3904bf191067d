/*
 * Severity levels from Forced (-1) to Debug (4); several names share one value.
 */
namespace EtiVo.Service {
	public enum LogType {
		Forced = -1,
		Error = 0,
		Essential = Error,
		Warnning = 1,
		Warning = Warnning,
		Info = 2,
		Normal = Info,
		Verbose = 3,
		Details = Verbose,
		Trace = Verbose,
		Debug = 4
	}
}

/*
 * Names the module a log entry comes from, as passed to Logger and LoggerService.Log.
 */
namespace EtiVo.Service {
	internal enum LogMod {
		General = 0,
		WM9Encoder = 1,
		FtpFetcher = 2,
		Session = 3,
		Queue = 4,
		QueueItem = 5,
		Notifications = 6,
		Maintainance = 7,
		Configuration = 8,
		AssemblyManager = 9,
		AddinManager = 10,
		Addin = 11,
		TiVoToGo = 12,
		EtiVoFetcher = 13,
		Encode = 14,
		Core = 15,
		/// <summary>
		/// Default is 16, not zero; the zero value is General.
		/// </summary>
		Default = 16,
		ShowInfo = 17
	}
}

/*
 * Three fix outcomes; ReadWriteError is only another name for Error (0).
 */
namespace EtiVo.Service {
	internal enum FixResult {
		Error = 0,
		FileOK = 1,
		FileFixed = 2,
		ReadWriteError = Error
	}
}

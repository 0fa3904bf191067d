/*
 * Three-way verdict: Accept (zero, the default), Unknown or Reject.
 */
namespace EtiVo.Service {
	internal enum Fit {
		Accept = 0,
		Unknown = 1,
		Reject = 2
	}
}

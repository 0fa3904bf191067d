using System;

namespace EtiVo.Service {
	/// <summary>
	/// This exception is used to indicate an error during
	/// initialization.
	/// </summary>
	internal class InitializationErrorException:  Exception {
		/// <summary>
		/// Signals a failure while the service is starting up.
		/// </summary>
		internal InitializationErrorException (string message) : base (message) {
		}

		internal InitializationErrorException (string message, Exception inner) : base (message, inner) {
		}
	}
}

/*
 * Location error that always attaches the same advice: check that the location exists and is
 * accessible.
 */
using System;

namespace EtiVo.Service {
	internal class LocationException : EtiVoException {
		const string LocationAction = "Please review the EtiVo configuration to see that the specified location actually exists and is accessible.";

		internal LocationException (string message) : base (message, LocationAction) {
		}

		internal LocationException (string message, Exception inner) : base (message, LocationAction, inner) {
		}
	}
}

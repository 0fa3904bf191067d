/*
 * Exception type for API errors, carrying a message and optionally an inner cause.
 */
using System;

namespace EtiVo.Service.Api
{
	public class EtiVoException : Exception
	{
		public EtiVoException(string message) : base(message)
		{
		}
		public EtiVoException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}

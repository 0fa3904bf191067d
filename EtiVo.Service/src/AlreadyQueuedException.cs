using System;

namespace EtiVo.Service
{
	/// <summary>
	/// Summary description for AlreadyQueuedException.
	/// </summary>
	public class AlreadyQueuedException : Exception
	{
		/// <summary>
		/// Carries no message or data; the exception type alone is the signal.
		/// </summary>
		public AlreadyQueuedException()
		{
		}
	}
}

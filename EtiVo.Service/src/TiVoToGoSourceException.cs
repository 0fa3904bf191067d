using System;

namespace EtiVo.Service
{
	/// <summary>
	/// A TiVo To Go source cannot reach its TiVo, e.g. while discovery has not found it yet.
	/// </summary>
	internal class TiVoToGoSourceException : Exception
	{
		internal TiVoToGoSourceException(string message)
			: base(message)
		{
		}
	}
}

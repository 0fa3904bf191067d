using System;

namespace EtiVo.Service.Management
{
	#region ConfigException
	/// <summary>
	/// An exception that is thrown when there is a problem reading or writing the Config settings
	/// </summary>
	public class ConfigException : Exception
	{
		/// <summary>
		/// Creates a new instance of the ConfigException
		/// </summary>
		/// <param name="message">The exception message</param>
		public ConfigException(string message) : base(message)
		{
		}
	}
	#endregion
}

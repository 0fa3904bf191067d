/*
 * Groups string constants that name result codes, such as a bad email or a missing user; private
 * constructors keep both classes from being instantiated.
 */
namespace EtiVo.Center
{
	public class Constants
	{
		public class Codes
		{
			public const string Unknown = "Unknown";
			public const string BadEmail = "BadEmail";
			public const string BadName = "BadName";
			public const string EmailExists = "EmailExists";
			public const string UserNotFound = "UserNotFound";
			public const string ServiceDown = "ServiceDown";

			private Codes()
			{
			}
		}

		private Constants()
		{
		}
	}
}

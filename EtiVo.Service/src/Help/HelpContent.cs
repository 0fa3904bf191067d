namespace EtiVo.Service.Help
{
	#region HelpContent
	/// <summary>
	/// Only holds help topic names; the private constructor stops it being created.
	/// </summary>
	class HelpContent
	{
        //Help topic
        internal const string UserWithBlankPassword = "User_With_Blank_Password";

        //Help topic
        internal const string WhyEtiVoNeedsCredentials = "why_etivo_needs_credentials";

		private HelpContent()
		{
		}
	}
	#endregion
}

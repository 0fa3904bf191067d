using System;

namespace EtiVo.Service.Addin
{
	#region VideoSourceInfoAttribute
	/// <summary>
	/// This attribute is used to determine the information about the video source class for the application 
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class VideoSourceInfoAttribute : Attribute
	{
		/// <summary>
		/// Read from a video source class; the configuration class stays null unless the attribute
		/// sets it.
		/// </summary>
		private Type m_configurationClass = null;
		private string m_description = string.Empty;
		private string m_shortName = string.Empty;

		public VideoSourceInfoAttribute()
		{
		}

		public Type ConfigurationClass
		{
			get { return m_configurationClass; }
			set	{ m_configurationClass = value; }
		}

		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		public string ShortName
		{
			get { return m_shortName; }
			set { m_shortName = value; }
		}
	}
	#endregion
}

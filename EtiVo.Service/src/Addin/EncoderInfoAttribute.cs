using System;

namespace EtiVo.Service.Addin
{
	#region EncoderInfoAttribute
	 /// <summary>
	 /// This attribute is used to determine the information about the encoder type for the application
	 /// </summary>
	public class EncoderInfoAttribute : Attribute
	{
		/// <summary>
		/// Read from an encoder class to fill its description, short name and configuration type.
		/// </summary>
		private Type m_configurationType;
		private string m_description = string.Empty;
		private string m_shortName = string.Empty;

		public EncoderInfoAttribute()
		{
		}

		public string Description
		{
			get { return m_description; }
			set	{ m_description = value; }
		}

		public Type ConfigurationType
		{
			get { return m_configurationType; }
			set { m_configurationType = value; }
		}

		public string ShortName
		{
			get { return m_shortName; }
			set { m_shortName = value; }
		}
	}
	#endregion
}

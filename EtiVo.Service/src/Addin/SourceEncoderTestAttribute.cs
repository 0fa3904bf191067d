using System;

namespace EtiVo.Service.Addin
{
	/// <summary>
	/// Names and describes a source encoder test, and only once per class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class SourceEncoderTestAttribute : Attribute
	{
		string m_name;
		string m_description;

		public SourceEncoderTestAttribute(string name, string description)
		{
			m_name = name;
			m_description = description;
		}

		public string Name { get { return m_name; } }
		public string Description { get { return m_description; } }
	}
}

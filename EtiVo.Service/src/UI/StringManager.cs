using System;
using System.Resources;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// The strings of the configuration UI (the hover help of ConfigForm: "mc_" plus a control's
	/// name), kept in the StringManager resource of this assembly.
	/// </summary>
	internal class StringManager
	{
		private static ResourceManager m_resources = new ResourceManager(typeof(StringManager));

		/// <summary>
		/// Null when there is no string of that name.
		/// </summary>
		internal static string GetString(string key)
		{
			return m_resources.GetString(key);
		}

		private StringManager()
		{
		}
	}
}

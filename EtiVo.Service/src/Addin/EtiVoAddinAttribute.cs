using System;

namespace EtiVo.Service.Addin
{
	#region EtiVoAddinAttribute
	/// <summary>
	/// This attribute is used to determine if an IEtiVoAddin is supported by EtiVoService
	/// </summary>
	public class EtiVoAddinAttribute : Attribute
	{
	}
	#endregion
}

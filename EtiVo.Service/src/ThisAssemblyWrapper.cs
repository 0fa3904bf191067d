using System.Reflection;

namespace EtiVo.Service
{
	/// <summary>
	/// Wraps the service's own assembly, so its built-in sources and encoders are found like those
	/// of the add-ins.
	/// </summary>
	class ThisAssemblyWrapper : AssemblyWrapper
	{
		internal override bool Load()
		{
			return true;
		}

		internal override Assembly Assembly
		{
			get { return Assembly.GetExecutingAssembly(); }
		}
	}
}

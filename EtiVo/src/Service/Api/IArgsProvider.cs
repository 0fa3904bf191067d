namespace EtiVo.Service.Api
{
	// The IArgsProvider interface is used to provide a way to convert an object's
	// properties into a linearized string
	internal interface IArgsProvider
	{
		/// <summary>
		/// Returns the object's properties as one string, to be sent as arguments.
		/// </summary>
		string GetArgs();
	}
}

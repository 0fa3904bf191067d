namespace EtiVo.Service {
	/// <summary>
	/// Creates a wrapper for the compiled assembly in the specified file.
	/// </summary>
	internal delegate CompiledAssemblyWrapper CompiledAssemblyWrapperFactory(string filename);
}

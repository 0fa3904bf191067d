namespace EtiVo.Service.Addin {
	/// <summary>
	/// Implemented by all addins.
	/// </summary>
	public interface IEtiVoAddin {
		/// <summary>
		/// Initialize is given the application first; StartupComplete comes as a separate step.
		/// </summary>
		void Initialize(Application application);
		void StartupComplete();
	}
}

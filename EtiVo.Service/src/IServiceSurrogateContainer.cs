namespace EtiVo.Service {
	/// <summary>
	/// Provides access to the service surrogate.
	/// </summary>
	public interface IServiceSurrogateContainer {
		/// <summary>
		/// The interface is public, so code outside this assembly can obtain the surrogate through
		/// it.
		/// </summary>
		EtiVoServiceSurrogate GetSurrogate();
	}
}

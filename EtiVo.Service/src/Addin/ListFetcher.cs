using System.Collections;

namespace EtiVo.Service.Addin
{
	/// <summary>
	/// Base class for all custom source fetchers.
	/// </summary>
	public abstract class ListFetcher : ItemProcess
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		protected ListFetcher() {}


		/// <summary>
		/// Returns a list of TivoShows 
		/// </summary>
		/// <returns>  List of queue items to be fetched and more.</returns>
		protected internal abstract ICollection GetFileList();
	}
}

using EtiVo.Service.Addin;

namespace EtiVo.Service.Addin
{
    /// <summary>
    /// This is the fetcher factory that is used to create a fetcher.
    /// </summary>
    public abstract class FetcherFactory 
    {
        /// <summary>
        /// Derived factories report whether a new fetch may be started.
        /// </summary>
        protected internal abstract bool CanIssueFetch
        {
            get;
        }

    }
}

/*
 * Keeps the addins that AddinManager created and initialized, each paired with the AssemblyWrapper
 * it came from, in a list that foreach can walk. Items stay in insertion order, which is the order
 * the addins were created in.
 */
using System.Collections;

namespace EtiVo.Service
{
	/// <summary>
	/// Summary description for AddinWrapper.
	/// </summary>
	class AddinWrapper
	{
		private object m_addin;
		/// <summary>
		/// Kept alongside the instance, but no member here exposes it.
		/// </summary>
		private AssemblyWrapper m_assemblyWrapper;

		internal AddinWrapper(AssemblyWrapper assemblyWrapper, object addin)
		{
			m_addin = addin;
			m_assemblyWrapper = assemblyWrapper;
		}

		internal object Addin
		{
			get 
			{
				return m_addin;
			}
		}
	}

	/// <summary>
	/// Summary description for AddinWrapperCollection.
	/// </summary>
	class AddinWrapperCollection : System.Collections.IEnumerable
	{
		private ArrayList m_list = new ArrayList();

		internal AddinWrapperCollection()
		{
		}

		#region Properties

		internal int Count { get { return m_list.Count;}}

		internal AddinWrapper this[int index]
		{
			get {return (AddinWrapper)m_list[index];}
		}


		#endregion

		#region Methods
		internal void Add(AddinWrapper wrapper)
		{
			m_list.Add(wrapper);
		}


		#endregion


		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		#endregion
	}
}

using System;

namespace EtiVo.Service.Addin
{
	#region class OperationAbortedException
	public class OperationAbortedException : Exception
	{
		/// <summary>
		/// Thrown to report that the user cancelled an operation.
		/// </summary>
		public OperationAbortedException()
			: base("Operation cancelled by the user.")
		{
		}
	}
	#endregion
}

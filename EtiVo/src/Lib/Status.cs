/*
 * Holds the status names as fixed strings, one per member of the ShowQueueItem.Status enum and
 * spelled the same, so raw status text can be compared with them or used as a default. The private
 * constructor prevents instances, so the instance method Inter cannot be called from outside the
 * class.
 */
namespace EtiVo.Lib
{
	/// <summary>
	/// Summary description for Status.
	/// </summary>
	public class Status
	{
		/// <summary>
		/// Returns its argument unchanged.
		/// </summary>
		public string Inter( string st )
		{
			return st;	
		}

		private Status()
		{
		}
		
		public static readonly string NotInQueue = "NotInQueue";
		public static readonly string Pending = "Pending";
		public static readonly string Preparing = "Preparing";
		public static readonly string Fetching = "Fetching";
		public static readonly string Fetched = "Fetched";
		public static readonly string Encoding = "Encoding";
		public static readonly string Encoded = "Encoded";        
        public static readonly string GeneratingPreviews = "GeneratingPreviews";        
		public static readonly string Success = "Success";
		public static readonly string Failed = "Failed";
	}
}

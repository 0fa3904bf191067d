// This is the documentation section
/////////////////////////////////////////////////////////////////////////////
/// <summary>
/// <para>
/// This callback provides an async notification callback useful to know when a
/// requested operation is complete and the data is ready for access.
/// </para>
/// </summary>
/////////////////////////////////////////////////////////////////////////////
namespace EtiVo.Service.Api
{
	// Notification callback prototype (show item is ready)
	public delegate bool QueueItemReadyCallback(ShowQueueItem item);
}

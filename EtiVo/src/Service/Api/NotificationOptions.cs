// This is the documentation section
/////////////////////////////////////////////////////////////////////////////
/// <summary>
/// <para>
/// The AddNotification API needs to know what sort of notification it is
/// collecting.
/// </para>
/// </summary>
/////////////////////////////////////////////////////////////////////////////
namespace EtiVo.Service.Api
{
	/// <summary>
	/// Once is 0 and Permanent is 1; changing the order changes the stored numbers.
	/// </summary>
	public enum NotificationOptions
	{
		// We only notify once
		Once,

		// We remain valid until removed
		Permanent
	}
}

/*
 * Two notification options: Once (zero, the default) or Permanent.
 */
namespace EtiVo.Service {
	internal enum NotificationOptions {
		Once = 0,
		Permanent = 1
	}
}

/*
 * Four delete methods, from None (0, the default) to Permanent (3).
 */
namespace EtiVo.Service {
	internal enum DeleteMethod {
		None = 0,
		Remove = 1,
		Specific = 2,
		Permanent = 3
	}
}

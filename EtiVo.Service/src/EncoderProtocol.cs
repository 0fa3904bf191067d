/*
 * Five encoder protocol messages; Finish is zero, the enum default.
 */
namespace EtiVo.Service {
	internal enum EncoderProtocol {
		Finish = 0,
		Error = 1,
		HelloMaster = 2,
		HelloSlave = 3,
		OutputFile = 4
	}
}

/*
 * Demux errors (0-2), then remux errors (3-5): cannot run, returned error, file not found.
 */
namespace EtiVo.Service {
	internal enum TtgErrorType {
		CantRunDemux = 0,
		DemuxReturnedError = 1,
		DemuxFileNotFound = 2,
		CantRunRemux = 3,
		RemuxReturnedError = 4,
		RemuxFileNotFound = 5
	}
}

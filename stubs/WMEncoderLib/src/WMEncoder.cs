// Stand-in for the COM interop library of Windows Media Encoder 9 (WMEncoderLib): the encoder's
// interfaces, states and events as WM9Encoder and the WMV9 encoder settings dialog use them.
using System;

namespace WMEncoderLib
{
	/// <summary>The states an encoder goes through, reported by WMEncoder.OnStateChange.</summary>
	public enum WMENC_ENCODER_STATE
	{
		WMENC_ENCODER_STARTING = 1,
		WMENC_ENCODER_RUNNING = 2,
		WMENC_ENCODER_STOPPING = 3,
		WMENC_ENCODER_STOPPED = 4
	}

	public enum WMENC_SOURCE_TYPE
	{
		WMENC_AUDIO = 1,
		WMENC_VIDEO = 2
	}

	public delegate void _IWMEncoderEvents_OnStateChangeEventHandler(WMENC_ENCODER_STATE enumState);

	/// <summary>An error while encoding, as an HRESULT; OnStateChange reports STOPPED after it.</summary>
	public delegate void _IWMEncoderEvents_OnErrorEventHandler(int hResult);

	/// <summary>
	/// Encodes the sources of its source group with the group's profile into File.LocalFileName.
	/// Start returns at once; the encode runs in the background and ends with the STOPPED state.
	/// </summary>
	public interface WMEncoder
	{
		event _IWMEncoderEvents_OnStateChangeEventHandler OnStateChange;
		event _IWMEncoderEvents_OnErrorEventHandler OnError;

		IWMEncSourceGroupCollection SourceGroupCollection { get; }
		IWMEncFile File { get; }
		IWMEncStatistics Statistics { get; }
		WMENC_ENCODER_STATE RunState { get; }

		/// <summary>Checks the set-up and reads the length of the sources.</summary>
		void PrepareToEncode(bool Prepare);
		void Start();
		/// <summary>Ends a running encode; the file then holds what was encoded so far.</summary>
		void Stop();
	}

	public interface IWMEncSourceGroupCollection
	{
		/// <summary>The encoder encodes the first group added.</summary>
		IWMEncSourceGroup Add(string bstrName);
	}

	public interface IWMEncSourceGroup
	{
		IWMEncSource AddSource(WMENC_SOURCE_TYPE enumSrcType);
		IWMEncProfile2 Profile { get; set; }
	}

	public interface IWMEncSource
	{
		/// <summary>bstrInput is a file name; scheme and init data are not used for files.</summary>
		void SetInput(string bstrInput, string bstrScheme, string bstrInitData);
		/// <summary>The length of the source in milliseconds, known after PrepareToEncode.</summary>
		int Duration { get; }
	}

	public interface IWMEncFile
	{
		string LocalFileName { get; set; }
	}

	public interface IWMEncStatistics
	{
		/// <summary>How much of the sources has been encoded, in milliseconds.</summary>
		long EncodingTime { get; }
	}

	/// <summary>
	/// A Windows Media profile (the encoder setting file): the bit rates of the audio and video streams and the video
	/// frame size.
	/// </summary>
	public interface IWMEncProfile2
	{
		void LoadFromFile(string bstrFileName);
	}
}

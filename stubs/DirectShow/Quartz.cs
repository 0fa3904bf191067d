// Stand-in for DirectShow (quartz.dll) as 002's DShowFilterDump uses it: the source filter
// registered for a file extension under HKCR\Media Type\Extensions, which loads the file
// (IFileSourceFilter) and hands its stream out through the output pin's IAsyncReader. Linux has no
// DirectShow: the stream is dumped to MPEG program stream with Debian's ffmpeg, and the registry
// entries are Mono's (written by DllRegisterServer; DirectShow.targets runs it after the build).
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

[Guid("f8fcec8c-b4dc-4947-bbd2-652fa46346b4")]
internal unsafe struct IBaseFilter
{
	private IntPtr m_object;

	private AsyncFileSource Filter { get { return (AsyncFileSource)ComObject.From(m_object); } }

	internal int QueryInterface(_GUID* riid, void** ppv) { return Filter.QueryInterface(riid, ppv); }
	internal uint AddRef() { return Filter.AddRef(); }
	internal uint Release() { return Filter.Release(); }
	internal int EnumPins(IEnumPins** ppEnum) { return Filter.EnumPins(ppEnum); }
}

[Guid("1775dc43-3e42-4f54-86ae-078b8f460232")]
internal unsafe struct IFileSourceFilter
{
	private IntPtr m_object;

	private AsyncFileSource Filter { get { return (AsyncFileSource)ComObject.From(m_object); } }

	internal int QueryInterface(_GUID* riid, void** ppv) { return Filter.QueryInterface(riid, ppv); }
	internal uint AddRef() { return Filter.AddRef(); }
	internal uint Release() { return Filter.Release(); }
	/// <summary>pmt (the media type wanted) is ignored: the output is always MPEG program stream.</summary>
	internal int Load(char* pszFileName, void* pmt) { return Filter.Load(new string(pszFileName)); }
}

[Guid("895a64e9-f617-40d6-bd27-65870303b062")]
internal unsafe struct IEnumPins
{
	private IntPtr m_object;

	private PinEnumerator Enumerator { get { return (PinEnumerator)ComObject.From(m_object); } }

	internal int QueryInterface(_GUID* riid, void** ppv) { return Enumerator.QueryInterface(riid, ppv); }
	internal uint AddRef() { return Enumerator.AddRef(); }
	internal uint Release() { return Enumerator.Release(); }
	/// <summary>S_FALSE when fewer than cPins were left.</summary>
	internal int Next(uint cPins, IPin** ppPins, uint* pcFetched) { return Enumerator.Next(cPins, ppPins, pcFetched); }
}

[Guid("e8d8bf86-ce64-46bf-b0e4-32849d449b9c")]
internal unsafe struct IPin
{
	private IntPtr m_object;

	private OutputPin Pin { get { return (OutputPin)ComObject.From(m_object); } }

	internal const int PINDIR_INPUT = 0;
	internal const int PINDIR_OUTPUT = 1;

	internal int QueryInterface(_GUID* riid, void** ppv) { return Pin.QueryInterface(riid, ppv); }
	internal uint AddRef() { return Pin.AddRef(); }
	internal uint Release() { return Pin.Release(); }
	internal int QueryDirection(int* pPinDir) { *pPinDir = PINDIR_OUTPUT; return ComObject.S_OK; }
}

[Guid("b556e672-ae00-4773-8883-a69586a1dc7d")]
internal unsafe struct IAsyncReader
{
	private IntPtr m_object;

	private OutputPin Pin { get { return (OutputPin)ComObject.From(m_object); } }

	internal int QueryInterface(_GUID* riid, void** ppv) { return Pin.QueryInterface(riid, ppv); }
	internal uint AddRef() { return Pin.AddRef(); }
	internal uint Release() { return Pin.Release(); }
	internal int Length(long* pTotal, long* pAvailable) { return Pin.Length(pTotal, pAvailable); }
	/// <summary>S_FALSE when the stream ended before lLength bytes.</summary>
	internal int SyncRead(long llPosition, int lLength, byte* pBuffer) { return Pin.SyncRead(llPosition, lLength, pBuffer); }
}

internal static class Quartz
{
	/// <summary>The extensions the stand-in source filter reads: MPEG and TiVo TY files.</summary>
	internal static readonly string[] Extensions = { ".mpg", ".mpeg", ".mp2", ".vob", ".ty" };

	/// <summary>
	/// Registers the source filter: HKCR\CLSID\{clsid}\InprocServer32 (the managed class, for
	/// CoCreateInstance) and HKCR\Media Type\Extensions\.ext "Source Filter" for each extension.
	/// </summary>
	internal static void DllRegisterServer()
	{
		string clsid = typeof(AsyncFileSource).GUID.ToString("B");
		using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("CLSID\\" + clsid))
			key.SetValue("", "File Source (ffmpeg)");
		using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("CLSID\\" + clsid + "\\InprocServer32"))
			key.SetValue("Class", typeof(AsyncFileSource).AssemblyQualifiedName);
		foreach (string extension in Extensions)
		{
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("Media Type\\Extensions\\" + extension))
				key.SetValue("Source Filter", clsid);
		}
	}
}

/// <summary>
/// The source filter: Load dumps the file's streams with ffmpeg into a temporary MPEG program
/// stream, which its one output pin serves.
/// </summary>
[Guid("734a339e-d958-4bff-af69-6c27e7a0a3f3")]
internal unsafe class AsyncFileSource : ComObject
{
	private string m_streamFile;

	protected override bool Implements(Guid iid)
	{
		return iid == typeof(IBaseFilter).GUID || iid == typeof(IFileSourceFilter).GUID;
	}

	internal string StreamFile { get { return m_streamFile; } }

	internal int Load(string fileName)
	{
		if (m_streamFile != null)
			return E_UNEXPECTED;
		if (!File.Exists(fileName))
			return HResult(new FileNotFoundException("Could not find the file.", fileName));
		string streamFile = Path.GetTempFileName();
		ProcessStartInfo si = new ProcessStartInfo("ffmpeg", string.Format("-v error -nostdin -y -i \"{0}\" -map 0:v? -map 0:a? -c copy -f vob \"{1}\"", fileName, streamFile));
		si.UseShellExecute = false;
		si.RedirectStandardError = true;
		try
		{
			using (Process ffmpeg = Process.Start(si))
			{
				string errors = ffmpeg.StandardError.ReadToEnd();
				ffmpeg.WaitForExit();
				if (ffmpeg.ExitCode != 0)
					throw new InvalidDataException("ffmpeg could not read " + fileName + ": " + errors.Trim());
			}
		}
		catch (Exception e)
		{
			File.Delete(streamFile);
			return HResult(e);
		}
		m_streamFile = streamFile;
		return S_OK;
	}

	internal int EnumPins(IEnumPins** ppEnum)
	{
		if (ppEnum == null)
			return E_POINTER;
		*ppEnum = (IEnumPins*)new PinEnumerator(this).Interface();
		return S_OK;
	}

	protected override void Final()
	{
		if (m_streamFile != null)
			File.Delete(m_streamFile);
	}
}

internal unsafe class PinEnumerator : ComObject
{
	private AsyncFileSource m_filter;
	private bool m_done;

	internal PinEnumerator(AsyncFileSource filter)
	{
		m_filter = filter;
		m_filter.AddRef();
	}

	protected override bool Implements(Guid iid)
	{
		return iid == typeof(IEnumPins).GUID;
	}

	internal int Next(uint cPins, IPin** ppPins, uint* pcFetched)
	{
		uint fetched = 0;
		if (cPins > 0 && !m_done)
		{
			ppPins[0] = (IPin*)new OutputPin(m_filter).Interface();
			m_done = true;
			fetched = 1;
		}
		if (pcFetched != null)
			*pcFetched = fetched;
		return fetched == cPins ? S_OK : S_FALSE;
	}

	protected override void Final()
	{
		m_filter.Release();
	}
}

internal unsafe class OutputPin : ComObject
{
	private AsyncFileSource m_filter;

	internal OutputPin(AsyncFileSource filter)
	{
		m_filter = filter;
		m_filter.AddRef();
	}

	protected override bool Implements(Guid iid)
	{
		return iid == typeof(IPin).GUID || iid == typeof(IAsyncReader).GUID;
	}

	internal int Length(long* pTotal, long* pAvailable)
	{
		if (m_filter.StreamFile == null)
			return E_UNEXPECTED;
		long length = new FileInfo(m_filter.StreamFile).Length;
		*pTotal = length;
		*pAvailable = length;
		return S_OK;
	}

	internal int SyncRead(long position, int length, byte* buffer)
	{
		if (m_filter.StreamFile == null)
			return E_UNEXPECTED;
		try
		{
			byte[] data = new byte[length];
			int read = 0;
			using (FileStream stream = new FileStream(m_filter.StreamFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				stream.Position = position;
				int n;
				while (read < length && (n = stream.Read(data, read, length - read)) > 0)
					read += n;
			}
			Marshal.Copy(data, 0, (IntPtr)buffer, read);
			return read == length ? S_OK : S_FALSE;
		}
		catch (Exception e)
		{
			return HResult(e);
		}
	}

	protected override void Final()
	{
		m_filter.Release();
	}
}

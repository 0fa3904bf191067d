// Stand-in for DirectShow (quartz.dll) as EtiVoInterop's DShowFilterDump uses it: the source filter
// registered for a file extension under HKCR\Media Type\Extensions, which GetRegisteredExtensions
// lists. Linux has no DirectShow: the entries are Mono's registry's, written by DllRegisterServer
// (DirectShow.targets runs it after the build). The interfaces are there as the types that Info
// and Module.cs hold; only Release, which Info's destructor calls, is reached.
using System;
using Microsoft.Win32;

internal unsafe struct IBaseFilter
{
	private IntPtr m_object;

	internal uint Release() { return ComObject.From(m_object).Release(); }
}

internal unsafe struct IFileSourceFilter
{
	private IntPtr m_object;

	internal uint Release() { return ComObject.From(m_object).Release(); }
}

internal struct IEnumPins
{
	private IntPtr m_object;
}

internal unsafe struct IPin
{
	private IntPtr m_object;

	internal uint Release() { return ComObject.From(m_object).Release(); }
}

internal unsafe struct IAsyncReader
{
	private IntPtr m_object;

	internal uint Release() { return ComObject.From(m_object).Release(); }
}

internal static class Quartz
{
	/// <summary>DirectShow's File Source (Async.) filter, which reads MPEG files.</summary>
	private const string AsyncReaderClsid = "{E436EBB5-524F-11CE-9F53-0020AF0BA770}";

	/// <summary>The extensions the source filter is registered for: MPEG and TiVo TY files.</summary>
	internal static readonly string[] Extensions = { ".mpg", ".mpeg", ".mp2", ".vob", ".ty" };

	/// <summary>Registers HKCR\Media Type\Extensions\.ext "Source Filter" for each extension.</summary>
	internal static void DllRegisterServer()
	{
		foreach (string extension in Extensions)
		{
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("Media Type\\Extensions\\" + extension))
				key.SetValue("Source Filter", AsyncReaderClsid);
		}
	}
}

// Stand-in for the COM runtime (ole32.dll) and the C++ runtime's operator new/delete that EtiVoInterop's
// native half called: interface pointers to managed objects (the stand-in COM server in
// stubs/WMFormatSDK) and task memory. No COM class is registered here: CoCreateInstance finds none.
using System;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>A GUID as the Windows headers lay it out: the same 16 bytes as System.Guid.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _GUID
{
	internal uint Data1;
	internal ushort Data2;
	internal ushort Data3;
	internal fixed byte Data4[8];
}

/// <summary>
/// An interface pointer. Every pointer the stand-ins hand out points at one block that holds a
/// GCHandle of the managed object behind it; the interface structs of the stand-ins share this
/// layout, so a pointer of one interface may be cast to another after QueryInterface.
/// </summary>
[Guid("6cd3fd4c-f95e-4f57-a7ad-ef81ce8f58ea")]
internal struct IUnknown
{
	private IntPtr m_object;
}

/// <summary>
/// The managed object behind an interface pointer, reference counted as COM counts: the block is
/// freed when the last reference is released.
/// </summary>
internal abstract unsafe class ComObject
{
	internal const int S_OK = 0;
	internal const int E_NOINTERFACE = unchecked((int)0x80004002);
	internal const int E_POINTER = unchecked((int)0x80004003);
	internal const int E_FAIL = unchecked((int)0x80004005);
	internal const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
	internal const int E_INVALIDARG = unchecked((int)0x80070057);
	internal const int E_INSUFFICIENT_BUFFER = unchecked((int)0x8007007A);
	internal const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

	private IntPtr* m_block;
	private int m_refs;

	protected ComObject()
	{
		m_block = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size);
		*m_block = GCHandle.ToIntPtr(GCHandle.Alloc(this));
	}

	internal static ComObject From(IntPtr handle)
	{
		return (ComObject)GCHandle.FromIntPtr(handle).Target;
	}

	/// <summary>True for the interfaces, besides IUnknown, that the object answers to.</summary>
	protected abstract bool Implements(Guid iid);

	/// <summary>A new reference to the object, as an interface pointer.</summary>
	internal void* Interface()
	{
		AddRef();
		return m_block;
	}

	internal int QueryInterface(_GUID* riid, void** ppv)
	{
		if (ppv == null)
			return E_POINTER;
		Guid iid = *(Guid*)riid;
		if (iid != typeof(IUnknown).GUID && !Implements(iid))
		{
			*ppv = null;
			return E_NOINTERFACE;
		}
		*ppv = Interface();
		return S_OK;
	}

	internal uint AddRef()
	{
		return (uint)Interlocked.Increment(ref m_refs);
	}

	internal uint Release()
	{
		int refs = Interlocked.Decrement(ref m_refs);
		if (refs == 0)
		{
			GCHandle.FromIntPtr(*m_block).Free();
			Marshal.FreeHGlobal((IntPtr)m_block);
			m_block = null;
			Final();
		}
		return (uint)refs;
	}

	/// <summary>Runs when the last reference is gone.</summary>
	protected virtual void Final()
	{
	}

	/// <summary>The HRESULT a COM server returns for a failure.</summary>
	internal static int HResult(Exception e)
	{
		int hr = Marshal.GetHRForException(e);
		return hr < 0 ? hr : E_FAIL;
	}
}

internal static unsafe class Ole32
{
	internal static void* CoTaskMemAlloc(uint cb)
	{
		try
		{
			return (void*)Marshal.AllocCoTaskMem((int)cb);
		}
		catch (OutOfMemoryException)
		{
			return null;
		}
	}

	internal static void CoTaskMemFree(void* pv)
	{
		Marshal.FreeCoTaskMem((IntPtr)pv);
	}

	/// <summary>No COM class is registered on this machine.</summary>
	internal static int CoCreateInstance(_GUID* rclsid, IUnknown* pUnkOuter, uint dwClsContext, _GUID* riid, void** ppv)
	{
		if (ppv == null)
			return ComObject.E_POINTER;
		*ppv = null;
		return ComObject.REGDB_E_CLASSNOTREG;
	}
}

/// <summary>The C++ runtime's operator new and delete.</summary>
internal static unsafe class Msvcrt
{
	internal static void* New(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	internal static void Delete(void* p)
	{
		if (p != null)
			Marshal.FreeHGlobal((IntPtr)p);
	}
}

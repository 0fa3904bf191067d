using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using caddr_t=System.IntPtr;
using DWORD=System.UInt32;
using size_t=System.UInt32;
using Microsoft.Win32;

#pragma warning disable 626 //ECMA CLI required private implementation details
#pragma warning disable 169 //Never Used Warning

internal partial class Module  // global functions
{
    #region Unmanaged Functions

    /// <summary>
    /// PreserveSig: failures come back as the returned HRESULT instead of an exception, so every
    /// caller must check the value.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static unsafe int CoCreateInstance(_GUID* rclsid, IUnknown* outer, uint context, _GUID* riid, void** ppv) { return Ole32.CoCreateInstance(rclsid, outer, context, riid, ppv); }

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static unsafe void delete(void* memory) { Msvcrt.Delete(memory); }

    /// <summary>
    /// Pairs with CoTaskMemAlloc below; the two allocators must not be mixed.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static unsafe void CoTaskMemFree(void* memory) { Ole32.CoTaskMemFree(memory); }

    /// <summary>
    /// Returns null when the allocation fails, and callers treat that as out of memory.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static unsafe void* CoTaskMemAlloc(uint size) { return Ole32.CoTaskMemAlloc(size); }

    /// <summary>
    /// Used to allocate the Info block in the DShowFilterDump constructor, and that block is
    /// released through delete.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static unsafe void* @new(uint size) { return Msvcrt.New(size); }
    /// <summary>
    /// The new editor is written through the editor pointer and the HRESULT is returned unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static unsafe int WMCreateEditor(IWMMetadataEditor** editor) { return WMVCore.WMCreateEditor(editor); }

    #endregion

    #region Native Method Helpers

    /// <summary>
    /// Module.ReleaseInfo always runs first. The storage is freed only when bit 0 of flags is set,
    /// so flags 0 keeps the memory and flags 1 frees it. The original address is returned in both cases,
    /// even when it now dangles.
    /// </summary>
    public static unsafe void* DestroyInfo(EtiVo.Interop.Info* info, uint flags)
    {
        Module.ReleaseInfo(info);
        if ((flags & 1) != 0)
        {
            Module.delete(info);
        }//end of if
        return info;
    }//end of DestroyInfo

    /// <summary>
    /// A zeroed pointer slot makes the wrapped pointer start out null. Every Init* helper below
    /// follows the same pattern.
    /// </summary>
    public static unsafe PointerBase_IBaseFilter* InitBaseFilterPointerBase(PointerBase_IBaseFilter* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitBaseFilterPointerBase

    /// <summary>
    /// Returns the stored pointer with no null check and no AddRef, so the caller must know it is
    /// set before calling through it.
    /// </summary>
    public static unsafe __UnknownConstPtr_IBaseFilter* BaseFilterPointerArrow(Pointer_IBaseFilter* ptr)
    {
        return *(__UnknownConstPtr_IBaseFilter**)ptr;
    }//end of BaseFilterPointerArrow

    public static unsafe PointerBase_IPin* InitPinPointerBase(PointerBase_IPin* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitPinPointerBase

    /// <summary>
    /// Hands out the slot itself so a COM out-parameter can fill it. Anything already held there is
    /// overwritten and not released.
    /// </summary>
    public static unsafe IPin** PinPointerAddress(Pointer_IPin* ptr)
    {
        return (IPin**)ptr;
    }//end of PinPointerAddress

    public static unsafe __UnknownConstPtr_IPin* PinPointerArrow(Pointer_IPin* ptr)
    {
        return *(__UnknownConstPtr_IPin**)ptr;
    }//end of PinPointerArrow

    /// <summary>
    /// Compares raw addresses only, with no QueryInterface identity check. The result is marshalled
    /// as a one-byte bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool PinPointerEquals(Pointer_IPin* ptr, IPin* pT)
    {
        return *(IPin**)ptr == pT;
    }//end of PinPointerEquals

    public static unsafe PointerBase_IFileSourceFilter* InitFileSourceFilterPointerBase(PointerBase_IFileSourceFilter* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitFileSourceFilterPointerBase

    public static unsafe IFileSourceFilter** FileSourceFilterPointerAddress(Pointer_IFileSourceFilter* ptr)
    {
        return (IFileSourceFilter**)ptr;
    }//end of FileSourceFilterPointerAddress

    public static unsafe __UnknownConstPtr_IFileSourceFilter* FileSourceFilterPointerArrow(Pointer_IFileSourceFilter* ptr)
    {
        return *(__UnknownConstPtr_IFileSourceFilter**)ptr;
    }//end of FileSourceFilterPointerArrow

    public static unsafe PointerBase_IAsyncReader* InitAsyncReaderPointerBase(PointerBase_IAsyncReader* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitAsyncReaderPointerBase

    public static unsafe IAsyncReader** AsyncReaderPointerAddress(Pointer_IAsyncReader* ptr)
    {
        return (IAsyncReader**)ptr;
    }//end of AsyncReaderPointerAddress

    public static unsafe __UnknownConstPtr_IAsyncReader* AsyncReaderPointerArrow(Pointer_IAsyncReader* ptr)
    {
        return *(__UnknownConstPtr_IAsyncReader**)ptr;
    }//end of AsyncReaderPointerArrow

    public static unsafe PointerBase_IEnumPins* InitEnumPinsPointerBase(PointerBase_IEnumPins* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitEnumPinsPointerBase

    public static unsafe IEnumPins** EnumPinsPointerAddress(Pointer_IEnumPins* ptr)
    {
        return (IEnumPins**)ptr;
    }//end of EnumPinsPointerAddress

    public static unsafe __UnknownConstPtr_IEnumPins* EnumPinsPointerArrow(Pointer_IEnumPins* ptr)
    {
        return *(__UnknownConstPtr_IEnumPins**)ptr;
    }//end of EnumPinsPointerArrow

    public static unsafe Pointer_IBaseFilter* InitBaseFilterPointer(Pointer_IBaseFilter* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitBaseFilterPointer

    public static unsafe Pointer_IPin* InitPinPointer(Pointer_IPin* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitPinPointer

    public static unsafe Pointer_IFileSourceFilter* InitFileSourceFilterPointer(Pointer_IFileSourceFilter* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitFileSourceFilterPointer

    public static unsafe Pointer_IAsyncReader* InitAsyncReaderPointer(Pointer_IAsyncReader* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitAsyncReaderPointer

    public static unsafe Pointer_IEnumPins* InitEnumPinsPointer(Pointer_IEnumPins* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitEnumPinsPointer

    /// <summary>
    /// Ownership stays with the wrapper, because no reference is added here.
    /// </summary>
    public static unsafe IPin* PinPointerGet(Pointer_IPin* ptr)
    {
        return *(IPin**)ptr;
    }//end of PinPointerGet

    public static unsafe PointerBase_IWMHeaderInfo3* InitHeaderInfoPointerBase(PointerBase_IWMHeaderInfo3* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitHeaderInfoPointerBase

    /// <summary>
    /// The same ownership rule as PinPointerGet applies, since the pointer is returned as stored.
    /// </summary>
    public static unsafe IWMHeaderInfo3* HeaderInfoPointerGet(Pointer_IWMHeaderInfo3* ptr)
    {
        return *(IWMHeaderInfo3**)ptr;
    }//end of HeaderInfoPointerGet

    public static unsafe IWMHeaderInfo3** HeaderInfoPointerAddress(Pointer_IWMHeaderInfo3* ptr)
    {
        return (IWMHeaderInfo3**)ptr;
    }//end of HeaderInfoPointerAddress

    public static unsafe __UnknownConstPtr_IWMHeaderInfo3* HeaderInfoPointerArrow(Pointer_IWMHeaderInfo3* ptr)
    {
        return *(__UnknownConstPtr_IWMHeaderInfo3**)ptr;
    }//end of HeaderInfoPointerArrow

    public static unsafe Pointer_IWMHeaderInfo3* InitHeaderInfoPointer(Pointer_IWMHeaderInfo3* ptr)
    {
        *(IntPtr*)ptr = IntPtr.Zero;
        return ptr;
    }//end of InitHeaderInfoPointer

    #endregion
}//end of Module

#pragma warning restore 169 //Never Used Warning
#pragma warning restore 626 //ECMA CLI required private implementation details

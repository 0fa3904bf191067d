// Stand-in for the ATL smart pointers (atlbase.h) that EtiVoInterop's native half was compiled with, under
// the names Module.cs gives their instantiations: PointerBase_X = CComPtrBase<X>, Pointer_X =
// CComPtr<X> (both one interface pointer), __UnknownConstPtr_X = _NoAddRefReleaseOnCComPtr<X> (the
// interface as operator-> returns it).

internal unsafe struct PointerBase_IBaseFilter { internal IBaseFilter* p; }
internal unsafe struct Pointer_IBaseFilter { internal IBaseFilter* p; }
internal struct __UnknownConstPtr_IBaseFilter { private System.IntPtr m_object; }

internal unsafe struct PointerBase_IPin { internal IPin* p; }
internal unsafe struct Pointer_IPin { internal IPin* p; }
internal struct __UnknownConstPtr_IPin { private System.IntPtr m_object; }

internal unsafe struct PointerBase_IFileSourceFilter { internal IFileSourceFilter* p; }
internal unsafe struct Pointer_IFileSourceFilter { internal IFileSourceFilter* p; }
internal struct __UnknownConstPtr_IFileSourceFilter { private System.IntPtr m_object; }

internal unsafe struct PointerBase_IAsyncReader { internal IAsyncReader* p; }
internal unsafe struct Pointer_IAsyncReader { internal IAsyncReader* p; }
internal struct __UnknownConstPtr_IAsyncReader { private System.IntPtr m_object; }

internal unsafe struct PointerBase_IEnumPins { internal IEnumPins* p; }
internal unsafe struct Pointer_IEnumPins { internal IEnumPins* p; }
internal struct __UnknownConstPtr_IEnumPins { private System.IntPtr m_object; }

internal unsafe struct PointerBase_IWMHeaderInfo3 { internal IWMHeaderInfo3* p; }
internal unsafe struct Pointer_IWMHeaderInfo3 { internal IWMHeaderInfo3* p; }
internal struct __UnknownConstPtr_IWMHeaderInfo3 { private System.IntPtr m_object; }

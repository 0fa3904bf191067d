namespace EtiVo.Interop
{
    /// <summary>
    /// The native state of a DShowFilterDump: the DirectShow source filter made for the file's
    /// extension, its file-source interface, its output pin and that pin's reader, each held by an
    /// ATL CComPtr. Module.InitInfo constructs it in the block from Module.@new, Module.ReleaseInfo
    /// destroys it.
    /// </summary>
    internal struct Info
    {
        internal Pointer_IBaseFilter m_filter;
        internal Pointer_IFileSourceFilter m_fileSource;
        internal Pointer_IPin m_outputPin;
        internal Pointer_IAsyncReader m_reader;
    }//end of Info
}

internal partial class Module
{
    /// <summary>
    /// Info's constructor: every pointer starts out null. Returns the same block.
    /// </summary>
    public static unsafe EtiVo.Interop.Info* InitInfo(EtiVo.Interop.Info* info)
    {
        Module.InitBaseFilterPointer(&info->m_filter);
        Module.InitFileSourceFilterPointer(&info->m_fileSource);
        Module.InitPinPointer(&info->m_outputPin);
        Module.InitAsyncReaderPointer(&info->m_reader);
        return info;
    }//end of InitInfo

    /// <summary>
    /// Info's destructor: releases what the pointers hold, in the reverse order of construction.
    /// The storage itself is left to delete.
    /// </summary>
    public static unsafe void ReleaseInfo(EtiVo.Interop.Info* info)
    {
        IAsyncReader* reader = *Module.AsyncReaderPointerAddress(&info->m_reader);
        if (reader != null)
        {
            *Module.AsyncReaderPointerAddress(&info->m_reader) = null;
            reader->Release();
        }//end of if
        IPin* pin = Module.PinPointerGet(&info->m_outputPin);
        if (pin != null)
        {
            *Module.PinPointerAddress(&info->m_outputPin) = null;
            pin->Release();
        }//end of if
        IFileSourceFilter* fileSource = *Module.FileSourceFilterPointerAddress(&info->m_fileSource);
        if (fileSource != null)
        {
            *Module.FileSourceFilterPointerAddress(&info->m_fileSource) = null;
            fileSource->Release();
        }//end of if
        IBaseFilter* filter = info->m_filter.p;
        if (filter != null)
        {
            info->m_filter.p = null;
            filter->Release();
        }//end of if
    }//end of ReleaseInfo
}//end of Module

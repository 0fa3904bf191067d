namespace EtiVo.Interop
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Edits the file-level attributes of a Windows Media (ASF) file through the Windows Media
    /// Format SDK metadata editor. Changes are written into the file by Dispose.
    /// </summary>
    public partial class MetaDataEditor
    {
        private bool m_open;

        /// <summary>
        /// Creates the native editor; a failed HRESULT becomes an exception.
        /// </summary>
        public unsafe MetaDataEditor()
        {
            IWMMetadataEditor* editor = null;
            int hr = Module.WMCreateEditor(&editor);
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
            m_piEditor = editor;
        }//end of MetaDataEditor

        /// <summary>
        /// Throws for a missing file or one that is not an ASF file.
        /// </summary>
        public unsafe void Open(string path)
        {
            int hr;
            fixed (char* name = path)
            {
                hr = m_piEditor->Open(name);
            }
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
            m_open = true;
        }//end of Open

        /// <summary>
        /// Stores the value as WMT_TYPE_STRING: UTF-16 with the terminating NUL counted in the
        /// length, so GetAttribute returns it as a string.
        /// </summary>
        public unsafe void SetAttribute(string name, string value)
        {
            uint length = (uint)((value.Length + 1) * 2);
            Byte* buffer = (Byte*)(Module.CoTaskMemAlloc(length));
            if (buffer == null)
                throw new OutOfMemoryException();
            try
            {
                char* chars = (char*)buffer;
                for (int i = 0; i < value.Length; ++i)
                    chars[i] = value[i];
                chars[value.Length] = '\0';
                AddOrModifyAttribute(name, WMT_ATTR_DATATYPE.WMT_TYPE_STRING, buffer, length);
            }
            finally
            {
                Module.CoTaskMemFree(buffer);
            }//end of try-finally
        }//end of SetAttribute

        /// <summary>
        /// The first attribute of that name in the file: a string for WMT_TYPE_STRING, a byte array
        /// for WMT_TYPE_BINARY, otherwise the boxed number, bool or Guid. Null when there is none.
        /// </summary>
        public unsafe object GetAttribute(string name)
        {
            Pointer_IWMHeaderInfo3 headerInfo;
            Module.InitHeaderInfoPointer(&headerInfo);
            try
            {
                QueryHeaderInfo(&headerInfo);
                IWMHeaderInfo3* info = Module.HeaderInfoPointerGet(&headerInfo);
                ushort index;
                if (!FindAttribute(info, name, &index))
                    return null;
                ushort nameLength = 0;
                uint length = 0;
                WMT_ATTR_DATATYPE type;
                int hr = info->GetAttributeByIndexEx(0, index, null, &nameLength, &type, null, null, &length);
                if (hr < 0)
                    Marshal.ThrowExceptionForHR(hr);
                byte[] data = new byte[length];
                fixed (byte* value = data)
                {
                    hr = info->GetAttributeByIndexEx(0, index, null, &nameLength, &type, null, value, &length);
                }
                if (hr < 0)
                    Marshal.ThrowExceptionForHR(hr);
                switch (type)
                {
                    case WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
                        return System.Text.Encoding.Unicode.GetString(data).TrimEnd('\0');
                    case WMT_ATTR_DATATYPE.WMT_TYPE_DWORD:
                        return BitConverter.ToUInt32(data, 0);
                    case WMT_ATTR_DATATYPE.WMT_TYPE_QWORD:
                        return BitConverter.ToUInt64(data, 0);
                    case WMT_ATTR_DATATYPE.WMT_TYPE_WORD:
                        return BitConverter.ToUInt16(data, 0);
                    case WMT_ATTR_DATATYPE.WMT_TYPE_BOOL:
                        return BitConverter.ToInt32(data, 0) != 0;
                    case WMT_ATTR_DATATYPE.WMT_TYPE_GUID:
                        return new Guid(data);
                    default:
                        return data;
                }
            }
            finally
            {
                ReleaseHeaderInfo(&headerInfo);
            }//end of try-finally
        }//end of GetAttribute

        /// <summary>
        /// Writes pending changes into the file, closes it and releases the editor. A second call
        /// does nothing.
        /// </summary>
        public unsafe void Dispose()
        {
            if (m_piEditor != null)
            {
                IWMMetadataEditor* editor = m_piEditor;
                m_piEditor = null;
                try
                {
                    if (m_open)
                    {
                        m_open = false;
                        int hr = editor->Flush();
                        if (hr < 0)
                            Marshal.ThrowExceptionForHR(hr);
                        editor->Close();
                    }//end of if
                }
                finally
                {
                    editor->Release();
                }//end of try-finally
            }//end of if
        }//end of Dispose

        /// <summary>
        /// Replaces the value of the first attribute of that name (stream 0, the whole file), or
        /// adds the attribute when the file has none. The value is copied; the caller keeps the
        /// buffer.
        /// </summary>
        private unsafe void AddOrModifyAttribute(string name, WMT_ATTR_DATATYPE type, Byte* value, uint length)
        {
            Pointer_IWMHeaderInfo3 headerInfo;
            Module.InitHeaderInfoPointer(&headerInfo);
            try
            {
                QueryHeaderInfo(&headerInfo);
                IWMHeaderInfo3* info = Module.HeaderInfoPointerGet(&headerInfo);
                ushort index;
                int hr;
                if (FindAttribute(info, name, &index))
                {
                    hr = info->ModifyAttribute(0, index, type, 0, value, length);
                }
                else
                {
                    fixed (char* pName = name)
                    {
                        hr = info->AddAttribute(0, pName, &index, type, 0, value, length);
                    }
                }
                if (hr < 0)
                    Marshal.ThrowExceptionForHR(hr);
            }
            finally
            {
                ReleaseHeaderInfo(&headerInfo);
            }//end of try-finally
        }//end of AddOrModifyAttribute

        private unsafe void QueryHeaderInfo(Pointer_IWMHeaderInfo3* headerInfo)
        {
            Guid iid = typeof(IWMHeaderInfo3).GUID;
            int hr = m_piEditor->QueryInterface((_GUID*)&iid, (void**)Module.HeaderInfoPointerAddress(headerInfo));
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }//end of QueryHeaderInfo

        private static unsafe void ReleaseHeaderInfo(Pointer_IWMHeaderInfo3* headerInfo)
        {
            IWMHeaderInfo3* info = Module.HeaderInfoPointerGet(headerInfo);
            if (info != null)
            {
                *Module.HeaderInfoPointerAddress(headerInfo) = null;
                info->Release();
            }//end of if
        }//end of ReleaseHeaderInfo

        /// <summary>
        /// The index of the first attribute of that name in stream 0, false when there is none.
        /// </summary>
        private static unsafe bool FindAttribute(IWMHeaderInfo3* info, string name, ushort* index)
        {
            ushort count = 0;
            int hr;
            fixed (char* pName = name)
            {
                hr = info->GetAttributeIndices(0, pName, null, null, &count);
                if (hr >= 0 && count > 0)
                {
                    ushort* indices = stackalloc ushort[count];
                    hr = info->GetAttributeIndices(0, pName, null, indices, &count);
                    *index = indices[0];
                }
            }
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
            return count > 0;
        }//end of FindAttribute

    }//end of MetaDataEditor
}

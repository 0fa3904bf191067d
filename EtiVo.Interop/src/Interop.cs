/*
 * Wraps native DirectShow and Windows Media code for managed callers. DShowFilterDump owns a
 * natively allocated Info block and can look up a source filter CLSID for a file extension under
 * HKEY_CLASSES_ROOT\Media Type\Extensions. MetaDataEditor copies binary attribute data into COM
 * task memory for AddOrModifyAttribute. WMAttributes holds attribute name strings. Registry lookup
 * failures are raised as DumpException.
 */
#pragma warning disable 626 //ECMA CLI required private implementation details
#pragma warning disable 169 //Never Used Warning

namespace EtiVo.Interop
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    /// <summary>
    /// Because cancel is passed by ref, a handler can write a value back to whoever invokes the
    /// delegate.
    /// </summary>
    public delegate void ProgressDelegate(
        long position,
        long total,
        ref bool cancel);

    public class DShowFilterDump : IDisposable
    {
        /// <summary>
        /// Native state block that this instance owns. It is null after Dispose or when the
        /// allocation in the constructor failed.
        /// </summary>
        private unsafe Info* m_pimpl;
        private ProgressDelegate m_progressFunc;
        private Guid m_filterGuid;

        private Guid GuidFromExtension(string extension)
        {
            // An explicitly set Guid wins, so the registry is read only while m_filterGuid is
            // Guid.Empty.
            if (m_filterGuid != Guid.Empty)
                return m_filterGuid;
            string subKey = "Media Type\\Extensions\\" + extension;
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(subKey);
            if (key == null)
                throw new DumpException("There are no media types registered with this extension.");
            try
            {
                // A missing value and a non-string value both become null here and raise the same
                // DumpException. A malformed string instead makes the Guid constructor throw
                // FormatException.
                string clsid = key.GetValue("Source Filter", null) as string;
                if (clsid == null)
                    throw new DumpException("There are no direct-show filters associated with this extension.");
                return new Guid(clsid);
            }
            finally
            {
                if (key != null)
                    key.Dispose();
            }//end of try-finally
        }

        public unsafe DShowFilterDump()
        {
            // InitInfo runs only on a non-null block, so a failed allocation leaves m_pimpl null
            // instead of throwing.
            Info* memory = (Info*)Module.@new(88u);
            if (memory != null)
            {
                m_pimpl = Module.InitInfo(memory);
            }
            else
            {
                m_pimpl = null;
            }
            m_filterGuid = Guid.Empty;
        }//end of DShowFilterDump

        public virtual unsafe void Dispose()
        {
            if (m_pimpl != null)
            {
                // ReleaseInfo runs before delete, the same order as Module.DestroyInfo with bit 0
                // set. Clearing the pointer afterwards makes a second Dispose a no-op.
                Module.ReleaseInfo(m_pimpl);
                Module.delete(m_pimpl);
                m_pimpl = null;
            }//end of if
        }//end of Dispose

        public static string[] GetRegisteredExtensions()
        {
            string subKey = "Media Type\\Extensions";
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(subKey);
            ArrayList list = new ArrayList();
            try
            {
                string[] subkeys = key.GetSubKeyNames();
                for (int i = 0; i < subkeys.Length; ++i)
                {
                    RegistryKey extensionKey = key.OpenSubKey(subkeys[i]);
                    if (extensionKey != null)
                    {
                        try
                        {
                            // Extensions without a Source Filter value are skipped, as are subkeys
                            // that OpenSubKey returns as null.
                            if (extensionKey.GetValue("Source Filter", null) == null)
                                continue;
                            // Inserting at index 0 reverses the order, so subkeys a, b and c that
                            // all have filters come back as c, b, a.
                            list.Insert(0, subkeys[i]);
                        }
                        finally
                        {
                            if (extensionKey != null)
                                extensionKey.Dispose();
                        }//end of try-finally
                    }
                }//end of for
            }
            finally
            {
                if (key != null)
                    key.Dispose();
            }//end of try-finally
            string[] array = new string[list.Count];
            list.CopyTo(array);
            return array;
        }

        public ProgressDelegate Progress
        {
            get { return m_progressFunc; }
            set { m_progressFunc = value; }
        }

        public Guid Guid
        {
            get { return m_filterGuid; }
            // Setting a non-empty Guid bypasses the registry lookup in GuidFromExtension, and
            // setting Guid.Empty restores it.
            set { m_filterGuid = value; }
        }
    }//end of DShowFilterDump

    public class DumpException : Exception
    {
        public DumpException(string msg)
          : base(msg)
        {
        }//end of DumpException
    }//end of DumpException

    public class WMAttributes
    {
        private WMAttributes()
        {
        }

        /// <summary>
        /// These are static fields rather than constants, so any caller can reassign a name for the
        /// whole process.
        /// </summary>
        public static string Title = "Title";
        public static string Year = "Year";
        public static string ToolName = "ToolName";
        public static string ToolVersion = "ToolVersion";
        public static string SubTitle = "SubTitle";
        public static string Description = "Description";
        public static string EncodingSettings = "EncodingSettings";
        public static string BannerImageType = "BannerImageType";
        public static string BannerImageData = "BannerImageData";
        public static string BannerImageUrl = "BannerImageURL";
        public static string SubTitleDescription = "SubTitleDescription";
        /// <summary>
        /// The stored attribute name, WM/Category, differs from this field's name.
        /// </summary>
        public static string MediaStationName = "WM/Category";

        public enum ImageType
        {
            None = 0,
            Bitmap = 0x1,
            Jpeg = 0x2,
            Gif = 0x3
        };

    }//end of WMAttributes

    public partial class MetaDataEditor : IDisposable
    {
        private unsafe IWMMetadataEditor* m_piEditor;

        public unsafe void SetAttribute(string name, byte[] data)
        {
            // A null data array throws NullReferenceException here, before any allocation. The
            // copy is freed in the finally block as soon as AddOrModifyAttribute returns, so that
            // call must consume the buffer before returning.
            Byte* buffer = (Byte*)(Module.CoTaskMemAlloc((uint)data.Length));
            if (buffer == null)
                throw new OutOfMemoryException();
            try
            {
                IntPtr bufferPtr = new IntPtr(buffer);
                Marshal.Copy(data, 0, bufferPtr, data.Length);
                AddOrModifyAttribute(name, WMT_ATTR_DATATYPE.WMT_TYPE_BINARY, buffer, (uint)(data.Length));
            }
            finally
            {
                if (buffer != null)
                {
                    Module.CoTaskMemFree(buffer);
                }//end of if
            }//end of try-finally
        }//end of SetAttribute

    }//end of MetaDataEditor

#pragma warning restore 169 //Never Used Warning
#pragma warning restore 626 //ECMA CLI required private implementation details
}

// Stand-in for the Windows Media Format SDK's metadata editor (wmvcore.dll: WMCreateEditor,
// IWMMetadataEditor, IWMHeaderInfo3 and WMT_ATTR_DATATYPE), which Linux lacks: the file-level
// attributes of an ASF (.wmv/.wma/.asf) header are read from and written into the file with
// TagLibSharp. Title, Author, Copyright, Description and Rating live in the ASF content
// description; every other name is an extended content descriptor.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

internal enum WMT_ATTR_DATATYPE
{
	WMT_TYPE_DWORD = 0,
	WMT_TYPE_STRING = 1,
	WMT_TYPE_BINARY = 2,
	WMT_TYPE_BOOL = 3,
	WMT_TYPE_QWORD = 4,
	WMT_TYPE_WORD = 5,
	WMT_TYPE_GUID = 6
}

/// <summary>Opens one ASF file; Flush writes the changed attributes into it, Close closes it.</summary>
[Guid("5907faa2-5088-4936-89db-1494df515540")]
internal unsafe struct IWMMetadataEditor
{
	private IntPtr m_object;

	private WMMetadataEditor Editor { get { return (WMMetadataEditor)ComObject.From(m_object); } }

	internal int QueryInterface(_GUID* riid, void** ppv) { return Editor.QueryInterface(riid, ppv); }
	internal uint AddRef() { return Editor.AddRef(); }
	internal uint Release() { return Editor.Release(); }
	internal int Open(char* pwszFilename) { return Editor.Open(new string(pwszFilename)); }
	internal int Close() { return Editor.Close(); }
	internal int Flush() { return Editor.Flush(); }
}

/// <summary>
/// The attributes of the open file, by index. Only stream 0 (the whole file) is kept; language
/// indexes are ignored. Values are raw bytes: a WMT_TYPE_STRING is UTF-16 with its NUL counted.
/// </summary>
[Guid("dd957f04-91d1-4700-acdb-4d624b7618e4")]
internal unsafe struct IWMHeaderInfo3
{
	private IntPtr m_object;

	private WMMetadataEditor Editor { get { return (WMMetadataEditor)ComObject.From(m_object); } }

	internal int QueryInterface(_GUID* riid, void** ppv) { return Editor.QueryInterface(riid, ppv); }
	internal uint AddRef() { return Editor.AddRef(); }
	internal uint Release() { return Editor.Release(); }

	/// <summary>
	/// Sets *pwCount to the number of attributes named pwszName; with pwIndices, also fills in
	/// their indexes (*pwCount must then be large enough).
	/// </summary>
	internal int GetAttributeIndices(ushort wStreamNum, char* pwszName, ushort* pwLangIndex, ushort* pwIndices, ushort* pwCount)
	{
		// pwLangIndex is ignored, so the indexes of matching attributes in every language are
		// returned; the SDK does that only when pwLangIndex is null and otherwise returns just the
		// attributes of that language.
		return Editor.GetAttributeIndices(wStreamNum, new string(pwszName), pwIndices, pwCount);
	}

	/// <summary>
	/// Reads the attribute at wIndex. A null pwszName or pValue asks only for the length (in
	/// characters with the NUL, or in bytes).
	/// </summary>
	internal int GetAttributeByIndexEx(ushort wStreamNum, ushort wIndex, char* pwszName, ushort* pwNameLen, WMT_ATTR_DATATYPE* pType, ushort* pwLangIndex, byte* pValue, uint* pdwDataLength)
	{
		return Editor.GetAttributeByIndexEx(wStreamNum, wIndex, pwszName, pwNameLen, pType, pwLangIndex, pValue, pdwDataLength);
	}

	internal int ModifyAttribute(ushort wStreamNum, ushort wIndex, WMT_ATTR_DATATYPE Type, ushort wLangIndex, byte* pValue, uint dwLength)
	{
		// wLangIndex is ignored in this stub, so the attribute keeps no language, unlike the SDK,
		// which stores the given language index with it.
		return Editor.ModifyAttribute(wStreamNum, wIndex, Type, pValue, dwLength);
	}

	internal int AddAttribute(ushort wStreamNum, char* pszName, ushort* pwIndex, WMT_ATTR_DATATYPE Type, ushort wLangIndex, byte* pValue, uint dwLength)
	{
		// wLangIndex is dropped here, so every added attribute later reads back with language
		// index 0, while the SDK keeps the language it was given.
		return Editor.AddAttribute(wStreamNum, new string(pszName), pwIndex, Type, pValue, dwLength);
	}
}

internal static unsafe class WMVCore
{
	internal static int WMCreateEditor(IWMMetadataEditor** ppEditor)
	{
		if (ppEditor == null)
			return ComObject.E_POINTER;
		*ppEditor = (IWMMetadataEditor*)new WMMetadataEditor().Interface();
		return ComObject.S_OK;
	}
}

/// <summary>The editor object behind IWMMetadataEditor and IWMHeaderInfo3.</summary>
internal unsafe class WMMetadataEditor : ComObject
{
	private class Attribute
	{
		internal string Name;
		internal WMT_ATTR_DATATYPE Type;
		internal byte[] Value;
	}

	private static readonly string[] ContentDescriptionNames = { "Title", "Author", "Copyright", "Description", "Rating" };

	private TagLib.Asf.File m_file;
	private ArrayList m_attributes = new ArrayList();

	protected override bool Implements(Guid iid)
	{
		return iid == typeof(IWMMetadataEditor).GUID || iid == typeof(IWMHeaderInfo3).GUID;
	}

	protected override void Final()
	{
		Close();
	}

	internal int Open(string fileName)
	{
		if (m_file != null)
			return E_UNEXPECTED;
		try
		{
			if (!File.Exists(fileName))
				throw new FileNotFoundException("Could not find the file.", fileName);
			// The ASF parser throws for a file that is not ASF.
			TagLib.Asf.File file = new TagLib.Asf.File(fileName);
			TagLib.Asf.Tag tag = (TagLib.Asf.Tag)file.GetTag(TagLib.TagTypes.Asf, true);
			m_attributes.Clear();
			TagLib.Asf.ContentDescriptionObject description = tag.ContentDescriptionObject;
			string[] values = { description.Title, description.Author, description.Copyright, description.Description, description.Rating };
			for (int i = 0; i < values.Length; ++i)
			{
				if (!string.IsNullOrEmpty(values[i]))
					Add(ContentDescriptionNames[i], WMT_ATTR_DATATYPE.WMT_TYPE_STRING, StringBytes(values[i]));
			}
			foreach (TagLib.Asf.ContentDescriptor descriptor in tag.ExtendedContentDescriptionObject)
				Add(descriptor.Name, TypeOf(descriptor), ValueOf(descriptor));
			m_file = file;
			return S_OK;
		}
		catch (Exception e)
		{
			return HResult(e);
		}
	}

	internal int Close()
	{
		if (m_file == null)
			return E_UNEXPECTED;
		m_file.Dispose();
		m_file = null;
		m_attributes.Clear();
		return S_OK;
	}

	/// <summary>Writes every attribute back into the header of the file.</summary>
	internal int Flush()
	{
		if (m_file == null)
			return E_UNEXPECTED;
		try
		{
			TagLib.Asf.Tag tag = (TagLib.Asf.Tag)m_file.GetTag(TagLib.TagTypes.Asf, true);
			TagLib.Asf.ContentDescriptionObject description = tag.ContentDescriptionObject;
			Hashtable descriptors = new Hashtable();
			ArrayList order = new ArrayList();
			foreach (Attribute attribute in m_attributes)
			{
				switch (Array.IndexOf(ContentDescriptionNames, attribute.Name))
				{
					case 0: description.Title = StringOf(attribute.Value); break;
					case 1: description.Author = StringOf(attribute.Value); break;
					case 2: description.Copyright = StringOf(attribute.Value); break;
					case 3: description.Description = StringOf(attribute.Value); break;
					case 4: description.Rating = StringOf(attribute.Value); break;
					default:
						if (!descriptors.ContainsKey(attribute.Name))
						{
							descriptors[attribute.Name] = new ArrayList();
							order.Add(attribute.Name);
						}
						((ArrayList)descriptors[attribute.Name]).Add(DescriptorOf(attribute));
						break;
				}
			}
			foreach (string name in order)
			{
				ArrayList list = (ArrayList)descriptors[name];
				tag.SetDescriptors(name, (TagLib.Asf.ContentDescriptor[])list.ToArray(typeof(TagLib.Asf.ContentDescriptor)));
			}
			m_file.Save();
			return S_OK;
		}
		catch (Exception e)
		{
			return HResult(e);
		}
	}

	internal int GetAttributeIndices(ushort stream, string name, ushort* indices, ushort* count)
	{
		if (m_file == null)
			return E_UNEXPECTED;
		// Only stream 0 (the file itself) is accepted, and any other stream number gives
		// E_INVALIDARG, while the SDK also takes a stream number to reach the attributes of that
		// one stream; the same holds in the other attribute methods below.
		if (stream != 0 || count == null)
			return E_INVALIDARG;
		ushort found = 0;
		for (int i = 0; i < m_attributes.Count; ++i)
		{
			if (((Attribute)m_attributes[i]).Name != name)
				continue;
			if (indices != null)
			{
				if (found >= *count)
					return E_INSUFFICIENT_BUFFER;
				indices[found] = (ushort)i;
			}
			++found;
		}
		*count = found;
		return S_OK;
	}

	internal int GetAttributeByIndexEx(ushort stream, ushort index, char* name, ushort* nameLength, WMT_ATTR_DATATYPE* type, ushort* langIndex, byte* value, uint* length)
	{
		if (m_file == null)
			return E_UNEXPECTED;
		if (stream != 0 || index >= m_attributes.Count || nameLength == null || length == null)
			return E_INVALIDARG;
		Attribute attribute = (Attribute)m_attributes[index];
		if (name != null)
		{
			if (*nameLength < attribute.Name.Length + 1)
				return E_INSUFFICIENT_BUFFER;
			for (int i = 0; i < attribute.Name.Length; ++i)
				name[i] = attribute.Name[i];
			name[attribute.Name.Length] = '\0';
		}
		*nameLength = (ushort)(attribute.Name.Length + 1);
		if (value != null)
		{
			if (*length < attribute.Value.Length)
				return E_INSUFFICIENT_BUFFER;
			Marshal.Copy(attribute.Value, 0, (IntPtr)value, attribute.Value.Length);
		}
		*length = (uint)attribute.Value.Length;
		if (type != null)
			*type = attribute.Type;
		// Always 0 in this stub, since no language is stored, whereas the SDK reports the
		// attribute's own language index.
		if (langIndex != null)
			*langIndex = 0;
		return S_OK;
	}

	internal int ModifyAttribute(ushort stream, ushort index, WMT_ATTR_DATATYPE type, byte* value, uint length)
	{
		if (m_file == null)
			return E_UNEXPECTED;
		if (stream != 0 || index >= m_attributes.Count || (value == null && length != 0))
			return E_INVALIDARG;
		Attribute attribute = (Attribute)m_attributes[index];
		attribute.Type = type;
		attribute.Value = Copy(value, length);
		return S_OK;
	}

	internal int AddAttribute(ushort stream, string name, ushort* index, WMT_ATTR_DATATYPE type, byte* value, uint length)
	{
		if (m_file == null)
			return E_UNEXPECTED;
		if (stream != 0 || name.Length == 0 || (value == null && length != 0))
			return E_INVALIDARG;
		ushort added = (ushort)Add(name, type, Copy(value, length));
		if (index != null)
			*index = added;
		return S_OK;
	}

	private int Add(string name, WMT_ATTR_DATATYPE type, byte[] value)
	{
		Attribute attribute = new Attribute();
		attribute.Name = name;
		attribute.Type = type;
		attribute.Value = value;
		return m_attributes.Add(attribute);
	}

	private static byte[] Copy(byte* value, uint length)
	{
		byte[] data = new byte[length];
		if (length > 0)
			Marshal.Copy((IntPtr)value, data, 0, (int)length);
		return data;
	}

	private static byte[] StringBytes(string s)
	{
		return Encoding.Unicode.GetBytes(s + "\0");
	}

	private static string StringOf(byte[] value)
	{
		return Encoding.Unicode.GetString(value).TrimEnd('\0');
	}

	private static WMT_ATTR_DATATYPE TypeOf(TagLib.Asf.ContentDescriptor descriptor)
	{
		switch (descriptor.Type)
		{
			case TagLib.Asf.DataType.Unicode: return WMT_ATTR_DATATYPE.WMT_TYPE_STRING;
			case TagLib.Asf.DataType.Bool: return WMT_ATTR_DATATYPE.WMT_TYPE_BOOL;
			case TagLib.Asf.DataType.DWord: return WMT_ATTR_DATATYPE.WMT_TYPE_DWORD;
			case TagLib.Asf.DataType.QWord: return WMT_ATTR_DATATYPE.WMT_TYPE_QWORD;
			case TagLib.Asf.DataType.Word: return WMT_ATTR_DATATYPE.WMT_TYPE_WORD;
			case TagLib.Asf.DataType.Guid: return WMT_ATTR_DATATYPE.WMT_TYPE_GUID;
			default: return WMT_ATTR_DATATYPE.WMT_TYPE_BINARY;
		}
	}

	private static byte[] ValueOf(TagLib.Asf.ContentDescriptor descriptor)
	{
		switch (descriptor.Type)
		{
			case TagLib.Asf.DataType.Unicode: return StringBytes(descriptor.ToString());
			case TagLib.Asf.DataType.Bool: return BitConverter.GetBytes(descriptor.ToBool() ? 1 : 0);
			case TagLib.Asf.DataType.DWord: return BitConverter.GetBytes(descriptor.ToDWord());
			case TagLib.Asf.DataType.QWord: return BitConverter.GetBytes(descriptor.ToQWord());
			case TagLib.Asf.DataType.Word: return BitConverter.GetBytes(descriptor.ToWord());
			default: return descriptor.ToByteVector().Data;
		}
	}

	/// <summary>An attribute as TagLibSharp writes it; a GUID is kept as its 16 bytes.</summary>
	private static TagLib.Asf.ContentDescriptor DescriptorOf(Attribute attribute)
	{
		byte[] value = attribute.Value;
		switch (attribute.Type)
		{
			case WMT_ATTR_DATATYPE.WMT_TYPE_STRING: return new TagLib.Asf.ContentDescriptor(attribute.Name, StringOf(value));
			case WMT_ATTR_DATATYPE.WMT_TYPE_BOOL: return new TagLib.Asf.ContentDescriptor(attribute.Name, BitConverter.ToInt32(value, 0) != 0);
			case WMT_ATTR_DATATYPE.WMT_TYPE_DWORD: return new TagLib.Asf.ContentDescriptor(attribute.Name, BitConverter.ToUInt32(value, 0));
			case WMT_ATTR_DATATYPE.WMT_TYPE_QWORD: return new TagLib.Asf.ContentDescriptor(attribute.Name, BitConverter.ToUInt64(value, 0));
			case WMT_ATTR_DATATYPE.WMT_TYPE_WORD: return new TagLib.Asf.ContentDescriptor(attribute.Name, BitConverter.ToUInt16(value, 0));
			default: return new TagLib.Asf.ContentDescriptor(attribute.Name, new TagLib.ByteVector(value));
		}
	}
}

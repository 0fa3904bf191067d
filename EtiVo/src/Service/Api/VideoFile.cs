/*
 * Describes one encoded video file by format, size, encoder settings and the URIs it can be
 * fetched from, and keeps an ordered list of such files. The parser fills the URIs through
 * ReadUris.
 */
using System;
using System.Collections;

namespace EtiVo.Service.Api
{
	/// <summary>
	/// Summary description for VideoFile.
	/// </summary>
	public class VideoFile
	{
		private string m_formatName = String.Empty;
		private Int64 m_size = 0;
		private ShowUriCollection m_uriCollection = new ShowUriCollection();
		private string m_encoderSettingsDescription = String.Empty;

		public VideoFile()
		{
		}

		public ShowUriCollection ShowUriCollection
		{
			get { return m_uriCollection; }
		}

		public Int64 Size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		public string FormatName
		{
			get { return m_formatName; }
			set { m_formatName = value; }
		}

		/// <summary>
		/// Adds one ShowUri for each Uri element until the end tag named like the starting element.
		/// An empty Uris element adds nothing, and a missing Protocol attribute leaves Protocol
		/// null.
		/// </summary>
		internal void ReadUris( System.Xml.XmlTextReader reader )
	    {
			if ( reader.IsEmptyElement )
				return;

			string rootName = reader.Name;
			ShowUri uri = null;
			
			while ( reader.Read() )
			{
				switch ( reader.NodeType )
				{
					case System.Xml.XmlNodeType.Element:
					{
						if ( reader.Name == "Uri" )
						{
							uri = new ShowUri();
							uri.Protocol = reader.GetAttribute( "Protocol" );
							// ReadString stops on the end tag of the Uri element.
							uri.Uri = reader.ReadString();
							this.ShowUriCollection.Add( uri );
							uri = null;
						}
						break;
					}
					case System.Xml.XmlNodeType.EndElement:
						if ( reader.Name == rootName )
							return;
						break;
				}
			}		   
		}

		public string EncoderSettingsDescription
		{
			get { return m_encoderSettingsDescription; }
			set 
			{
				// Null is stored as String.Empty, so readers of the property never get null.
				if ( value == null )
					value = String.Empty;
				m_encoderSettingsDescription = value;
			}
		}
	}

	/// <summary>
	/// Keeps files in the order added; ShowQueueItem's obsolete helpers treat index 0 as the main
	/// file.
	/// </summary>
	public class VideoFileCollection : IEnumerable
	{
		private ArrayList m_list = new ArrayList();

		public VideoFileCollection ()
		{
		}

		public VideoFile this[ int index ]
		{
			get { return ( VideoFile )m_list[ index ]; }
		}

		public void Add( VideoFile videoFile )
		{
			m_list.Add( videoFile );
		}

		public int Count
		{
			get { return m_list.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}
	}
}

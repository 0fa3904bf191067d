/*
 * Keeps a list of encoder settings, each pairing an encoder file name with a description. Callers
 * can look one up by file name or by position, or enumerate them all.
 */
using System;
using System.IO;
using System.Collections;
using EtiVo.Lib;

namespace EtiVo.Service
{
	/// <summary>
	/// A class that holds all the information about a single encoder.
	/// </summary>
	internal class EncoderSetting
	{
		private string		m_fileName;
		private string		m_description = string.Empty;


		/// <summary>
		/// Default constructor
		/// </summary>
		internal EncoderSetting () {}


		/// <summary>
		/// File name of the encoder
		/// </summary>
		internal string FileName {
			get {return m_fileName;}
			set {m_fileName = value;}
		}
		
		
		/// <summary>
		/// Description of the encoder.
		/// </summary>
		internal string Description {
			get {return m_description;}
			set {
				// A null description is stored as empty, so Description never returns null.
				if (value == null) {
					value = string.Empty;
				}
				m_description = value;
			}
		}
	}
	

	/// <summary>
	/// A list of encoder settings
	/// </summary>
	internal class EncoderSettingCollection : IEnumerable
	{
		/// <summary>
		/// Stores items untyped, but Add only accepts EncoderSetting, which keeps the casts in the
		/// indexers and in foreach valid.
		/// </summary>
		private ArrayList m_list = new ArrayList ();


		/// <summary>
		/// Constructor
		/// </summary>
		internal EncoderSettingCollection () {}


		/// <summary>
		/// Enumeraters for foreach
		/// </summary>
		public IEnumerator GetEnumerator() {
			return m_list.GetEnumerator ();
		}


		/// <summary>
		/// Add an encoder setting
		/// </summary>
		internal void Add (EncoderSetting encoderSetting) {
			m_list.Add (encoderSetting);
		}


		/// <summary>
		/// Return an encoder setting from fileName. Return null if fileName can't be found.
		/// </summary>
		internal EncoderSetting this[string fileName] {
			get {
				// Linear scan with case-sensitive ordinal equality; the first match wins when file
				// names repeat, and a null fileName matches a setting whose FileName was never
				// set.
				foreach (EncoderSetting encoderSetting in m_list) {
					if (encoderSetting.FileName == fileName) {
						return encoderSetting;
					}
				}
				return null;
			}
		}

	
		/// <summary>
		/// Return an encoder setting from an index. Generates ArgumentOutOfRangeException if the index is out of range.
		/// </summary>
		internal EncoderSetting this[int index] {
			get {
				// The ArrayList indexer throws ArgumentOutOfRangeException for a negative index or
				// one at or beyond Count.
				return (EncoderSetting) m_list [index];
			}
		}


		/// <summary>
		/// Returns true if the fileName exists
		/// </summary>
		internal bool Contains (string fileName) {
			// Reuses the name lookup, so the same case-sensitive, first-match rules apply.
			return (this[fileName] != null);
		}


		/// <summary>
		/// Counts the number of encoders
		/// </summary>
		internal int Count {
			get {return m_list.Count;}
		}
	}
}

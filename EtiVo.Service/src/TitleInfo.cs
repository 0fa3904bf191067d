/*
 * Counts how often a title occurs along with its show type, and sorts such entries with a comparer
 * that applies a chosen comparison in either direction.
 */
using System;
using EtiVo.Lib;

namespace EtiVo.Service
{
	internal class TitleInfo
	{
		private string  m_title;
		private ShowType m_showType;
		private int m_count;

		internal TitleInfo(string title, ShowType showType)
		{
			m_title = title;
			m_showType = showType;
		}

		internal void AdvanceCount()
		{
			m_count++;
		}

		internal int Count
		{
			get
			{
				return m_count;
			}
		}

		internal string Title
		{
			get
			{
				return m_title;
			}
		}

		internal ShowType ShowType
		{
			get
			{
				return m_showType;
			}
		}
		/// <summary>
		/// Wraps a comparison delegate for non-generic sorting. When asc is false the multiplier is
		/// -1, so a delegate result of 1 becomes -1 and the order is reversed. Title compares
		/// titles case-insensitively with the invariant culture; Count compares the counts.
		/// </summary>
		internal class Comparer : System.Collections.IComparer
		{
			internal delegate int CompareFunc(TitleInfo x, TitleInfo y);
			private int m_asc;
			private CompareFunc m_func;
			internal Comparer(CompareFunc func, bool asc)
			{
				m_asc = asc ? 1 : -1;
				m_func = func;
			}

			public int Compare(object x, object y)
			{
				TitleInfo x1 = (TitleInfo) x;
				TitleInfo y1 = (TitleInfo) y;

				return m_asc * m_func(x1, y1);
			}

			private static int TitleFunc(TitleInfo x, TitleInfo y)
			{
				return System.Collections.CaseInsensitiveComparer.DefaultInvariant.Compare(x.Title, y.Title);
			}

			private static int CountFunc(TitleInfo x, TitleInfo y)
			{
				return System.Collections.CaseInsensitiveComparer.Default.Compare(x.Count, y.Count);
			}

			internal static readonly CompareFunc Title = new CompareFunc(TitleFunc);
			internal static readonly CompareFunc Count = new CompareFunc(CountFunc);
		}
	}
}

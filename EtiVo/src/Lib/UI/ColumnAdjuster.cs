/*
 * Keeps a ListView's columns filling its width as it resizes. The constructor reads a layout hint
 * from each header, Recalc turns current widths into shares of the non-fixed space, and the
 * SizeChanged handler hands out the new width by those shares. Shares are recomputed from current
 * widths on every resize, so widths set by hand carry over.
 */
using System;
using System.Windows.Forms;

namespace EtiVo.Lib.UI
{
	public class ColumnAdjuster
	{
		[Flags] private enum ColumnFlags
		{
			None = 0,
			Absolute = 1,
			Relative = 2,
		}

		private struct ColumnInfo
		{
			public double RelativeSize;
			public int MinSize;
			public ColumnFlags ColumnFlags;
			public int AbsoulteSize;

			public bool IsFlagged(ColumnFlags f)
			{
				return (ColumnFlags & f) == f;
			}

			public void Flag(ColumnFlags f)
			{
				this.ColumnFlags |= f;
			}
		}

		public ColumnAdjuster(ListView list)
		{
			m_list = list;

			m_columns = new ColumnInfo[m_list.Columns.Count];

			for(int i = 0; i < m_list.Columns.Count; i++)
			{
				// "A|Title" marks a fixed column, "120|Title" a proportional one at least 120
				// wide, and text with no bar a proportional one whose minimum is its designer
				// width. With a bar but neither prefix, the column gets no flag and a minimum of
				// 0, so resizing sets its width to 0.
				string cols = m_list.Columns[i].Text;
				string [] arrCols = cols.Split(new Char [] {'|'}, 2);

				if(arrCols.Length == 2)
				{
					int nMinSize = 0;
					if(arrCols[0] == "A")
					{
						m_columns[i].Flag(ColumnFlags.Absolute);
						m_columns[i].AbsoulteSize = m_list.Columns[i].Width;
					}
					else if(SharedUtils.TryParse(arrCols[0], ref nMinSize))
					{
						m_columns[i].MinSize = nMinSize;
						m_list.Columns[i].Text = arrCols[1];
						m_columns[i].Flag(ColumnFlags.Relative);
					}
					m_list.Columns[i].Text = arrCols[1];
				}
				else
				{
					m_columns[i].Flag(ColumnFlags.Relative);
					m_columns[i].MinSize = m_list.Columns[i].Width;
				}
			}

			Recalc();
			m_list.SizeChanged += new EventHandler(ListView_SizeChanged);
			ListView_SizeChanged(m_list, EventArgs.Empty);
			m_lastWidth = m_list.Width;
		}

		public void Recalc()
		{
			double total = 0;
			m_totalAbsolute = 0;
			for(int i = 0; i < m_list.Columns.Count; i++)
			{
				total += m_list.Columns[i].Width;
				if(m_columns[i].IsFlagged(ColumnFlags.Absolute))
				{
					m_totalAbsolute += m_list.Columns[i].Width;
				}
			}
			if(total - m_totalAbsolute > 0)
			{
				for(int i = 0; i < m_list.Columns.Count; i++)
				{
					if(m_columns[i].IsFlagged(ColumnFlags.Relative))
					{
						// Example: proportional widths 100 and 300 beside a fixed 50 give a total
						// of 450, so the shares are 100/400 = 0.25 and 300/400 = 0.75.
						m_columns[i].RelativeSize = m_list.Columns[i].Width / (total - m_totalAbsolute);
					}
				}
			}
		}

		public ListView ListView { get { return m_list; } }

		private void ListView_SizeChanged(object sender, EventArgs e)
		{
			if(m_lastWidth == m_list.Width)
			{
				return;
			}
			Recalc();
			int size = 0;
			// Five pixels are held back; with a width of 405 and 100 in fixed columns, a 0.25
			// share becomes (int)(300 × 0.25) = 75, or its minimum if that is larger.
			int total = m_list.Width - m_totalAbsolute - 5;
			if(total == 0)
			{
				total = 1;
			}
			for(int i = 0; i < m_list.Columns.Count; i++)
			{
				int width = m_columns[i].MinSize;
				if(m_columns[i].IsFlagged(ColumnFlags.Relative))
				{
					width = (int)(total * m_columns[i].RelativeSize);
					width = Math.Max(width, m_columns[i].MinSize);
				}
				else if(m_columns[i].IsFlagged(ColumnFlags.Absolute))
				{
					width = m_columns[i].AbsoulteSize;
				}
				if(width >= 0)
				{
					m_list.Columns[i].Width = width;
				}
				size += m_list.Columns[i].Width;
			}
			m_lastWidth = m_list.Width;
		}

		private ListView	m_list;
		private ColumnInfo [] m_columns;

		private int m_lastWidth;
		private int m_totalAbsolute;
	}
}

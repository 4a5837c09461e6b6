using System;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Keeps the grid's cursor cell and selection and raises the selection events.
	/// </summary>
	internal class GridSelHandler
	{
		internal C1FlexGridBase _view;
		internal int _row, _col;		// cursor, the anchor of the selection
		internal int _row2, _col2;		// other end of the selection

		internal GridSelHandler(C1FlexGridBase view)
		{
			_view = view;
			_row = _row2 = view.Rows.Fixed;
			_col = _col2 = view.Cols.Fixed;
		}

		/// <summary>Gets the cursor cell: X is the column, Y the row.</summary>
		internal Point GetCursor()
		{
			return new Point(_col, _row);
		}

		/// <summary>Gets whether the selection can be extended from the cursor.</summary>
		internal bool CanExtend()
		{
			return true;
		}

		internal CellRange GetSelection()
		{
			return new CellRange(_view._grid, _row, _col, _row2, _col2);
		}

		/// <summary>Selects from the cursor (row, col) to (row2, col2); false when SelChange cancels.</summary>
		internal bool Select(int row, int col, int row2, int col2, bool show)
		{
			if (row != _row || col != _col || row2 != _row2 || col2 != _col2)
			{
				RangeEventArgs e = new RangeEventArgs(GetSelection(), new CellRange(_view._grid, row, col, row2, col2));
				_view.OnSelChange(e);
				if (e.Cancel) return false;

				int oldRow = _row, oldCol = _col;
				_row = row;
				_col = col;
				_row2 = row2;
				_col2 = col2;
				_view.Invalidate();
				if (oldRow != row || oldCol != col)
					_view.OnRowColChange(oldRow, oldCol);
			}
			if (show) _view.ShowCell(row2, col2);
			return true;
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Turns mouse input into selection, editing, sorting and row/column dragging.
	/// </summary>
	internal class GridMouseHandler
	{
		internal C1FlexGridBase _view;
		internal int		_downRow = -1;	// fixed-column cell pressed (row drag)
		internal int		_downCol = -1;	// header cell pressed (sort or column drag)
		internal Point		_downPt;
		internal bool		_dragging;

		internal GridMouseHandler(C1FlexGridBase view)
		{
			_view = view;
		}

		/// <summary>Forgets any pressed header and drag in progress.</summary>
		internal void ResetMouse()
		{
			_downRow = _downCol = -1;
			_dragging = false;
		}

		internal void OnMouseDown(MouseEventArgs e)
		{
			BeforeMouseDownEventArgs be = new BeforeMouseDownEventArgs(e);
			_view.OnBeforeMouseDown(be);
			if (be.Cancel) return;

			ResetMouse();
			if (e.Button != MouseButtons.Left) return;
			int row, col;
			if (!_view.HitTest(e.X, e.Y, out row, out col)) return;
			if (!_view.FinishEditing(false)) return;
			_view.Focus();

			// fixed cells: remember them for sorting and dragging on mouse up
			int fr = _view.Rows.Fixed, fc = _view.Cols.Fixed;
			if (row < fr || col < fc)
			{
				if (row < fr && col >= fc) _downCol = col;
				else if (col < fc && row >= fr) _downRow = row;
				_downPt = new Point(e.X, e.Y);
				return;
			}

			// scrollable cells: select (shift extends), then let the editor handle buttons,
			// check boxes and double-clicks
			GridSelHandler sel = _view.SelHandler;
			if ((Control.ModifierKeys & Keys.Shift) != 0 && sel.CanExtend())
			{
				sel.Select(sel._row, sel._col, row, col, true);
				return;
			}
			if (!sel.Select(row, col, row, col, true)) return;
			_view._editHandler.StartEditing(row, col, new Point(e.X, e.Y), e.Clicks > 1);
		}

		internal void OnMouseMove(MouseEventArgs e)
		{
			if ((_downRow >= 0 || _downCol >= 0) && e.Button == MouseButtons.Left &&
				(Math.Abs(e.X - _downPt.X) > 4 || Math.Abs(e.Y - _downPt.Y) > 4))
				_dragging = true;
		}

		internal void OnMouseUp(MouseEventArgs e)
		{
			int row, col;
			bool hit = _view.HitTest(e.X, e.Y, out row, out col);
			if (_dragging)
			{
				// drop the dragged column (or row) where the mouse is, as DragRowCol allows
				bool colDrag = _downCol >= 0;
				int from = colDrag ? _downCol : _downRow;
				int to = colDrag ? col : row;
				RowColCollection coll = colDrag ? (RowColCollection)_view.Cols : _view.Rows;
				if (hit && to >= coll.Fixed)
				{
					DragRowColEventArgs de = new DragRowColEventArgs(colDrag ? -1 : from, colDrag ? from : -1, to);
					_view.OnDragRowCol(de);
					if (!de.Cancel && de.Position != from && de.Position >= coll.Fixed && de.Position < coll.Count)
					{
						// a refused move (a row of a DataView) is reported, not thrown
						try { coll.Move(from, de.Position); }
						catch (Exception x) { _view.OnGridError(de.Row, de.Col, x, true); }
					}
				}
			}
			else if (_downCol >= 0 && hit && col == _downCol && row < _view.Rows.Fixed)
			{
				// click on a column header: ascending, then descending
				GridModel g = _view._grid;
				SortFlags order = (g._mouseSortCol == _view.Cols[col] && g._mouseSortOrder == SortFlags.Ascending)
					? SortFlags.Descending : SortFlags.Ascending;
				_view.Sort(order, col);
			}
			ResetMouse();
		}
	}
}

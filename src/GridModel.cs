/*
 * Keeps the grid's rows, columns, styles and data source, and reads and writes each cell's value,
 * style, check, image and user data. Bound cells (data rows in columns whose name the data source
 * knows) go through the data source. Other cell values live in a CellInfo stored in the row's
 * _cells table, keyed by Column. Setters store the value and then call NotifyViews. A GridChanged
 * notice always reaches the view's layout; other notices only repaint a cell while Redraw is on.
 * Display text, clipboard text and row sorting are all built on GetData, so they see bound and
 * unbound cells alike.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text;

using C1.Win.C1FlexGrid.Util;
using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Holds the grid's rows, columns, cell contents and styles, and the data binding.
	/// </summary>
	internal class GridModel
	{
		#region object model

		/// <summary>What a cell holds besides bound data.</summary>
		internal class CellInfo
		{
			/// <summary>
			/// For bound cells the value is kept in the data source, so this field only holds
			/// values of unbound cells.
			/// </summary>
			internal object		Data;
			internal Style		Style;
			/// <summary>
			/// None means no explicit check, so GetCellCheck falls back to the cell's bool value.
			/// </summary>
			internal CheckEnum	Check;
			internal Image		Image;
			internal object		UserData;
		}

		internal C1FlexGridBase		_view;
		internal RowCollection		_rows;
		internal ColumnCollection	_cols;
		internal StyleCollection	_styles;
		internal GridDataSource		_dataSource;
		internal Column				_mouseSortCol;		// column showing the sort glyph
		internal SortFlags			_mouseSortOrder;
		bool						_redraw = true;

		internal GridModel(C1FlexGridBase view)
		{
			_view = view;
			_styles = new StyleCollection(this);
			_dataSource = new GridDataSource();
			// The styles are created first because the default row height is read from the normal
			// font: a 13-pixel font gives 17-pixel rows. Columns default to 75 pixels.
			_rows = new RowCollection(this, _styles._normal.Font.Height + 4);
			_cols = new ColumnCollection(this, 75);
		}

		#endregion

		#region notifications

		internal bool Redraw
		{
			get { return _redraw; }
			set
			{
				_redraw = value;
				// Turning Redraw back on sends one GridChanged, so the view catches up on repaints
				// that NotifyViews skipped while it was off.
				if (value) NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}

		internal void NotifyViews(GridChangedTypeEnum type)
		{
			NotifyViews(type, -1, -1);
		}

		internal void NotifyViews(GridChangedTypeEnum type, int row, int col)
		{
			// the layout follows every change; only painting waits for Redraw
			if (_view == null) return;
			if (type == GridChangedTypeEnum.GridChanged)
				_view.OnGridChanged();
			else if (_redraw)
				_view.Invalidate(row, col);
		}

		internal void ShowSortAt(SortFlags order, int col)
		{
			// An out-of-range col clears the sort glyph rather than throwing.
			_mouseSortCol = IsBadCol(col) ? null : _cols[col];
			_mouseSortOrder = order;
			NotifyViews(GridChangedTypeEnum.GridChanged);
		}

		#endregion

		#region validation

		internal bool IsBadRow(int row) { return row < 0 || row >= _rows.Count; }
		internal bool IsBadCol(int col) { return col < 0 || col >= _cols.Count; }
		internal bool IsBadRowCol(int row, int col) { return IsBadRow(row) || IsBadCol(col); }
		internal bool IsDataBound() { return _dataSource != null && _dataSource.IsDataBound(); }

		// bound cells are those of data rows in columns that show a property of the records
		bool IsBoundCell(int row, int col)
		{
			// A cell is bound only if all three hold: the data source is bound, the row has a
			// record index (fixed rows hold -1), and the column's name is a field of the data
			// source.
			return IsDataBound() && _rows[row]._dataIndex >= 0 && _dataSource.ColumnIndex(_cols[col]._name) >= 0;
		}

		/// <summary>
		/// Getters pass create false so reading never allocates; setters pass true. Entries are
		/// keyed by the Column object, not its index, so cell contents follow a column when it
		/// moves.
		/// </summary>
		CellInfo GetCell(int row, int col, bool create)
		{
			Row r = _rows[row];
			Column c = _cols[col];
			CellInfo ci = (CellInfo)r._cells[c];
			if (ci == null && create)
				r._cells[c] = ci = new CellInfo();
			return ci;
		}

		#endregion

		#region data

		internal object GetData(int row, int col)
		{
			if (IsBoundCell(row, col))
			{
				// lists such as DataTable hand enum values back as numbers
				object data = _dataSource.GetData(row, col);
				Type type = GetCellDataType(row, col);
				// A number read from an enum-typed column is coerced to the enum. Null and DBNull
				// pass through unchanged.
				return (type != null && type.IsEnum && data != null && !(data is Enum) && !(data is DBNull)) ? Types.Coerce(data, type) : data;
			}
			CellInfo ci = GetCell(row, col, false);
			return ci != null ? ci.Data : null;
		}

		/// <summary>Stores a value, coerced to the cell's data type; false when it can't be.</summary>
		internal bool SetData(int row, int col, object value, bool coerce)
		{
			Type type = GetCellDataType(row, col);
			// Coercion runs only when the value is not already of the column's type.
			if (coerce && value != null && type != null && !type.IsInstanceOfType(value))
			{
				object v = Types.Coerce(value, type);
				// an empty string clears the cell
				if (v == null && !"".Equals(value)) return false;
				value = v;
			}
			if (IsBoundCell(row, col))
			{
				// When the data source refuses the value, false is returned and no repaint is
				// requested.
				if (!_dataSource.SetData(row, col, value)) return false;
			}
			else
				GetCell(row, col, true).Data = value;
			NotifyViews(GridChangedTypeEnum.RepaintCell, row, col);
			return true;
		}

		internal bool SetData(int row, int col, object value)
		{
			return SetData(row, col, value, true);
		}

		internal string GetDataDisplay(int row, int col)
		{
			object data = GetData(row, col);
			if (data == null || data is DBNull) return string.Empty;

			IDictionary map = GetCellDataMap(row, col);
			// A mapped value is shown as its map entry and skips the format entirely.
			if (map != null && map.Contains(data)) return map[data].ToString();

			string fmt = GetCellFormat(row, col);
			if (fmt != null && fmt.Length > 0)
			{
				if (data is bool)
				{
					// For a bool with "Yes;No", true shows "Yes". Any other part count falls
					// through to ToString, since bool is not IFormattable.
					string[] parts = fmt.Split(';');
					if (parts.Length == 2) return (bool)data ? parts[0] : parts[1];
				}
				if (data is IFormattable)
					return ((IFormattable)data).ToString(fmt, CultureInfo.CurrentCulture);
			}
			return data.ToString();
		}

		#endregion

		#region styles

		internal Style GetCellStyle(int row, int col)
		{
			CellInfo ci = GetCell(row, col, false);
			return ci != null ? ci.Style : null;
		}

		internal void SetCellStyle(int row, int col, Style style)
		{
			GetCell(row, col, true).Style = style;
			NotifyViews(GridChangedTypeEnum.RepaintCell, row, col);
		}

		/// <summary>Gets the style a cell is painted with.</summary>
		internal Style GetStyleDisplay(int row, int col)
		{
			Style s = GetCellStyle(row, col);
			// Fixed cells never take the highlight.
			if (row < _rows.Fixed || col < _cols.Fixed)
				return s != null ? s : _styles._fixed;
			// Selected cells other than the cursor cell show the highlight style instead of their
			// own style.
			if (_view != null && _view.Selection.Contains(row, col) && !(row == _view.Row && col == _view.Col))
				return _styles._highlight;
			return s != null ? s : _styles._normal;
		}

		#endregion

		#region check, image, user data

		// cells with bool values in columns without a format show check boxes
		bool IsBoolCell(int row, int col)
		{
			// Fixed cells and columns with a format show text instead of a check box.
			if (row < _rows.Fixed || col < _cols.Fixed) return false;
			string fmt = GetCellFormat(row, col);
			if (fmt != null && fmt.Length > 0) return false;
			return GetCellDataType(row, col) == typeof(bool) || GetData(row, col) is bool;
		}

		internal CheckEnum GetCellCheck(int row, int col)
		{
			CellInfo ci = GetCell(row, col, false);
			// An explicit check set on the cell takes precedence over its data.
			if (ci != null && ci.Check != CheckEnum.None) return ci.Check;
			if (!IsBoolCell(row, col)) return CheckEnum.None;
			object data = GetData(row, col);
			return (data is bool && (bool)data) ? CheckEnum.Checked : CheckEnum.Unchecked;
		}

		internal void SetCellCheck(int row, int col, CheckEnum check)
		{
			CellInfo ci = GetCell(row, col, false);
			// On a bool cell with no explicit check, Checked or Unchecked is written as the bool
			// value itself, and SetData does the repaint. None is stored as an explicit check.
			if (IsBoolCell(row, col) && (ci == null || ci.Check == CheckEnum.None) && check != CheckEnum.None)
			{
				SetData(row, col, check == CheckEnum.Checked);
				return;
			}
			GetCell(row, col, true).Check = check;
			NotifyViews(GridChangedTypeEnum.RepaintCell, row, col);
		}

		internal Image GetCellImage(int row, int col)
		{
			CellInfo ci = GetCell(row, col, false);
			return ci != null ? ci.Image : null;
		}

		internal void SetCellImage(int row, int col, Image img)
		{
			GetCell(row, col, true).Image = img;
			NotifyViews(GridChangedTypeEnum.RepaintCell, row, col);
		}

		internal object GetCellUserData(int row, int col)
		{
			CellInfo ci = GetCell(row, col, false);
			return ci != null ? ci.UserData : null;
		}

		internal void SetCellUserData(int row, int col, object data)
		{
			GetCell(row, col, true).UserData = data;
		}

		internal void ClearCell(int row, int col, ClearFlags flags)
		{
			if ((flags & ClearFlags.Content) != 0)
			{
				// A bound cell is cleared in the data source by writing null without coercion.
				if (IsBoundCell(row, col)) SetData(row, col, null, false);
				CellInfo content = GetCell(row, col, false);
				if (content != null)
				{
					content.Data = content.Image = null;
					content.Check = CheckEnum.None;
				}
			}
			// The CellInfo is fetched again. If the cell has none, nothing is repainted here,
			// though a bound clear has already notified through SetData.
			CellInfo ci = GetCell(row, col, false);
			if (ci == null) return;
			if ((flags & ClearFlags.Style) != 0) ci.Style = null;
			if ((flags & ClearFlags.UserData) != 0) ci.UserData = null;
			NotifyViews(GridChangedTypeEnum.RepaintCell, row, col);
		}

		#endregion

		#region clip

		/// <summary>Gets a range's contents: tab between cells, CRLF between rows.</summary>
		internal string GetClipRange(CellRange rg, bool display)
		{
			StringBuilder sb = new StringBuilder();
			for (int r = rg.TopRow; r <= rg.BottomRow; r++)
			{
				// Separators go only between items, so a 2x2 range gives "a\tb\r\nc\td".
				if (r > rg.TopRow) sb.Append("\r\n");
				for (int c = rg.LeftCol; c <= rg.RightCol; c++)
				{
					if (c > rg.LeftCol) sb.Append('\t');
					object data = GetData(r, c);
					// With display set, the text is formatted or mapped as shown on screen;
					// otherwise the raw value's ToString is used.
					sb.Append(display ? GetDataDisplay(r, c) : (data != null ? data.ToString() : string.Empty));
				}
			}
			return sb.ToString();
		}

		/// <summary>Fills a range from tab and CRLF delimited text, starting at its top left cell.</summary>
		internal void SetClipRange(CellRange rg, string text, bool display)
		{
			// CRLF is normalized to LF. Lines and cells past the range are dropped, and cells the
			// text does not reach keep their values. A cell whose text fails coercion also keeps
			// its old value, because SetData's false is ignored.
			string[] lines = (text != null ? text : string.Empty).Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length && rg.TopRow + i <= rg.BottomRow; i++)
			{
				string[] cells = lines[i].Split('\t');
				for (int j = 0; j < cells.Length && rg.LeftCol + j <= rg.RightCol; j++)
					SetData(rg.TopRow + i, rg.LeftCol + j, cells[j], true);
			}
		}

		#endregion

		#region per-cell column settings

		// fixed rows hold captions, so the column settings apply to scrollable rows only
		Column GetDataColumn(int row, int col)
		{
			// All of the per-column settings below return null for fixed rows.
			return (row < _rows.Fixed) ? null : _cols[col];
		}

		internal string GetCellComboList(int row, int col)
		{
			Column c = GetDataColumn(row, col);
			return c != null ? c._comboList : null;
		}

		internal IDictionary GetCellDataMap(int row, int col)
		{
			Column c = GetDataColumn(row, col);
			return c != null ? c._dataMap : null;
		}

		internal Type GetCellDataType(int row, int col)
		{
			Column c = GetDataColumn(row, col);
			return c != null ? c._dataType : null;
		}

		internal string GetCellFormat(int row, int col)
		{
			Column c = GetDataColumn(row, col);
			return c != null ? c._format : null;
		}

		internal string GetCellEditMask(int row, int col)
		{
			Column c = GetDataColumn(row, col);
			return c != null ? c._editMask : null;
		}

		#endregion

		#region sorting

		/// <summary>Sorts the scrollable rows of an unbound grid by the given columns.</summary>
		internal void SortRows(SortFlags order, int c1, int c2)
		{
			// Only the scrollable rows are copied out, so the fixed rows stay in place.
			Row[] rows = (Row[])_rows._items.GetRange(_rows.Fixed, _rows.Count - _rows.Fixed).ToArray(typeof(Row));
			// rows that compare equal keep their order
			Array.Sort(rows, delegate(Row a, Row b)
			{
				int cmp = CompareRows(a, b, order, c1, c2);
				// Array.Sort is not stable, so ties are broken by the old index. This works
				// because _index is only renumbered later, by Update.
				return cmp != 0 ? cmp : a._index - b._index;
			});
			// The sorted rows are written back first, then Update renumbers them and Changed
			// refreshes the layout.
			_rows._items.SetRange(_rows.Fixed, rows);
			_rows.Update();
			_rows.Changed();
		}

		int CompareRows(Row a, Row b, SortFlags order, int c1, int c2)
		{
			for (int c = c1; c <= c2; c++)
			{
				// With UseColSort each column uses its own Sort; a column with neither direction
				// set is skipped.
				SortFlags t = order == SortFlags.UseColSort ? _cols[c]._sort : order;
				if ((t & (SortFlags.Ascending | SortFlags.Descending)) == 0) continue;
				int cmp = CompareValues(GetData(a._index, c), GetData(b._index, c));
				if ((t & SortFlags.Descending) != 0) cmp = -cmp;
				if (cmp != 0) return cmp;
			}
			return 0;
		}

		static int CompareValues(object a, object b)
		{
			// Nulls sort first: null against 5 gives 0 - 1 = -1, and two nulls are equal.
			if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			// Values of different types are compared as text, so 10 against "9" compares "10" with
			// "9".
			if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
			return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
		}

		#endregion
	}
}

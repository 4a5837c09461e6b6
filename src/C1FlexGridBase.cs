using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.C1FlexGrid.Util.Styles;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// The grid control: lays out, paints and scrolls the cells of its model and routes input to
	/// the selection, mouse, keyboard and edit handlers.
	/// </summary>
	public class C1FlexGridBase : Util.BaseControls.ScrollableControl
	{
		#region object model

		internal GridModel			_grid;
		internal GridEditHandler	_editHandler;
		internal GridKbdHandler		_kbdHandler;
		internal GridMouseHandler	_mouseHandler;
		internal GridSelHandler		SelHandler;
		internal ShowButtonsEnum	_showButtons = ShowButtonsEnum.WithFocus;
		bool						_allowEditing = true;
		bool						_autoResize = true;
		bool						_rowEdited;		// a cell of the cursor row was edited

		/// <summary>Initializes a new grid with one fixed row and one fixed column.</summary>
		public C1FlexGridBase()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			_grid = new GridModel(this);
			_grid._rows.Fixed = 1;
			_grid._cols.Fixed = 1;
			SelHandler = new GridSelHandler(this);
			_editHandler = new GridEditHandler(this);
			_kbdHandler = new GridKbdHandler(this);
			_mouseHandler = new GridMouseHandler(this);
			OnGridChanged();
		}

		internal GridEditHandler EditHandler { get { return _editHandler; } }

		#endregion

		#region events

		public event EventHandler<BeforeMouseDownEventArgs> BeforeMouseDown;
		public event EventHandler<DragRowColEventArgs> DragRowCol;
		public event EventHandler<SortColEventArgs> BeforeSort;
		public event EventHandler<SortColEventArgs> AfterSort;
		public event EventHandler<RangeEventArgs> SelChange;
		public event EventHandler<RowColEventArgs> RowColChange;
		public event EventHandler<RowColEventArgs> RowEdited;
		public event EventHandler<RowColEventArgs> StartEdit;
		public event EventHandler<ValidateEditEventArgs> ValidateEdit;
		public event EventHandler<RowColEventArgs> AfterEdit;
		public event EventHandler ChangeEdit;
		public event EventHandler<RowColEventArgs> SetupEditor;
		public event EventHandler<RowColEventArgs> CellButtonClick;
		public event EventHandler<RowColEventArgs> ComboCloseUp;
		public event EventHandler<KeyEditEventArgs> KeyDownEdit;
		public event EventHandler<KeyEditEventArgs> KeyUpEdit;
		public event EventHandler<KeyPressEditEventArgs> KeyPressEdit;
		public event EventHandler<GridErrorEventArgs> Error;
		public event EventHandler<OwnerDrawCellEventArgs> OwnerDrawCell;

		// raises a RowColEventArgs event, returns Cancel
		bool Fire(EventHandler<RowColEventArgs> handler, int row, int col)
		{
			RowColEventArgs e = new RowColEventArgs(row, col);
			if (handler != null) handler(this, e);
			return e.Cancel;
		}

		internal void OnBeforeMouseDown(BeforeMouseDownEventArgs e) { if (BeforeMouseDown != null) BeforeMouseDown(this, e); }
		internal void OnDragRowCol(DragRowColEventArgs e) { if (DragRowCol != null) DragRowCol(this, e); }
		internal void OnSelChange(RangeEventArgs e) { if (SelChange != null) SelChange(this, e); }
		internal bool OnStartEdit(int row, int col) { return Fire(StartEdit, row, col); }
		internal void OnSetupEditor(int row, int col) { Fire(SetupEditor, row, col); }
		internal void OnCellButtonClick(int row, int col) { Fire(CellButtonClick, row, col); }
		internal void OnComboCloseUp(int row, int col) { Fire(ComboCloseUp, row, col); }
		internal void OnChangeEdit() { if (ChangeEdit != null) ChangeEdit(this, EventArgs.Empty); }

		internal void OnAfterEdit(int row, int col)
		{
			if (row == Row) _rowEdited = true;
			Fire(AfterEdit, row, col);
			Invalidate(row, col);
		}

		/// <summary>Raises ValidateEdit; true means the edit is refused (keep editing).</summary>
		internal bool OnValidateEdit(int row, int col)
		{
			return OnValidateEdit(row, col, true);
		}

		internal bool OnValidateEdit(int row, int col, bool valid)
		{
			ValidateEditEventArgs e = new ValidateEditEventArgs(row, col, GetCellCheck(row, col));
			e.Cancel = !valid;
			if (ValidateEdit != null) ValidateEdit(this, e);
			return e.Cancel;
		}

		internal bool OnKeyDownEdit(int row, int col, KeyEventArgs e) { return FireKey(KeyDownEdit, row, col, e); }
		internal bool OnKeyUpEdit(int row, int col, KeyEventArgs e) { return FireKey(KeyUpEdit, row, col, e); }

		bool FireKey(EventHandler<KeyEditEventArgs> handler, int row, int col, KeyEventArgs e)
		{
			KeyEditEventArgs ke = new KeyEditEventArgs(row, col, e);
			if (handler != null) handler(this, ke);
			return ke.Handled;
		}

		internal bool OnKeyPressEdit(int row, int col, KeyPressEventArgs e)
		{
			KeyPressEditEventArgs ke = new KeyPressEditEventArgs(row, col, e);
			if (KeyPressEdit != null) KeyPressEdit(this, ke);
			e.KeyChar = ke.KeyChar;
			return ke.Handled;
		}

		internal void OnRowColChange(int oldRow, int oldCol)
		{
			if (oldRow != Row)
			{
				if (_rowEdited)
				{
					_rowEdited = false;
					Fire(RowEdited, oldRow, oldCol);
				}
				if (_grid.IsDataBound()) _grid._dataSource.UpdateCursor();
			}
			Fire(RowColChange, Row, Col);
		}

		/// <summary>Reports a grid error through the Error event; rethrows it when not handled.</summary>
		internal void OnGridError(int row, int col, Exception x, bool handled)
		{
			GridErrorEventArgs e = new GridErrorEventArgs(row, col, x, handled);
			if (Error != null) Error(this, e);
			if (!e.Handled) throw x;
		}

		#endregion

		#region rows, columns, styles

		/// <summary>Gets the grid's rows.</summary>
		public RowCollection Rows { get { return _grid._rows; } }

		/// <summary>Gets the grid's columns.</summary>
		public ColumnCollection Cols { get { return _grid._cols; } }

		/// <summary>Gets the grid's built-in styles.</summary>
		public StyleCollection Styles { get { return _grid._styles; } }

		/// <summary>Gets or sets whether the grid repaints; while false nothing is painted.</summary>
		public bool Redraw
		{
			get { return _grid.Redraw; }
			set { _grid.Redraw = value; }
		}

		/// <summary>Gets or sets whether columns are sized to their contents when data is bound.</summary>
		public bool AutoResize
		{
			get { return _autoResize; }
			set { _autoResize = value; }
		}

		/// <summary>Gets or sets when drop-down and pop-up buttons are shown in cells.</summary>
		public ShowButtonsEnum ShowButtons
		{
			get { return _showButtons; }
			set { _showButtons = value; Invalidate(); }
		}

		/// <summary>Sizes the columns to fit the fixed rows and the first <paramref name="rows"/> data rows.</summary>
		public void AutoSizeCols(int rows)
		{
			int last = Math.Min(Rows.Count, Rows.Fixed + rows);
			for (int c = 0; c < Cols.Count; c++)
			{
				int w = 0;
				for (int r = 0; r < last; r++)
				{
					Style s = GetStyleDisplay(r, c);
					int tw = TextRenderer.MeasureText(_grid.GetDataDisplay(r, c), s.Font).Width;
					if (_grid.GetCellCheck(r, c) != CheckEnum.None) tw += 16;
					w = Math.Max(w, tw + s.Margins.Left + s.Margins.Right + 2);
				}
				Cols[c]._size = Math.Max(w, 20);
			}
			Cols.Changed();
		}

		#endregion

		#region data

		/// <summary>Gets the value of a cell.</summary>
		public object GetData(int row, int col) { return _grid.GetData(row, col); }

		/// <summary>Sets the value of a cell, converted to the column's DataType.</summary>
		public bool SetData(int row, int col, object value) { return SetData(row, col, value, true); }

		/// <summary>Sets the value of a cell; with coerce, a value that can't be converted is refused.</summary>
		public bool SetData(int row, int col, object value, bool coerce) { return _grid.SetData(row, col, value, coerce); }

		/// <summary>Gets whether a cell is in a fixed row or column.</summary>
		public bool IsCellFixed(int row, int col) { return row < Rows.Fixed || col < Cols.Fixed; }

		/// <summary>Gets the check box state of a cell.</summary>
		public CheckEnum GetCellCheck(int row, int col) { return _grid.GetCellCheck(row, col); }

		internal void ToggleCellCheck(int row, int col, bool invalidate)
		{
			CheckEnum chk = _grid.GetCellCheck(row, col);
			_grid.SetCellCheck(row, col, chk == CheckEnum.Checked ? CheckEnum.Unchecked : CheckEnum.Checked);
			if (invalidate) Invalidate(row, col);
		}

		/// <summary>Gets a range of cells.</summary>
		public CellRange GetCellRange(int row, int col) { return new CellRange(_grid, row, col); }

		/// <summary>Gets a range of cells.</summary>
		public CellRange GetCellRange(int row1, int col1, int row2, int col2) { return new CellRange(_grid, row1, col1, row2, col2); }

		/// <summary>Gets or sets the bound data source.</summary>
		public object DataSource
		{
			get { return _grid._dataSource.GetDataSource(); }
			set { _grid._dataSource.SetDataSource(this, value); }
		}

		/// <summary>Gets or sets the list of the data source to bind to.</summary>
		public string DataMember
		{
			get { return _grid._dataSource.GetDataMember().BindingMember; }
			set { _grid._dataSource.SetDataMember(this, value); }
		}

		/// <summary>Sets the data source and member together.</summary>
		public void SetDataBinding(object dataSource, string dataMember)
		{
			_grid._dataSource.SetDataBinding(this, dataSource, dataMember);
		}

		/// <summary>Gets the index of the first record shown.</summary>
		public int GetFirstVisibleRow() { return _grid._dataSource.GetFirstVisibleRow(); }

		/// <summary>Gets the number of records shown.</summary>
		public int GetVisibleRowCount() { return _grid._dataSource.GetVisibleRowCount(); }

		/// <summary>Scrolls to a record given on a virtual scale of rowCount rows.</summary>
		public void ScrollToRow(int firstVisibleRow, int rowCount) { _grid._dataSource.ScrollToRow(firstVisibleRow, rowCount); }

		internal void OnDataRefresh(ListChangedEventArgs e)
		{
			OnGridChanged();
		}

		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged(e);
			if (DataSource != null) _grid._dataSource.RefreshData(this, true);
		}

		/// <summary>Sorts by a column.</summary>
		public void Sort(SortFlags order, int col) { Sort(order, col, col); }

		/// <summary>Sorts by a range of columns, raising BeforeSort and AfterSort.</summary>
		public void Sort(SortFlags order, int col1, int col2)
		{
			if (!FinishEditing()) return;
			SortColEventArgs e = new SortColEventArgs(col1, order);
			if (BeforeSort != null) BeforeSort(this, e);
			if (e.Cancel) return;
			if (!e.Handled)
			{
				if (_grid.IsDataBound()) _grid._dataSource.Sort(e.Order, col1, col2);
				else _grid.SortRows(e.Order, col1, col2);
			}
			if (!_grid.IsDataBound())
				_grid.ShowSortAt(e.Order == SortFlags.UseColSort ? Cols[col1].Sort : e.Order, col1);
			if (AfterSort != null) AfterSort(this, new SortColEventArgs(col1, e.Order));
		}

		#endregion

		#region selection

		/// <summary>Gets or sets the cursor row (-1 for none).</summary>
		public int Row
		{
			get { return SelHandler._row; }
			set { Select(value, Col, true); }
		}

		/// <summary>Gets or sets the cursor column (-1 for none).</summary>
		public int Col
		{
			get { return SelHandler._col; }
			set { Select(Row, value, true); }
		}

		/// <summary>Gets the selected range.</summary>
		public CellRange Selection { get { return SelHandler.GetSelection(); } }

		/// <summary>Gets whether the cursor is on a scrollable cell.</summary>
		public bool HasCursor()
		{
			return !_grid.IsBadRowCol(Row, Col) && !IsCellFixed(Row, Col);
		}

		/// <summary>Moves the cursor to a cell, optionally scrolling it into view.</summary>
		public void Select(int row, int col, bool show)
		{
			SelHandler.Select(row, col, row, col, show);
		}

		/// <summary>Moves the cursor (or, extending, the end of the selection).</summary>
		public void MoveSelection(MoveCursorEnum move, bool extend)
		{
			GridSelHandler sel = SelHandler;
			int row = extend ? sel._row2 : sel._row, col = extend ? sel._col2 : sel._col;
			if (Rows.Count <= Rows.Fixed || Cols.Count <= Cols.Fixed) return;
			int page = Math.Max(1, BottomRow - TopRow);
			switch (move)
			{
				case MoveCursorEnum.MoveUp:				row = Step(Rows, row, -1); break;
				case MoveCursorEnum.MoveDown:			row = Step(Rows, row, 1); break;
				case MoveCursorEnum.MoveLeftNoWrap:		col = Step(Cols, col, -1); break;
				case MoveCursorEnum.MoveRightNoWrap:	col = Step(Cols, col, 1); break;
				case MoveCursorEnum.PageUp:				row = Math.Max(Rows.Fixed, row - page); break;
				case MoveCursorEnum.PageDown:			row = Math.Min(Rows.Count - 1, row + page); break;
				case MoveCursorEnum.FirstRow:			row = Step(Rows, Rows.Fixed - 1, 1); break;
				case MoveCursorEnum.LastRow:			row = Step(Rows, Rows.Count, -1); break;
				case MoveCursorEnum.FirstCol:			col = Step(Cols, Cols.Fixed - 1, 1); break;
				case MoveCursorEnum.LastCol:			col = Step(Cols, Cols.Count, -1); break;
				case MoveCursorEnum.MoveLeft:
				case MoveCursorEnum.MoveRight:
					// wrap to the previous or next row at the edges
					int dir = move == MoveCursorEnum.MoveLeft ? -1 : 1;
					int c = Step(Cols, col, dir);
					if (c == col && Step(Rows, row, dir) != row)
					{
						row = Step(Rows, row, dir);
						c = dir < 0 ? Step(Cols, Cols.Count, -1) : Step(Cols, Cols.Fixed - 1, 1);
					}
					col = c;
					break;
			}
			row = Math.Max(Rows.Fixed, Math.Min(Rows.Count - 1, row));
			col = Math.Max(Cols.Fixed, Math.Min(Cols.Count - 1, col));
			if (extend)
				sel.Select(sel._row, sel._col, row, col, true);
			else
				Select(row, col, true);
		}

		// next visible scrollable row or column in a direction, or the same index at the edge
		static int Step(RowColCollection coll, int index, int dir)
		{
			for (int i = index + dir; i >= coll.Fixed && i < coll.Count; i += dir)
				if (coll.GetSize(i) > 0) return i;
			return index;
		}

		/// <summary>Finds a row whose text in a column starts with (or equals) the given text; -1 if none.</summary>
		public int FindRow(string text, int rowStart, int col, bool caseSensitive, bool fullMatch, bool wrap)
		{
			int fr = Rows.Fixed, count = Rows.Count;
			StringComparison cmp = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
			rowStart = Math.Max(fr, rowStart);
			for (int i = 0; i < count - fr; i++)
			{
				int r = rowStart + i;
				if (r >= count)
				{
					if (!wrap) break;
					r = fr + (r - count);
				}
				string s = _grid.GetDataDisplay(r, col);
				if (fullMatch ? string.Equals(s, text, cmp) : s.StartsWith(text, cmp)) return r;
			}
			return -1;
		}

		#endregion

		#region editing

		/// <summary>Gets or sets whether cells can be edited.</summary>
		public bool AllowEditing
		{
			get { return _allowEditing; }
			set { _allowEditing = value; }
		}

		/// <summary>Gets the active editor control, or null.</summary>
		public Control Editor { get { return _editHandler._editor as Control; } }

		/// <summary>Gets whether a cell may be edited.</summary>
		public bool CanStartEdit(int row, int col)
		{
			return _allowEditing && !_grid.IsBadRowCol(row, col) && !IsCellFixed(row, col) && Cols[col].AllowEditing;
		}

		/// <summary>Starts editing a cell as if the key had been typed; force skips the AllowEditing checks.</summary>
		public bool StartEditing(int row, int col, char key, bool force)
		{
			return _editHandler.StartEditing(row, col, key, force);
		}

		/// <summary>Commits the active edit; false when validation keeps it open.</summary>
		public bool FinishEditing() { return FinishEditing(false); }

		/// <summary>Commits or cancels the active edit; false when validation keeps it open.</summary>
		public bool FinishEditing(bool cancel) { return _editHandler.FinishEditing(cancel); }

		/// <summary>Gets or sets the action of the Enter key.</summary>
		public KeyActionEnum KeyActionEnter
		{
			get { return _kbdHandler._actionEnter; }
			set { _kbdHandler._actionEnter = value; }
		}

		/// <summary>Gets or sets the action of the Tab key.</summary>
		public KeyActionEnum KeyActionTab
		{
			get { return _kbdHandler._actionTab; }
			set { _kbdHandler._actionTab = value; }
		}

		/// <summary>Gets or sets how typing searches the cursor column.</summary>
		public AutoSearchEnum AutoSearch
		{
			get { return _kbdHandler.AutoSearch; }
			set { _kbdHandler.AutoSearch = value; }
		}

		/// <summary>Gets or sets the seconds after which the search text is cleared.</summary>
		public double AutoSearchDelay
		{
			get { return _kbdHandler.AutoSearchDelay; }
			set { _kbdHandler.AutoSearchDelay = value; }
		}

		#endregion

		#region input

		protected override bool IsInputKey(Keys keyData)
		{
			return _kbdHandler.IsInputKey(keyData) || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled) e.Handled = _kbdHandler.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled) e.Handled = _kbdHandler.OnKeyPress(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (_grid.IsDataBound()) _grid._dataSource.OnLostFocus();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			_mouseHandler.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			_mouseHandler.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_mouseHandler.OnMouseUp(e);
		}

		#endregion

		#region layout

		// scroll offsets as positive numbers
		int ScrollX { get { return -ScrollPosition.X; } }
		int ScrollY { get { return -ScrollPosition.Y; } }

		/// <summary>Recomputes the scroll size after the rows, columns or data changed, and repaints.</summary>
		internal void OnGridChanged()
		{
			ScrollSize = new Size(Cols.TotalSize, Rows.TotalSize);
			Invalidate();
			if (_editHandler != null) _editHandler.UpdatePosition();
		}

		protected override void OnScroll(ScrollBars sb)
		{
			base.OnScroll(sb);
			_editHandler.UpdatePosition();
		}

		/// <summary>Gets the cell at a point of the control; false when there is none.</summary>
		internal bool HitTest(int x, int y, out int row, out int col)
		{
			Rectangle rc = ClientRectangle;
			x -= rc.X;
			y -= rc.Y;
			row = col = -1;
			if (x < 0 || y < 0 || x >= rc.Width || y >= rc.Height) return false;
			col = Cols.GetItemAt(x < Cols.FixedSize ? x : x + ScrollX);
			row = Rows.GetItemAt(y < Rows.FixedSize ? y : y + ScrollY);
			return row >= 0 && col >= 0;
		}

		/// <summary>Gets or sets the first scrollable row shown.</summary>
		public int TopRow
		{
			get { return Rows.GetItemAt(Rows.FixedSize + ScrollY); }
			set { ScrollPosition = new Point(ScrollPosition.X, -(Rows.GetPos(value) - Rows.FixedSize)); }
		}

		/// <summary>Gets the last row shown.</summary>
		public int BottomRow
		{
			get
			{
				if (TopRow < 0) return -1;
				int r = Rows.GetItemAt(ScrollY + ClientRectangle.Height - 1);
				return r < 0 ? Rows.Count - 1 : r;
			}
		}

		/// <summary>Gets or sets the first scrollable column shown.</summary>
		public int LeftCol
		{
			get { return Cols.GetItemAt(Cols.FixedSize + ScrollX); }
			set { ScrollPosition = new Point(-(Cols.GetPos(value) - Cols.FixedSize), ScrollPosition.Y); }
		}

		/// <summary>Gets the last column shown.</summary>
		public int RightCol
		{
			get
			{
				if (LeftCol < 0) return -1;
				int c = Cols.GetItemAt(ScrollX + ClientRectangle.Width - 1);
				return c < 0 ? Cols.Count - 1 : c;
			}
		}

		/// <summary>Scrolls a cell into view.</summary>
		public void ShowCell(int row, int col)
		{
			if (_grid.IsBadRowCol(row, col)) return;
			Rectangle rc = ClientRectangle;
			int sx = ScrollX, sy = ScrollY;
			if (row >= Rows.Fixed)
			{
				if (Rows.GetPos(row + 1) - sy > rc.Height) sy = Rows.GetPos(row + 1) - rc.Height;
				if (Rows.GetPos(row) - Rows.FixedSize < sy) sy = Rows.GetPos(row) - Rows.FixedSize;
			}
			if (col >= Cols.Fixed)
			{
				if (Cols.GetPos(col + 1) - sx > rc.Width) sx = Cols.GetPos(col + 1) - rc.Width;
				if (Cols.GetPos(col) - Cols.FixedSize < sx) sx = Cols.GetPos(col) - Cols.FixedSize;
			}
			ScrollPosition = new Point(-sx, -sy);
		}

		/// <summary>Gets a cell's rectangle in client coordinates; fixed cells don't scroll.</summary>
		public Rectangle GetCellRectDisplay(int row, int col)
		{
			Rectangle rc = ClientRectangle;
			int x = Cols.GetPos(col) - (col >= Cols.Fixed ? ScrollX : 0);
			int y = Rows.GetPos(row) - (row >= Rows.Fixed ? ScrollY : 0);
			return new Rectangle(rc.X + x, rc.Y + y, Cols.GetSize(col), Rows.GetSize(row));
		}

		// the editor covers the cell but its grid lines
		internal Rectangle GetCellRectEditor(int row, int col)
		{
			Rectangle rc = GetCellRectDisplay(row, col);
			rc.Width--;
			rc.Height--;
			return rc;
		}

		internal Rectangle GetCheckRect(int row, int col, Style s, Rectangle rc)
		{
			Rectangle rcc = s.GetContentRectangle(rc);
			return new Rectangle(rcc.X, rcc.Y + (rcc.Height - 13) / 2, 13, 13);
		}

		internal Style GetStyleDisplay(int row, int col) { return _grid.GetStyleDisplay(row, col); }

		/// <summary>Gets the style a cell is painted with.</summary>
		public CellStyle GetCellStyleDisplay(int row, int col) { return new CellStyle(GetStyleDisplay(row, col)); }

		/// <summary>Repaints a cell; -1 for the row or column repaints the whole column or row.</summary>
		public void Invalidate(int row, int col)
		{
			if (row < 0 && col < 0)
			{
				Invalidate();
				return;
			}
			Rectangle rc = ClientRectangle, cell = GetCellRectDisplay(Math.Max(row, 0), Math.Max(col, 0));
			if (row < 0) { cell.Y = rc.Y; cell.Height = rc.Height; }
			if (col < 0) { cell.X = rc.X; cell.Width = rc.Width; }
			Invalidate(cell);
		}

		internal void Invalidate(Point cell) { Invalidate(cell.Y, cell.X); }

		#endregion

		#region painting

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle rc = ClientRectangle;
			using (SolidBrush b = new SolidBrush(BackColor))
				g.FillRectangle(b, rc);
			if (!Redraw) return;

			int fr = Rows.Fixed, fc = Cols.Fixed, fx = Cols.FixedSize, fy = Rows.FixedSize;
			int top = TopRow, bottom = BottomRow, left = LeftCol, right = RightCol;
			PaintCells(g, new Rectangle(rc.X + fx, rc.Y + fy, rc.Width - fx, rc.Height - fy), top, bottom, left, right);
			PaintCells(g, new Rectangle(rc.X + fx, rc.Y, rc.Width - fx, fy), 0, fr - 1, left, right);
			PaintCells(g, new Rectangle(rc.X, rc.Y + fy, fx, rc.Height - fy), top, bottom, 0, fc - 1);
			PaintCells(g, new Rectangle(rc.X, rc.Y, fx, fy), 0, fr - 1, 0, fc - 1);
		}

		void PaintCells(Graphics g, Rectangle clip, int r1, int r2, int c1, int c2)
		{
			if (r1 < 0 || c1 < 0 || clip.Width <= 0 || clip.Height <= 0) return;
			g.SetClip(clip);
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
				{
					Rectangle rc = GetCellRectDisplay(r, c);
					if (rc.Width > 0 && rc.Height > 0 && rc.IntersectsWith(clip))
						PaintCell(g, r, c, rc);
				}
		}

		void PaintCell(Graphics g, int row, int col, Rectangle rc)
		{
			Style s = GetStyleDisplay(row, col);
			// bool values show as check boxes only
			string text = (_grid.GetData(row, col) is bool && _grid.GetCellCheck(row, col) != CheckEnum.None)
				? null : _grid.GetDataDisplay(row, col);
			Image img = _grid.GetCellImage(row, col);
			if (OwnerDrawCell == null)
				DrawCellBase(g, row, col, s, rc, text, img, DrawCellFlags.All);
			else
			{
				OwnerDrawCellEventArgs e = new OwnerDrawCellEventArgs(this, g, row, col, new CellStyle(s), rc, text, img);
				OwnerDrawCell(this, e);
				if (!e.Handled) e.DrawCell();
			}
			// the cursor cell is not highlighted: it gets a focus frame
			if (row == Row && col == Col && HasCursor())
				ControlPaint.DrawFocusRectangle(g, new Rectangle(rc.X, rc.Y, rc.Width - 1, rc.Height - 1));
		}

		/// <summary>Paints a cell: background, grid lines, check box, image, text, button and sort glyph.</summary>
		internal void DrawCellBase(Graphics g, int row, int col, Style s, Rectangle rc, string text, Image img, DrawCellFlags flags)
		{
			if ((flags & DrawCellFlags.Background) != 0)
				using (SolidBrush b = new SolidBrush(s.BackColor))
					g.FillRectangle(b, rc);
			if ((flags & DrawCellFlags.Border) != 0)
			{
				g.DrawLine(SystemPens.ControlDark, rc.Right - 1, rc.Y, rc.Right - 1, rc.Bottom - 1);
				g.DrawLine(SystemPens.ControlDark, rc.X, rc.Bottom - 1, rc.Right - 1, rc.Bottom - 1);
			}
			if ((flags & DrawCellFlags.Content) == 0) return;

			Rectangle rcc = s.GetContentRectangle(new Rectangle(rc.X, rc.Y, rc.Width - 1, rc.Height - 1));

			// drop-down or "..." button, as ShowButtons says
			EditorTypeEnum et = IsCellFixed(row, col) ? EditorTypeEnum.TextBox : _editHandler.GetEditorType(row, col);
			bool showButton = _showButtons == ShowButtonsEnum.Always ||
				(_showButtons == ShowButtonsEnum.WithFocus && row == Row && col == Col);
			if (showButton && (et == EditorTypeEnum.DropDown || et == EditorTypeEnum.PopUp || et == EditorTypeEnum.PopEdit))
			{
				Rectangle rcBtn = _editHandler.GetButtonRect(rc);
				if (rcBtn.Width > 0)
				{
					if (et == EditorTypeEnum.DropDown)
						ControlPaint.DrawComboButton(g, rcBtn, ButtonState.Normal);
					else
					{
						ControlPaint.DrawButton(g, rcBtn, ButtonState.Normal);
						TextRenderer.DrawText(g, "...", Font, rcBtn, SystemColors.ControlText);
					}
					rcc.Width = rcBtn.X - rcc.X;
				}
			}

			// check box
			CheckEnum chk = _grid.GetCellCheck(row, col);
			if (chk != CheckEnum.None)
			{
				Rectangle rcChk = GetCheckRect(row, col, s, rc);
				ControlPaint.DrawCheckBox(g, rcChk, chk == CheckEnum.Checked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
				rcc.Width -= rcChk.Right + 2 - rcc.X;
				rcc.X = rcChk.Right + 2;
			}

			// image, scaled to the cell's height
			if (img != null)
			{
				int h = Math.Min(img.Height, rcc.Height);
				int w = img.Height > 0 ? img.Width * h / img.Height : 0;
				g.DrawImage(img, new Rectangle(rcc.X, rcc.Y + (rcc.Height - h) / 2, w, h));
				rcc.Width -= w + 2;
				rcc.X += w + 2;
			}

			// sort glyph in the last fixed row
			Column sortCol = _grid._mouseSortCol;
			if (row == Rows.Fixed - 1 && sortCol != null && sortCol._index == col && rcc.Width > 12)
			{
				int x = rcc.Right - 9, y = rcc.Y + rcc.Height / 2;
				Point[] pts = _grid._mouseSortOrder == SortFlags.Descending
					? new Point[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) }
					: new Point[] { new Point(x - 4, y + 2), new Point(x + 4, y + 2), new Point(x, y - 2) };
				g.FillPolygon(SystemBrushes.ControlDarkDark, pts);
				rcc.Width -= 14;
			}

			// text, aligned by the style
			if (text != null && text.Length > 0 && rcc.Width > 0)
			{
				using (StringFormat sf = new StringFormat())
				using (SolidBrush b = new SolidBrush(s.ForeColor))
				{
					HorizontalAlignment align = s.GetAlign(text);
					sf.Alignment = align == HorizontalAlignment.Right ? StringAlignment.Far
						: (align == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Near);
					sf.LineAlignment = StringAlignment.Center;
					sf.Trimming = StringTrimming.EllipsisCharacter;
					if (!s.WordWrap) sf.FormatFlags = StringFormatFlags.NoWrap;
					g.DrawString(text, s.Font, b, rcc, sf);
				}
			}
		}

		#endregion
	}
}

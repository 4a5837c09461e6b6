using System;
using System.Collections;

namespace C1.Win.C1FlexGrid
{
	#region RowCol

	/// <summary>
	/// Base class for grid rows and columns.
	/// </summary>
	public abstract class RowCol
	{
		internal RowColCollection	_coll;
		internal int				_index = -1;
		internal int				_size = -1;
		internal bool				_visible = true;

		/// <summary>Gets the index of this row or column in its collection.</summary>
		public int Index { get { return _index; } }

		/// <summary>Gets or sets whether this row or column is shown.</summary>
		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; _coll.Changed(); }
		}

		/// <summary>Gets the size in pixels used for layout: zero when hidden, the default when not set.</summary>
		internal int SizeDisplay
		{
			get { return !_visible ? 0 : (_size < 0 ? _coll._defaultSize : _size); }
		}
	}

	/// <summary>
	/// Base class for the row and column collections: count, fixed items, ordering and positions.
	/// </summary>
	public abstract class RowColCollection
	{
		internal GridModel	_grid;
		internal ArrayList	_items = new ArrayList();
		internal int		_fixed;
		internal int		_defaultSize;
		int[]				_pos;		// cached start positions, null when stale

		internal RowColCollection(GridModel grid, int defaultSize)
		{
			_grid = grid;
			_defaultSize = defaultSize;
		}

		internal abstract RowCol CreateItem();

		/// <summary>Gets or sets the number of rows or columns.</summary>
		public int Count
		{
			get { return _items.Count; }
			set { SetCount(value, true); }
		}

		/// <summary>Gets or sets the number of fixed (header) rows or columns.</summary>
		public int Fixed
		{
			get { return _fixed; }
			set
			{
				_fixed = Math.Max(0, value);
				if (_items.Count < _fixed) SetCount(_fixed, false);
				Update();
				Changed();
			}
		}

		internal virtual void SetCount(int count, bool toDataSource)
		{
			count = Math.Max(0, count);
			if (_items.Count > count)
				_items.RemoveRange(count, _items.Count - count);
			while (_items.Count < count)
			{
				RowCol item = CreateItem();
				item._coll = this;
				_items.Add(item);
			}
			Update();
			Changed();
		}

		internal virtual RowCol InsertInternal(int index, bool redraw, bool toDataSource)
		{
			RowCol item = CreateItem();
			item._coll = this;
			_items.Insert(index, item);
			Update();
			if (redraw) Changed(); else _pos = null;
			return item;
		}

		internal virtual void RemoveInternal(int index, bool toDataSource)
		{
			_items.RemoveAt(index);
			Update();
			Changed();
		}

		internal virtual void MoveInternal(int indexOld, int indexNew, bool toDataSource)
		{
			if (indexNew < 0 || indexNew >= _items.Count) throw new ArgumentOutOfRangeException("indexNew");
			object item = _items[indexOld];
			_items.RemoveAt(indexOld);
			_items.Insert(indexNew, item);
			Update();
			Changed();
		}

		/// <summary>Inserts a new row or column at the given index.</summary>
		public void Insert(int index) { InsertInternal(index, true, true); }

		/// <summary>Removes the row or column at the given index.</summary>
		public void Remove(int index) { RemoveInternal(index, true); }

		/// <summary>Moves a row or column to a new index.</summary>
		public void Move(int indexOld, int indexNew) { MoveInternal(indexOld, indexNew, true); }

		/// <summary>Renumbers the rows or columns after changes.</summary>
		public virtual void Update()
		{
			for (int i = 0; i < _items.Count; i++)
				((RowCol)_items[i])._index = i;
		}

		// sizes changed: drop cached positions and repaint
		internal void Changed()
		{
			_pos = null;
			if (_grid != null) _grid.NotifyViews(GridChangedTypeEnum.GridChanged);
		}

		#region layout

		/// <summary>Gets the position of an item from the start of the grid (index == Count gives the total size).</summary>
		internal int GetPos(int index)
		{
			if (_pos == null || _pos.Length != _items.Count + 1)
			{
				_pos = new int[_items.Count + 1];
				for (int i = 0; i < _items.Count; i++)
					_pos[i + 1] = _pos[i] + ((RowCol)_items[i]).SizeDisplay;
			}
			return _pos[Math.Max(0, Math.Min(index, _items.Count))];
		}

		internal int GetSize(int index) { return GetPos(index + 1) - GetPos(index); }

		internal int TotalSize { get { return GetPos(_items.Count); } }

		internal int FixedSize { get { return GetPos(_fixed); } }

		/// <summary>Gets the item at a position from the start of the grid, or -1.</summary>
		internal int GetItemAt(int pos)
		{
			if (pos < 0 || pos >= TotalSize) return -1;
			int lo = 0, hi = _items.Count - 1;
			while (lo < hi)
			{
				int mid = (lo + hi + 1) / 2;
				if (GetPos(mid) <= pos) lo = mid; else hi = mid - 1;
			}
			// skip hidden items that share the position
			while (lo < _items.Count - 1 && GetSize(lo) == 0) lo++;
			return lo;
		}

		#endregion
	}

	#endregion

	#region Row

	/// <summary>
	/// A grid row.
	/// </summary>
	public class Row : RowCol
	{
		internal int		_dataIndex = -1;	// record index, -1 for fixed or unbound rows
		internal Hashtable	_cells = new Hashtable();	// Column -> GridModel.CellInfo

		/// <summary>Gets the index of the record shown in this row, or -1.</summary>
		public int DataIndex { get { return _dataIndex; } }

		/// <summary>Gets or sets the height of the row (-1 for the default).</summary>
		public int Height
		{
			get { return _size; }
			set { _size = value; _coll.Changed(); }
		}
	}

	/// <summary>
	/// The rows of a grid.
	/// </summary>
	public class RowCollection : RowColCollection
	{
		internal RowCollection(GridModel grid, int defaultSize) : base(grid, defaultSize) {}

		internal override RowCol CreateItem() { return new Row(); }

		/// <summary>Gets the row at the given index.</summary>
		public Row this[int index] { get { return (Row)_items[index]; } }

		public override void Update()
		{
			base.Update();
			bool bound = _grid.IsDataBound();
			for (int i = 0; i < _items.Count; i++)
				((Row)_items[i])._dataIndex = (bound && i >= _fixed) ? i - _fixed : -1;
		}

		internal override void SetCount(int count, bool toDataSource)
		{
			if (toDataSource && _grid.IsDataBound())
				_grid._dataSource.ThrowInvalidAction();
			base.SetCount(count, toDataSource);
		}

		internal override RowCol InsertInternal(int index, bool redraw, bool toDataSource)
		{
			if (toDataSource && _grid.IsDataBound() && index >= _fixed)
			{
				_grid._dataSource.InsertAt(index - _fixed);
				return this[index];
			}
			return base.InsertInternal(index, redraw, toDataSource);
		}

		internal override void RemoveInternal(int index, bool toDataSource)
		{
			if (toDataSource && _grid.IsDataBound())
			{
				if (this[index]._dataIndex < 0) _grid._dataSource.ThrowInvalidAction();
				_grid._dataSource.RemoveAt(this[index]._dataIndex);
				return;
			}
			base.RemoveInternal(index, toDataSource);
		}

		internal override void MoveInternal(int indexOld, int indexNew, bool toDataSource)
		{
			if (toDataSource && _grid.IsDataBound())
			{
				if (this[indexOld]._dataIndex < 0 || this[indexNew]._dataIndex < 0) _grid._dataSource.ThrowInvalidAction();
				_grid._dataSource.Move(this[indexOld]._dataIndex, this[indexNew]._dataIndex);
				return;
			}
			base.MoveInternal(indexOld, indexNew, toDataSource);
		}
	}

	#endregion

	#region Column

	/// <summary>
	/// A grid column.
	/// </summary>
	public class Column : RowCol
	{
		internal string			_name;
		internal bool			_allowEditing = true;
		internal Type			_dataType;
		internal SortFlags		_sort;
		internal string			_format, _editMask, _comboList;
		internal IDictionary	_dataMap;

		/// <summary>Gets or sets the column's header text (the first fixed row).</summary>
		public string Caption
		{
			get
			{
				GridModel g = _coll._grid;
				if (g._rows.Count == 0) return null;
				object o = g.GetData(0, _index);
				return o != null ? o.ToString() : null;
			}
			set { if (_coll._grid._rows.Count > 0) _coll._grid.SetData(0, _index, value); }
		}

		/// <summary>Gets or sets the column name.</summary>
		public string Name { get { return _name; } set { _name = value; } }

		/// <summary>Gets or sets whether the column's cells can be edited.</summary>
		public bool AllowEditing { get { return _allowEditing; } set { _allowEditing = value; } }

		/// <summary>Gets or sets the type of the column's data.</summary>
		public Type DataType { get { return _dataType; } set { _dataType = value; _coll.Changed(); } }

		/// <summary>Gets or sets the column's sort order, used with SortFlags.UseColSort.</summary>
		public SortFlags Sort { get { return _sort; } set { _sort = value; } }

		/// <summary>Gets or sets the width of the column (-1 for the default).</summary>
		public int Width { get { return _size; } set { _size = value; _coll.Changed(); } }

		/// <summary>Gets or sets the display format, e.g. "N2", "d" or "Yes;No" for bool values.</summary>
		public string Format { get { return _format; } set { _format = value; _coll.Changed(); } }

		/// <summary>Gets or sets the input mask used to edit the column's cells.</summary>
		public string EditMask { get { return _editMask; } set { _editMask = value; } }

		/// <summary>Gets or sets the list of choices: "a|b|c", "|a|b" (editable), "..." or "|..." (button).</summary>
		public string ComboList { get { return _comboList; } set { _comboList = value; _coll.Changed(); } }

		/// <summary>Gets or sets the map of stored values to the values shown.</summary>
		public IDictionary DataMap { get { return _dataMap; } set { _dataMap = value; _coll.Changed(); } }
	}

	/// <summary>
	/// The columns of a grid.
	/// </summary>
	public class ColumnCollection : RowColCollection
	{
		internal ColumnCollection(GridModel grid, int defaultSize) : base(grid, defaultSize) {}

		internal override RowCol CreateItem() { return new Column(); }

		/// <summary>Gets the column at the given index.</summary>
		public Column this[int index] { get { return (Column)_items[index]; } }

		/// <summary>Gets the column with the given name, or null.</summary>
		public Column this[string name]
		{
			get
			{
				foreach (Column col in _items)
					if (col._name == name) return col;
				return null;
			}
		}

		/// <summary>Appends a column.</summary>
		public Column Add()
		{
			return (Column)InsertInternal(_items.Count, true, true);
		}
	}

	#endregion
}

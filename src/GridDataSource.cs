/*
 * Binds a C1FlexGridBase view to a list data source through the view's BindingContext.
 * SetDataSource looks up a CurrencyManager and its list as an IBindingList, moves event
 * subscriptions onto them, then BindGrid rebuilds rows and columns from the list's item
 * properties. BindingListChanged and CurrencyItemChanged then update grid rows in place, or fall
 * back to a forced RefreshData, while PositionChanged and UpdateCursor keep the grid's current row
 * and the manager's position in step. Cell reads and writes map a grid row to a record through
 * RecordIndex and a column to a PropertyDescriptor by the column's Name. SetData leaves an edit
 * pending that OnLostFocus commits.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	
	internal class GridDataSource
	{
		internal C1FlexGridBase		_view;
		internal Object				_dataSource;
		internal CurrencyManager	_currencyManager;
		internal BindingMemberInfo	_bindingMember;
		internal IBindingList		_bindingList;
		/// <summary>
		/// Item properties of the bound list, in list order; replaced on each bind and on
		/// property-descriptor list events, and looked up by Column.Name.
		/// </summary>
		internal PropertyDescriptorCollection _props;
		/// <summary>
		/// Set after a successful SetData and cleared by OnLostFocus only once EndCurrentEdit
		/// succeeds.
		/// </summary>
		bool						_editing;
		
		#region DataSource
		
		internal Object GetDataSource() { return _dataSource; }

		/// <summary>
		/// Keeps the current data member; if the source is the same object, the inner call returns
		/// without rebinding.
		/// </summary>
		internal void SetDataSource(C1FlexGridBase view, Object newVal)
		{
			_view = view;
			SetDataSource(newVal, _bindingMember, false);
		}
		#endregion
		
		#region DataMember

		internal BindingMemberInfo GetDataMember() { return _bindingMember; }

		internal void SetDataMember(C1FlexGridBase view, string newVal)
		{
			_view = view;
			BindingMemberInfo oldVal = _bindingMember;
			// A failure is reported to the view instead of being thrown, and the previous member
			// is put back.
			try
			{
				SetDataSource(_dataSource, new BindingMemberInfo(newVal), false);
			}
			catch (Exception x)
			{
				_view.OnGridError(-1, -1, x, true);
				_bindingMember = oldVal;
			}
		}
		#endregion

		#region Binding

		internal void SetDataBinding(C1FlexGridBase view, object dataSource, string dataMember)
		{
			_view = view;
			object oldDataSource = _dataSource;
			BindingMemberInfo oldDataMember = _bindingMember;
			try
			{
				// Source and member change in one call, so the lookup and bind run once with the
				// new pair; on failure both old values are restored.
				SetDataSource(dataSource, new BindingMemberInfo(dataMember), false);
			}
			catch (Exception x)
			{
				_view.OnGridError(-1, -1, x, true);	
				_dataSource = oldDataSource;
				_bindingMember = oldDataMember;
			}
		}
		/// <summary>
		/// With force set, the grid is rebound even when source and member are unchanged.
		/// </summary>
		internal void RefreshData(C1FlexGridBase view, bool force)
		{
			_view = view;
			SetDataSource(_dataSource, _bindingMember, force);
		}
		protected void SetDataSource(Object ds, BindingMemberInfo bm, bool force)
		{
			bool dataSourceChanged = ds != _dataSource;
			bool dataMemberChanged = !_bindingMember.Equals(bm);
			
			// Nothing is done when neither source nor member changed and no refresh is forced.
			if (!dataSourceChanged && !dataMemberChanged && !force) return;
			// get new stuff (a bad member throws here, before anything is changed)
			CurrencyManager cm = null;
			IBindingList bl = null;
			// A null or DBNull source, or a view with no BindingContext, leaves cm and bl null,
			// which unbinds the grid.
			if (ds != null && _view.BindingContext != null && ds != System.Convert.DBNull)
			{
				cm = (CurrencyManager)_view.BindingContext[ds, bm.BindingMember];
				bl = cm.List as IBindingList;
			}

			if (_view != null) _view.FinishEditing(true);
			// The Disposed handler moves from the old component to the new one, so disposing the
			// bound component unbinds the grid through DataSourceDisposed.
			if (_dataSource is System.ComponentModel.IComponent)
				((System.ComponentModel.IComponent)_dataSource).Disposed -= new EventHandler(DataSourceDisposed);
			_dataSource = ds;
			_bindingMember = bm;
			if (_dataSource is System.ComponentModel.IComponent)
				((System.ComponentModel.IComponent)_dataSource).Disposed += new EventHandler(DataSourceDisposed);

			// old stuff
			if (_currencyManager != cm || _bindingList != bl)
			{
				if (_bindingList != null && _bindingList.SupportsChangeNotification) _bindingList.ListChanged -= new ListChangedEventHandler(BindingListChanged);
				if (_currencyManager != null)
				{
					_currencyManager.PositionChanged -= new EventHandler(PositionChanged);
					_currencyManager.ItemChanged -= new ItemChangedEventHandler(CurrencyItemChanged);
				}
				_currencyManager = cm;
				_bindingList = bl;
				if (_currencyManager != null)
				{
					_currencyManager.PositionChanged += new EventHandler(PositionChanged);
					_currencyManager.ItemChanged += new ItemChangedEventHandler(CurrencyItemChanged);
				}
				if (_bindingList != null && _bindingList.SupportsChangeNotification)
					_bindingList.ListChanged += new ListChangedEventHandler(BindingListChanged);
			}

			if (_currencyManager != null)
			{
				if (dataMemberChanged || dataSourceChanged || force)
				{
					_props = _currencyManager.GetItemProperties();
					BindGrid();
				}
			}
			// When unbound, no columns are rebuilt; the views are just told that the whole grid
			// changed.
			if (_currencyManager == null && _view != null)
			{
				_view._grid.NotifyViews(GridChangedTypeEnum.GridChanged);
			}
		}
		protected void BindGrid()
		{
			// Redraw is turned off during the rebuild and restored in finally; the Reset refresh
			// event is raised there too, even when the rebuild throws.
			bool redraw = _view._grid.Redraw;
			_view._grid.Redraw = false;
			try
			{
				// intialize row count
				_view.Rows.SetCount(_view.Rows.Fixed, false);
				_view.Rows.SetCount(_view.Rows.Fixed + _currencyManager.Count, false);
				// intialize column count
				_view.Cols.Count = _view.Cols.Fixed;

				// One column per item property, in property order, after the fixed columns.
				foreach (PropertyDescriptor pd in _props) AddColumn(pd);
				
				// Row is set to -1 so that PositionChanged sees a different row and selects the
				// manager's current record, even when its grid row equals the previous one.
				_view.Row = -1;
				PositionChanged(this, null);
				_view.LeftCol = 0;
				UpdateSortGlyph();

				if (_view.AutoResize)
					_view.AutoSizeCols(20);

			}
			finally
			{
				_view._grid.Redraw = redraw;
				_view.OnDataRefresh(new ListChangedEventArgs(ListChangedType.Reset, -1, -1));
			}
		}
		internal void AddColumn(PropertyDescriptor pd)
		{
			Column col = _view.Cols.Add();
			col.Caption = pd.DisplayName;
			col.Name = pd.Name;
			col.AllowEditing = !pd.IsReadOnly;
			col.DataType = pd.PropertyType;
			// Byte-array and IList-typed properties get hidden, read-only columns; Image
			// properties stay visible but can't be edited.
			if (col.DataType == typeof(byte[]) || typeof(System.Collections.IList).IsAssignableFrom(col.DataType))
                col.Visible = col.AllowEditing = false;
            if (typeof(Image).IsAssignableFrom(col.DataType))
                col.AllowEditing = false;
		}
		internal bool IsDataBound()
		{
			return _currencyManager != null;
		}
		/// <summary>
		/// Clears the sort column, then shows a glyph only when the list reports a sort whose
		/// property name matches a column; returns whether a glyph was shown.
		/// </summary>
		internal bool UpdateSortGlyph()
		{
			GridModel g = _view._grid;
			g._mouseSortCol = null;
			if (_bindingList == null || !_bindingList.SupportsSorting || !_bindingList.IsSorted) return false;
			PropertyDescriptor pd = _bindingList.SortProperty;
			if (pd == null) return false;
			Column col = _view.Cols[pd.Name];
			if (col == null) return false;
			SortFlags order = _bindingList.SortDirection == ListSortDirection.Ascending ? SortFlags.Ascending : SortFlags.Descending;
			g.ShowSortAt(order, col.Index);
			return true;
		}

		internal string ConvertToString(object data, int col)
		{
			return data.ToString();
		}
		internal object GetData(int row, int col)
		{
			object data = null;
			try
			{
				// The grid row becomes a list index through its DataIndex, and the column's Name
				// picks the property.
				object r = _currencyManager.List[RecordIndex(row)];
				PropertyDescriptor pd = _props[_view.Cols[col].Name];
				data = pd.GetValue(r);
			}
			catch (Exception x)
			{
				// On any error the view is notified and null is returned.
				_view.OnGridError(row, col, x, true);
			}
			return data;
		}
		/// <summary>
		/// Writes the raw value first and, if the setter throws, a value coerced to the property
		/// type; a null coercion result is written only when the input itself was null. Returns
		/// false when both attempts fail, since setter exceptions are swallowed.
		/// </summary>
		internal bool SetData(int row, int col, object data)
		{
			bool set = false;
			
			row = RecordIndex(row);	
			object r = _currencyManager.List[row];
			PropertyDescriptor pd = _props[_view.Cols[col].Name];
			// BeginEdit opens the record edit before the value is written, so cancelling it
			// restores the old value; OnLostFocus ends it through EndCurrentEdit.
			IEditableObject e = r as IEditableObject;
			if (e != null)
			{
				e.BeginEdit();
			}
			try
			{
				pd.SetValue(r, data);
				set = true;
			}
			catch {}

			if (!set)
			{
				object coerced = Types.Coerce(data, pd.PropertyType);
				if (coerced != null || data == null)
				{
					try
					{
						_props[_view.Cols[col].Name].SetValue(r, coerced);
						set = true;
					}
					catch {}
				}
			}

			if (set)
			{
				// Marks an uncommitted edit so that OnLostFocus calls EndCurrentEdit.
				_editing = true;
			}
			return set;
		}
		internal void OnLostFocus()
		{
			try
			{
				// A commit failure is reported, and the edit flag stays until a commit succeeds.
				if (_editing) _currencyManager.EndCurrentEdit();
				_editing = false;
			}
			catch (Exception x)
			{
				_view.OnGridError(_view.Row, _view.Col, x, true);
			}
		}
		internal void RemoveAt(int index)
		{
			// The index is a position in the bound list, not a grid row.
			_currencyManager.RemoveAt(index);
		}
		internal void InsertAt(int indexNew)
		{
			// AddNew appends at the end, so the new last item is then moved to the requested
			// index. A DataView orders its records itself, so there the record stays where
			// AddNew puts it.
			_currencyManager.AddNew();
			if (_bindingList is DataView) return;

			int ind = _currencyManager.List.Count - 1;
			Move(ind, indexNew);
		}
		/// <summary>
		/// Both the removal and the insertion act on the list itself; if it raises ListChanged,
		/// BindingListChanged then moves the grid rows.
		/// </summary>
		internal void Move(int indexOld, int indexNew)
		{
			if(indexOld == indexNew)
				return;
			// A DataView can't hold a record at a chosen index: the move is refused before the
			// record is removed.
			if (_bindingList is DataView) ThrowInvalidAction();

			object val = _currencyManager.List[indexOld];
			_currencyManager.List.RemoveAt(indexOld);
			_currencyManager.List.Insert(indexNew, val);
		}
		/// <summary>
		/// For a DataView, builds one sort expression from columns c1..c2, e.g. Name ascending and
		/// Age descending give "Name, Age DESC"; an empty expression removes the sort. Columns
		/// holding byte arrays or lacking a matching property are skipped. Returns false only when
		/// the list is missing or can't sort.
		/// </summary>
		internal bool Sort(SortFlags order, int c1, int c2)
		{
			int i;

			DataView view = _bindingList as DataView;
			if (view != null)
			{
				string sort = string.Empty;
				for (i = c1; i <= c2; i++)
				{
					Column col = _view.Cols[i];
					if (col.DataType != typeof(byte[]) && col.Name != null && _props[col.Name] != null)
					{
						SortFlags t = order == SortFlags.UseColSort ? col.Sort : order;
						if ((t & (SortFlags.Ascending | SortFlags.Descending)) != 0)
						{
							if (sort.Length > 0) sort += ", ";
							sort += col.Name;
							if ((t & SortFlags.Descending) != 0) sort += " DESC";
						}
					}
				}

				view.Sort = sort;
				return true;
			}

			if (_bindingList == null || !_bindingList.SupportsSorting) return false;

			bool done = false;
			// sort list backwards so primary sort order is applied last
			for (i = c2; i >= c1; i--)
			{
				Column col = _view._grid._cols[i];
				if (col.DataType != typeof(byte[]) && col.Name != null && _props[col.Name] != null)
				{
					SortFlags t = order == SortFlags.UseColSort ? col.Sort : order;
					if ((t & (SortFlags.Ascending | SortFlags.Descending)) != 0)
					{
						ListSortDirection direction = (t & SortFlags.Ascending) != 0 ? ListSortDirection.Ascending : ListSortDirection.Descending;
						_bindingList.ApplySort(_props[col.Name], direction);
						done = true;
					}
				}
			}
			
			// If no column had a sort direction, any existing sort is removed.
			if (!done) _bindingList.RemoveSort();
			return true;
		}
		/// <summary>
		/// Each column's own Sort setting supplies its direction.
		/// </summary>
		internal bool Sort(int c1, int c2)
		{
			return Sort(SortFlags.UseColSort, c1, c2);
		}
		#endregion
	
		#region events

		private void DataSourceDisposed(object sender, EventArgs e)
		{
			// Disposal of the bound component forces an unbind with an empty member.
			SetDataSource(null, new BindingMemberInfo(string.Empty), true);
		}

		// DataSource -> Grid synchronization:  Respond to changes in underlying data source
		private void BindingListChanged(object sender, ListChangedEventArgs e)
		{
			int gridIndex;
			RowCollection rows;
			bool fast = false;

			// Each handled case updates rows in place and sets fast; when a list index has no grid
			// row it jumps to Reset. Types not handled here, and a deleted property with no
			// matching column, leave fast false and trigger a full rebind.
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemChanged: // redraw one row
					gridIndex = GridRowIndex(e.NewIndex);
					if (gridIndex < 0) goto case ListChangedType.Reset;

					_view._grid.NotifyViews(GridChangedTypeEnum.RepaintCell, gridIndex, -1);
					fast = true;
					break;
				case ListChangedType.ItemAdded: // add new row
					rows = _view.Rows;
					gridIndex = GridRowIndex(e.NewIndex);
					// An index with no grid row is added at the end.
					if (gridIndex < 0) gridIndex = rows.Count;

					rows.InsertInternal(gridIndex, false, false);

					// A consistency check after inserting: with one fixed row and five records the
					// last row's Index must be 5; if it isn't, the rows are rebuilt.
					if (rows[rows.Count-1].Index != _currencyManager.Count) goto case ListChangedType.Reset;

					PositionChanged(this, null);
					fast = true;
					break;
				case ListChangedType.ItemDeleted: // delete row
					gridIndex = GridRowIndex(e.NewIndex);
					if (gridIndex < 0) goto case ListChangedType.Reset;

					_view.Rows.RemoveInternal(gridIndex, false);
					PositionChanged(this, null);
					fast = true;
					break;
				case ListChangedType.ItemMoved:
					gridIndex = GridRowIndex(e.NewIndex);
					int oldIndex = GridRowIndex(e.OldIndex);
					if (gridIndex < 0 || oldIndex < 0) goto case ListChangedType.Reset;

					_view.Rows.MoveInternal(oldIndex, gridIndex, false);
					PositionChanged(this, null);
					fast = true;
					break;
				case ListChangedType.Reset: // redraw everything
					rows = _view.Rows;
					bool redraw = _view.Redraw;
					bool notEmpty = rows.Count > rows.Fixed;
					try
					{
						_view.Redraw = false;
						rows.SetCount(rows.Fixed, false);
						rows.SetCount(rows.Fixed + _currencyManager.Count, false);
					}
					finally 
					{
						_view.Redraw = redraw;
					}

					PositionChanged(this, null);
					bool notEmpty2 = rows.Count > rows.Fixed;
					// Columns are auto-sized only when the grid goes from no data rows to some.
					if (!notEmpty && notEmpty2 && _view.AutoResize) _view.AutoSizeCols(20);
					fast = true;
					break;
				case ListChangedType.PropertyDescriptorAdded: // add column
					_props = _currencyManager.GetItemProperties();
					// The added property is taken to be the last one in the new collection.
					AddColumn(_props[_props.Count-1]);
					fast = true;
					break;
				case ListChangedType.PropertyDescriptorDeleted: // remove column
					PropertyDescriptorCollection newProps = _currencyManager.GetItemProperties();
					int i;
					// The first position where old and new collections differ is the removed
					// property; if none differs, the loop stops at newProps.Count, which is the
					// old last property.
					for (i = 0; i < newProps.Count; i++)
					{
						if (!_props[i].Equals(newProps[i]))
						{
							break;
						}
					}
					Column col = _view.Cols[_props[i].Name];
					if (col != null)
					{
						_view.Cols.Remove(col.Index);
						_props = newProps;
						fast = true;
					}
					break;
			}

			// The sort glyph is refreshed after every list change.
			UpdateSortGlyph();

			if (!fast)
			{
				// reset entire grid
				RefreshData(_view, true);
				return;
			}

			_view.OnDataRefresh(e);
		}
		private void CurrencyItemChanged(object sender, ItemChangedEventArgs e)
		{
			// An index of -1 means the manager's list itself changed: handlers are moved to the
			// new list and the rows are rebuilt as for Reset.
			if (e.Index < 0)
			{ 
				//sync grid data source to build a list of properties for our currency manager's list
				if (_bindingList == _currencyManager.List) return;

				if (_bindingList != null && _bindingList.SupportsChangeNotification) 
					_bindingList.ListChanged -= new ListChangedEventHandler(BindingListChanged);

				_bindingList = _currencyManager.List as IBindingList;

				if (_bindingList != null && _bindingList.SupportsChangeNotification)
					_bindingList.ListChanged += new ListChangedEventHandler(BindingListChanged);

				ListChangedEventArgs lc = new ListChangedEventArgs(ListChangedType.Reset, -1, -1);
				BindingListChanged(this, lc);
			}
			else
			{
				// Item changes are relayed only for lists without change notification, since a
				// notifying list already reaches BindingListChanged directly.
				if (_bindingList == null || !_bindingList.SupportsChangeNotification)
				{
					ListChangedEventArgs lc = new ListChangedEventArgs(ListChangedType.ItemChanged, e.Index, e.Index);
					BindingListChanged(this, lc);
				}
			}
		}
		
		// Currency Manager -> Grid synchronization
		private void PositionChanged(object sender, EventArgs e)
		{
			int oldRow = _view.Row;
			int row = GridRowIndex(_currencyManager.Position);
			// The selection moves only when the current record has a grid row and that row differs
			// from the current one.
			if (row >= 0 && oldRow != row)
			{
				_view.Select(row, _view.Col, true);
			}
		}

		#endregion
		// Grid -> Currency Manager synchronization
		internal void UpdateCursor()
		{
			// The pending edit is committed before the position moves; if either step throws, the
			// grid row is set back to the manager's position and the error is reported.
			int oldPos = _currencyManager.Position;
			int newPos = RecordIndex(_view.Row);
			if (newPos >= 0 && oldPos != newPos)
			{
				try
				{
					_currencyManager.EndCurrentEdit();
					_currencyManager.Position = newPos;
				}
				catch (Exception x)
				{
					PositionChanged(this, null);
					_view.OnGridError(_view.Row, _view.Col, x, true);
				}
			}
		}

		#region translation
		/// <summary>
		/// Starts scanning at dataIndex plus the fixed row count, e.g. record 3 with one fixed row
		/// starts at row 4, and looks downward for the row holding that record; returns -1 if none
		/// does.
		/// </summary>
		internal int GridRowIndex(int dataIndex)
		{
			if (dataIndex < 0) return -1;

			RowCollection rows = _view.Rows;
			rows.Update();

			for (int r = dataIndex + rows.Fixed; r < rows.Count; r++)
			{
				if (rows[r]._dataIndex == dataIndex) return r;
			}

			return -1;
		}
		internal int RecordIndex(int rowIndex)
		{
			// A negative grid row maps to -1 rather than indexing the rows.
			if (rowIndex < 0) return -1;
			return _view.Rows[rowIndex].DataIndex;
		}
		/// <summary>
		/// Gives the property's position in the bound item properties, or -1 for a null or unknown
		/// name.
		/// </summary>
		internal int ColumnIndex(string name)
		{
			if (name == null) return -1;
			PropertyDescriptor pd = _props[name];
			if (pd == null) return -1;
			return _props.IndexOf(pd);
		}
		#endregion
		
		#region exceptions
		internal void ThrowInvalidAction()
		{
			throw new Exception("Invalid action when bound.");
		}
		#endregion

		#region ** Virtual Properties
		/// <summary>
		/// Returns the index of the first row that is partially or fully visible in the control.
		/// </summary>
		public int GetFirstVisibleRow() { return RecordIndex(_view.TopRow); }

		/// <summary>
		/// Returns the number of rows that are partially or fully visible in the control.
		/// </summary>
		public int GetVisibleRowCount() { return RecordIndex(_view.BottomRow) - RecordIndex(_view.TopRow) + 1; }

		/// <summary>
		/// Sets the first visible row and the height of the virtual scroll area. The height of the scroll area is independent from the number of rows in the grid. 
		/// </summary>
		public void ScrollToRow(int firstVisibleRow, int rowCount)
		{
			int cmRows = _currencyManager.List.Count;
			// Scales an external row position onto the list, e.g. 10 of 100 over 1000 records
			// gives 100. A rowCount of zero throws.
			if (rowCount != cmRows)
				firstVisibleRow = (int)((long)firstVisibleRow * cmRows / rowCount); 
			// The result is clamped to the last record.
			if (firstVisibleRow >= cmRows)
				firstVisibleRow = cmRows - 1;
			
			// After scrolling, the currency position follows the record that ends up at the top
			// row.
			_view.TopRow = GridRowIndex(firstVisibleRow);
			int topRow = RecordIndex(_view.TopRow);
			if (topRow != _currencyManager.Position)
				_currencyManager.Position = topRow;
			
		}
		#endregion
	}
	}

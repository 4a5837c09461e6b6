using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	internal class GridEditorComboBox : Util.BaseControls.MaskedComboBox, IGridEditor
	{
		#region object model

		internal C1FlexGridBase	_view;
		internal int			_row, _col;
		internal bool			_fireEvents;
		internal Type			_enumType;
		internal SizeF			_itemSize;
		internal bool			_wasDown;
        internal CellStyle _cellStyle;

		internal GridEditorComboBox(C1FlexGridBase view)
		{
			_row = _col = -1;
			_view = view;

			_itemSize = new SizeF(0,0);

			_wasDown = false;
		}

		#endregion

		#region IGridEditor
		public void StartEditing(int row, int col, Point pt, bool dblClick)
		{
			// preliminary init
			InitEditor(row, col);

			// update combo value
            if (_view._grid.GetCellDataMap(row, col) != null)
            {
                // With a data map, the stored value selects the item showing its display string;
                // otherwise or when not found, the display text is shown.
                object val = _view._grid.GetData(row, col);
                if (val != null)
                    this.SelectedIndex = Items.IndexOf(_view._grid.GetDataDisplay(row, col));
            }
            if (this.SelectedIndex < 0)
            {
                this.Text = _view._grid.GetDataDisplay(row, col);
            }

			// dblClick on a list cycles through its items
			if(dblClick && Items.Count > 0)
			{
				// A double-click steps to the next item, wrapping: with 3 items, index 2 goes to
				// 0, and -1 goes to 0.
				int index = this.SelectedIndex;
				if(index > -1 || !IsCombo())
				{
					this.SelectedIndex = (index + 1) % Items.Count;
					// The new value is committed at once; if validation refuses, the editor is
					// shown instead.
					bool b = _view.FinishEditing(); // fire events
					if(b) return;
				}
			}
			
			// show editor; a click on the drop-down button drops the list
			Visible = true;
			Focus();
			if(!dblClick)
				DroppedDown = true;

			// Events stay off during setup so filling the list and text does not fire ChangeEdit.
			_fireEvents = true;
			_view.OnChangeEdit();
		}

		public void StartEditing(int row, int col, char key)
		{
			// preliminary init
			InitEditor(row, col);

			// show editor
			Visible = true;
			Focus();

			// init editor with single key value
			if(key <= ' ')
			{
				// special keys: use cell's current content
				string s = _view._grid.GetDataDisplay(row, col);
				// A control key selects the item equal to the current display text; -1 leaves
				// nothing selected.
				this.SelectedIndex = FindString(s);
				if(this.SelectedIndex < 0 && IsCombo())
					this.Text = _view._grid.GetDataDisplay(row, col);
			}
			else
			{
				// regular keys: receive key
				this.SelectedIndex = this.FindString(key.ToString());
				if(IsCombo())
				{
					int pos = EditPosition(0);
					if(this.SelectedIndex < 0 && (pos < this.Text.Length || this.Text.Length == 0))
					{
						// Writes the typed key into the first edit slot of the masked text,
						// replacing the character at that spot.
						this.Text = this.Text.Length > 0 ? this.Text.Substring(0, pos) + key + this.Text.Substring(pos+1): key.ToString();
						if(pos < this.Text.Length && char.ToLower(this.Text[pos]) == char.ToLower(key))
							pos = EditPosition(1);
					}
					else
						pos = EditPosition(1);
				}
				else
					AutoSearch(key);
			}
			
			// done editing, can fire events
			_fireEvents = true;
			_view.OnChangeEdit();
		}

		public void UpdatePosition()
		{
			Rectangle rcw = _view.GetCellRectEditor(_row, _col);

			// hide when the cell is too small
			if(rcw.Height < 6 || rcw.Width < 6)
			{
				// Parks the control off-screen rather than hiding it, so it keeps focus while its
				// cell is too small.
				Bounds = new Rectangle(-100,-100, 10,10);
				return;
			}
			// Grows 2 pixels each side so the combo frame covers the cell borders.
			rcw.Inflate(2, 2);
			Bounds = rcw;
		}
		#endregion

		#region implementation

		void InitEditor(int row, int col)
		{
			// save location
			_row = row;
			_col = col;

			// make sure the cell is visible
			_view.ShowCell(row, col);

			// update style
			DropDownStyle = ComboBoxStyle.DropDownList;

			// update combo list
			_wasDown = false;
			// The list is rebuilt for every cell because one combo is shared by all drop-down
			// cells.
			Items.Clear();

			// scan combo list 1st to fill ComboBox
			string s = _view._grid.GetCellComboList(row, col);
			if(Items.Count == 0 && s != null && s.Length > 0)
			{
				// A leading '|' makes the list editable; the empty first item from Split is
				// skipped.
				if(s[0] == '|')
					DropDownStyle = ComboBoxStyle.DropDown;

				foreach(string item in s.Split('|'))
					if(item.Length > 0)
						Items.Add(item);
			}
 
			// fill the rest using a display map
            IDictionary map = _view._grid.GetCellDataMap(row, col);
 			// The data map is used only when the combo list gave no items.
 			if(Items.Count == 0 && map != null)
			{
				foreach(object key in map.Keys)
					Items.Add(map[key].ToString());
			}

			// get cell style
			_enumType = null;
			Type dataType = _view._grid.GetCellDataType(row, col);
			if(Items.Count == 0 && dataType != null && dataType.IsEnum)
			{
				_enumType = dataType;
				Items.AddRange(Enum.GetNames(dataType));
			}
            _cellStyle = _view.GetCellStyleDisplay(row, col);

			// set combo properties
			_fireEvents = false;
            this.Font = _cellStyle.Font;
            this.BackColor = _cellStyle.BackColor;
            this.ForeColor = _cellStyle.ForeColor;

			Mask = _view._grid.GetCellEditMask(row, col);
			this.Text = string.Empty;
			UpdatePosition();

			// let the grid customize the editor
			_view.OnSetupEditor(row, col);
		}

		/// <summary>Get content.</summary>
		public object GetContent()
		{
			return GetContent(this.SelectedIndex);
		}
		public object GetContent(int index)
		{
			// value added manually
			if(index < 0)
				return GetValidContent();

			// value selected from list, get it
			string s = Items[index].ToString();

			// get matching key from display map...
			IDictionary map = _view._grid.GetCellDataMap(_row, _col);
			if(map != null)
			{
				// Maps the chosen display string back to its key; the first matching key wins.
				foreach(object key in map.Keys)
					if(map[key].ToString().Equals(s)) 
						return key;
			}

			// default, return display content
			return s;
		}

		// notify grid that the selection changed
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e); 
            if (_fireEvents && !IsUpdating())
			{

				// Events are switched off during the callback so text set by the handler does not
				// re-enter it.
				_fireEvents = false;
				_view.OnChangeEdit();
				_fireEvents = true;
			}
		}

		// notify grid that editor's text changed
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e); 
            if (_fireEvents && !IsUpdating())
			{

				_fireEvents = false;
				_view.OnChangeEdit();
				_fireEvents = true;
			}
		}

		// finish/cancel when pressing the ENTER and ESC keys
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// pass to grid event handler first
			e.Handled = _view.OnKeyDownEdit(_row, _col, e);
			if(e.Handled)
				return;

			// pass most keys to the control
			if(e.KeyCode != Keys.Tab && e.KeyCode != Keys.Return)
				base.OnKeyDown(e);

			// find out if the control handled the key completely
			if (e.Handled) return;

			// parse keystrokes
			bool quit = false, cancel = false, passeditor = true;
			switch(e.KeyCode)
			{
				// leave editing
				case Keys.Return:
					if(!e.Shift && !e.Control)
						quit = true;
					break;

				// cancel editing
				case Keys.Escape:
					quit = cancel = true;
					passeditor = false;
					break;

				// leaving from left/right?
				case Keys.Left:
					// Left and Right leave the cell because the combo is not editable.
					quit = !IsCombo();
					break;

				case Keys.Right:
					quit = !IsCombo();
					break;

					// leave on any of these keys
				case Keys.Tab:
				case Keys.PageUp:
				case Keys.PageDown:
					quit = true;
					break;
			}

			// stop editing
			if(quit)
			{
				// finish editing
				e.Handled = true;
				// CloseUp fires before FinishEditing so handlers see the list closing ahead of
				// validation.
				_view.OnComboCloseUp(_row, _col);
				quit = _view.FinishEditing(cancel);

				// pass key command to parent
				if(quit)
				{
					// Escape cancels without passing the key, so the grid does not also act on it.
					if(passeditor)
						_view._kbdHandler.HandleEditorKey(e);
				}
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// let odject model handle event first
			e.Handled = _view.OnKeyUpEdit(_row, _col, e);
			if(e.Handled)
				return;

			base.OnKeyUp(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// let base control handle character filters
			base.OnKeyPress(e);
			if (e.Handled) return;

			// let odject model handle event
			e.Handled = _view.OnKeyPressEdit(_row, _col, e);
			if (e.Handled) 	return;

			// we don't need the beeps when using the enter keys to finish...
			// so we swallow special keys and let the control act on the character
			e.Handled = e.KeyChar == '\r' || e.KeyChar == 27 || e.KeyChar == '\t';
			if (e.Handled)
			 	return;

			// implement autosearch
			e.Handled = AutoSearch(e.KeyChar);
		}
		
		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			_wasDown = true;
		}

		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed(e);
			
			// closing the dropped list fires CloseUp and commits the edit
			if (_wasDown) OnCloseUp();
		}

		protected void OnCloseUp()
		{
			// fire closing event
			_view.OnComboCloseUp(_row, _col);
			
			// let go...
			_wasDown = false;
			_view.FinishEditing();
		}
		#endregion
		#region auto-search
		/// <summary>
		/// The search buffer is static, so all combo editors share typed-ahead text.
		/// </summary>
		static string	_buf = string.Empty;
		static DateTime	_lastChar = DateTime.MinValue;
		bool AutoSearch(char chr)
		{
			ComboBoxStyle s = this.DropDownStyle;
			if(s == ComboBoxStyle.DropDownList)
				return AutoSearchList(chr);
			return false;
		}

		// combobox: use the ItemText as the search parameter
		bool AutoSearchCombo(char chr)
		{
			// ignore control keys
			if(chr < ' ')
				return false;

			// use text in edit control as a filter
			string s = this.Text;
			int index = this.FindString(s);
			if(index < 0)
				return false;

			// select some item that looks like the user text
			this.SelectedIndex = index;
			return true;
		}

		// listbox: use keystrokes, and allow cycling through the items
		bool AutoSearchList(char chr)
		{
			if(AutoSearchListBuffer(chr))
				return true;

			_buf = string.Empty;
			return false;
		}
		bool AutoSearchListBuffer(char chr)
		{
			// ignore control keys
			if(chr < ' ')
				return false;

			// clear buffer if too much time has passed (0.5 s)
			if(_buf.Length > 0)
			{
				TimeSpan dt = DateTime.Now - _lastChar;
				// Keys more than 0.5 s apart start a new search; quicker ones extend it, e.g. "a"
				// then "b" searches "ab".
				if(dt.TotalSeconds > 0.5)
					_buf = string.Empty;
			}

			// build search buffer, init search index
			_buf += chr;
			_lastChar = DateTime.Now;
			int index = -1, current = this.SelectedIndex;

			// search for items that match all the characters pressed
			if(_buf.Length > 1 && current > -1)
				index = this.FindPrefix(_buf, Math.Max(current-1, 0));

			// if not found, search from the current item
			if(index < 0 && current > -1 && current < Items.Count-1)
				index = FindPrefix(_buf, current);

			// if not found, search from the first item
			if(index < 0)
				index = FindPrefix(_buf, 0);

			// if not found, quit
			if(index < 0)
				return false;

			// selected item that matches the search, we're done
			this.SelectedIndex = index;
			return true;
		}
		int FindString(string s)
		{
			return FindString(s, 0);
		}
		// first item from start whose text begins with s (case-insensitive)
		int FindPrefix(string s, int start)
		{
			for(int i = start; i < Items.Count; i++)
				if(Items[i].ToString().StartsWith(s, StringComparison.CurrentCultureIgnoreCase))
					return i;
			return -1;
		}
		int FindString(string s, int start)
		{
			for(int i = start; i < Items.Count; i++)
				if(string.Compare(Items[i].ToString(), s, true) == 0)
					return i;
			return -1;
		}
		#endregion
	}
}

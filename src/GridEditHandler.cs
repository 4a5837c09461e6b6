using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Manage inline editor for grid cells.
	/// </summary>
	internal class GridEditHandler
	{
		#region object model

		internal C1FlexGridBase _view;  // grid and editor are parent and child

		internal int            _row;   // grid cell that the editor is fused to
		internal int            _col;

		internal IGridEditor	_editor; // actual editor for current cell

		// one editor for each type, create them as needed to reduce flicker
		internal IGridEditor	_textBox;
		internal IGridEditor	_comboBox;

		#endregion

		#region ctor

		internal GridEditHandler(C1FlexGridBase view)
		{
			_view = view;
		}

		#endregion

		#region start/finish editing

		/// <summary>Edits the specified cell using the keyboard.</summary>
		/// <param name="row">Row with the cell to edit.</param>
		/// <param name="col">Column with the cell to edit.</param>
		/// <param name="key">The character pressed to initialize the editor.</param>
		/// <returns>False if the editor is not actived (the cell is blanked), true otherwise.</returns>
		internal bool StartEditing(int row, int col, char key)
		{
			return StartEditing(row, col, key, false);
		}
		/// <summary>Edits the specified cell using the keyboard.</summary>
		/// <param name="row">Index of the row with the cell to edit.</param>
		/// <param name="col">Index of the column with the cell to edit.</param>
		/// <param name="key">The character pressed to initialize the editor.</param>
		/// <param name="force">If validation cannot be performed, forces validate.</param>
		/// <returns>False if the editor is not actived (the cell is blanked), true otherwise.</returns>
		internal bool StartEditing(int row, int col, char key, bool force)
		{
			// check grid.AllowEditing option
			bool canEdit = _view.CanStartEdit(row, col);
			// Force bypasses only the AllowEditing check; cancellation by the StartEdit and
			// ValidateEdit handlers still applies.
			if(!force && !canEdit)
				return false;

			// if the mouse is not inside the clicked cell,
			// invalidate previous one (may be the one with combo button)
			if(_view._showButtons == ShowButtonsEnum.Never)
				_view.Invalidate(row, col);

			// determine the editor to create
			EditorTypeEnum et = GetEditorType(row, col);

			// if we're over a checkbox, change its value
			if(et == EditorTypeEnum.Checkbox)
			{
				// key change...
				if(key != ' ' && key != 13)
					return false;

				// prepare grid (if canceled, we're done)
				if(_view.OnStartEdit(row, col))
					return false; // cancel

				// validate (if canceled, we're done)
				if(_view.OnValidateEdit(row, col))
					return false; // cancel

				// toggle checkbox
				_view.ToggleCellCheck(row, col, true);
				// A checkbox toggles in place with no editor control, so AfterEdit fires right
				// away and the handler stays inactive.
				_view.OnAfterEdit(row, col);
				return true;
			}
			// if we're over a button, click it
            if (et == EditorTypeEnum.PopUp && key <= ' ')
			{
				// prepare grid (if canceled, we're done)
				if(_view.OnStartEdit(row, col))
					return false; // cancel
					
				// click button
				_view.OnCellButtonClick(row, col);
				// A pop-up button click edits nothing here; AfterEdit closes the
				// StartEdit/AfterEdit pair the grid fired.
				_view.OnAfterEdit(row, col);
				return true;
			}
			// if we're over a toggle-text box, toggle its value
			if(et == EditorTypeEnum.ToggleText)
				return ToggleText(row, col, key);

			// prepare grid (if canceled, we're done)
			if(_view.OnStartEdit(row, col))
				return false; // cancel

			// create the editor
			if(!CreateEditor(row, col))
				return false;

			// start editing
			_editor.StartEditing(row, col, key);

			return true;
		}
		
		/// <summary>Edits the specified cell using the mouse.</summary>
		/// <param name="row">Index of the row with the cell to edit.</param>
		/// <param name="col">Index of the column with the cell to edit.</param>
		/// <param name="ptMouse">Coordinates of the mouse when user double-clicked.</param>
		/// <param name="dblClick">Whether to simulate double-click on the editor.</param>
		/// <returns>False if the editor is not actived (the cell is blanked), true otherwise.</returns>
		internal bool StartEditing(int row, int col, Point ptMouse, bool dblClick)
		{
			// avoid double-edits (hope no one subclasses an editor)
			if(_view.Editor != null) return false;

			// check grid.AllowEditing option
			if(!_view.CanStartEdit(row, col))
				return false;

			// if the mouse is not inside the clicked cell,
			// invalidate previous one (may be the one with combo button)
			if(_view._showButtons == ShowButtonsEnum.Never)
				_view.Invalidate(row, col);

			// if we are double-clicking a non-selected cell, it takes two
			// double-clicks to achieve editing
			if(!_view.Selection.Contains(row, col))
				_view.Select(row, col, false);

			// determine the editor to create
			EditorTypeEnum et = GetEditorType(row, col);

			// get actual cell rectangle
			Rectangle rc = _view.GetCellRectDisplay(row, col);

			// handle simple clicking
			if(!dblClick)
			{
				// if we're in a pop-up editor or over a checkbox, handle button
				switch(et)
				{
					// PopEdit shares this branch, so a single click only reaches its button; a
					// click on the text area returns false and needs a double-click.
					case EditorTypeEnum.PopUp:
					case EditorTypeEnum.PopEdit:
						// check if we clicked the button, if not quit
						rc = GetButtonRect(rc);
						// The button rectangle is zero wide when the cell is narrower than a
						// scroll bar or 5 pixels high or less, so no point can hit it.
						if(!rc.Contains(ptMouse.X, ptMouse.Y))
							return false;

						// prepare grid (if canceled, we're done)
						if(_view.OnStartEdit(row, col))
							return false; // cancel

						// click (and fake again...)
						_view.OnCellButtonClick(row, col);
						_view.OnAfterEdit(row, col);
						return true;

					// A single click on the drop-down button opens the combo at once; clicks
					// elsewhere in the cell start no edit.
					case EditorTypeEnum.DropDown:
						// check if we clicked the button, if not quit
						rc = GetButtonRect(rc);
						if(!rc.Contains(ptMouse.X, ptMouse.Y))
							return false;

						// prepare grid (if canceled, we're done)
						if(_view.OnStartEdit(row, col))
							return false; // cancel

						// create the editor
						if(!CreateEditor(row, col))
							return false;

						// and simulate a double-click to fake editor opening
						_editor.StartEditing(row, col, ptMouse, dblClick);
						return true;

					case EditorTypeEnum.Checkbox:
						// check if we clicked the checkbox, if not quit
						C1.Win.C1FlexGrid.Util.Styles.Style s = _view.GetStyleDisplay(row, col);
						// Only a click inside the check glyph toggles; a click elsewhere in a
						// checkbox cell does nothing.
						rc = _view.GetCheckRect(row, col, s, rc);
						if(!rc.Contains(ptMouse.X, ptMouse.Y))
							return false;

						// prepare grid (if canceled, we're done)
						if(_view.OnStartEdit(row, col))
							return false; // cancel

						// validate (if canceled, we're done)
						if(_view.OnValidateEdit(row, col))
							return false; // cancel

						// toggle checkbox (and fake...)
						_view.ToggleCellCheck(row, col, true);
						_view.OnAfterEdit(row, col);
						return true;

					// Plain text cells never start editing on a single click.
					default:
						return false;
				}
			}

			// avoid double-editing checkboxes
			// this is a special case of the code below, but anyway...
			if(et == EditorTypeEnum.Checkbox)
				return false;

			// handle toggle-text
			if(et == EditorTypeEnum.ToggleText)
				return ToggleText(row, col, ' ');

			// prepare grid (if canceled, we're done)
			if(_view.OnStartEdit(row, col))
				return false; // cancel

			// create the editor
			if(!CreateEditor(row, col))
				return false;

			// finally start editing
			_editor.StartEditing(row, col, ptMouse, dblClick);
			return true;
		}
		/// <summary>Toggle content of boolean cell using the keyboard.</summary>
		/// <param name="row">Index of the row with the cell to edit.</param>
		/// <param name="col">Index of the column with the cell to edit.</param>
		/// <param name="key">The character pressed to initialize.</param>
		/// <returns>False if the editor is not actived (the cell is blanked), true otherwise.</returns>
		internal bool ToggleText(int row, int col, char key)
		{
			// key change...
			if(key != ' ' && key != 13)
				return false;

			// prepare grid (if canceled, we're done)
			if(_view.OnStartEdit(row, col))
				return false; // cancel

			// validate (if canceled, we're done)
			if(_view.OnValidateEdit(row, col))
				return false; // cancel

			// toggle the value
			object val = _view.GetData(row, col);
			// A null or non-bool value is treated as false, so the first toggle stores true.
			if(val == null || !(val is bool))
				val = false;

			// set data and validate
			_view.SetData(row, col, (bool)val == false);
			_view.OnAfterEdit(row, col);
			return true;
		}

		/// <summary>Updates position of current editor to fit its new cell (after sizing).</summary>
		internal void UpdatePosition()
		{
			if(_editor != null)
				_editor.UpdatePosition();
		}

		/// <summary>Determines whether we're editing.</summary>
		/// <returns>True if the editor is active, false otherwise.</returns>
		internal bool IsActive()
		{
			return (_editor != null);
		}

		/// <summary>Finishes editing, ends process, and hides editor.</summary>
		/// <param name="cancel">If true, changes are discarded.</param>
		/// <returns>True if the editor was closed, false if validation failed.</returns>
		internal bool FinishEditing(bool cancel)
		{
			// Finishing with no active editor counts as success, so callers can always call this.
			if(!IsActive()) return true;

			// avoid problem with editor left open when deleting rows/cols
			if (_view._grid.IsBadRowCol(_row, _col)) 
                cancel = true;

			// get handle to editing control
			Control ctl = (Control)_editor;

			// validate new content
			bool bEdit = false;
			if(!cancel)
			{
				// A true result from the grid means the handler vetoed the value; the editor stays
				// open and refocused on its cell.
				bEdit = _view.OnValidateEdit(_row, _col, _editor.IsValid());
				if(bEdit) // user doesn't want to quit editing
				{
					_view.ShowCell(_row, _col);
					ctl.Focus();
					return false; // validation failed
				}
			}

			// get editor contents
			object val = _editor.GetContent();

			// hide editor
			_editor = null;
			if(ctl.Focused)
			{
				ctl.Visible = false;
				_view.Focus();
			}

			// if not focused, we are probably in the middle of an EditEnd call
			// so we force LostFocus by hand, to avoid messing things up
			if(!_view.Focused && _view._grid.IsDataBound()) 
                _view._grid._dataSource.OnLostFocus();
			
			// always finish by hiding the editor (we may have re-focused it in the meantime)
			ctl.Visible = false;

			// save changes if not cancelled
			if(!cancel)
			{
				// save new content
				_view.SetData(_row, _col, val, true);

				// done editing
 				_view.OnAfterEdit(_row, _col);
			}

			// success
			return true;
		}

		#endregion

		#region implementation

		/// <summary>Gets the editor type for the specified cell.</summary>
		internal EditorTypeEnum GetEditorType(int row, int col)
		{
			// if the cell is fixed, use a disabled text box
			if(_view.IsCellFixed(row, col))
				return EditorTypeEnum.TextBox;
			
			// we always allow cells to have checkboxes, so check this first...
			if(_view.GetCellCheck(row, col) != CheckEnum.None)
				return EditorTypeEnum.Checkbox;

			// then check if the cell has a combo list
			string s = _view._grid.GetCellComboList(row, col);
			if(s != null && s.Length > 0)
			{
				// A combo list of exactly "..." means a button-only cell and "|..." an editable
				// cell with a button; any other non-empty list is a drop-down.
				if(s == "...")
					return EditorTypeEnum.PopUp;
				if(s == "|...")
					return EditorTypeEnum.PopEdit;
				return EditorTypeEnum.DropDown;
			}

            // or if it has a dataMap
            if (_view._grid.GetCellDataMap(row, col) != null)
             	return EditorTypeEnum.DropDown;

			// or if the type is enumerated
			Type dataType = _view._grid.GetCellDataType(row, col);
			if(dataType != null && dataType.IsEnum)
            	return EditorTypeEnum.DropDown;

			// or if it's bool
			if(_view._grid.GetCellDataType(row, col) == typeof(System.Boolean))
			{
				// and has a format
				if(_view._grid.GetCellFormat(row, col) != null)
					return EditorTypeEnum.ToggleText;
			}

			// default is TextBox
			return EditorTypeEnum.TextBox;
		}

		/// <summary>Gets the button rectangle from the cell rectangle (rc).</summary>
		/// <param name="rc">Contains the whole cell rectangle.</param>
		/// <returns>Has the button inside the whole cell rectangle.</returns>
		internal virtual Rectangle GetButtonRect(Rectangle rc)
		{
			// The button uses the scroll bar width, e.g. 16 wide at the right edge of a 100-wide
			// cell gives X = Right - 16.
			int w = C1.Util.SystemInformation.VerticalScrollBarWidth;
			Rectangle rcBtn = new Rectangle(0, rc.Y, 0, rc.Height);
			if(rc.Width > w && rc.Height > 5)
			{
				rcBtn.Width = w;
				rcBtn.X = rc.Right - rcBtn.Width;
			}
			return rcBtn;
		}

		/// <summary>Create an appropriate editor for the specified cell.</summary>
		internal virtual bool CreateEditor(int row, int col)
		{
			// get editor type for this cell
			EditorTypeEnum et = GetEditorType(row, col);
			if(et == EditorTypeEnum.None)
				return false;

            // finish and destroy current editor before creating a new one
            FinishEditing(false);

			// make sure the mouse is clear of the area so we don't force
			// the cell editor to be removed (for example, if the mouse
			// is still over the combo button)
            _view._mouseHandler.ResetMouse();

			// create the appropriate editor for this cell
			Control ctl;
			switch(et)
			{
				// TextBox + disabled
				case EditorTypeEnum.TextBox:
				// PopEdit edits its text with the shared text box; UpdatePosition narrows it to
				// leave room for the button.
				case EditorTypeEnum.PopEdit:
					// Each editor control is created once, added hidden to the grid, and reused
					// for later cells.
					if(_textBox == null)
					{
						ctl = new GridEditorTextBox(_view);
						ctl.Visible = false;
						_view.Controls.Add(ctl);
						ctl.LostFocus += new EventHandler(Editor_LostFocus);
						_textBox = (IGridEditor)ctl;
					}
					_editor = _textBox;
					break;

				// DropDown -> ComboBox
				case EditorTypeEnum.DropDown:
					if(_comboBox == null)
					{
						ctl = new GridEditorComboBox(_view);
						ctl.Visible = false;
						_view.Controls.Add(ctl);
						ctl.LostFocus += new EventHandler(Editor_LostFocus);
						_comboBox = (IGridEditor)ctl;
					}
					_editor = _comboBox;
					break;
			}
			// The editor cell is recorded even when no editor was chosen; the return value reports
			// the result.
			_row = row;
			_col = col;
			return (_editor != null);
		}

		#endregion

		#region event handlers

		// remove editor when it loses focus
		internal void Editor_LostFocus(object sender, EventArgs e)
		{
			Control ctl = _editor as Control;
			// LostFocus may fire while focus moves inside the editor; only a true loss of focus
			// commits the edit.
			if(ctl != null && !ctl.Focused)
				FinishEditing(false);
		}

		#endregion
	}
}

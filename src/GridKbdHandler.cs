using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Translates keyboard input into cursor moves, editing and type-ahead search for the grid
	/// view.
	/// </summary>
	internal class GridKbdHandler
	{
		//------------------------------------------------------------------------
        internal const double AUTOSEARCHDELAY_DEFAULT = 1.0;

		//------------------------------------------------------------------------
		internal C1FlexGridBase _view;
		internal GridModel _grid;
		internal AutoSearchEnum _autoSearch;
		internal double _autoSearchDelay;
		internal Timer _autoSearchTimer;
		internal KeyActionEnum _actionEnter, _actionTab;
		internal string _searchBuffer;
		
		//--------------------------------------------------------------------
		// ctor

		internal GridKbdHandler(C1FlexGridBase view)
		{
			_view = view;
			_grid = view._grid;

			// init timer
			_autoSearchTimer = new Timer();
			_autoSearchTimer.Tick += new EventHandler(TimerTick);

			// init props
			_actionEnter = KeyActionEnum.MoveDown;
			_actionTab = KeyActionEnum.None;
			this.AutoSearchDelay = AUTOSEARCHDELAY_DEFAULT;
			ResetSearch();
		}

		//--------------------------------------------------------------------
		// properties

		internal AutoSearchEnum AutoSearch
		{
			get { return _autoSearch; }
			set { _autoSearch = value; }
		}
		internal double AutoSearchDelay
		{
			get { return _autoSearchDelay; }
			set
			{
				// store value
				_autoSearchDelay = Math.Max(0, value);

				// set timer interval in milliseconds
				_autoSearchTimer.Interval = (int)Math.Max(1, value * 1000);
			}
		}

		//--------------------------------------------------------------------
		// need to preprocess some keys as input keys
		internal bool IsInputKey(Keys keyData)
		{
			// strip modifiers
			keyData &= ~(Keys.Shift | Keys.Control | Keys.Alt);

			// check keys
			switch (keyData)
			{
				// ignore some keys
				case Keys.Tab:
					// Tab and Enter are claimed as input keys only when an action is assigned,
					// otherwise they keep their normal form behaviour.
					return _actionTab != KeyActionEnum.None;
				case Keys.Enter:
					return _actionEnter != KeyActionEnum.None;

				// process navigation keys
				case Keys.Down:
				case Keys.Up:
				case Keys.Next:
				case Keys.Prior:
				case Keys.Left:
				case Keys.Right:
				case Keys.F2:
				case Keys.F4:
					return true;
			}

			// don't process the others
			return false;
		}

		//--------------------------------------------------------------------
		// key down/up

		internal bool OnKeyDown(KeyEventArgs e)
		{
			// must have cursor
			if (!_view.HasCursor())
				return false;

			// check F2 (start editing)
			if (e.KeyCode == Keys.F2)
				return StartEditing('\x0D');

			// check f4 or alt-down (show dropdown list)
			if (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down))
			{
				// F4 and Alt+Down open the editor only on drop-down cells; other cells let the key
				// go on.
				int row = _view.Row, col = _view.Col;
				EditorTypeEnum edt = _view._editHandler.GetEditorType(row, col);
				return edt == EditorTypeEnum.DropDown && StartEditing('\x0D');
			}

			// check down arrow with search buffer
			if (e.KeyCode == Keys.Down)
				if (IsSearching() && SearchCharacter('\x00'))
					return true;

			// should we extend selection to the new cell?
			bool extend = e.Shift && _view.SelHandler.CanExtend();

			// handle keys
			MoveCursorEnum act = MoveCursorEnum.None;
			switch (e.KeyCode)
			{
				case Keys.Tab:
					// Shift+Tab reverses direction and never extends the selection.
					extend = false;
					act = _actionTab == KeyActionEnum.MoveDown
						? (e.Shift ? MoveCursorEnum.MoveUp : MoveCursorEnum.MoveDown)
						: (e.Shift ? MoveCursorEnum.MoveLeft : MoveCursorEnum.MoveRight);
					break;
				case Keys.Down:
					act = e.Control ? MoveCursorEnum.LastRow : MoveCursorEnum.MoveDown;
					break;
				case Keys.Up:
					act = e.Control ? MoveCursorEnum.FirstRow : MoveCursorEnum.MoveUp;
					break;
				case Keys.Next:
					act = MoveCursorEnum.PageDown;
					break;
				case Keys.Prior:
					act = MoveCursorEnum.PageUp;
					break;
				case Keys.Right:
					act = e.Control ? MoveCursorEnum.LastCol : MoveCursorEnum.MoveRightNoWrap;
					break;
				case Keys.Left:
					act = e.Control ? MoveCursorEnum.FirstCol : MoveCursorEnum.MoveLeftNoWrap;
					break;
				case Keys.Home:
					act = e.Control ? MoveCursorEnum.FirstRow : MoveCursorEnum.FirstCol;
					break;
				case Keys.End:
					act = e.Control ? MoveCursorEnum.LastRow : MoveCursorEnum.LastCol;
					break;
				case Keys.Back:
					break;
			}

			// act on movement keys
			if (act != MoveCursorEnum.None)
			{
				// Any cursor move ends the type-ahead search so the next character starts a new
				// one.
				ResetSearch();
				_view.MoveSelection(act, extend);
				return true;
			}

			// nothing else to do here
			return false;
		}
		internal bool OnKeyPress(KeyPressEventArgs e)
		{
			// check whether the editor is active
			if (_view.Editor != null)
			{
				Control editor = _view.Editor;
				// While the editor is open, keystrokes arriving at the grid are appended to its
				// text and the caret goes to the end.
				editor.Text += e.KeyChar;
				TextBox box = _view.Editor as TextBox;
				if (box != null)
					box.SelectionStart = box.Text.Length;
				return true;
			}

			// must have cursor
			if (!_view.HasCursor())
				return false;

			// reset search when user presses escape
			if (e.KeyChar == 27)
			{
				ResetSearch();
				return true;
			}

			// autosearch
			if (SearchCharacter(e.KeyChar))
				return true;

			// check whether the key starts editing
			if (StartEditing(e.KeyChar))
				return true;

			// check enter key
			if (e.KeyChar == 0x0D && _actionEnter != KeyActionEnum.None)
			{
				// move cursor without changing selection
				MoveCursorEnum act = _actionEnter == KeyActionEnum.MoveAcross
					? MoveCursorEnum.MoveRight
					: MoveCursorEnum.MoveDown;
				_view.MoveSelection(act, false);
				return true;
			}

			// not handled
			return false;
		}

		//--------------------------------------------------------------------
		// editing

		// start editing when user types a character
		internal bool StartEditing(char key)
		{
			// ignore control characters other than enter
			if (key != 0x0d && key < 0x20 && key > 0)
				return false;

			// don't edit w/o cursor or with editing disabled
			if (!_view.AllowEditing || !_view.HasCursor())
				return false;

			// check that the cursor's column allows editing
			Point cur = _view.SelHandler.GetCursor();
			// cur.X is the cursor column and cur.Y the row.
			if (!_view.Cols[cur.X].AllowEditing)
				return false;

			// start editing
			ResetSearch();
			_view.StartEditing(cur.Y, cur.X, key, false);
			return true;
		}
		internal void HandleEditorKey(KeyEventArgs e)
		{
			// handle keys
			if (e.KeyCode == Keys.Enter)
			{
				// handle user's 'return' key actions
				if (_actionEnter == KeyActionEnum.None)
					return;

				// move cursor without changing selection
				MoveCursorEnum act;
				// In the editor, Shift+Enter moves the opposite way, unlike Enter in OnKeyPress.
				if (_actionEnter == KeyActionEnum.MoveAcross)
					act = e.Shift ? MoveCursorEnum.MoveLeft : MoveCursorEnum.MoveRight;
				else
					act = e.Shift ? MoveCursorEnum.MoveUp : MoveCursorEnum.MoveDown;
				_view.MoveSelection(act, false);
			}
			else
			{
				// process all the other keys as if the grid had the focus
				OnKeyDown(e);
			}
		}

		//--------------------------------------------------------------------
		// searching

		internal bool IsSearching()
		{
			return _searchBuffer.Length > 0;
		}
		internal bool SearchCharacter(char key)
		{
			// ignore keys if we're not autosearching
			// also ignore control characters
			Point cur = _view.SelHandler.GetCursor();
			if (_autoSearch == AutoSearchEnum.None || (key > 0 && key < 0x20 && key != 0x08))
			{
				ResetSearch();
				return false;
			}

			// if this is the first character, invalidate cursor
			if (!IsSearching() && key > 0x20)
				ResetSearch();

			// restart timer
			_autoSearchTimer.Enabled = false;
			_autoSearchTimer.Enabled = true;

			// backspace deletes last character
			if (key == 0x08 && _searchBuffer.Length > 0)
				_searchBuffer = _searchBuffer.Substring(0, _searchBuffer.Length - 1);

			// add characters to buffer (ignore control keys)
			if (key >= 0x20)
				_searchBuffer += key;

			// Backspace left nothing to search for: end the search where the cursor is
			if (_searchBuffer.Length == 0)
			{
				ResetSearch();
				return true;
			}

			// search
			int first = cur.Y;
			// A one-character buffer starts a new search, so it begins below the cursor and the
			// current row is not matched again; key '\x00' (Down arrow while searching) also skips
			// ahead to the next match.
			if (_searchBuffer.Length == 1 || key == '\x00')
				first += 1;
			// FromTop restarts every typed character at the first scrollable row, but Down arrow
			// still continues from below the cursor.
			if (_autoSearch == AutoSearchEnum.FromTop && key != '\x00')
				first = _view.Rows.Fixed;
			first = _view.FindRow(_searchBuffer, first, cur.X, false, false, true);
			if (first >= 0)
			{
				_view.Select(first, cur.X, true);
				return true;
			}
			// A space that matches nothing returns false so it can still fall through to
			// StartEditing; the buffer keeps the space.
			if (key == 0x20)
				return false;

			// not found: reset buffer
			ResetSearch();
			// Returns true on a miss so the character is consumed and does not start editing.
			return true;
		}
		internal void ResetSearch()
		{
			_autoSearchTimer.Enabled = false;
			_searchBuffer = string.Empty;
			Point cur = _view.SelHandler.GetCursor();
			// Repaints the cursor cell so any search highlight is cleared.
			_view.Invalidate(cur);
		}
		internal void TimerTick(object sender, EventArgs e)
		{
			ResetSearch();
		}
	}
}

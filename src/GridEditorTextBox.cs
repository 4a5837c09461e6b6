using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    internal class GridEditorTextBox : Util.BaseControls.MaskedTextBox, IGridEditor
    {
        #region object model

        internal C1FlexGridBase _view;
        internal Point _offset;				// offset cell rect by style margins
        internal int _row, _col;
        internal bool _fireEvents;

        internal GridEditorTextBox(C1FlexGridBase view)
        {
            _view 		= view;
            _row = _col 	= -1;
            _offset 	= new Point(0, 0);
        }

        #endregion

        #region IGridEditor
        public void StartEditing(int row, int col, Point pt, bool dblClick)
        {
            // preliminary init
            InitEditor(row, col);

            // update text box value
            object val = _view._grid.GetData(row, col);
            // A null value shows as empty text.
            this.Text = (val != null) ? val.ToString() : string.Empty;	// get data value

            // show editor
            Visible = true;
            Focus();

            // done editing, can fire events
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
            if (key <= ' ')
            {
                // special keys: use cell's current content
                object val = _view._grid.GetData(row, col);
                string s = (val != null) ? val.ToString() : string.Empty;
                this.Text = s;
                int len = s.Length;

                // F2 position cursor at end of text
                if (key == ' ')
                    this.Select(len, 0);

                // other positions cursor at start of text
                else
                    this.Select(0, len);

                // Home and End are handled by control's KeyDown
            }
            else
            {
                // regular keys: receive key
                bool cancel = _view.OnKeyPressEdit(_row, _col, new KeyPressEventArgs(key));
                // A KeyPressEdit handler that handles the first key cancels the whole edit.
                if (cancel)
                {
                    _view.FinishEditing(true);
                    return;
                }

                // ignore the key if there's no valid edit position
                int off = EditPosition(0);
                // The key is ignored when the mask has no edit slot within the text.
                if (off < this.Text.Length || this.Text.Length == 0)
                {
                    // Replaces the character at the first edit slot with the typed key, or the key
                    // becomes the whole text when empty.
                    this.Text = (this.Text.Length > 0)
                        ? this.Text.Substring(0, off) + key + this.Text.Substring(off + 1)
                        : key.ToString();

                    // If the key landed in its slot, the caret moves to the next edit slot.
                    if (off < this.Text.Length && char.ToLower(this.Text[off]) == char.ToLower(key))
                        off = EditPosition(1);

                    this.Select(off, 0);
                }
            }

            // done editing, can fire events
            _fireEvents = true;
            _view.OnChangeEdit();
        }

        public void UpdatePosition()
        {
            Rectangle rc = _view.GetCellRectEditor(_row, _col);
            int right = rc.Right;

            // get margin rect
            CellStyle cs = _view.GetCellStyleDisplay(_row, _col);
            rc = cs.GetContentRectangle(rc);

            // adjust position when editor is PopEdit
            EditorTypeEnum et = _view.EditHandler.GetEditorType(_row, _col);
            if (et == EditorTypeEnum.PopEdit)
            {
                // A PopEdit box ends a scroll-bar width before the cell's right edge so the button
                // stays visible.
                rc.Width = right - rc.X - C1.Util.SystemInformation.VerticalScrollBarWidth;
            }

            this.Bounds = rc;
            _offset.X = this.Bounds.X + cs.Margins.Left;
            _offset.Y = this.Bounds.Y + cs.Margins.Top;
        }

        /// <summary>Get content.</summary>
        public object GetContent()
        {
            return GetValidContent();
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
            _fireEvents = false;
            CellStyle cs = _view.GetCellStyleDisplay(row, col);
            this.Font = cs.Font;
            this.BackColor = cs.BackColor;
            this.ForeColor = cs.ForeColor;
            this.BorderStyle = BorderStyle.None;
            // Word-wrapped cells get a multiline editor in which Enter inserts a new line.
            this.WordWrap = this.Multiline = AcceptsReturn = cs.WordWrap;

            // get display text to determine alignment
            string str = _view._grid.GetDataDisplay(row, col);

            // set text box properties
            TextAlign = cs.GetEditorAlign(str);
            Mask = _view._grid.GetCellEditMask(row, col);

            // Tab goes to the text box only when the grid defines a Tab action; OnKeyDown then
            // ends editing on it.
            this.AcceptsTab = _view.KeyActionTab != KeyActionEnum.None;

            // position editing area, can't have text before fixing position!   
            this.Text = string.Empty;
            UpdatePosition();

            // let the grid customize the editor
            _view.OnSetupEditor(row, col);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            if (_fireEvents && !IsUpdating())
            {

                // notify the grid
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
            if (e.Handled)
                return;

            // let control handle key before us
            base.OnKeyDown(e);

            // find out if the control handled the key completely
            if (e.Handled)
                return;

            // parse keystrokes
            bool quit = false, cancel = false, passeditor = true;
            switch (e.KeyCode)
            {
                // leave at start of line
                case Keys.Left:
                    // Left leaves only with the caret at the start and no selection.
                    if (this.SelectionStart == 0 && this.SelectionLength == 0)
                        quit = true;
                    break;

                // leave at end of line
                case Keys.Right:
                    // Right leaves once the caret is at or past the last character.
                    if (this.SelectionStart > this.TextLength - 1)
                        quit = true;
                    break;

                // accept changes
                case Keys.Return:
                    // Shift+Enter and Ctrl+Enter do not end editing.
                    if (!e.Shift && !e.Control)
                        quit = true;
                    break;

                // cancel changes
                case Keys.Escape:
                    quit = cancel = true;
                    passeditor = false;
                    break;

                // leave from any of these keys
                case Keys.Down:
                case Keys.Up:
                case Keys.Tab:
                case Keys.PageUp:
                case Keys.PageDown:
                    quit = true;
                    break;
            }

            // finish up
            if (quit)
            {

                // finish editing
                e.Handled = true;
                // When validation fails the editor stays open and the key is not passed to the
                // grid.
                quit = _view.FinishEditing(cancel);

                // pass key command to parent
                if (quit)
                {
                    if (passeditor)
                        _view._kbdHandler.HandleEditorKey(e);
                }
            }
        }

        // implement KeyUp public event in grid
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // let odject model handle event first
            e.Handled = _view.OnKeyUpEdit(_row, _col, e);
            if (e.Handled)
                return;

            base.OnKeyUp(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // let odject model handle event first
            e.Handled = _view.OnKeyPressEdit(_row, _col, e);
            if (e.Handled)
                return;

            // let base control handle key first
            base.OnKeyPress(e);
            if (e.Handled)
                return;

            // we don't need the other beeps, so we swallow special keys
            if (e.KeyChar == '\r' || e.KeyChar == 27 || e.KeyChar == '\t')
                e.Handled = true;

            // swallow this character as well
            if (e.KeyChar == 9787)
                e.Handled = true;
        }
        #endregion
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	#region public event args

    /// <summary>Provides data for the <see cref="C1FlexGridBase.BeforeMouseDown"/> event.</summary>
	public class BeforeMouseDownEventArgs : EventArgs
	{
		public readonly MouseButtons Button;  
        public readonly int Clicks;          
        public readonly int X;            
        public readonly int Y;             
        public readonly int Delta;            
        /// <summary>Determines whether the default action for this event will be performed.</summary>
        public bool Cancel;       
		
        internal BeforeMouseDownEventArgs(MouseEventArgs e)
		{
			Button	= e.Button;
			Clicks	= e.Clicks;
			Delta	= e.Delta;
			X		= e.X;
			Y		= e.Y;
			Cancel	= false;
		}
	}

//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.DragRowCol"/> event.</summary>
	public class DragRowColEventArgs : EventArgs
	{
		public readonly int Row;           
		public readonly int Col;           
		/// <summary>
		/// Position is writable so a handler can change where the row or column is dropped.
		/// </summary>
		public int Position;
        /// <summary>Determines whether the row or column can be moved.</summary>
		public bool Cancel;
		
        internal DragRowColEventArgs(int row, int col, int position)
		{
            Row		    = row;
            Col         = col;
            Position	= position;
			Cancel		= false;
		}
	} 
    
//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.AfterSort"/> and <see cref="C1FlexGridBase.BeforeSort"/> events.</summary>
	public class SortColEventArgs : EventArgs
	{
		public readonly int	Col;			// column to sort by
		/// <summary>
		/// Order is writable so BeforeSort handlers can change the direction.
		/// </summary>
		public SortFlags	Order;          // sort order
		public bool			Cancel;         // veto sorting
		/// <summary>
		/// Handled tells the grid the handler already sorted, so it skips its own sort.
		/// </summary>
		public bool			Handled;        // column sorted by event handler

		internal SortColEventArgs(int col, SortFlags order)
		{
			Col     = col;
			Order	= order;
			Cancel = Handled = false;
		}
	}

//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.RowColChange"/>, <see 
    /// cref="C1FlexGridBase.RowEdited"/> and <see cref="C1FlexGridBase.StartEdit"/> events.</summary>
	public class RowColEventArgs : EventArgs
	{
		public readonly int Row;
		public readonly int Col;
		public bool Cancel;  

		internal RowColEventArgs(int row, int col)
		{
			this.Row = row;
            Col = col;
			Cancel = false;
		}
	}

//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.SelChange"/> event.</summary>
	public class RangeEventArgs : EventArgs
	{
		public readonly CellRange OldRange; 
		public readonly CellRange NewRange; 
        /// <summary>Determines whether the action can be performed.</summary>
		public bool Cancel;

		internal RangeEventArgs(CellRange rgOld, CellRange rgNew)
		{
			OldRange	= rgOld;
			NewRange	= rgNew;
			Cancel		= false;
		}
	}
 
//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.KeyDownEdit"/> and <see cref="C1FlexGridBase.KeyUpEdit"/> events.</summary>
	public class KeyEditEventArgs : EventArgs
	{
		public readonly int Row;
		public readonly int Col;
        public readonly int KeyValue;         // value returned by Win32 API for this key
        public readonly Keys KeyCode;           // keyboard code (virtual key)
        public readonly Keys KeyData;           // keyboard code with modifiers
        public readonly Keys Modifiers;          // modifier keys
        public readonly bool Alt;                   // alt key pressed
        public readonly bool Control;              // control key pressed
        public readonly bool Shift;                // shift key pressed
        public bool	Handled;             // event was handled

		internal KeyEditEventArgs(int row, int col, KeyEventArgs e)
		{
			this.Row = row;
            Col = col;
			Alt      = e.Alt;
			Shift    = e.Shift;
			Control  = e.Control;
			KeyCode  = e.KeyCode;
			KeyData  = e.KeyData;
			KeyValue = e.KeyValue;
			Modifiers= e.Modifiers;
			Handled  = false;
		}
	}

//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.KeyPressEdit"/> event.</summary>
	public class KeyPressEditEventArgs : EventArgs
	{
		public readonly int Row;        
		public readonly int Col;       
        public char KeyChar;		// character to process
        public bool Handled;          // event was handled

		internal KeyPressEditEventArgs(int row, int col, KeyPressEventArgs e)
		{
			this.Row = row;
            Col = col;
            KeyChar = e.KeyChar;
			Handled = false;
		}
	}

//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.ValidateEdit"/> event.</summary>
	public class ValidateEditEventArgs : EventArgs
	{
		public readonly int Row;            
		public readonly int Col;           
		public readonly CheckEnum Checkbox; 
		public bool Cancel;			// veto the changes

		internal ValidateEditEventArgs(int row, int col, CheckEnum check)
		{
			this.Row = row;
            Col = col;
			Checkbox = check;
			Cancel = false;
		}
	}

//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.Error"/> event.</summary>
	public class GridErrorEventArgs : EventArgs
	{
		public readonly int Row;          
		public readonly int Col;           
		public readonly Exception Exception;  // exception object
		public bool Handled;			// exception is handled

		internal GridErrorEventArgs(int row, int col, Exception exception, bool handled)
		{
			this.Row = row;
            Col = col;
			Exception = exception;
			// The handled value passed in sets the default the handler may override.
			Handled   = handled;
		}
	}

//-----------------------------------------------------------------
    /// <summary>Provides data for the <see cref="C1FlexGridBase.OwnerDrawCell"/> event.</summary>
	public class OwnerDrawCellEventArgs : EventArgs
	{
        /// <summary>The graphics context to paint to.</summary>
		public readonly Graphics Graphics;

        public readonly int Row;   

		public readonly int Col;          

		public readonly Rectangle Bounds;     

        public bool	Handled;  
        
        #region object model
        internal C1FlexGridBase	_view;
		internal string			_text;
		internal Image			_image;
		internal CellStyle		_cellStyle;
		/// <summary>
		/// Set by any setter so the grid can tell a handler changed text, image or style.
		/// </summary>
		internal bool			_dirty;

		internal OwnerDrawCellEventArgs(
			C1FlexGridBase view, Graphics g, int row, int col, CellStyle s, Rectangle rc, 
			string text, Image img)
		{
			_view = view;
			Graphics = g;
			this.Row = row;
            Col = col;
			Bounds = rc;
			Handled = false;
			_cellStyle = s;
			_text = text;
			_image = img;
			_dirty = false;
		}
		#endregion

		#region public
		/// <summary>Text to paint on cell.</summary>
		public string Text
		{
			get { return _text; }
			set { _text = value; _dirty = true; }
		}

		/// <summary>Image to paint on cell.</summary>
		public Image Image
		{
			get { return _image; }
			set { _image = value; _dirty = true; }
		}

		/// <summary>Style to be used for cell.</summary>
		public CellStyle Style
		{
			get { return _cellStyle; }
			set { _cellStyle = value; _dirty = true; }
		}

        public void DrawCell(DrawCellFlags flags)
        {
            C1.Win.C1FlexGrid.Util.Styles.Style style = _cellStyle._style;
            bool reparented = false;

            C1.Win.C1FlexGrid.Util.Styles.Style parent = _view.GetStyleDisplay(this.Row, Col);
            C1.Win.C1FlexGrid.Util.Styles.Style ownParent = style.GetParent();
            // The custom style briefly inherits from the cell's display style so unset attributes
            // match the cell.
            if (!parent.Equals(style) && !parent.Equals(ownParent))
            {
                reparented = true;
                style.SetParent(parent, false);
            }
            _view.DrawCellBase(Graphics, this.Row, Col, style, Bounds, Text, Image, flags);
            // Drawing here marks the event handled, so the grid does not paint the cell again.
            Handled = true;
            // The style's own parent is restored so later uses of it are unchanged.
            if (reparented)
                style.SetParent(ownParent, false);
        }


        /// <summary>Use the base drawing method to paint the cell (using the new style).</summary>
        public void DrawCell()
        {
            DrawCell(DrawCellFlags.All);
        }
		#endregion
	}

	#endregion

	/// <summary>
	/// The grid control.
	/// </summary>
	public class C1FlexGrid : C1FlexGridBase
	{
	}
}

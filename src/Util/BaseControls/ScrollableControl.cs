using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	/// <summary>
	/// A base class for controls with scrollbar support.
	/// </summary>
#if !DEBUG
	[EditorBrowsable(EditorBrowsableState.Never)]
#endif
	public abstract class ScrollableControl : System.Windows.Forms.Control
	{
		#region Protected Fields

		protected Size						_scrollSize;
		protected BorderStyleEnum			_borderStyle;
		protected int						_borderWidth;
		protected ScrollBars				_scrollBars;
		protected System.Windows.Forms.HScrollBar		_hScrollBar;
		protected System.Windows.Forms.VScrollBar		_vScrollBar;
		protected Cursor					_userCursor;

		protected bool						_sbHorz;
		protected bool						_sbVert;
		protected bool						_track;
		protected bool						_fireOnScroll;

		#endregion

		#region Construction

		public ScrollableControl()
		{
			_vScrollBar = new System.Windows.Forms.VScrollBar();
			_vScrollBar.SmallChange = 10;
			_vScrollBar.ValueChanged += new EventHandler(_vScrollBar_ValueChanged);

			_hScrollBar = new System.Windows.Forms.HScrollBar();
			_hScrollBar.SmallChange = 10;
			_hScrollBar.ValueChanged += new EventHandler(_hScrollBar_ValueChanged);

			Controls.Add(_vScrollBar);
			Controls.Add(_hScrollBar);

			_userCursor = Cursors.Default;

			_borderStyle = BorderStyleEnum.Fixed3D;
			_borderWidth = 1;	// to flip easily between None and Fixed 3D
			ScrollBars = ScrollBars.Both;
			ScrollSize = new Size(0, 0);
			ScrollTrack = true;
			UpdateScrollbars();
		}

		#endregion

		#region Public Properties

		public ScrollBars ScrollBars
		{
			get
			{
				return _scrollBars;
			}
			set
			{
				if (_scrollBars == value)
					return;

				_scrollBars = value;

				// get the current scroll position
				Point pt = ScrollPosition;

				// set the the new scroll position
				switch (_scrollBars)
				{
					case ScrollBars.Vertical:
						pt.X = 0;
						break;

					case ScrollBars.Horizontal:
						pt.Y = 0;
						break;

					case ScrollBars.None:
						pt.X = 0;
						pt.Y = 0;
						break;
				}
				ScrollPosition = pt;

				// update scroll bars
				UpdateScrollbars();
			}
		}
		public bool ShouldSerializeScrollBars()
		{
			return ScrollBars != ScrollBars.Both;
		}
		internal Size ScrollSize
		{
			get
			{
				return _scrollSize;
			}
			set
			{
				_scrollSize = value;
				UpdateScrollbars();
			}
		}
		public Point ScrollPosition
		{
			get
			{
				return new Point(-_hScrollBar.Value, -_vScrollBar.Value);
			}
			set
			{
				// get rectangles
				Rectangle clientRect = ClientRectangle;

				// check values
				int x = CheckScrollBarValue(-value.X, _hScrollBar, clientRect.Width, _scrollSize.Width);
				int y = CheckScrollBarValue(-value.Y, _vScrollBar, clientRect.Height, _scrollSize.Height);

				// if they changed, adjust
				if (_hScrollBar.Value != x || _vScrollBar.Value != y)
				{
					bool fireOnScroll = _fireOnScroll;
					_fireOnScroll = true;
					if (_hScrollBar.Value != x)
					{
						_hScrollBar.Value = x;
					}
					if (_vScrollBar.Value != y)
					{
						_vScrollBar.Value = y;
					}
					_fireOnScroll = fireOnScroll;
					UpdateScrollbars();
				}
			}
		}
		public bool ScrollTrack
		{
			get
			{
				return _track;
			}
			set
			{
				_track = value;
			}
		}
		public BorderStyleEnum BorderStyle
		{
			get
			{
				return _borderStyle;
			}
			set
			{
				if (_borderStyle == value)
					return;

				_borderStyle = value;
				_borderWidth = (value == BorderStyleEnum.None)
					? 0
					: 1;
				UpdateScrollbars();
			}
		}
		public bool ShouldSerializeBorderStyle()
		{
			return BorderStyle != BorderStyleEnum.Fixed3D;
		}
		internal System.Windows.Forms.HScrollBar ScrollBarHorz
		{
			get { return _hScrollBar; }
		}
		internal System.Windows.Forms.VScrollBar ScrollBarVert
		{
			get { return _vScrollBar; }
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Update the scrollbars - should be called after scroll size or client area change.
		/// </summary>
		protected virtual void UpdateScrollbars()
		{
			// get client size
			Rectangle rc = base.ClientRectangle;
			Rectangle rcAdj = rc;
			rcAdj.Width  -= (_vScrollBar.Width + _borderWidth * 2);
			rcAdj.Height -= (_hScrollBar.Height + _borderWidth * 2);

			// get required scrollbar visibility
			_sbHorz = _sbVert = false;

			// check against physical sizes
			if (_scrollSize.Height > rc.Height)
				_sbVert = true;
			if (_scrollSize.Width > rc.Width)
				_sbHorz = true;

			// tweak to get scrollbar right
			if (!_sbHorz && _sbVert && _scrollSize.Width > rcAdj.Width)
				_sbHorz = true;
			if (_sbHorz && !_sbVert && _scrollSize.Height > rcAdj.Height)
				_sbVert = true;

			// not scrollable
			switch (_scrollBars)
			{
				case ScrollBars.None:
					_sbVert = _sbHorz = false;
					break;
				case ScrollBars.Vertical:
					_sbHorz = false;
					break;
				case ScrollBars.Horizontal:
					_sbVert = false;
					break;
			}

			// update scrollbars
			_hScrollBar.Visible = _sbHorz;
			_vScrollBar.Visible = _sbVert;

			_vScrollBar.Top    = 0;
			_vScrollBar.Left   = rc.Right - _vScrollBar.Width;
			_vScrollBar.Height = _sbHorz ? rc.Height - _hScrollBar.Height : rc.Height;

			_hScrollBar.Left   = 0;
			_hScrollBar.Top    = rc.Bottom - _hScrollBar.Height;
			_hScrollBar.Width  = _sbVert ? rc.Width - _vScrollBar.Width : rc.Width;

			rc = ClientRectangle;
			UpdateScrollbar(_hScrollBar, rc.Width,  _scrollSize.Width);
			UpdateScrollbar(_vScrollBar, rc.Height, _scrollSize.Height);

			_fireOnScroll = true;
			Invalidate();
		}
		private int CheckScrollBarValue(int val, ScrollBar sb, int szview, int szdoc)
		{
			// if they messed with the window on us, NOP here
			if (szview < 0 || szview > szdoc)
				return 0;

			// check value agains scrollbar capabilities
			if (val > sb.Maximum)
				val = sb.Maximum;

			// and against physical limits just to make double-sure
			if (val > szdoc - szview)
				val = szdoc - szview;
			if (val < sb.Minimum)
				val = sb.Minimum;

			// done
			return val;
		}
		private void UpdateScrollbar(ScrollBar sb, int szview, int szdoc)
		{
			// if they messed with the window on us, NOP here
			if (szview < 0)
				return;

			// don't scroll, zero the scroll bar
			if (szview >= szdoc)
			{
				sb.Maximum = sb.Minimum = sb.Value = 0;
				return;
			}

			// set physical document size (makes Win2K work)
			sb.Maximum = szdoc - 1;
			sb.Minimum = 0;

			// set scrollbar metrics that make WinXP work
			sb.LargeChange = szview;	

			// adjust current position
			int imax = szdoc - szview;
			if (imax > 0 && sb.Value > imax)
				sb.Value = imax;

			// check another time (just in case, I know...)
			if (sb.Value < 0)
				sb.Value = 0;
		}

		private void _hScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
			if (_fireOnScroll)
				OnScroll(ScrollBars.Horizontal);
		}
		private void _vScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
			if (_fireOnScroll)
				OnScroll(ScrollBars.Vertical);
		}
		protected virtual void OnScroll(ScrollBars sb)
		{
			// fires when a scrollbar value has changed
			Invalidate();
		}
		protected virtual void OnScrollTip(int newValue)
		{
			// fires when a scrollbar position is about to change
		}

		#endregion

		#region Events handling

		private int				_tickLast = -1;

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None)
			{
				if (!ClientRectangle.Contains(e.X, e.Y))
					return;
			}
			base.OnMouseMove (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DrawBorders(e);
			base.OnPaint (e);
		}

		protected void DrawBorders(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle rc;

			// fill between scrollbars
			if (_sbHorz && _sbVert)
			{
				rc = new Rectangle(_hScrollBar.Right, _vScrollBar.Bottom, _vScrollBar.Width, _hScrollBar.Height);
				g.FillRectangle(SystemBrushes.Control, rc);
			}

			// draw borders
			if (_borderStyle != BorderStyleEnum.None)
			{
				rc = new Rectangle(0, 0, Width - 1, Height - 1);
				g.DrawRectangle(SystemPens.WindowFrame, rc);
			}

			SetClip(g, ClientRectangle);
		}
		protected override void OnResize(EventArgs e)
		{
			UpdateScrollbars();
			base.OnResize(e);
		}
		public new Rectangle ClientRectangle
		{
			get
			{
				// get base rect
				Rectangle rc = base.ClientRectangle;
				rc.Inflate(-_borderWidth, -_borderWidth);

				// leave room for scrollbars
				if (_sbHorz) rc.Height -= _hScrollBar.Height - 1;
				if (_sbVert) rc.Width  -= _vScrollBar.Width - 1;

				// done
				return rc;
			}
		}
		protected void ExcludeClip(Graphics g, Rectangle rc)
		{
			Region rgn = g.Clip;

            if (rgn.IsEmpty(g) || rgn.IsInfinite(g)) 
			{
				rgn.Dispose();
				rgn = new Region(base.ClientRectangle);
			}

            rgn.Exclude(rc);
			g.Clip = rgn;
			rgn.Dispose();
		}
		protected void SetClip(Graphics g, Rectangle rc)
		{
			g.SetClip(rc);
		}

		/// <summary>
		/// Handle Control.MouseDown events to track the time of the last click,
		/// so that a second click within the double-click time is recognized.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			int tickCur = Environment.TickCount;
			if (_tickLast != -1)
			{
				int dt = tickCur - _tickLast;
				if (dt < SystemInformation.DoubleClickTime)
				{
					_tickLast = -1;
					return;	// don't reset _tickLast!
				}
			}
			_tickLast = tickCur;
		}
		#endregion
		// Utility property for derived classes.
		internal bool DesignMode
		{
			get { return this.Site != null && this.Site.DesignMode; }
		}
	}
}

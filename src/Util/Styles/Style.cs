#region Using directives

using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;

#endregion

namespace C1.Win.C1FlexGrid.Util.Styles
{
	/// <summary>
	/// Specifies how cell text is aligned horizontally.
	/// </summary>
	public enum TextAlignEnum
	{
		/// <summary>Numbers are aligned to the right, other text to the left.</summary>
		General,
		/// <summary>Text is aligned to the left.</summary>
		Left,
		/// <summary>Text is centered.</summary>
		Center,
		/// <summary>Text is aligned to the right.</summary>
		Right
	}

	/// <summary>
	/// A set of display attributes that inherits every attribute it does not set from its parent.
	/// </summary>
	public class Style
	{
		#region Fields

		private StyleCollection _owner;
		private string _name;
		private Style _parent;
		// Unset attributes are null and are resolved through the parent chain.
		private Font _font;
		private Color? _backColor;
		private Color? _foreColor;
		private TextAlignEnum? _textAlign;
		private bool? _wordWrap;
		private Margins _margins;

		internal Style(StyleCollection owner, string name, Style parent)
		{
			_owner = owner;
			_name = name;
			_parent = parent;
		}

		#endregion

		#region Parent

		/// <summary>Gets the name of the style, or null for an unnamed style.</summary>
		public string Name { get { return _name; } }

		/// <summary>Returns the style that supplies the attributes this style does not set.</summary>
		public Style GetParent() { return _parent; }

		/// <summary>
		/// Sets the style that supplies the attributes this style does not set.
		/// </summary>
		/// <param name="parent">The new parent, or null for none.</param>
		/// <param name="notify">True to repaint the owning grid.</param>
		public void SetParent(Style parent, bool notify)
		{
			_parent = parent;
			if (notify) { Changed(); }
		}

		#endregion

		#region Attributes

		/// <summary>Gets or sets the font; null inherits it (default Control.DefaultFont).</summary>
		public Font Font
		{
			get { return _font != null ? _font : _parent != null ? _parent.Font : Control.DefaultFont; }
			set { _font = value; Changed(); }
		}

		/// <summary>Gets or sets the background color (default SystemColors.Window).</summary>
		public Color BackColor
		{
			get { return _backColor.HasValue ? _backColor.Value : _parent != null ? _parent.BackColor : SystemColors.Window; }
			set { _backColor = value; Changed(); }
		}

		/// <summary>Gets or sets the text color (default SystemColors.WindowText).</summary>
		public Color ForeColor
		{
			get { return _foreColor.HasValue ? _foreColor.Value : _parent != null ? _parent.ForeColor : SystemColors.WindowText; }
			set { _foreColor = value; Changed(); }
		}

		/// <summary>Gets or sets the horizontal text alignment (default TextAlignEnum.General).</summary>
		public TextAlignEnum TextAlign
		{
			get { return _textAlign.HasValue ? _textAlign.Value : _parent != null ? _parent.TextAlign : TextAlignEnum.General; }
			set { _textAlign = value; Changed(); }
		}

		/// <summary>Gets or sets whether long text wraps within the cell (default false).</summary>
		public bool WordWrap
		{
			get { return _wordWrap.HasValue ? _wordWrap.Value : _parent != null && _parent.WordWrap; }
			set { _wordWrap = value; Changed(); }
		}

		/// <summary>Gets or sets the space around cell content; null inherits it (default 2, 2, 1, 1).</summary>
		public Margins Margins
		{
			get { return _margins != null ? _margins : _parent != null ? _parent.Margins : new Margins(2, 2, 1, 1); }
			set { _margins = value; Changed(); }
		}

		#endregion

		#region Painting helpers

		/// <summary>Resolves TextAlign for the given text; General puts numbers right, other text left.</summary>
		internal HorizontalAlignment GetAlign(string text)
		{
			switch (TextAlign)
			{
				case TextAlignEnum.Left: return HorizontalAlignment.Left;
				case TextAlignEnum.Center: return HorizontalAlignment.Center;
				case TextAlignEnum.Right: return HorizontalAlignment.Right;
			}
			double d;
			if (!string.IsNullOrEmpty(text) && double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
			{ return HorizontalAlignment.Right; }
			return HorizontalAlignment.Left;
		}

		/// <summary>Returns the given cell rectangle less the style's margins.</summary>
		internal Rectangle GetContentRectangle(Rectangle rc)
		{
			Margins m = Margins;
			return new Rectangle(rc.X + m.Left, rc.Y + m.Top, rc.Width - m.Left - m.Right, rc.Height - m.Top - m.Bottom);
		}

		/// <summary>Repaints the owning grid after an attribute changes.</summary>
		private void Changed()
		{
			if (_owner != null && _owner._grid != null) { _owner._grid.NotifyViews(GridChangedTypeEnum.GridChanged); }
		}

		#endregion
	}
}

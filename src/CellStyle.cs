#region Using directives

using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using C1.Win.C1FlexGrid.Util.Styles;

#endregion

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Display attributes of grid cells; unset attributes are inherited from a parent style.
	/// </summary>
	public class CellStyle
	{
		internal Style _style;

		internal CellStyle(Style style)
		{
			_style = style;
		}

		#region Attributes

		/// <summary>Gets the name of the style, or null for an unnamed style.</summary>
		public string Name { get { return _style.Name; } }

		/// <summary>Gets or sets the font used to display text.</summary>
		public Font Font
		{
			get { return _style.Font; }
			set { _style.Font = value; }
		}

		/// <summary>Gets or sets the background color.</summary>
		public Color BackColor
		{
			get { return _style.BackColor; }
			set { _style.BackColor = value; }
		}

		/// <summary>Gets or sets the text color.</summary>
		public Color ForeColor
		{
			get { return _style.ForeColor; }
			set { _style.ForeColor = value; }
		}

		/// <summary>Gets or sets the horizontal text alignment.</summary>
		public TextAlignEnum TextAlign
		{
			get { return _style.TextAlign; }
			set { _style.TextAlign = value; }
		}

		/// <summary>Gets or sets whether long text wraps within the cell.</summary>
		public bool WordWrap
		{
			get { return _style.WordWrap; }
			set { _style.WordWrap = value; }
		}

		/// <summary>Gets or sets the space around cell content.</summary>
		public Margins Margins
		{
			get { return _style.Margins; }
			set { _style.Margins = value; }
		}

		#endregion

		#region Helpers

		/// <summary>Returns the given cell rectangle less the style's margins.</summary>
		/// <param name="rc">The cell rectangle.</param>
		public Rectangle GetContentRectangle(Rectangle rc) { return _style.GetContentRectangle(rc); }

		/// <summary>Returns the alignment an editor should use for the given text.</summary>
		/// <param name="text">The text being edited.</param>
		public HorizontalAlignment GetEditorAlign(string text) { return _style.GetAlign(text); }

		#endregion
	}
}

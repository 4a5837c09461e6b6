#region Using directives

using System;
using System.Drawing;

#endregion

namespace C1.Win.C1FlexGrid.Util.Styles
{
	/// <summary>
	/// The built-in styles of a grid, from which its cell styles inherit.
	/// </summary>
	public class StyleCollection
	{
		#region Fields

		internal GridModel _grid;
		internal Style _normal;
		internal Style _fixed;
		internal Style _highlight;

		#endregion

		#region Construction

		internal StyleCollection(GridModel grid)
		{
			_normal = new Style(this, "Normal", null);
			_fixed = new Style(this, "Fixed", _normal);
			_fixed.BackColor = SystemColors.Control;
			_fixed.ForeColor = SystemColors.ControlText;
			_highlight = new Style(this, "Highlight", _normal);
			_highlight.BackColor = SystemColors.Highlight;
			_highlight.ForeColor = SystemColors.HighlightText;
			// Set last so building the built-in styles does not notify a grid still under construction.
			_grid = grid;
		}

		/// <summary>Creates an unnamed style that inherits from the Normal style.</summary>
		internal Style AddInternal()
		{
			return new Style(this, null, _normal);
		}

		#endregion

		#region Built-in styles

		/// <summary>Gets the style of scrollable cells, the root of all other styles.</summary>
		public CellStyle Normal { get { return new CellStyle(_normal); } }

		/// <summary>Gets the style of fixed (header) cells.</summary>
		public CellStyle Fixed { get { return new CellStyle(_fixed); } }

		/// <summary>Gets the style of selected cells.</summary>
		public CellStyle Highlight { get { return new CellStyle(_highlight); } }

		#endregion
	}
}

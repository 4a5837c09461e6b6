#region Using directives

using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using C1.Win.C1FlexGrid.Util;
using Styles = C1.Win.C1FlexGrid.Util.Styles;

#endregion

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Specifies a range of cells in the <see cref="C1FlexGrid"/> control.
	/// </summary>
	public struct CellRange
	{
		/// <summary>
		/// Owning grid; a default-constructed range has none and is never valid.
		/// </summary>
		internal GridModel _grid;
		/// <summary>
		/// Represents the top row index of the cell range.		
		/// </summary>
		public int r1;
		/// <summary>
		/// Represents the left column index of the cell range.		
		/// </summary>
		public int c1;
		/// <summary>
		/// Represents the bottom row index of the cell range.		
		/// </summary>
		public int r2;
		/// <summary>
		/// Represents the right column index of the cell range.		
		/// </summary>
		public int c2;

		/// <summary>
		/// Initializes a new instance of the CellRange class for a single cell.
		/// </summary>
		/// <param name="grid">The <see cref="GridModel"/> owning this instance of the CellRange.</param>
		/// <param name="row">The cell's row index.</param>
		/// <param name="col">The cell's column index.</param>
		internal CellRange(GridModel grid, int row, int col)
		{
			_grid = grid;
			r1 = r2 = row;
			c1 = c2 = col;
		}

		/// <summary>
		/// Initializes a new instance of the CellRange class for a range of cells.
		/// </summary>
		/// <param name="grid">The <see cref="GridModel"/> owning this instance of the CellRange.</param>
		/// <param name="row1">The range's top row index.</param>
		/// <param name="col1">The range's left column index.</param>
		/// <param name="row2">The range's bottom row index.</param>
		/// <param name="col2">The range's right column index.</param>
		internal CellRange(GridModel grid, int row1, int col1, int row2, int col2)
		{
			_grid = grid;
			r1 = row1;
			c1 = col1;
			// A negative end index collapses the range to a single row or column, e.g. (5,2,-1,-1)
			// becomes the cell (5,2).
			r2 = row2 >= 0 ? row2 : row1;
			c2 = col2 >= 0 ? col2 : col1;
		}

		/// <summary>
		/// Gets a value that is true for a cell range describing a single cell.
		/// </summary>
		public bool IsSingleCell { get { return r1 == r2 && c1 == c2; } }

		/// <summary>
		/// Gets a value that indicates whether the cell range is valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				// Any negative corner or a missing grid makes the range invalid before the grid is
				// asked about indices.
				if (r1 < 0 || r2 < 0 || c1 < 0 || c2 < 0 || _grid == null)
				{ return false; }

				if (_grid.IsBadCol(c1) || _grid.IsBadCol(c2) || _grid.IsBadRow(r1) || _grid.IsBadRow(r2))
				{ return false; }

				return true;
			}
		}

		/// <summary>
		/// Returns a value that indicates whether the specified row is contained within the CellRange.
		/// </summary>
		/// <param name="row">The specified row.</param>
		/// <returns>True if the row is contained within the CellRange.</returns>
		public bool ContainsRow(int row) { if (r1 < 0 || r2 < 0) { return false; } return row >= r1 && row <= r2 || row >= r2 && !(row > r1); }
		
		/// <summary>
		/// Returns a value that indicates whether the specified column is contained within the CellRange.
		/// </summary>
		/// <param name="col">The specified column.</param>
		/// <returns>True if the column is contained within the CellRange.</returns>
		public bool ContainsCol(int col) { if (c1 < 0 || c2 < 0) { return false; } return col >= c1 && col <= c2 || col >= c2 && !(col > c1); }

		/// <summary>
		/// Returns a value that indicates whether the cell at the specified row and column coordinates is contained within the CellRange.
		/// </summary>
		/// <param name="row">An integer that represents a row of the grid.</param>
		/// <param name="col">An integer that represents a column of the grid.</param>
		/// <returns>True if the cell at the specified row and column coordinates is contained within the CellRange.</returns>
		public bool Contains(int row, int col) { return ContainsRow(row) && ContainsCol(col); }

		/// <summary>
		/// Retrieves the top row of the CellRange.
		/// </summary>
		public int TopRow { get { if (r1 > r2) { return r2; } return r1; } }

		/// <summary>
		/// Retrieves the bottom row of the CellRange.
		/// </summary>
		public int BottomRow { get { if (r2 < r1) { return r1; } return r2; } }

		/// <summary>
		/// Retrieves the left column of the CellRange.
		/// </summary>
		public int LeftCol { get { if (c1 > c2) { return c2; } return c1; } }

		/// <summary>
		/// Retrieves the right column of the CellRange.
		/// </summary>
		public int RightCol { get { if (c2 < c1) { return c1; } return c2; } }

		/// <summary>
		/// Sets r1 and c1 to top left cell and r2 and c2 to bottom right cell.
		/// </summary>
		public void Normalize() { if (r1 > r2) { int temp = r1; r1 = r2; r2 = temp; } if (c1 > c2) { int temp = c1; c1 = c2; c2 = temp; } }

		/// <summary>
		/// Guards every accessor that reads or writes through the grid.
		/// </summary>
		internal void AssertValid() { if (!IsValid) { throw new Exception("Invalid CellRange for this operation"); } }

		/// <summary>
		/// Compares a normalized range against this one when both share one full edge and returns
		/// the strip between their differing edges. With this range at rows 2-5 and rg at rows 2-8
		/// over the same columns, the result is rows 5-8. Any other shape returns all corners set
		/// to -1.
		/// </summary>
		internal CellRange Delta(CellRange rg)
		{
			// Normalizing first lets the edge comparisons below use TopRow, BottomRow, LeftCol and
			// RightCol regardless of how this range is ordered.
			rg.Normalize();

			if (rg.c1 == LeftCol && rg.c2 == RightCol)
			{
				if (rg.r1 == TopRow)
				{
					rg.r1 = Math.Min(rg.r2, BottomRow);
					rg.r2 = Math.Max(rg.r2, BottomRow);
					return rg;
				}
				if (rg.r2 == BottomRow)
				{
					rg.r2 = Math.Max(rg.r1, TopRow);
					rg.r1 = Math.Min(rg.r1, TopRow);
					return rg;
				}
			}

			if (rg.r1 == TopRow && rg.r2 == BottomRow)
			{
				if (rg.c1 == LeftCol)
				{
					rg.c1 = Math.Min(rg.c2, RightCol);
					rg.c2 = Math.Max(rg.c2, RightCol);
					return rg;
				}
				if (rg.c2 == RightCol)
				{
					rg.c2 = Math.Max(rg.c1, LeftCol);
					rg.c1 = Math.Min(rg.c1, LeftCol);
					return rg;
				}
			}

			// No shared edge, so an invalid range is returned.
			rg.r1 = rg.r2 = rg.c1 = rg.c2 = -1;
			return rg;
		}

		/// <summary>
		/// Gets or sets the range's data.
		/// </summary>
		public object Data
		{
			get
			{
				AssertValid();
				// Reads only the anchor cell (r1,c1), which need not be the top-left one.
				return _grid.GetData(r1, c1);
			}
			set
			{
				AssertValid();
				// Loops use the ordered bounds so reversed ranges still cover every cell.
				for (int r = TopRow; r <= BottomRow; r++)
				{ for (int c = LeftCol; c <= RightCol; c++)
				  { _grid.SetData(r, c, value); } }
			}
		}

		/// <summary>
		/// Gets the data as displayed on screen.
		/// </summary>
		public string DataDisplay
		{
			get
			{
				AssertValid();
				return _grid.GetDataDisplay(r1, c1);
			}
		}

		/// <summary>
		/// Gets the CellStyle object that defines the cell style for the range.
		/// </summary>
		public CellStyle StyleNew
		{
			get
			{
				AssertValid();
				// Reuses the anchor cell's existing style when it has one, so the other cells keep
				// their own styles.
				Styles.Style style = _grid.GetCellStyle(r1, c1);
				if (style != null) { return new CellStyle(style); }

				// Otherwise one new style is shared by every cell in the range, and edits to it
				// show in all of them.
				style = _grid._styles.AddInternal();

				for (int r = TopRow; r <= BottomRow; r++)
				{ for (int c = LeftCol; c <= RightCol; c ++)
				  { _grid.SetCellStyle(r, c, style); } }

				return new CellStyle(style);
			}
		}

		/// <summary>
		/// Gets or sets the CellStyle object that defines the cell style for the range.
		/// </summary>
		public CellStyle Style
		{
			get
			{
				AssertValid();
				Styles.Style style = _grid.GetCellStyle(r1, c1);
				if (style == null) { return null; }
				return new CellStyle(style);
			}
			set
			{
				// A null value clears the cell style. This setter does not call AssertValid.
				Styles.Style style = value != null ? value._style : null;

				for (int r = TopRow; r <= BottomRow; r++)
				{ for (int c = LeftCol; c <= RightCol; c++)
					{ _grid.SetCellStyle(r, c, style); } }
			}
		}

		/// <summary>
		/// Gets the CellStyle object used to displaying the range.
		/// </summary>
		public CellStyle StyleDisplay
		{
			get
			{
				AssertValid();
				Styles.Style style = _grid.GetStyleDisplay(r1, c1);
				// Wraps the style the grid reports for display at the anchor cell.
				return new CellStyle(style);
			}
		}

		/// <summary>
		/// Gets or sets the checkbox state of the cell.
		/// </summary>
		public CheckEnum Checkbox
		{
			get
			{
				AssertValid();
				return _grid.GetCellCheck(r1, c1);
			}
			set
			{
				AssertValid();
				for (int r = TopRow; r <= BottomRow; r++)
				{
					for (int c = LeftCol; c <= RightCol; c++)
					{ _grid.SetCellCheck(r, c, value); }
				}
			}
		}

		/// <summary>
		/// Gets or sets the image displayed in the range.
		/// </summary>
		public Image Image
		{
			get
			{
				AssertValid();
				return _grid.GetCellImage(r1, c1);
			}
			set
			{
				AssertValid();
				for (int r = TopRow; r <= BottomRow; r++)
				{
					for (int c = LeftCol; c <= RightCol; c++)
					{ _grid.SetCellImage(r, c, value); }
				}
			}
		}

		/// <summary>
		/// Gets or sets custom data associated with this cell.
		/// </summary>
		public Object UserData
		{
			get
			{
				AssertValid();
				return _grid.GetCellUserData(r1, c1);
			}
			set
			{
				AssertValid();
				for (int r = TopRow; r <= BottomRow; r++)
				{ for (int c = LeftCol; c <= RightCol; c++)
				  { _grid.SetCellUserData(r, c, value); } }
			}
		}

		/// <summary>
		/// Gets or sets the clip data for entire range in tab and CRLF delimited format.
		/// </summary>
		public string Clip
		{
			get
			{
				AssertValid();
				// Passes the range itself so the grid can walk its bounds.
				return _grid.GetClipRange(this, false);
			}
			set
			{
				AssertValid();
				_grid.SetClipRange(this, value, false);
			}
		}

		/// <summary>
		/// Removes all cell style, data, checkbox, image and user data.
		/// </summary>
		/// <param name="clear">Describes which attributes to clear.</param>
		public void Clear(ClearFlags clear)
		{
			AssertValid();
			for (int r = TopRow; r <= BottomRow; r++)
			{
				for (int c = LeftCol; c <= RightCol; c++)
				{ _grid.ClearCell(r, c, clear); }
			}
		}

		public override string ToString()
		{
			return string.Format("CellRange: ({0},{1})-({2},{3})", r1, c1, r2, c2);
		}

	} // CellRange

} // namespace C1.Win.C1FlexGrid

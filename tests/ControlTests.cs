/*
 * Drives a TestGrid through its control behaviour: scroll bars and scrolling, painting checked by
 * reading pixels from a bitmap of the control, and selection and edit events. It also covers mouse
 * clicks, header drags, sorting, owner draw and suspended redraw. The log list and the cancel and
 * handled flags are instance fields shared by the event handlers and the assertions. xUnit creates
 * a new instance for each test, so they start empty and false.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.C1FlexGrid.Tests
{
	public class ControlTests
	{
		List<string> log = new List<string>();
		bool cancel, handled;

		/// <summary>
		/// Renders the whole control into a bitmap of its size.
		/// </summary>
		static Bitmap Shot(TestGrid g)
		{
			Bitmap b = new Bitmap(g.Width, g.Height);
			g.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
			return b;
		}

		/// <summary>
		/// Compares the pixel dx pixels in from the cell's left edge, at half the cell's height.
		/// </summary>
		static void Pixel(TestGrid g, Bitmap b, int r, int c, int dx, Color want)
		{
			Rectangle rc = g.GetCellRectDisplay(r, c);
			Assert.Equal(want.ToArgb(), b.GetPixel(rc.X + dx, rc.Y + rc.Height / 2).ToArgb());
		}

		// dark pixels in a cell
		static int Ink(TestGrid g, Bitmap b, int r, int c)
		{
			// Counts pixels with brightness below 0.5 inside the cell, starting one pixel in from
			// the top and left and stopping two pixels short of the right and bottom.
			Rectangle rc = g.GetCellRectDisplay(r, c);
			int n = 0;
			for (int x = rc.X + 1; x < rc.Right - 2; x++)
				for (int y = rc.Y + 1; y < rc.Bottom - 2; y++)
					if (b.GetPixel(x, y).GetBrightness() < 0.5) n++;
			return n;
		}

		// values of column c; c < 0: captions
		static string Col(TestGrid g, int c)
		{
			// The loop starts at 1 to skip the fixed row or column, and values are joined by
			// single spaces.
			string s = "";
			for (int i = 1; i < (c < 0 ? g.Cols.Count : g.Rows.Count); i++)
				s += (c < 0 ? g.Cols[i].Caption : g.GetData(i, c)) + " ";
			return s.Trim();
		}

		static void Drag(TestGrid g, int c1, int c2)
		{
			string[] m = { "OnMouseDown", "OnMouseMove", "OnMouseUp" };
			// Mouse down on the header of c1, then move and up on the header of c2, each passed to
			// the named handler through TestGrid.Invoke.
			for (int i = 0; i < 3; i++)
			{
				Rectangle rc = g.GetCellRectDisplay(0, i == 0 ? c1 : c2);
				TestGrid.Invoke(g, m[i], new MouseEventArgs(MouseButtons.Left, 1, rc.X + 5, rc.Y + 5, 0));
			}
		}

		[Fact]
		public void ScrollBarsAndScrollingKeepFixedCells()
		{
			using (TestGrid g = new TestGrid(5, 3))
			{
				Assert.False(g.ScrollBarVert.Visible);
				g.Rows.Count = 50;
				g.Cols.Count = 10;
				Assert.True(g.ScrollBarVert.Visible);
				Rectangle h = g.GetCellRectDisplay(0, 2), rc = g.GetCellRectDisplay(5, 2);
				g.TopRow = 10;
				Assert.Equal(10, g.TopRow);
				Assert.Equal(h, g.GetCellRectDisplay(0, 2));
				// TopRow went from 1 to 10, so row 5 moves up by nine row heights while the header
				// stays where it was.
				Assert.Equal(rc.Y - 9 * rc.Height, g.GetCellRectDisplay(5, 2).Y);
				g.ShowCell(49, 9);
				Assert.Equal(49, g.BottomRow);
				Assert.True(g.ClientRectangle.Contains(g.GetCellRectDisplay(49, 9)));
				g.Rows.Count = 3;
				Assert.False(g.ScrollBarVert.Visible);
			}
		}

		[Fact]
		public void PaintsHighlightAndCheckBox()
		{
			using (TestGrid g = new TestGrid(5, 4))
			{
				// A true value in a bool column draws a check box, which shows as dark pixels in
				// cell (1, 3).
				g.Cols[3].DataType = typeof(bool);
				g.SetData(1, 3, true);
				g.MoveSelection(MoveCursorEnum.MoveDown, true);
				g.MoveSelection(MoveCursorEnum.MoveRight, true);
				Bitmap b = Shot(g);
				Pixel(g, b, 2, 2, 30, SystemColors.Highlight);
				Pixel(g, b, 1, 1, 30, SystemColors.Window);
				Assert.True(Ink(g, b, 1, 3) > 0);
				Assert.Equal(0, Ink(g, b, 4, 2));
			}
		}

		[Fact]
		public void SelectionEventsAndRowEdited()
		{
			using (TestGrid g = new TestGrid(10, 5))
			{
				g.SelChange += (s, e) => { log.Add("S"); e.Cancel = cancel; };
				g.RowColChange += (s, e) => { log.Add("C" + e.Row); };
				g.RowEdited += (s, e) => { log.Add("E" + e.Row); };
				g.Select(3, 2, true);
				g.MoveSelection(MoveCursorEnum.MoveDown, false);
				g.MoveSelection(MoveCursorEnum.MoveRight, true);
				// Every selection move raises SelChange, but RowColChange fires only when the row
				// changes. Extending to the right stays on row 4, so no C follows the last S.
				Assert.Equal("S C3 S C4 S", string.Join(" ", log));
				Assert.Equal(3, g.Selection.RightCol);
				cancel = true;
				// The SelChange handler cancels this move, so the cursor stays on row 4.
				g.Select(6, 3, true);
				Assert.Equal(4, g.Row);
				cancel = false;
				g.Select(4, 2, true);
				g.StartEditing(4, 2, 'x', false);
				g.FinishEditing();
				Assert.Equal("x", g.GetData(4, 2));
				log.Clear();
				g.Col = 3;
				g.Row = 5;
				g.Row = 6;
				// RowEdited for the edited row 4 comes after SelChange and before the RowColChange
				// for row 5. Leaving the unedited row 5 raises no E.
				Assert.Equal("S C4 S E4 C5 S C6", string.Join(" ", log));
				g.Cols[4].DataType = typeof(bool);
				g.Col = 4;
				// Space toggles the bool cell, which counts as an edit of row 6.
				g.Char(' ');
				log.Clear();
				g.Key(Keys.Down);
				Assert.Equal("S E6 C7", string.Join(" ", log));
				// an edit off the cursor row
				g.StartEditing(9, 2, 'y', false);
				g.FinishEditing();
				g.Row = 8;
				Assert.DoesNotContain("E7", log);
			}
		}

		[Fact]
		public void MouseSelectsEditsAndSorts()
		{
			using (TestGrid g = new TestGrid(10, 5))
			{
				for (int r = 1; r < 10; r++) g.SetData(r, 1, 10 - r);
				// Each mouse down is logged as clicks and wheel delta; cancel makes the grid
				// ignore the click.
				g.BeforeMouseDown += (s, e) => { log.Add(e.Clicks + "," + e.Delta); e.Cancel = cancel; };
				Rectangle a = g.GetCellRectDisplay(3, 2), b = g.GetCellRectDisplay(5, 3), h = g.GetCellRectDisplay(0, 1);
				g.Mouse(a.X + 5, a.Y + 5, 1);
				Assert.Equal(3, g.Row);
				Assert.Null(g.Editor);
				cancel = true;
				g.Mouse(b.X + 5, b.Y + 5, 1);
				TestGrid.Invoke(g, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, b.X + 5, b.Y + 5, 120));
				g.Mouse(h.X + 5, h.Y + 5, 1);
				Assert.Equal(3, g.Row);
				Assert.Equal(9, g.GetData(1, 1));
				// log[2] is the event invoked directly with 2 clicks and a delta of 120.
				Assert.Equal("2,120", log[2]);
				cancel = false;
				// A double click opens the editor. The next two header clicks sort the values 9..1
				// ascending and then descending.
				g.Mouse(b.X + 5, b.Y + 5, 2);
				Assert.Equal(5, g.Row);
				Assert.NotNull(g.Editor);
				g.Mouse(h.X + 5, h.Y + 5, 1);
				Assert.StartsWith("1 2 3", Col(g, 1));
				g.Mouse(h.X + 5, h.Y + 5, 1);
				Assert.StartsWith("9 8 7", Col(g, 1));
			}
		}

		[Fact]
		public void HeaderDragMovesColumn()
		{
			using (TestGrid g = new TestGrid(3, 5))
			{
				for (int c = 1; c < 5; c++) g.Cols[c].Caption = "C" + c;
				int pos = 0;
				// The handler sees the dragged column and its target, can cancel the drag, or can
				// redirect it by setting Position.
				g.DragRowCol += (s, e) =>
				{
					log.Add(e.Col + ">" + e.Position);
					e.Cancel = cancel;
					if (pos > 0) e.Position = pos;
				};
				Drag(g, 1, 3);
				Assert.Equal("1>3", log[0]);
				Assert.Equal("C2 C3 C1 C4", Col(g, -1));
				cancel = true;
				Drag(g, 1, 3);
				Assert.Equal("C2 C3 C1 C4", Col(g, -1));
				cancel = false;
				pos = 4;
				Drag(g, 1, 3);
				// Column 1, now C2, goes to position 4 instead of 3.
				Assert.Equal("C3 C1 C4 C2", Col(g, -1));
			}
		}

		[Fact]
		public void SortRaisesEventsAndMovesRows()
		{
			using (TestGrid g = new TestGrid(6, 3))
			{
				g.Cols[1].DataType = typeof(int);
				int[] v = { 3, 1, 5, 2, 4 };
				for (int i = 0; i < 5; i++) { g.SetData(i + 1, 1, v[i]); g.SetData(i + 1, 2, "n" + v[i]); }
				SortFlags order = 0;
				// Handled skips the grid's own reordering, yet AfterSort still fires. Setting
				// Order replaces the requested order.
				g.BeforeSort += (s, e) =>
				{
					log.Add("B" + e.Col);
					e.Cancel = cancel;
					e.Handled = handled;
					if (order != 0) e.Order = order;
				};
				g.AfterSort += (s, e) => { log.Add("A" + e.Order); };
				g.Sort(SortFlags.Ascending, 1);
				Assert.Equal("1 2 3 4 5", Col(g, 1));
				cancel = true;
				g.Sort(SortFlags.Descending, 1);
				Assert.Equal("1 2 3 4 5", Col(g, 1));
				cancel = false;
				order = SortFlags.Descending;
				g.Sort(SortFlags.Ascending, 2);
				handled = true;
				order = 0;
				g.Sort(SortFlags.Ascending, 1);
				// The handled sort left the order from the descending name sort, so column 1 reads
				// 5 to 1.
				Assert.Equal("5 4 3 2 1", Col(g, 1));
				Assert.Equal("B1 AAscending B1 B2 ADescending B1 AAscending", string.Join(" ", log));
				// an open edit is committed first
				handled = false;
				g.Select(1, 1, false);
				g.StartEditing(1, 1, '9', false);
				// The typed 9 replaces the 5 on row 1 and is committed before the sort, so it
				// sorts last.
				g.Sort(SortFlags.Ascending, 1);
				g.FinishEditing();
				Assert.Equal("1 2 3 4 9", Col(g, 1));
			}
		}

		[Fact]
		public void OwnerDrawChangesAreDrawn()
		{
			using (TestGrid g = new TestGrid(5, 4))
			{
				// Clears the selection so highlight colours do not alter the sampled pixels.
				g.Select(-1, -1, false);
				g.SetData(1, 1, "ab");
				g.SetData(1, 2, "ab");
				Bitmap img = new Bitmap(8, 8);
				using (Graphics gi = Graphics.FromImage(img)) gi.Clear(Color.Lime);
				CellStyle red = g.GetCellRange(4, 3).StyleNew;
				red.BackColor = Color.Red;
				g.OwnerDrawCell += (s, e) =>
				{
					if (e.Row == 1 && e.Col == 1) log.Add(e.Text);
					if (e.Row == 1 && e.Col == 2) e.Text = "WWWWWW";
					if (e.Row == 2 && e.Col == 1) e.Image = img;
					if (e.Row == 2 && e.Col == 2) e.Style = red;
					if (e.Row == 3 && e.Col == 1)
					{
						e.Graphics.FillRectangle(Brushes.Blue, e.Bounds);
						e.Handled = true;
					}
					if (e.Row == 3 && e.Col == 2)
					{
						// DrawCell paints the default cell and sets Handled, which the log records
						// as HTrue.
						e.DrawCell();
						log.Add("H" + e.Handled);
					}
				};
				Bitmap b = Shot(g);
				Assert.Contains("ab", log);
				Assert.Contains("HTrue", log);
				// The wider replacement text leaves more than twice the ink of the plain "ab".
				Assert.True(Ink(g, b, 1, 2) > 2 * Ink(g, b, 1, 1));
				Pixel(g, b, 2, 1, 6, Color.Lime);
				Pixel(g, b, 2, 2, 30, Color.Red);
				Pixel(g, b, 3, 1, 30, Color.Blue);
			}
		}

		[Fact]
		public void AutoSizeRedrawAndInvalidate()
		{
			using (TestGrid g = new TestGrid(5, 4))
			{
				g.SetData(1, 2, "a long text here");
				// Column 2 widens to its long text, well past the width of column 3.
				g.AutoSizeCols(10);
				Assert.True(g.GetCellRectDisplay(1, 2).Width > 2 * g.GetCellRectDisplay(1, 3).Width);
				int n = 0;
				g.OwnerDrawCell += (s, e) => { n++; };
				// With Redraw off, painting draws no cells, so OwnerDrawCell never runs.
				g.Redraw = false;
				Shot(g);
				Assert.Equal(0, n);
				// layout kept while Redraw is off
				g.Rows.Count = 60;
				g.Select(50, 1, true);
				g.Redraw = true;
				// Scrolling requested while Redraw was off is applied once it is back on.
				Assert.True(g.BottomRow >= 50);
				Shot(g);
				Assert.True(n > 0);
				g.Invalidate(1, 1);
				// The grid accepts negative row or column arguments without throwing.
				g.Invalidate(-1, 2);
				g.Invalidate(2, -1);
				g.Invalidate(-1, -1);
			}
		}
	}
}

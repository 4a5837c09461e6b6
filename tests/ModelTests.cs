/*
 * Tests the grid's cell model on a 5x4 grid with one fixed row and column: values versus their
 * shown text, CellRange reads and writes of data, clip text, checkboxes, images and styles, which
 * parts Clear removes, the exceptions raised for bad indexes and ranges, how cells travel with row
 * and column edits, and how styles inherit unset properties. Dump flattens the grid row by row,
 * with "-" for null, spaces between cells and "/" after each row, so one assert checks a whole
 * layout.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using Xunit;

namespace C1.Win.C1FlexGrid.Tests
{
	public class ModelTests
	{
		static TestGrid Make()
		{
			TestGrid g = new TestGrid(5, 4);
			g.Rows.Fixed = 1;
			g.Cols.Fixed = 1;
			return g;
		}

		static string Dump(TestGrid g)
		{
			StringBuilder sb = new StringBuilder();
			for (int r = 0; r < g.Rows.Count; r++)
				for (int c = 0; c < g.Cols.Count; c++)
					sb.Append(g.GetData(r, c) ?? "-").Append(c < g.Cols.Count - 1 ? " " : "/");
			return sb.ToString();
		}

		[Fact]
		public void CellContentShowsThroughColumnSettings()
		{
			using (TestGrid g = Make())
			{
				// The column caption shows as the data of fixed row 0.
				g.Cols[1].Caption = "Amount";
				Assert.Equal("Amount", g.GetData(0, 1));
				g.Cols[1].Format = "N2";
				g.SetData(1, 1, 1234.5);
				g.SetData(0, 2, 7.5);
				g.Cols[2].Format = "d";
				g.SetData(1, 2, new DateTime(2024, 1, 2));
				Hashtable map = new Hashtable();
				map[1] = "One";
				g.Cols[3].DataMap = map;
				g.SetData(1, 3, 1);
				g.SetData(2, 3, 2);
				// Format changes only the shown text; the stored value stays the double 1234.5.
				Assert.Equal(1234.5, g.GetData(1, 1));
				Assert.Equal(1234.5.ToString("N2"), g.GetCellRange(1, 1).DataDisplay);
				// In the fixed row the column's "d" format is not applied, so 7.5 shows as is.
				Assert.Equal("7.5", g.GetCellRange(0, 2).DataDisplay);
				Assert.Equal(new DateTime(2024, 1, 2).ToString("d"), g.GetCellRange(1, 2).DataDisplay);
				Assert.Equal("One", g.GetCellRange(1, 3).DataDisplay);
				// Key 2 is not in the map, so the raw value shows.
				Assert.Equal("2", g.GetCellRange(2, 3).DataDisplay);

				g.SetData(1, 3, true);
				g.SetData(2, 3, false);
				Assert.Equal(CheckEnum.Checked, g.GetCellRange(1, 3).Checkbox);
				Assert.Equal(CheckEnum.Unchecked, g.GetCellRange(2, 3).Checkbox);
				g.Cols[3].Format = "Yes;No";
				Assert.Equal("Yes", g.GetCellRange(1, 3).DataDisplay);
				Assert.Equal("No", g.GetCellRange(2, 3).DataDisplay);
				// With a "Yes;No" format a bool shows as text and gets no checkbox.
				Assert.Equal(CheckEnum.None, g.GetCellRange(1, 3).Checkbox);

				Assert.Throws<ArgumentOutOfRangeException>(() => g.GetData(1, 99));
				Assert.Throws<ArgumentOutOfRangeException>(() => g.SetData(1, 99, "x"));
			}
		}

		[Fact]
		public void RangeAndSelectionReadAndWriteCells()
		{
			using (TestGrid g = Make())
			{
				// Setting Data writes every cell of rows 1-2, columns 1-3, but reading it returns
				// the cell at the first corner given, 2,3, now "b".
				CellRange rg = g.GetCellRange(2, 3, 1, 1);
				rg.Data = "a";
				g.SetData(2, 3, "b");
				Assert.Equal("b", rg.Data);
				// Clip lists rows top to bottom and columns left to right, tab-separated, with
				// CRLF between rows.
				Assert.Equal("a\ta\ta\r\na\ta\tb", rg.Clip);
				Assert.Null(g.GetData(3, 1));
				// Two rows of two values are written from the top-left cell 1,1, so column 3 keeps
				// "a" and "b".
				rg.Clip = "p\tq\r\nr\ts";
				Assert.Equal("- - - -/- p q a/- r s b/- - - -/- - - -/", Dump(g));

				Bitmap img = new Bitmap(1, 1);
				// These setters apply to every cell of the range, as the check on cell 1,2 shows.
				rg.Checkbox = CheckEnum.Checked;
				rg.Image = img;
				rg.UserData = "u";
				CellRange one = g.GetCellRange(1, 2);
				Assert.Equal(CheckEnum.Checked, one.Checkbox);
				Assert.Same(img, one.Image);
				Assert.Equal("u", one.UserData);

				g.Select(3, 1, false);
				g.MoveSelection(MoveCursorEnum.MoveRight, true);
				g.MoveSelection(MoveCursorEnum.MoveDown, true);
				CellRange sel = g.Selection;
				sel.Data = "S";
				// The selection is 3,1 through 4,2; Substring(16) skips rows 0 and 1, eight
				// characters each.
				Assert.Equal("- r s b/- S S -/- S S -/", Dump(g).Substring(16));
				// The cursor cell 3,1 keeps Normal while the other selected cells show Highlight.
				Assert.Equal("Highlight", g.GetCellRange(4, 2).StyleDisplay.Name);
				Assert.Equal("Normal", g.GetCellRange(3, 1).StyleDisplay.Name);
				Assert.Equal("Fixed", g.GetCellRange(0, 1).StyleDisplay.Name);
			}
		}

		[Fact]
		public void StyleNewIsSharedByTheRange()
		{
			using (TestGrid g = Make())
			{
				CellRange rg = g.GetCellRange(1, 1, 2, 2);
				// StyleNew makes one style shared by all four cells; cells outside the range keep
				// a null Style.
				rg.StyleNew.BackColor = Color.Red;
				Assert.Equal(Color.Red, g.GetCellRange(2, 2).StyleDisplay.BackColor);
				Assert.Null(g.GetCellRange(3, 2).Style);
				CellRange other = g.GetCellRange(3, 3);
				other.Style = g.GetCellRange(1, 1).Style;
				// The range reuses that same style, so blue set later shows in cell 3,3 too; a
				// null Style then falls back to Normal.
				rg.StyleNew.ForeColor = Color.Blue;
				Assert.Equal(Color.Blue, other.Style.ForeColor);
				other.Style = null;
				Assert.Equal("Normal", other.StyleDisplay.Name);
			}
		}

		[Fact]
		public void ClearRemovesOnlyTheFlaggedParts()
		{
			using (TestGrid g = Make())
			{
				ClearFlags[] flags = { ClearFlags.UserData, ClearFlags.Content, ClearFlags.Style, ClearFlags.All };
				string[] left = { "d-CIS", "-uNoS", "duCI-", "--No-" };
				for (int i = 0; i < flags.Length; i++)
				{
					CellRange rg = g.GetCellRange(1, 1, 2, 2);
					rg.Data = "d";
					rg.UserData = "u";
					rg.Checkbox = CheckEnum.Checked;
					rg.Image = new Bitmap(1, 1);
					rg.StyleNew.BackColor = Color.Red;
					rg.Clear(flags[i]);
					CellRange c = g.GetCellRange(2, 2);
					string s = (c.Data != null ? c.Data : "-") + "" + (c.UserData != null ? c.UserData : "-")
						+ c.Checkbox.ToString().Substring(0, 1) + (c.Image != null ? "I" : "o") + (c.Style != null ? "S" : "-");
					Assert.Equal(left[i], s);
				}
			}
		}

		[Fact]
		public void InvalidRangeThrows()
		{
			using (TestGrid g = Make())
			{
				// An out-of-range column, a negative row and a default range.
				CellRange[] bad = { g.GetCellRange(1, 1, 1, 99), g.GetCellRange(-1, 1), default(CellRange) };
				foreach (CellRange rg in bad)
				{
					CellRange r = rg;
					Action[] ops = {
						delegate { object o = r.Data; }, delegate { r.Data = 1; }, delegate { string s = r.DataDisplay; },
						delegate { string s = r.Clip; }, delegate { r.Clip = "x"; }, delegate { r.Clear(ClearFlags.All); },
						delegate { CellStyle s = r.StyleNew; }, delegate { CellStyle s = r.StyleDisplay; },
						delegate { r.Checkbox = CheckEnum.Checked; }, delegate { r.Image = null; }, delegate { r.UserData = 1; } };
					foreach (Action op in ops)
						Assert.Equal("Invalid CellRange for this operation", Assert.Throws<Exception>(op).Message);
				}
				// The failed writes left the cell unchanged.
				Assert.Null(g.GetData(1, 1));
			}
		}

		[Fact]
		public void CellsFollowTheirRowsAndColumns()
		{
			using (TestGrid g = Make())
			{
				for (int r = 0; r < 5; r++)
					for (int c = 0; c < 4; c++)
						g.SetData(r, c, r + "" + c);
				// Trace from the "rc" values: rows become 0, new, 1, 2, 3, 4; moving row 1 to 4
				// gives 0, new, 2, 3, 1, 4; removing 3 leaves 0, new, 2, 1, 4; columns likewise
				// end as 2, 0, new, 1.
				g.Rows.Insert(2);
				g.Rows.Move(1, 4);
				g.Rows.Remove(3);
				g.Cols.Insert(1);
				g.Cols.Move(3, 0);
				g.Cols.Remove(4);
				Assert.Equal("02 00 - 01/- - - -/22 20 - 21/12 10 - 11/42 40 - 41/", Dump(g));
				// Shrinking drops cells for good; growing back adds empty ones.
				g.Rows.Count = 3;
				g.Rows.Count = 4;
				g.Cols.Count = 1;
				g.Cols.Count = 2;
				Assert.Equal("02 -/- -/22 -/- -/", Dump(g));

				// Out-of-range moves throw and leave the layout untouched.
				Assert.Throws<ArgumentOutOfRangeException>(() => g.Rows.Move(0, 9));
				Assert.Throws<ArgumentOutOfRangeException>(() => g.Cols.Move(0, 9));
				Assert.Equal("02 -/- -/22 -/- -/", Dump(g));
			}
		}

		[Fact]
		public void CellStyleInheritsWhatItLeavesUnset()
		{
			using (TestGrid g = Make())
			{
				Font f = new Font(FontFamily.GenericSansSerif, 14);
				CellRange rg = g.GetCellRange(2, 2);
				CellStyle cs = rg.StyleNew;
				cs.Font = f;
				cs.ForeColor = Color.Green;
				g.Styles.Normal.ForeColor = Color.Blue;
				g.Styles.Normal.BackColor = Color.Yellow;
				g.Styles.Normal.Font = new Font(FontFamily.GenericMonospace, 9);
				CellStyle shown = rg.StyleDisplay;
				// Properties the cell style sets win, down to the same Font instance, while its
				// unset BackColor comes from Normal; other cells take Normal's blue.
				Assert.Same(f, shown.Font);
				Assert.Equal(Color.Green, shown.ForeColor);
				Assert.Equal(Color.Yellow, shown.BackColor);
				Assert.Equal(Color.Blue, g.GetCellRange(3, 2).StyleDisplay.ForeColor);
				// The fixed row takes Normal's 9-point font but keeps its own back colour.
				Assert.Equal(9, g.GetCellRange(0, 2).StyleDisplay.Font.Size);
				Assert.NotEqual(Color.Yellow, g.Styles.Fixed.BackColor);
			}
		}
	}
}

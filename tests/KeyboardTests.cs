/*
 * Tests keyboard handling: cursor moves and shift-extended selection, Tab and Enter under the
 * key-action settings, auto search through column 1, and when typing, F2, F4 or space may open an
 * editor. Small helpers check the cursor as a "row,col" string, send Enter as both a key-down and
 * a '\r' key-press, and read IsInputKey and the search buffer through reflection or internal
 * access.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.C1FlexGrid.Tests
{
	public class KeyboardTests
	{
		static void At(TestGrid g, int row, int col)
		{
			Assert.Equal(row + "," + col, g.Row + "," + g.Col);
		}

		static void Press(TestGrid g, Keys key, int row, int col)
		{
			g.Key(key);
			At(g, row, col);
		}

		static void Enter(TestGrid g, int row, int col)
		{
			g.Key(Keys.Enter);
			g.Char('\r');
			At(g, row, col);
		}

		static string Sel(TestGrid g)
		{
			CellRange s = g.Selection;
			return s.r1 + "," + s.c1 + "," + s.r2 + "," + s.c2;
		}

		/// <summary>
		/// IsInputKey returning true means the grid takes the key itself instead of leaving it to
		/// the form for dialog navigation.
		/// </summary>
		static bool Input(TestGrid g, Keys key)
		{
			MethodInfo mi = typeof(Control).GetMethod("IsInputKey", BindingFlags.Instance | BindingFlags.NonPublic);
			return (bool)mi.Invoke(g, new object[] { key });
		}

		static string Buf(TestGrid g)
		{
			return g._kbdHandler._searchBuffer;
		}

		// rows 1..6 of column 1 hold words
		static TestGrid Words()
		{
			TestGrid g = new TestGrid(7, 3);
			string[] d = { "apple", "bob", "bxy", "Beta", "cat", "berry" };
			for (int i = 0; i < d.Length; i++)
				g.SetData(i + 1, 1, d[i]);
			return g;
		}

		[Fact]
		public void ArrowsHomeEndPagesMoveAndShiftExtends()
		{
			using (TestGrid g = new TestGrid(30, 6))
			{
				// The cursor never reaches row or column 0 here, so Up and Left from 1,1 stay put.
				Press(g, Keys.Up, 1, 1);
				Press(g, Keys.Left, 1, 1);
				Press(g, Keys.Down, 2, 1);
				Press(g, Keys.Right, 2, 2);
				Press(g, Keys.Down | Keys.Control, 29, 2);
				Press(g, Keys.Down, 29, 2);
				Press(g, Keys.Right | Keys.Control, 29, 5);
				Press(g, Keys.Right, 29, 5);
				Press(g, Keys.Up | Keys.Control, 1, 5);
				Press(g, Keys.Left | Keys.Control, 1, 1);
				Press(g, Keys.End, 1, 5);
				Press(g, Keys.Home, 1, 1);
				// Ctrl+End goes to the last row but keeps column 1.
				Press(g, Keys.End | Keys.Control, 29, 1);
				Press(g, Keys.Home | Keys.Control, 1, 1);
				int bottom = g.BottomRow;
				Press(g, Keys.PageDown, bottom, 1);
				Press(g, Keys.PageUp, 1, 1);
				// Shift+arrows extend the selection to 1,1 through 2,2 while the cursor stays at
				// 1,1; a plain Down then collapses it.
				g.Key(Keys.Down | Keys.Shift);
				Press(g, Keys.Right | Keys.Shift, 1, 1);
				Assert.Equal("1,1,2,2", Sel(g));
				Press(g, Keys.Down, 2, 1);
				Assert.Equal("2,1,2,1", Sel(g));
			}
		}

		[Fact]
		public void TabAndEnterFollowKeyActionsAndWrap()
		{
			using (TestGrid g = new TestGrid(5, 4))
			{
				Assert.False(Input(g, Keys.Tab));
				g.KeyActionTab = KeyActionEnum.MoveAcross;
				Assert.True(Input(g, Keys.Tab));
				g.Select(1, 3, true);
				// From the last column, Tab wraps to the first column of the next row and
				// Shift+Tab wraps back.
				Press(g, Keys.Tab, 2, 1);
				Press(g, Keys.Tab | Keys.Shift, 1, 3);
				g.KeyActionTab = KeyActionEnum.MoveDown;
				Press(g, Keys.Tab, 2, 3);
				Press(g, Keys.Tab | Keys.Shift, 1, 3);
				g.AllowEditing = false;
				Enter(g, 2, 3);
				g.KeyActionEnter = KeyActionEnum.MoveAcross;
				Enter(g, 3, 1);
				// With None, Enter is not an input key and does not move the cursor.
				g.KeyActionEnter = KeyActionEnum.None;
				Assert.False(Input(g, Keys.Enter));
				Enter(g, 3, 1);
				g.Select(4, 3, true);
				// Moving right from the last cell of the last row leaves the cursor where it is.
				g.MoveSelection(MoveCursorEnum.MoveRight, false);
				At(g, 4, 3);
			}
		}

		[Fact]
		public void AutoSearchSelectsMatchingRows()
		{
			using (TestGrid g = Words())
			{
				g.AutoSearch = AutoSearchEnum.FromCursor;
				// Matching ignores case: "b" finds "bob" at row 2 and "bE" finds "Beta" at row 4;
				// during the search, Down steps to the next match, "berry" at 6, then wraps back
				// to 4.
				g.Char('b');
				At(g, 2, 1);
				g.Char('E');
				At(g, 4, 1);
				Press(g, Keys.Down, 6, 1);
				Press(g, Keys.Down, 4, 1);
				// Character 27, Escape, empties the buffer.
				g.Char((char)27);
				Assert.Equal("", Buf(g));
				g.AutoSearch = AutoSearchEnum.FromTop;
				g.Char('b');
				At(g, 2, 1);
				g.Char('x');
				At(g, 3, 1);
				g.Char('\b');
				At(g, 2, 1);
				Assert.Equal("b", Buf(g));
				// "bz" matches nothing: the cursor stays, no editor opens and the buffer is
				// emptied.
				g.Char('z');
				At(g, 2, 1);
				Assert.Null(g.Editor);
				Assert.Equal("", Buf(g));
				g.AutoSearchDelay = 0.05;
				g.Char('c');
				At(g, 5, 1);
				// Polls with DoEvents for up to three seconds for the buffer to empty after the
				// 0.05-second delay.
				DateTime end = DateTime.Now.AddSeconds(3);
				while (Buf(g) != "" && DateTime.Now < end)
					Application.DoEvents();
				Assert.Equal("", Buf(g));
			}
		}

		[Fact]
		public void BackspaceEndingTheSearchKeepsTheCursor()
		{
			using (TestGrid g = Words())
			{
				g.AutoSearch = AutoSearchEnum.FromTop;
				g.Char('c');
				// A backspace that empties the buffer leaves the cursor on "cat" at row 5, and one
				// on an empty buffer does not move it either.
				g.Char('\b');
				At(g, 5, 1);
				g.Char('\b');
				At(g, 5, 1);
			}
		}

		[Fact]
		public void TypingEditsOnlyWhereAllowed()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				g.AllowEditing = false;
				g.Char('a');
				Assert.Null(g.Editor);
				g.AllowEditing = true;
				g.Cols[1].AllowEditing = false;
				g.Char('a');
				Assert.Null(g.Editor);
				g.Key(Keys.Right);
				g.Char('a');
				Assert.StartsWith("a", g.Editor.Text);
			}
		}

		[Fact]
		public void F2F4SpaceAndKeysWithoutCursor()
		{
			using (TestGrid g = Words())
			{
				g.Key(Keys.F4);
				Assert.Null(g.Editor);
				g.Key(Keys.F2);
				Assert.Equal("apple", g.Editor.Text);
				g.FinishEditing(true);
				g.Cols[2].ComboList = "a|b";
				g.Key(Keys.Right);
				g.Key(Keys.F4);
				Assert.NotNull(g.Editor);
				g.FinishEditing(true);
				// a space that matches nothing still starts editing
				g.AutoSearch = AutoSearchEnum.FromCursor;
				g.Key(Keys.Left);
				g.Char(' ');
				Assert.Equal("apple", g.Editor.Text);
				g.FinishEditing(true);
				// With no cursor row, Down does not move it and typing neither searches nor edits.
				g.Row = -1;
				g.Key(Keys.Down);
				g.Char('b');
				Assert.Equal(-1, g.Row);
				Assert.Null(g.Editor);
			}
		}
	}
}

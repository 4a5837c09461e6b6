/*
 * xUnit tests that drive the grid's cell editors through TestGrid's opened input methods, then
 * check the open editor, the stored cell values and the order in which edit events fire. Each test
 * builds a fresh 5x4 grid with the cursor on one cell, types keys or clicks at computed points,
 * and reads the result back through GetData. Together they cover text commit and cancel,
 * validation vetoes, edit masks, fixed and editable combo lists, data maps and enum lists,
 * checkboxes, Yes/No toggles, cell buttons, and the editor type the grid picks for a cell.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.C1FlexGrid.Tests
{
	public class EditingTests
	{
		/// <summary>
		/// Focuses the grid and pumps pending messages before placing the cursor, so later key
		/// events reach a focused grid whose cursor sits at row, col.
		/// </summary>
		static TestGrid Grid(int row, int col)
		{
			TestGrid g = new TestGrid(5, 4);
			g.Focus();
			Application.DoEvents();
			g.Select(row, col, true);
			return g;
		}

		[Fact]
		public void TypingEditsEnterCommitsEscapeCancels()
		{
			using (TestGrid g = Grid(1, 1))
			{
				// Each handler appends one letter, so the final string records which events fired
				// and in what order.
				string log = "";
				g.StartEdit += delegate { log += "S"; };
				g.SetupEditor += delegate { log += "U"; };
				g.ChangeEdit += delegate { log += "C"; };
				g.KeyPressEdit += delegate { log += "P"; };
				g.KeyDownEdit += delegate { log += "D"; };
				g.KeyUpEdit += delegate { log += "K"; };
				g.ValidateEdit += delegate { log += "V"; };
				g.AfterEdit += delegate { log += "A"; };
				// MoveAcross makes the committing Enter also move the cursor one column right,
				// which the later check that Col is 2 relies on.
				g.KeyActionEnter = KeyActionEnum.MoveAcross;
				g.Char('x');
				Assert.Equal("x", g.Editor.Text);
				g.Editor.Text = "hello";
				TestGrid.Invoke(g.Editor, "OnKeyUp", new KeyEventArgs(Keys.O));
				g.EditorKey(Keys.Enter);
				Assert.Null(g.Editor);
				Assert.Equal("hello", g.GetData(1, 1));
				Assert.Equal(2, g.Col);
				// Trace: typing 'x' gives S, U, P and C; assigning "hello" gives a second C; the
				// reflected OnKeyUp gives K; and Enter gives D, then V before A.
				Assert.Equal("SUPCCKDVA", log);

				g.Col = 1;
				// F2 opens the editor on the current value instead of on a typed character.
				g.Key(Keys.F2);
				Assert.Equal("hello", g.Editor.Text);
				g.Editor.Text = "zzz";
				// Escape discards "zzz" and closes the editor, so the cell keeps "hello".
				g.EditorKey(Keys.Escape);
				Assert.Null(g.Editor);
				Assert.Equal("hello", g.GetData(1, 1));
			}
		}

		[Fact]
		public void RefusedEditsStayOpenOrNeverStart()
		{
			using (TestGrid g = Grid(1, 1))
			{
				// The handlers read these flags when the events fire, so changing them later
				// switches the behaviour without subscribing again.
				bool veto = true, cancel = false;
				g.ValidateEdit += delegate(object s, ValidateEditEventArgs e) { e.Cancel = veto; };
				g.StartEdit += delegate(object s, RowColEventArgs e) { e.Cancel = cancel; };
				g.Char('x');
				// With the veto set, Enter leaves the editor open and writes nothing; Escape then
				// closes it so the next step starts with no editor.
				g.EditorKey(Keys.Enter);
				Assert.NotNull(g.Editor);
				Assert.Null(g.GetData(1, 1));
				g.EditorKey(Keys.Escape);

				// the int column refuses text that is no number
				veto = false;
				g.Cols[2].DataType = typeof(int);
				g.SetData(1, 2, 5);
				g.Col = 2;
				g.Char('a');
				g.Editor.Text = "abc";
				// "abc" cannot become an int, so the cell keeps 5.
				g.EditorKey(Keys.Enter);
				Assert.Equal(5, g.GetData(1, 2));
				g.Select(1, 2, true);
				g.Char('7');
				g.EditorKey(Keys.Enter);
				// The typed text is stored converted to the column type, as int 7 rather than the
				// string "7".
				Assert.Equal(7, g.GetData(1, 2));

				// A cancelled StartEdit stops typing from opening any editor.
				cancel = true;
				g.Char('y');
				Assert.Null(g.Editor);
			}
		}

		[Fact]
		public void EditMaskShapesAndGuardsTheText()
		{
			using (TestGrid g = Grid(1, 1))
			{
				g.Cols[1].EditMask = "(999) 000-0000";
				// '5' fills the first slot, 'x' is refused by the digit slot, and '1' fills the
				// second, giving "(51_) ___-____".
				g.Char('5');
				g.EditorChar('x');
				g.EditorChar('1');
				Assert.Equal("(51_) ___-____", g.Editor.Text);
				// The required 0 slots are still blank, so Enter keeps the editor open and stores
				// nothing.
				g.EditorKey(Keys.Enter);
				Assert.NotNull(g.Editor);
				Assert.Null(g.GetData(1, 1));
				g.Editor.Text = "(555) 123-4567";
				g.EditorKey(Keys.Enter);
				Assert.Equal("(555) 123-4567", g.GetData(1, 1));

				// a mask without an edit slot ignores the typed key
				g.Cols[2].EditMask = "--";
				g.Select(1, 2, true);
				g.Char('5');
				Assert.Equal("--", g.Editor.Text);
			}
		}

		[Fact]
		public void ListAndEditableComboCommitOnEnter()
		{
			using (TestGrid g = Grid(1, 1))
			{
				int closeUps = 0;
				g.ComboCloseUp += delegate { closeUps++; };
				// A plain list gives a DropDownList combo, while a list starting with '|' accepts
				// free text, as the stored "z" shows.
				g.Cols[1].ComboList = "a|b|c";
				g.Cols[2].ComboList = "|a|b";
				g.Char('b');
				Assert.Equal(ComboBoxStyle.DropDownList, ((ComboBox)g.Editor).DropDownStyle);
				g.EditorKey(Keys.Enter);
				Assert.Equal("b", g.GetData(1, 1));
				// Committing the list with Enter raises ComboCloseUp exactly once.
				Assert.Equal(1, closeUps);
				g.Select(1, 2, true);
				g.Char('z');
				g.EditorKey(Keys.Enter);
				Assert.Equal("z", g.GetData(1, 2));
			}
		}

		[Fact]
		public void DataMapStoresKeyAndEnumListsNames()
		{
			using (TestGrid g = Grid(1, 1))
			{
				int closeUps = 0;
				g.ComboCloseUp += delegate { closeUps++; };
				// The map pairs stored keys with shown items, so picking the item "Tuesday" stores
				// its key 2.
				Hashtable map = new Hashtable();
				map[1] = "one";
				map[2] = DayOfWeek.Tuesday;
				g.Cols[1].DataMap = map;
				g.Cols[2].DataType = typeof(DayOfWeek);
				g.Key(Keys.F4);
				ComboBox cb = (ComboBox)g.Editor;
				// The test raises OnDropDown and OnDropDownClosed directly; closing the list
				// commits the choice and closes the editor.
				TestGrid.Invoke(cb, "OnDropDown", EventArgs.Empty);
				cb.SelectedIndex = cb.Items.IndexOf("Tuesday");
				TestGrid.Invoke(cb, "OnDropDownClosed", EventArgs.Empty);
				Assert.Null(g.Editor);
				Assert.Equal(1, closeUps);
				Assert.Equal(2, g.GetData(1, 1));

				g.Col = 2;
				// Alt+Down also opens the list; an enum column lists Enum.GetNames in order, so
				// index 5 is Friday and the cell stores the enum value itself.
				g.Key(Keys.Alt | Keys.Down);
				cb = (ComboBox)g.Editor;
				Assert.Equal(Enum.GetNames(typeof(DayOfWeek)), new ArrayList(cb.Items).ToArray());
				cb.SelectedIndex = 5;
				g.EditorKey(Keys.Enter);
				Assert.Equal(DayOfWeek.Friday, g.GetData(1, 2));
			}
		}

		[Fact]
		public void TypingSearchesTheList()
		{
			using (TestGrid g = Grid(1, 1))
			{
				g.Cols[1].ComboList = "apple|banana|cherry";
				// the list search text is shared by all combos for half a second
				System.Threading.Thread.Sleep(600);
				// Typing 'b' picks the first item that starts with it, "banana".
				g.Char('b');
				Assert.Equal("banana", g.Editor.Text);
				g.EditorKey(Keys.Enter);
				Assert.Equal("banana", g.GetData(1, 1));
			}
		}

		[Fact]
		public void DoubleClickStepsToNextItem()
		{
			using (TestGrid g = Grid(1, 1))
			{
				g.Cols[1].ComboList = "a|b|c";
				// "c" is the last item, so the double-click wraps to the first, "a", and leaves no
				// editor open.
				g.SetData(2, 1, "c");
				Rectangle rc = g.GetCellRectDisplay(2, 1);
				g.Mouse(rc.X + 5, rc.Y + 5, 2);
				Assert.Null(g.Editor);
				Assert.Equal("a", g.GetData(2, 1));
			}
		}

		[Fact]
		public void CheckboxTogglesBySpaceOrGlyphClick()
		{
			using (TestGrid g = Grid(1, 1))
			{
				bool veto = false;
				g.ValidateEdit += delegate(object s, ValidateEditEventArgs e) { e.Cancel = veto; };
				g.Cols[1].DataType = typeof(bool);
				// A bool column edits by checkbox; space toggles the empty cell to true.
				g.Char(' ');
				Assert.Equal(true, g.GetData(1, 1));
				Rectangle rc = g.GetCellRectDisplay(1, 1);
				int y = rc.Y + rc.Height / 2;
				// A click near the right edge, away from the glyph, leaves the value alone.
				g.Mouse(rc.Right - 5, y, 1);
				Assert.Equal(true, g.GetData(1, 1));
				// Six pixels into the content rectangle lands on the glyph, so this click unchecks
				// the cell.
				int x = g.GetCellStyleDisplay(1, 1).GetContentRectangle(rc).X + 6;
				g.Mouse(x, y, 1);
				Assert.Equal(CheckEnum.Unchecked, g.GetCellCheck(1, 1));
				// With the veto on, neither space nor a glyph click changes the stored false.
				veto = true;
				g.Char(' ');
				g.Mouse(x, y, 1);
				Assert.Equal(false, g.GetData(1, 1));
			}
		}

		[Fact]
		public void ToggleTextFlipsOnSpace()
		{
			using (TestGrid g = Grid(1, 1))
			{
				g.Cols[1].DataType = typeof(bool);
				// With a "Yes;No" format the bool cell flips on space without opening an editor:
				// empty to true, then true to false.
				g.Cols[1].Format = "Yes;No";
				g.Char(' ');
				Assert.Null(g.Editor);
				Assert.Equal(true, g.GetData(1, 1));
				g.Char(' ');
				Assert.Equal(false, g.GetData(1, 1));
			}
		}

		[Fact]
		public void CellButtonsClickAndPopEditLeavesRoom()
		{
			using (TestGrid g = Grid(1, 1))
			{
				int clicks = 0;
				g.CellButtonClick += delegate { clicks++; };
				// "..." gives a button only, while "|..." gives a text editor with a button.
				g.Cols[1].ComboList = "...";
				g.Cols[2].ComboList = "|...";
				// The button is expected to take at least one scroll-bar width at the right of the
				// cell, which the editor bounds must leave free.
				int w = SystemInformation.VerticalScrollBarWidth;
				Rectangle rc = g.GetCellRectDisplay(2, 1);
				// A click near the left edge misses the button; one near the right edge clicks it,
				// and space clicks it too, for two in all.
				g.Mouse(rc.X + 3, rc.Y + 5, 1);
				Assert.Equal(0, clicks);
				g.Mouse(rc.Right - 3, rc.Y + 5, 1);
				g.Char(' ');
				Assert.Equal(2, clicks);
				Assert.Null(g.Editor);

				g.Col = 2;
				g.Char('q');
				rc = g.GetCellRectDisplay(2, 2);
				Assert.True(g.Editor.Bounds.Right <= rc.Right - w);
				g.EditorKey(Keys.Enter);
				Assert.Equal("q", g.GetData(2, 2));
				// The button of the text-plus-button column clicks as well, making three.
				g.Mouse(rc.Right - 3, rc.Y + 5, 1);
				Assert.Equal(3, clicks);
			}
		}

		[Fact]
		public void EditorTypeFollowsTheCell()
		{
			using (TestGrid g = Grid(1, 1))
			{
				g.Cols[1].ComboList = "...";
				g.Cols[1].DataType = typeof(bool);
				g.Cols[2].ComboList = "|...";
				g.Cols[2].DataMap = new Hashtable();
				g.Cols[3].DataType = typeof(bool);
				g.Cols[3].Format = "Yes;No";
				GridEditHandler h = g.EditHandler;
				// In data rows a bool type wins over "...", but fixed row 0 still gets a TextBox.
				Assert.Equal(EditorTypeEnum.Checkbox, h.GetEditorType(1, 1));
				Assert.Equal(EditorTypeEnum.TextBox, h.GetEditorType(0, 1));
				// With both a "|..." list and a map, PopEdit wins; without the list the map gives
				// a DropDown, as an enum type does, while int falls back to TextBox.
				Assert.Equal(EditorTypeEnum.PopEdit, h.GetEditorType(1, 2));
				Assert.Equal(EditorTypeEnum.ToggleText, h.GetEditorType(1, 3));
				g.Cols[2].ComboList = null;
				g.Cols[3].DataType = typeof(DayOfWeek);
				Assert.Equal(EditorTypeEnum.DropDown, h.GetEditorType(1, 2));
				Assert.Equal(EditorTypeEnum.DropDown, h.GetEditorType(1, 3));
				g.Cols[3].DataType = typeof(int);
				Assert.Equal(EditorTypeEnum.TextBox, h.GetEditorType(1, 3));
			}
		}
	}
}

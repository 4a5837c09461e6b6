/*
 * Binds a grid to a DataTable, a DataSet with a member, a DataView, a BindingList and a plain
 * List, and checks that columns and rows mirror the source and that source changes show at once.
 * It also checks that the grid cursor and the currency manager's position follow each other, and
 * which grid row operations reach the list. Failing bindings and failing getters must go through
 * the Error event. Each test builds a TestGrid and reaches the currency manager through the form's
 * BindingContext. Grid row r shows record r - 1 because row 0 is the fixed header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.C1FlexGrid.Tests
{
	public class BindingTests
	{
		/// <summary>
		/// Each property covers one binding case: a DisplayName caption, the computed read-only
		/// Twice, a byte array and a list that are hidden, an Image that is shown but not editable,
		/// and Bad, whose getter throws once Age is negative.
		/// </summary>
		public class Rec
		{
			/// <summary>
			/// The insert test reads this "new" name back to find the inserted record.
			/// </summary>
			public Rec() { Name = "new"; }
			public Rec(string n, int a) { Name = n; Age = a; }
			[DisplayName("Full name")] public string Name { get; set; }
			public int Age { get; set; }
			public int Twice { get { return Age * 2; } }
			public byte[] Bytes { get; set; }
			public List<int> Items { get; set; }
			public Image Pic { get; set; }
			public int Bad { get { if (Age < 0) throw new InvalidOperationException(); return 0; } }
		}

		/// <summary>
		/// Record i holds Name "n" + i and Age i, so Age doubles as the record index.
		/// </summary>
		static DataTable Table(int n)
		{
			DataTable t = new DataTable("T");
			t.Columns.Add("Name", typeof(string));
			t.Columns.Add("Age", typeof(int));
			for (int i = 0; i < n; i++) t.Rows.Add("n" + i, i);
			return t;
		}

		static BindingList<Rec> List(int n)
		{
			BindingList<Rec> bl = new BindingList<Rec>();
			for (int i = 0; i < n; i++) bl.Add(new Rec("r" + i, i));
			return bl;
		}

		/// <summary>
		/// Returns the currency manager that the form's binding context holds for src; the tests
		/// compare its Position and Current with the grid cursor.
		/// </summary>
		static CurrencyManager Cm(TestGrid g, object src)
		{
			return (CurrencyManager)g.Form.BindingContext[src];
		}

		[Fact]
		public void BindsTableSetAndList()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				g.DataSource = List(2);
				Assert.Equal(3, g.Rows.Count);
				// Eight columns: the fixed column plus Rec's seven public properties. Three rows:
				// the header plus two records.
				Assert.Equal(8, g.Cols.Count);
				Assert.Equal("Full name", g.Cols[1].Caption);
				Assert.Equal("r1", g.GetData(2, 1));
				Assert.True(g.Cols["Age"].AllowEditing);
				Assert.False(g.Cols["Twice"].AllowEditing);
				Assert.False(g.Cols["Bytes"].Visible);
				Assert.False(g.Cols["Items"].Visible);
				Assert.True(g.Cols["Pic"].Visible);
				Assert.False(g.Cols["Pic"].AllowEditing);

				g.DataSource = Table(2);
				Assert.Equal(3, g.Rows.Count);

				DataSet ds = new DataSet();
				ds.Tables.Add(Table(4));
				g.SetDataBinding(ds, "T");
				// Five rows are the header plus 4 records, and three columns are the fixed column
				// plus Name and Age. Cell (4, 2) is the Age of record 3, so it holds 3.
				Assert.Equal(5, g.Rows.Count);
				Assert.Equal(3, g.Cols.Count);
				Assert.Equal("Age", g.Cols[2].Caption);
				Assert.Equal(3, g.GetData(4, 2));

				int errors = 0;
				g.Error += delegate(object s, GridErrorEventArgs e) { errors++; };
				// An unknown member raises Error exactly once and leaves the previous binding and
				// rows in place.
				g.DataMember = "Nope";
				Assert.Equal(1, errors);
				Assert.Equal("T", g.DataMember);
				Assert.Same(ds, g.DataSource);
				Assert.Equal(5, g.Rows.Count);
			}
		}

		[Fact]
		public void ListChangesShowAtOnce()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				DataTable t = Table(3);
				g.DataSource = t;
				t.Rows.Add("x", 9);
				// Three records plus the added one, plus the header.
				Assert.Equal(5, g.Rows.Count);
				Assert.Equal("x", g.GetData(4, 1));
				// That row was only added and never accepted, so Delete removes it from Rows.
				// Rows[0] is then the n1 record, which the next lines rename.
				t.Rows[0].Delete();
				Assert.Equal(4, g.Rows.Count);
				Assert.Equal("n1", g.GetData(1, 1));
				t.Rows[0]["Name"] = "c";
				Assert.Equal("c", g.GetData(1, 1));
				t.Columns.Add("Extra");
				Assert.Equal("Extra", g.Cols[3].Name);
				t.Columns.Remove("Age");
				Assert.Equal(3, g.Cols.Count);
				Assert.Null(g.Cols["Age"]);
				t.Clear();
				Assert.Equal(1, g.Rows.Count);
				t.Dispose();
				// Disposing the bound table unbinds the grid.
				Assert.Null(g.DataSource);
				Assert.False(g._grid.IsDataBound());
			}
		}

		[Fact]
		public void PositionFollowsBothWays()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				TextBox other = new TextBox();
				g.Form.Controls.Add(other);
				DataTable t = Table(5);
				g.DataSource = t;
				CurrencyManager cm = Cm(g, t);
				// Position 3 is record 3, which sits on grid row 4.
				cm.Position = 3;
				Assert.Equal(4, g.Row);

				// Writing a cell opens an edit on the current record. Moving the cursor commits it
				// and moves the position.
				g.SetData(4, 1, "e");
				DataRowView drv = (DataRowView)cm.Current;
				Assert.True(drv.IsEdit);
				g.Row = 1;
				Assert.Equal(0, cm.Position);
				Assert.False(drv.IsEdit);
				Assert.Equal("e", t.Rows[3]["Name"]);
				g.Select(2, 1, true);
				Assert.Equal(1, cm.Position);

				// Focus is lost to the other text box; DoEvents lets the focus messages run before
				// the commit is checked.
				g.Focus();
				g.SetData(2, 1, "f");
				drv = (DataRowView)cm.Current;
				Assert.True(drv.IsEdit);
				other.Focus();
				Application.DoEvents();
				Assert.False(drv.IsEdit);
				Assert.Equal("f", t.Rows[1]["Name"]);

				// the record edit opens before the value is written, so cancelling restores it
				g.SetData(4, 1, "x");
				((IEditableObject)t.DefaultView[3]).CancelEdit();
				Assert.Equal("e", t.Rows[3]["Name"]);
			}
		}

		[Fact]
		public void GridRowsChangeTheList()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				BindingList<Rec> bl = List(3);
				g.DataSource = bl;
				// The BindingList takes the new record at index 0, matching grid row 1. It is
				// built with Rec's default constructor.
				g.Rows.Insert(1);
				Assert.Equal(4, bl.Count);
				Assert.Equal("new", bl[0].Name);
				Assert.Equal("new", g.GetData(1, 1));
				g.Rows.Remove(1);
				Assert.Equal("r0", bl[0].Name);
				// Moving grid row 1 to row 3 moves record r0 to index 2.
				g.Rows.Move(1, 3);
				Assert.Equal("r1r2r0", bl[0].Name + bl[1].Name + bl[2].Name);
				Assert.Equal("r0", g.GetData(3, 1));
				// Setting the row count is refused while bound, and the list keeps its 3 records.
				Exception x = Assert.ThrowsAny<Exception>(delegate { g.Rows.Count = 2; });
				Assert.Equal("Invalid action when bound.", x.Message);
				Assert.Equal(3, bl.Count);
			}
		}

		[Fact]
		public void TableRowsInsertButDoNotMove()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				DataTable t = Table(3);
				g.DataSource = t;
				// A DataTable source appends the new record at the end instead of at row 1, and
				// the cursor lands on it at row 4.
				g.Rows.Insert(1);
				Assert.Equal(5, g.Rows.Count);
				Assert.Equal("n0", g.GetData(1, 1));
				Assert.Equal(4, g.Row);
				// The new record stays pending in the view until EndCurrentEdit commits it; only
				// then does the table hold 4 rows.
				Cm(g, t).EndCurrentEdit();
				Assert.Equal(4, t.Rows.Count);

				Exception x = Assert.ThrowsAny<Exception>(delegate { g.Rows.Move(1, 3); });
				Assert.Equal("Invalid action when bound.", x.Message);

				// a row header drag is refused through the Error event
				GridErrorEventArgs seen = null;
				g.Error += delegate(object s, GridErrorEventArgs e) { seen = e; };
				string[] m = { "OnMouseDown", "OnMouseMove", "OnMouseUp" };
				for (int i = 0; i < 3; i++)
				{
					// Mouse down on the row 1 header cell, then move and up on row 3, which asks
					// for a row drag.
					Rectangle rc = g.GetCellRectDisplay(i == 0 ? 1 : 3, 0);
					TestGrid.Invoke(g, m[i], new MouseEventArgs(MouseButtons.Left, 1, rc.X + 5, rc.Y + 5, 0));
				}
				Assert.Equal(1, seen.Row);
				Assert.Equal("Invalid action when bound.", seen.Exception.Message);
				Assert.Equal("n0n1n2", "" + t.Rows[0][0] + t.Rows[1][0] + t.Rows[2][0]);
				Assert.Equal("n0n1n2", "" + g.GetData(1, 1) + g.GetData(2, 1) + g.GetData(3, 1));
			}
		}

		[Fact]
		public void SortSetsDataViewAndGlyph()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				DataView dv = Table(3).DefaultView;
				g.DataSource = dv;
				// Sorting descending on column 2 writes "Age DESC" into the view, so the top row
				// shows Age 2.
				g.Sort(SortFlags.Descending, 2);
				Assert.Equal("Age DESC", dv.Sort);
				Assert.Equal(2, g.GetData(1, 2));
				Assert.Equal(2, g._grid._mouseSortCol.Index);
				Assert.Equal(SortFlags.Descending, g._grid._mouseSortOrder);
				// Sorting done on the view itself also moves the grid's sort column and order; an
				// empty Sort clears the column.
				dv.Sort = "Name";
				Assert.Equal(1, g._grid._mouseSortCol.Index);
				Assert.Equal(SortFlags.Ascending, g._grid._mouseSortOrder);
				dv.Sort = "";
				Assert.Null(g._grid._mouseSortCol);

				g.Sort(SortFlags.Ascending, 1, 2);
				Assert.Equal("Name, Age", dv.Sort);
				g.Cols[1].Sort = SortFlags.Descending;
				// UseColSort takes each column's own Sort. With only column 1 set, the expression
				// becomes "Name DESC".
				g.Sort(SortFlags.UseColSort, 1, 2);
				Assert.Equal("Name DESC", dv.Sort);
			}
		}

		[Fact]
		public void FailingGetterRaisesError()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				BindingList<Rec> bl = List(2);
				// Record 1's Bad getter now throws, and that record shows on grid row 2.
				bl[1].Age = -1;
				g.DataSource = bl;
				int bad = g.Cols["Bad"].Index;
				GridErrorEventArgs seen = null;
				bool preset = false;
				g.Error += delegate(object s, GridErrorEventArgs e) { seen = e; preset = e.Handled; };
				// Handled arrives already true, so the error is swallowed and the cell reads as
				// null.
				Assert.Null(g.GetData(2, bad));
				Assert.True(preset);
				Assert.Equal(2, seen.Row);
				Assert.Equal(bad, seen.Col);

				// Handlers run in order, so this one clears Handled after the first has recorded
				// the event. The same exception then reaches the caller.
				g.Error += delegate(object s, GridErrorEventArgs e) { e.Handled = false; };
				Exception x = Assert.ThrowsAny<Exception>(delegate { g.GetData(2, bad); });
				Assert.Same(seen.Exception, x);
			}
		}

		[Fact]
		public void ScrollToRowScalesToTheList()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				DataTable t = Table(1000);
				g.DataSource = t;
				CurrencyManager cm = Cm(g, t);
				// Value 10 on a scale of 100 over 1000 records puts record 100 at the top, and the
				// position follows it.
				g.ScrollToRow(10, 100);
				Assert.Equal(100, g.Rows[g.TopRow].DataIndex);
				Assert.Equal(100, cm.Position);
				g.ScrollToRow(99, 100);
				Assert.Equal(g.Rows.Count - 1, g.BottomRow);
				Assert.Equal(g.Rows[g.TopRow].DataIndex, cm.Position);

				// fewer records than the scale, and the position past the end
				t = Table(50);
				g.DataSource = t;
				// With 50 records, both 99 and the out-of-range 100 scroll to the end.
				g.ScrollToRow(99, 100);
				Assert.Equal(g.Rows.Count - 1, g.BottomRow);
				g.ScrollToRow(0, 100);
				g.ScrollToRow(100, 100);
				Assert.Equal(g.Rows.Count - 1, g.BottomRow);
				Assert.Equal(g.Rows[g.TopRow].DataIndex, Cm(g, t).Position);
			}
		}

		[Fact]
		public void ListChangeBranches()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				DataTable t = Table(4);
				// Sorted by Age, the values 10, 1, 2 and -1 give n3 n1 n2 n0.
				g.DataSource = new DataView(t, "", "Age", DataViewRowState.CurrentRows);
				t.Rows[0]["Age"] = 10;
				t.Rows[3]["Age"] = -1;
				Assert.Equal("n3n1n2n0", "" + g.GetData(1, 1) + g.GetData(2, 1) + g.GetData(3, 1) + g.GetData(4, 1));
				t.Columns[0].ColumnName = "Nom";
				Assert.Equal("Nom", g.Cols[1].Name);
				Assert.Equal("n3", g.GetData(1, 1));
				t.Columns.Remove("Nom");
				Assert.Equal(2, g.Cols.Count);
				Assert.Equal("Age", g.Cols[1].Name);

				// a list without change events, refreshed through its currency manager
				List<Rec> l = new List<Rec>();
				// List<T> raises no change events; the grid sees the added record only after the
				// manager's Refresh.
				g.DataSource = l;
				l.Add(new Rec("a", 1));
				Cm(g, l).Refresh();
				Assert.Equal(2, g.Rows.Count);

				// added records keep the cursor on the current record
				t = Table(0);
				g.DataSource = t;
				t.Rows.Add("a", 1);
				Assert.Equal(1, g.Row);
				BindingList<Rec> bl = List(3);
				g.DataSource = bl;
				CurrencyManager cm = Cm(g, bl);
				cm.Position = 2;
				// The insert shifts r2 to index 3, and the grid cursor moves with it so it stays
				// on the current record.
				bl.Insert(0, new Rec("x", 9));
				Assert.Equal("r2", g.GetData(g.Row, 1));
				Assert.Same(cm.Current, bl[g.Row - 1]);
			}
		}

		[Fact]
		public void BadBindingRollsBack()
		{
			using (TestGrid g = new TestGrid(3, 3))
			{
				DataSet d1 = new DataSet();
				d1.Tables.Add(Table(3));
				DataSet d2 = new DataSet();
				d2.Tables.Add(Table(5));
				g.SetDataBinding(d1, "T");
				int errors = 0;
				g.Error += delegate(object s, GridErrorEventArgs e) { errors++; };
				// The failed binding raises Error once and keeps d1, shown as the header plus 3
				// records. Disposing d2 does not touch it.
				g.SetDataBinding(d2, "Nope");
				Assert.Equal(1, errors);
				Assert.Same(d1, g.DataSource);
				Assert.Equal("T", g.DataMember);
				Assert.Equal(4, g.Rows.Count);
				d2.Dispose();
				Assert.Same(d1, g.DataSource);

				// an unhandled error reaches the caller with the old binding kept
				g.Error += delegate(object s, GridErrorEventArgs e) { e.Handled = false; };
				Assert.ThrowsAny<Exception>(delegate { g.SetDataBinding(new DataSet(), "Nope"); });
				Assert.Same(d1, g.DataSource);
				Assert.Equal("T", g.DataMember);
				d1.Dispose();
				Assert.Null(g.DataSource);
			}
		}
	}
}

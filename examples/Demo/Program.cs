/*
 * Builds a window holding one grid bound to an in-memory table of six orders, then sets per-column
 * display and editing options: a number format, a format on the Shipped bool column, a combo list,
 * a map from stored ints to names, an edit mask, and a button column whose clicks write the
 * current time into the clicked cell.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;

namespace Demo
{
	/// <summary>
	/// A form with one grid bound to a small table: formats, check boxes, a combo list,
	/// a data map, an enum, an edit mask and a cell button.
	/// </summary>
	class DemoForm : Form
	{
		C1FlexGrid _flex;

		public DemoForm()
		{
			Text = "C1FlexGrid demo";
			Width = 900;
			Height = 300;

			_flex = new C1FlexGrid();
			_flex.Dock = DockStyle.Fill;
			Controls.Add(_flex);

			DataTable table = new DataTable("Orders");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Amount", typeof(int));
			table.Columns.Add("Paid", typeof(bool));
			table.Columns.Add("Shipped", typeof(bool));
			table.Columns.Add("Color", typeof(string));
			table.Columns.Add("Size", typeof(int));
			table.Columns.Add("Day", typeof(DayOfWeek));
			table.Columns.Add("Phone", typeof(string));
			table.Columns.Add("Stamp", typeof(string));
			// Stamp starts empty in every row and is filled only by the cell button; Phone is
			// empty for two rows.
			table.Rows.Add("Anna", 1200, true, false, "Red", 1, DayOfWeek.Monday, "(555) 123-4567", "");
			table.Rows.Add("Bert", 35000, false, true, "Green", 2, DayOfWeek.Tuesday, "(555) 234-5678", "");
			table.Rows.Add("Carla", 870, true, true, "Blue", 3, DayOfWeek.Friday, "", "");
			table.Rows.Add("Dieter", 45, false, false, "Red", 2, DayOfWeek.Sunday, "(555) 345-6789", "");
			table.Rows.Add("Eva", 123456, true, false, "Green", 1, DayOfWeek.Wednesday, "", "");
			table.Rows.Add("Frank", 9999, false, true, "Blue", 3, DayOfWeek.Saturday, "(555) 456-7890", "");

			_flex.DataSource = table;

			// The keys are ints so they match the values of the int-typed Size column.
			ListDictionary sizes = new ListDictionary();
			sizes.Add(1, "One");
			sizes.Add(2, "Two");
			sizes.Add(3, "Three");

			_flex.Cols["Amount"].Format = "N0";
			_flex.Cols["Shipped"].Format = "Yes;No";
			_flex.Cols["Color"].ComboList = "Red|Green|Blue";
			_flex.Cols["Size"].DataMap = sizes;
			_flex.Cols["Phone"].EditMask = "(999) 000-0000";
			_flex.Cols["Stamp"].ComboList = "...";
			_flex.CellButtonClick += new EventHandler<RowColEventArgs>(flex_CellButtonClick);
		}

		// the "..." button of the Stamp column writes the current time into its cell
		void flex_CellButtonClick(object sender, RowColEventArgs e)
		{
			// SetData converts the value to the column's DataType, string here, and its bool
			// result is ignored.
			_flex.SetData(e.Row, e.Col, DateTime.Now.ToString("HH:mm:ss"));
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new DemoForm());
		}
	}
}

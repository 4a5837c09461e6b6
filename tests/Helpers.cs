/*
 * Puts a grid, docked to fill, on a shown 400x300 form and exposes its protected key and mouse
 * handlers, plus a reflection helper that calls the active editor's protected handlers, so tests
 * can simulate input. Dispose disposes the form, and the assembly attribute runs the tests one at
 * a time.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace C1.Win.C1FlexGrid.Tests
{
	/// <summary>A grid on a shown form, with the protected input methods opened for tests.</summary>
	public class TestGrid : C1FlexGrid, IDisposable
	{
		public Form Form;

		public TestGrid(int rows, int cols)
		{
			Rows.Count = rows;
			Cols.Count = cols;
			Form = new Form();
			Form.ClientSize = new System.Drawing.Size(400, 300);
			Dock = DockStyle.Fill;
			Form.Controls.Add(this);
			Form.Show();
			Application.DoEvents();
		}

		public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
		public void Char(char c) { OnKeyPress(new KeyPressEventArgs(c)); }
		/// <summary>
		/// Sends down then up at one point; a click count of 2 is how tests ask for a double-click.
		/// </summary>
		public void Mouse(int x, int y, int clicks)
		{
			OnMouseDown(new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0));
			OnMouseUp(new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0));
		}

		// sends a key to the active editor as the user's keyboard would
		public void EditorKey(Keys key)
		{
			Invoke(Editor, "OnKeyDown", new KeyEventArgs(key));
		}
		public void EditorChar(char c)
		{
			Invoke(Editor, "OnKeyPress", new KeyPressEventArgs(c));
		}

		/// <summary>
		/// Finds a non-public instance method whose single parameter type equals the runtime type
		/// of e, then calls it on target.
		/// </summary>
		public static void Invoke(object target, string method, EventArgs e)
		{
			MethodInfo mi = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null);
			mi.Invoke(target, new object[] { e });
		}

		public new void Dispose()
		{
			Form.Dispose();
		}
	}
}

using System;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Implemented by the in-place editor controls that the grid hosts over a cell.
	/// </summary>
	internal interface IGridEditor
	{
		/// <summary>Starts editing the cell with the mouse.</summary>
		void StartEditing(int row, int col, Point pt, bool dblClick);
		/// <summary>Starts editing the cell with the keyboard.</summary>
		void StartEditing(int row, int col, char key);
		/// <summary>Moves the editor over its cell.</summary>
		void UpdatePosition();
		/// <summary>Gets the edited value.</summary>
		object GetContent();
		/// <summary>Gets whether the edited value is complete.</summary>
		bool IsValid();
	}
}

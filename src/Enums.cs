using System;

namespace C1.Win.C1FlexGrid
{
	/// <summary>Specifies the sort order of a column or of a sort operation.</summary>
	[Flags]
	public enum SortFlags
	{
		/// <summary>No sorting.</summary>
		None		= 0,
		/// <summary>Ascending order.</summary>
		Ascending	= 1,
		/// <summary>Descending order.</summary>
		Descending	= 2,
		/// <summary>Use each column's own Sort property.</summary>
		UseColSort	= 4
	}

	/// <summary>Specifies the check box state of a cell.</summary>
	public enum CheckEnum
	{
		/// <summary>The cell has no check box.</summary>
		None = 0,
		/// <summary>The check box is checked.</summary>
		Checked,
		/// <summary>The check box is unchecked.</summary>
		Unchecked
	}

	/// <summary>Specifies which parts of a cell to draw.</summary>
	[Flags]
	public enum DrawCellFlags
	{
		/// <summary>The cell background.</summary>
		Background	= 1,
		/// <summary>The cell border (grid lines).</summary>
		Border		= 2,
		/// <summary>The cell content (text, image and check box).</summary>
		Content		= 4,
		/// <summary>All parts of the cell.</summary>
		All			= Background | Border | Content
	}

	/// <summary>Specifies which cell attributes to clear.</summary>
	[Flags]
	public enum ClearFlags
	{
		/// <summary>The cell style.</summary>
		Style		= 1,
		/// <summary>The cell data, check box and image.</summary>
		Content		= 2,
		/// <summary>The cell user data.</summary>
		UserData	= 4,
		/// <summary>Everything.</summary>
		All			= Style | Content | UserData
	}

	/// <summary>Specifies when the grid shows drop-down and pop-up buttons in cells.</summary>
	public enum ShowButtonsEnum
	{
		/// <summary>Buttons are never shown.</summary>
		Never,
		/// <summary>Buttons are shown in the cell that has the focus.</summary>
		WithFocus,
		/// <summary>Buttons are always shown.</summary>
		Always
	}

	/// <summary>Type of in-place editor used for a cell.</summary>
	internal enum EditorTypeEnum
	{
		None,
		TextBox,
		Checkbox,
		PopUp,
		PopEdit,
		DropDown,
		ToggleText
	}

	/// <summary>Specifies how the grid searches rows as the user types.</summary>
	public enum AutoSearchEnum
	{
		/// <summary>No automatic search.</summary>
		None,
		/// <summary>Search from the cursor row.</summary>
		FromCursor,
		/// <summary>Search from the top row.</summary>
		FromTop
	}

	/// <summary>Specifies the action taken by the Enter and Tab keys.</summary>
	public enum KeyActionEnum
	{
		/// <summary>No action.</summary>
		None,
		/// <summary>Move the cursor down.</summary>
		MoveDown,
		/// <summary>Move the cursor across.</summary>
		MoveAcross
	}

	/// <summary>Specifies how to move the cursor.</summary>
	public enum MoveCursorEnum
	{
		None,
		MoveUp,
		MoveDown,
		MoveLeft,
		MoveRight,
		MoveLeftNoWrap,
		MoveRightNoWrap,
		PageUp,
		PageDown,
		FirstRow,
		LastRow,
		FirstCol,
		LastCol
	}

	/// <summary>Kind of change notified to the grid views.</summary>
	internal enum GridChangedTypeEnum
	{
		GridChanged,
		RepaintCell
	}

	/// <summary>Specifies the control's border.</summary>
	public enum BorderStyleEnum
	{
		/// <summary>No border.</summary>
		None,
		/// <summary>A three-dimensional border.</summary>
		Fixed3D
	}
}

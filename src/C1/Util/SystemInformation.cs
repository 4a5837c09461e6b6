using System;

namespace C1.Util
{
	/// <summary>
	/// System metrics used by the grid and its editors.
	/// </summary>
	internal static class SystemInformation
	{
		/// <summary>Gets the width of a vertical scroll bar, in pixels.</summary>
		internal static int VerticalScrollBarWidth
		{
			get { return System.Windows.Forms.SystemInformation.VerticalScrollBarWidth; }
		}
	}
}

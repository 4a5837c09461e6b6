using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	public abstract class MaskedComboBox: ComboBox
	{
		#region object model
		private InputMask	_mask;

		public MaskedComboBox()
		{
			_mask = new InputMask(this);
		}

		/// <summary>Mask specifying how to display and accept input.</summary>
		/// <remarks>
		/// <para>Null value indicates no masking.</para>
		/// </remarks>
		public string Mask
		{
			get { return _mask.Mask; }
			// Re-running the text change applies the new mask to the current text.
			set { _mask.Mask = value; OnTextChanged(null); }
		}

		/// <summary>
		/// Contains content of the control, including mask characters.
		/// </summary>
		public string Content
		{
			get { return _mask.GetContent(); }
		}

		/// <summary>
		/// Contains valid portion of content of the control.
		/// </summary>
		public string GetValidContent()
		{
			string s = _mask.GetValidContent();
			// When the mask rejects the content, the raw text is returned instead of null.
			return (s != null) ? s : this.Text;
		}

		public bool IsValid()
		{
			// A null valid content from the mask marks the input invalid.
			return _mask.GetValidContent() != null;
		}

		/// <summary>Symbol to be used for unfilled characters in mask.</summary>
		public char PlaceHolder
		{
			get { return _mask.PlaceHolder; }
			set { _mask.PlaceHolder = value; OnTextChanged(null); }
		}

		public int EditPosition(int index)
		{
			return _mask.EditPosition(index);
		}
		#endregion

		#region overrides
		protected bool IsCombo()
		{
			// only an editable combo masks its text
			return DropDownStyle == ComboBoxStyle.DropDown;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// call mask first to handle filter and control keys
			bool b = !IsCombo() || _mask.OnKeyPress(e);

			// then call base to do auto-complete and others
			if(b)
				base.OnKeyPress(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// for DropDownLists pass everything to base control
			base.OnKeyDown(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// call mask first
			bool b = !IsCombo() || _mask.OnTextChanged(e);

			// then call base, which changes selected index!
			if(b)
				base.OnTextChanged(e);
		}

		protected bool IsUpdating()
		{
			return _mask.IsUpdating();
		}
		#endregion
	}
}

using System;
using System.Text;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	/// <summary>
	/// Applies an edit mask to the text of a TextBoxBase or ComboBox owner.
	/// </summary>
	/// <remarks>
	/// <para>Slots: 0 digit, 9 digit or blank, L letter, ? letter or blank, A letter or digit,
	/// a letter, digit or blank, &amp; any character, C any character or blank.</para>
	/// <para>&gt; and &lt; switch what follows to upper or lower case; \ makes the next
	/// character a literal; every other character is a literal.</para>
	/// </remarks>
	internal class InputMask
	{
		#region fields
		private Control	_owner;
		private string	_mask;
		private char	_placeHolder = '_';
		private bool	_updating;

		// template parsed from the mask, one entry per text position:
		// _chars holds the literal or the slot's mask character, _slot tells which it is,
		// _case is '>' (upper), '<' (lower) or '\0' (as typed) for slots.
		private char[]	_chars = new char[0];
		private bool[]	_slot = new bool[0];
		private char[]	_case = new char[0];
		#endregion

		#region object model
		/// <summary>Creates a mask for a TextBoxBase or ComboBox owner.</summary>
		public InputMask(Control owner)
		{
			_owner = owner;
		}

		/// <summary>Mask string; null or empty means no mask.</summary>
		public string Mask
		{
			get { return _mask; }
			set { _mask = value; Parse(); }
		}

		/// <summary>Character shown in unfilled slots.</summary>
		public char PlaceHolder
		{
			get { return _placeHolder; }
			set { _placeHolder = value; }
		}

		/// <summary>Returns the owner's text as shown, literals and place holders included.</summary>
		public string GetContent()
		{
			return _owner.Text;
		}

		/// <summary>
		/// Returns the content when every required slot is filled (unfilled optional slots
		/// as blanks), else null. Without a mask returns the text.
		/// </summary>
		public string GetValidContent()
		{
			if (!HasMask())
				return _owner.Text;
			char[] s = Format(_owner.Text).ToCharArray();
			for (int i = 0; i < s.Length; i++)
			{
				if (!_slot[i] || s[i] != _placeHolder)
					continue;
				if (IsRequired(_chars[i]))
					return null;
				s[i] = ' ';
			}
			return new string(s);
		}

		/// <summary>
		/// Returns the text position of the index-th editable slot, or the template length
		/// past the last slot. Without a mask returns index.
		/// </summary>
		public int EditPosition(int index)
		{
			if (!HasMask())
				return index;
			for (int i = 0; i < _chars.Length; i++)
			{
				if (_slot[i] && index-- <= 0)
					return i;
			}
			return _chars.Length;
		}

		/// <summary>Returns true while the mask rewrites the owner's text.</summary>
		public bool IsUpdating()
		{
			return _updating;
		}
		#endregion

		#region events
		/// <summary>
		/// Filters a key press; returns true when the base control should go on handling it.
		/// </summary>
		public bool OnKeyPress(KeyPressEventArgs e)
		{
			if (!HasMask())
				return true;
			char key = e.KeyChar;
			if (char.IsControl(key) && key != '\b')
				return true;
			e.Handled = true;

			// clear the selected slots first
			char[] s = Format(_owner.Text).ToCharArray();
			int start = Math.Min(GetSelectionStart(), s.Length);
			int end = Math.Min(start + GetSelectionLength(), s.Length);
			for (int i = start; i < end; i++)
			{
				if (_slot[i])
					s[i] = _placeHolder;
			}

			int pos;
			if (key == '\b')
			{
				// place holder back in the previous slot (or the selection is the deletion)
				pos = start;
				if (end == start)
				{
					pos = start - 1;
					while (pos >= 0 && !_slot[pos])
						pos--;
					if (pos < 0)
						return false;
					s[pos] = _placeHolder;
				}
			}
			else
			{
				// write the key in the slot at/after the caret
				pos = start;
				while (pos < s.Length && !_slot[pos])
					pos++;
				if (pos >= s.Length)
					return false;
				char c = ToCase(key, _case[pos]);
				if (!Fits(c, _chars[pos]))
					return false;
				s[pos++] = c;
				while (pos < s.Length && !_slot[pos])
					pos++;
			}

			// not flagged as updating, so the owner reports the change
			_owner.Text = new string(s);
			Select(pos);
			return false;
		}

		/// <summary>
		/// Reformats the owner's text to the template; returns true when the base control
		/// should go on handling the change.
		/// </summary>
		public bool OnTextChanged(EventArgs e)
		{
			if (!HasMask() || _updating)
				return true;
			string text = _owner.Text;
			string s = Format(text);
			if (s != text)
			{
				int pos = GetSelectionStart();
				_updating = true;
				try
				{
					_owner.Text = s;
					Select(Math.Min(Math.Max(pos, 0), s.Length));
				}
				finally
				{
					_updating = false;
				}
			}
			return true;
		}
		#endregion

		#region implementation
		private bool HasMask()
		{
			return _mask != null && _mask.Length > 0;
		}

		// builds the template arrays from the mask string
		private void Parse()
		{
			StringBuilder chars = new StringBuilder();
			StringBuilder slots = new StringBuilder();
			StringBuilder cases = new StringBuilder();
			char cs = '\0';
			string m = (_mask != null) ? _mask : string.Empty;
			for (int i = 0; i < m.Length; i++)
			{
				char c = m[i];
				bool slot = false;
				if (c == '>' || c == '<')
				{
					cs = c;
					continue;
				}
				if (c == '\\' && i + 1 < m.Length)
					c = m[++i];
				else
					slot = "09L?Aa&C".IndexOf(c) >= 0;
				chars.Append(c);
				slots.Append(slot ? '1' : '0');
				cases.Append(cs);
			}
			_chars = chars.ToString().ToCharArray();
			_case = cases.ToString().ToCharArray();
			_slot = new bool[_chars.Length];
			for (int i = 0; i < _slot.Length; i++)
				_slot[i] = slots[i] == '1';
		}

		// reformats a text to the template
		private string Format(string text)
		{
			if (text == null)
				text = string.Empty;
			char[] s = new char[_chars.Length];
			bool shaped = text.Length == s.Length;
			for (int i = 0; shaped && i < s.Length; i++)
				shaped = _slot[i] || text[i] == _chars[i];

			int k = 0;
			for (int i = 0; i < s.Length; i++)
			{
				s[i] = _slot[i] ? _placeHolder : _chars[i];
				if (shaped)
				{
					char c = ToCase(text[i], _case[i]);
					if (_slot[i] && Fits(c, _chars[i]))
						s[i] = c;
				}
				else if (!_slot[i])
				{
					// skip a text character equal to the literal
					if (k < text.Length && text[k] == _chars[i])
						k++;
				}
				else
				{
					// fill the slot with the next character that fits
					for (; k < text.Length; k++)
					{
						char c = ToCase(text[k], _case[i]);
						if (c == _placeHolder || Fits(c, _chars[i]))
						{
							s[i] = c;
							k++;
							break;
						}
					}
				}
			}
			return new string(s);
		}

		private static bool IsRequired(char m)
		{
			return m == '0' || m == 'L' || m == 'A' || m == '&';
		}

		private static bool Fits(char c, char m)
		{
			if (char.IsControl(c))
				return false;
			if (c == ' ' && !IsRequired(m))
				return true;
			switch (m)
			{
				case '0':
				case '9':
					return c >= '0' && c <= '9';
				case 'L':
				case '?':
					return char.IsLetter(c);
				case 'A':
				case 'a':
					return char.IsLetterOrDigit(c);
				default:
					return true;
			}
		}

		private static char ToCase(char c, char cs)
		{
			if (cs == '>')
				return char.ToUpper(c);
			if (cs == '<')
				return char.ToLower(c);
			return c;
		}

		private int GetSelectionStart()
		{
			if (_owner is TextBoxBase)
				return ((TextBoxBase)_owner).SelectionStart;
			if (_owner is ComboBox)
				return ((ComboBox)_owner).SelectionStart;
			return 0;
		}

		private int GetSelectionLength()
		{
			if (_owner is TextBoxBase)
				return ((TextBoxBase)_owner).SelectionLength;
			if (_owner is ComboBox)
				return ((ComboBox)_owner).SelectionLength;
			return 0;
		}

		private void Select(int pos)
		{
			if (_owner is TextBoxBase)
				((TextBoxBase)_owner).Select(pos, 0);
			else if (_owner is ComboBox)
				((ComboBox)_owner).Select(pos, 0);
		}
		#endregion
	}
}

using System;
using System.Globalization;

namespace C1.Win.C1FlexGrid.Util
{
	/// <summary>
	/// Type conversion helpers.
	/// </summary>
	internal class Types
	{
		/// <summary>
		/// Converts a value (usually a string typed in an editor) to the given type.
		/// </summary>
		/// <returns>The converted value, or null when it cannot be converted.</returns>
		public static object Coerce(object value, Type type)
		{
			if (value == null || type == null || type.IsInstanceOfType(value))
				return value;
			string s = value as string;
			CultureInfo ci = CultureInfo.CurrentCulture;
			try
			{
				// nullable types: empty text is null, else the underlying type
				Type under = Nullable.GetUnderlyingType(type);
				if (under != null)
					return (s != null && s.Trim().Length == 0) ? null : Coerce(value, under);

				// enums from names (case-insensitive) or numbers
				if (type.IsEnum)
					return (s != null) ? Enum.Parse(type, s.Trim(), true) : Enum.ToObject(type, value);

				if (type == typeof(string))
					return value.ToString();

				TypeCode tc = Type.GetTypeCode(type);
				if (s != null && tc == TypeCode.Boolean)
				{
					s = s.Trim().ToLowerInvariant();
					if (s == "1" || s == "yes")
						return true;
					if (s == "0" || s == "no")
						return false;
					return bool.Parse(s);
				}

				// numbers from text accept currency, thousands and exponents
				if (s != null && tc >= TypeCode.SByte && tc <= TypeCode.Decimal)
				{
					object n = (tc == TypeCode.Single || tc == TypeCode.Double)
						? (object)double.Parse(s, NumberStyles.Any, ci)
						: (object)decimal.Parse(s, NumberStyles.Any, ci);
					return Convert.ChangeType(n, type, ci);
				}

				return Convert.ChangeType(value, type, ci);
			}
			catch
			{
				return null;
			}
		}
	}
}

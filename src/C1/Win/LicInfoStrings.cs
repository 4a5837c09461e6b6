using System;

namespace C1.Win
{
	internal static class LicInfoStrings
	{
		internal static string StringLocale = null; 

		internal static string strNotLicensedMessagePopup = null;

		/// <summary>
		/// Matches the English size until a locale is applied; Japanese uses 9.
		/// </summary>
		internal static float FontSize = 8.25F;

		private static void ChangeStringsToEnglishLocale()
		{
			StringLocale = "en";
			FontSize = 8.25F;
			// Change the strings to their English form here

			strNotLicensedMessagePopup = "{0} does not have a valid license. Please recompile the program with a licensed version of this product.";
		}

		private static void ChangeStringsToJapaneseLocale()
		{
			StringLocale = "ja";
			FontSize = 9F;
			// Change the strings to their Japanese form here

			strNotLicensedMessagePopup = "{0} は有効なライセンスを持っていません。製品の正規ライセンス版にてプログラムをリコンパイルしてください。";
		}

		/// <summary>
		/// Change the strings in this file to those appropriate for the given locale (string locale).
		/// </summary>
		/// <param name="locale">A two-letter locale code, like "en" or "ja".</param>
		internal static void ChangeStringsToLocale(string locale)
		{
			// With no locale given, the UI culture's lowercased English name is used, so only
			// names beginning "en" or "ja" select those strings.
			if (locale == null)
				locale = System.Globalization.CultureInfo.CurrentUICulture.EnglishName.ToLower();
			// Skips reloading when the locale is unchanged; StringLocale starts null, so the first
			// call always loads.
			if (locale == StringLocale)
				return;

			if (locale.StartsWith("en"))
			{
				ChangeStringsToEnglishLocale();
				return;
			}
			else if (locale.StartsWith("ja"))
			{
				ChangeStringsToJapaneseLocale();
				return;
			}
			// Any other locale falls back to English.
			ChangeStringsToEnglishLocale();
		}
	}
	// end LicInfoStrings
}

/*
 * Reads the local clock and turns site date texts into DateTime values. A regex takes an optional
 * year, then month and day, an optional bracketed weekday, and an optional hour, minute and
 * second. Text the regex can't match goes to the ja-JP culture parser instead. A date without a
 * year gets the base date's year and may then be moved by one year to the nearest date on the
 * wanted side of the base.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Utilities
{
	/// <summary>
	/// 現在時刻とサイトの日付テキストの解析
	/// </summary>
	public static class NtpDateTime
	{
		private static Regex regex = new Regex(@"((?<y>\d{4})\s*[年/.-]\s*)?(?<M>\d{1,2})\s*[月/.-]\s*(?<d>\d{1,2})\s*日?\s*([（(][^）)]*[）)])?\s*((?<H>\d{1,2})\s*[時:]\s*(?<m>\d{1,2})\s*分?(\s*:\s*(?<s>\d{1,2}))?)?");

		public static DateTime Now
		{
			get { return DateTime.Now; }
		}

		public static DateTime Today
		{
			get { return Now.Date; }
		}

		/// <summary>
		/// 日付テキストを解析する(年がなければ現在より前の直近の日付)
		/// </summary>
		public static bool TryParseEx(string s, out DateTime result)
		{
			// With now as the base, a yearless date more than one day after now is taken as last
			// year's. For example, 12月31日 read on the 2nd of January gives the December just past.
			return TryParse(s, Now, false, out result);
		}

		/// <summary>
		/// 日付テキストを解析する(年がなければ基準日時以後の直近の日付)
		/// </summary>
		public static bool TryParseEx(string s, DateTime baseDate, out DateTime result)
		{
			// A yearless date earlier than baseDate is moved one year on, so the result is never
			// before baseDate.
			return TryParse(s, baseDate, true, out result);
		}

		private static bool TryParse(string s, DateTime baseDate, bool after, out DateTime result)
		{
			result = DateTime.MinValue;
			if (string.IsNullOrEmpty(s)) return false;
			Match m = regex.Match(s);
			if (!m.Success)
				return DateTime.TryParse(s, CultureInfo.GetCultureInfo("ja-JP"), DateTimeStyles.None, out result);
			int year = m.Groups["y"].Success ? int.Parse(m.Groups["y"].Value) : baseDate.Year;
			int[] v = new int[5];
			string[] names = { "M", "d", "H", "m", "s" };
			for (int i = 0; i < names.Length; i++)
				int.TryParse(m.Groups[names[i]].Value, out v[i]);
			try
			{
				result = new DateTime(year, v[0], v[1], v[2], v[3], v[4]);
			}
			catch (ArgumentOutOfRangeException)
			{
				// Impossible values, such as month 13, day 0 or 2月30日, end here as a failed parse.
				return false;
			}
			if (!m.Groups["y"].Success)
			{
				if (after && result < baseDate) result = result.AddYears(1);
				if (!after && result > baseDate.AddDays(1)) result = result.AddYears(-1);
			}
			return true;
		}
	}
}

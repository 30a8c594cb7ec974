/*
 * Turns the rows of the payment (bidder) or receipt (seller) list page into objects and formats
 * one row as tab-separated tooltip lines. Parse<T> runs a single regex over the whole HTML and
 * fills a new T for each matching row. RecvData changes only the Name prefix that GetToolTip puts
 * before each label.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 支払い(落札者)・受け取り(出品者)の一覧の1行
	/// </summary>
	public class PaymData
	{
		/// <summary>
		/// 一覧ページの1行: オークションID、状況、方法、金額、日時
		/// </summary>
		private static Regex regex = new Regex("<tr data-aid=\"(?<id>.*?)\">\\s*<td class=\"status\">(?<status>.*?)</td>\\s*<td class=\"method\">(?<method>.*?)</td>\\s*<td class=\"price\">(?<price>.*?)</td>\\s*<td class=\"date\">(?<date>.*?)</td>\\s*</tr>");

		public string ID;
		public string Status;
		public string Method;
		public int Price;
		public DateTime Date;

		protected virtual string Name
		{
			get { return "支払い"; }
		}

		public static List<T> Parse<T>(string html) where T : PaymData, new()
		{
			List<T> list = new List<T>();
			foreach (Match m in regex.Matches(html))
			{
				// A row matches only if the five cells come in exactly this order, with nothing
				// but whitespace between them; any other row is skipped without notice.
				T data = new T() { ID = m.Groups["id"].Value, Status = m.Groups["status"].Value, Method = m.Groups["method"].Value };
				// Commas are removed so "1,200" parses as 1200; if parsing fails, TryParse leaves
				// Price at 0.
				int.TryParse(m.Groups["price"].Value.Replace(",", string.Empty), out data.Price);
				Utilities.NtpDateTime.TryParseEx(m.Groups["date"].Value, out data.Date);
				list.Add(data);
			}
			return list;
		}

		/// <summary>
		/// 「項目\t値」の行を返す
		/// </summary>
		public string GetToolTip()
		{
			// A Price of 1200 is shown as "1,200 円", and a Date that was never parsed shows an
			// empty value.
			return $"{Name}状況\t{Status}\r\n{Name}方法\t{Method}\r\n{Name}金額\t{Price:#,0} 円\r\n" +
				$"{Name}日時\t{(Date.Equals(DateTime.MinValue) ? string.Empty : Date.ToString("g"))}";
		}
	}

	/// <summary>
	/// 受け取り(出品者)の一覧の1行
	/// </summary>
	public class RecvData : PaymData
	{
		public ItemData Item;

		protected override string Name
		{
			get { return "受け取り"; }
		}
	}
}

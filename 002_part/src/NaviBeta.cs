/*
 * Holds one entry of the trade-navigation page: a heading, an optional status line and the
 * inherited date, type and message, plus flags read from the message text. Lines that start with ・
 * and end in 。 are counted as status lines, and patterns on those lines tell whether shipping or
 * receipt is reported. The five-argument constructor HTML-decodes title and status on the way in,
 * and GetText HTML-encodes them again in the saved item block.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 新しい取引ナビのデータコンテナ(概要・状況・情報・メッセージ)
	/// </summary>
	public class NaviBeta : NaviData
	{
		/// <summary>
		/// 概要・状況・情報の見出し(メッセージは空)
		/// </summary>
		public new string Title = string.Empty;
		public string Status = string.Empty;
		public bool IsStatus;

		public bool IsInfo
		{
			// Message-only entries built by the three-argument constructor leave Title empty, so
			// they report false.
			get { return !string.IsNullOrEmpty(Title); }
		}

		/// <summary>
		/// 取引の状況の行数
		/// </summary>
		public int Cnt
		{
			// Multiline makes ^ match at every line start, so "・発送しました。" on its own line counts
			// once, and a ・ line with no 。 is not counted.
			get { return Regex.Matches(Message, "^・.+?。", RegexOptions.Multiline).Count; }
		}

		public bool DoneShipment
		{
			get { return Regex.IsMatch(Message, "^・.*?発送.*?。", RegexOptions.Multiline); }
		}

		public bool DoneReceive
		{
			// The optional け and り let 受取, 受け取, 受取り and 受け取り all match.
			get { return Regex.IsMatch(Message, "^・.*?受け?取り?.*?。", RegexOptions.Multiline); }
		}

		public NaviBeta()
		{
		}

		public NaviBeta(string title)
		{
			Title = title;
		}

		public NaviBeta(string date, string type, string msg)
			: base(date, type, msg)
		{
		}

		public NaviBeta(string title, string status, string date, string type, string msg)
			: base(date, type, msg)
		{
			Title = HttpUtility.HtmlDecode(title);
			Status = HttpUtility.HtmlDecode(status);
		}

		/// <summary>
		/// 保存用のテキストを取得する
		/// </summary>
		public string GetText()
		{
			return "\r\n" +
				"<item>\r\n" +
				string.Format("<title>{0}</title>\r\n", HttpUtility.HtmlEncode(Title)) +
				(string.IsNullOrEmpty(Status) ? string.Empty : string.Format("<status>{0}</status>\r\n", HttpUtility.HtmlEncode(Status))) +
				string.Format("<date>{0}</date>\r\n", Date.Equals(DateTime.MinValue) ? string.Empty : Date.ToString("g")) +
				string.Format("<type>{0:D4}</type>\r\n", Type) +
				string.Format("<message>\r\n{0}\r\n</message>\r\n", HttpUtility.HtmlEncode(Message)) +
				"</item>\r\n\r\n";
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(Status) ? base.ToString() : Status;
		}
	}
}

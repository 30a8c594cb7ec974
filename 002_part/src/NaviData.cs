/*
 * Holds one transaction navigation message with its date, text and a packed Type bit field, and
 * renders it as a title, a type label, a tooltip or an `<item>` export block. An instance is built
 * either from stored date, type and message strings, or from a page fragment matched by the regex,
 * where the heading, the popup class and the dt label are folded into Type. Bit 0 picks the role
 * mark, the low three bits pick the title or kind, bit 3 forces the last kind mark, and 0x1000
 * marks a first message. Text parsed from HTML also passes through GetMessage for line wrapping
 * and XML escaping.
 */
using System;
using System.Drawing;
using System.Security;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// ナビゲートのデータコンテナ
	/// </summary>
	public class NaviData : DataClass, IComparable
	{
		// 0:連絡,1:住所,2:入金,3:支払,4:発送,5:受取,6:他,7:他 8:未定
		private static string[] titles = new string[]
		{
			"連絡先、支払い、発送などについて",
			"送付先住所、支払い、発送などについて",
			"入金を確認しました",
			"支払いが完了しました",
			"商品を発送しました",
			"商品を受け取りました",
			"その他",
			"その他"
		};
		private static string[] kindMarks = new string[] { "連絡", "住所", "入金", "支払", "発送", "受取", "其他", "其他", "未定" };
		/// <summary>
		/// Index 0 is the seller mark and 1 the bidder mark; GetText sets x1 to 1 when IsBidder.
		/// </summary>
		internal static string[] roleMarks = new string[] { "出", "落" };

		/// <summary>
		/// The type1 group captures the rest of the popup div's class attribute, title the h1 text,
		/// date the timestamp paragraph, type2 the dt label and msg the pre body, while lazy gaps
		/// skip the markup between them.
		/// </summary>
		private static Regex regex = new Regex(
			"<div class=\"ptsMsgPopTtl\\s(?<type1>.*?)\">\n" +
			"<h1>(?<title>.*?)</h1>((?:.|\n)+?)" +
			"<p class=\"decMDT\">(?<date>.*?)</p>((?:.|\n)+?)" +
			"<dl>\n" +
			"<dt>\n" +
			"(?<type2>.*?)\n" +
			"</dt>((?:.|\n)+?)" +
			"<pre>\n" +
			"(?<msg>((?:.|\n)+?))\n" +
			"</pre>");

		/// <summary>
		/// The kind is doubled, bidders add 1, and the result is masked to 0–7. For example, index
		/// 2 gives 4 for a seller and 5 for a bidder, and index 4 wraps to 0.
		/// </summary>
		public static string GetTitle(int index, bool isSeller)
		{
			index *= 2;
			if (!isSeller) index++;
			return titles[index & 7];
		}

		/// <summary>
		/// ナビゲートのタイトルを取得する
		/// </summary>
		public string Title
		{
			get { return IsFirst ? "出品者からのメッセージ" : titles[Type & 7]; }
		}

		/// <summary>
		/// ナビゲートのタイプテキストを取得する
		/// </summary>
		public string TypeText
		{
			// Example: Type 0x15 has bit 0 set, bit 3 clear and low bits 5, so it shows
			// roleMarks[1] with kindMarks[5]. Any Type with bit 3 set shows kindMarks[7].
			get { return string.Format("[{0}]{1}", roleMarks[(Type >> 0) & 1], kindMarks[((Type & 0x08) != 0) ? 7 : Type & 7]); }
		}

		/// <summary>
		/// 自他によって、色を変えて表示する
		/// </summary>
		public override Color GetColor()
		{
			return IsPartner ? Color.Crimson : Color.SlateBlue;
		}

		/// <summary>
		/// 出品者からのメッセージであるかどうかを取得／設定する
		/// </summary>
		public bool IsFirst
		{
			get { return (Type & 0x1000) != 0; }
			set { if (value) Type |= 0x1000; else Type &= ~0x1000; }
		}

		public NaviData()
		{
		}

		/// <summary>
		/// 個々のデータを解析する
		/// </summary>
		/// <param name="date">日付時刻</param>
		/// <param name="type">タイプ（10進数または 0x で始まる16進数）</param>
		/// <param name="msg">メッセージ</param>
		public NaviData(string date, string type, string msg)
		{
			// TryParse writes the default on failure, so bad input leaves Date at
			// DateTime.MinValue and Type at 0. GetText prints an empty date for MinValue.
			DateTime.TryParse(date, out Date);
			if (!type.StartsWith("0x", IgnoreCase))
				Int32.TryParse(type, out Type);
			else
				Int32.TryParse(type.Substring(2), HexStyle, null, out Type);
			// Trims CR, LF, ASCII spaces and ideographic spaces from both ends, then decodes
			// entities. Unlike the HTML constructor, this text is not wrapped or escaped.
			Message = HttpUtility.HtmlDecode(msg.Trim(new char[] { '\r', '\n', ' ', '　' }));
		}

		/// <summary>
		/// 個々のデータを解析する
		/// </summary>
		/// <param name="html">解析する HTML</param>
		public NaviData(string html)
		{
			// On a failed match every group value is empty, so the title lookup misses, Type is
			// not assigned here, and Message ends up empty.
			Match match = regex.Match(html);
			string title = match.Groups["title"].Value;
			title = HttpUtility.HtmlDecode(title);
			// IndexOf returns the first hit, so the duplicated last heading always yields 6, never
			// 7.
			int ctype = Array.IndexOf(titles, title);
			if (ctype != -1)
			{
				int type1 = match.Groups["type1"].Value.IndexOf("Person") != -1 ? 0 : 1;
				int type2 = match.Groups["type2"].Value.IndexOf("落札者") != -1 ? 0 : 1;
				// Both flags are 0 or 1, so their XOR is ORed into bit 0. For example, heading
				// index 4 with type1 0 and type2 1 gives 5; bit 4 then stores type1.
				Type = ctype | (type1 ^ type2);
				Type |= type1 << 4;
			}
			NtpDateTime.TryParseEx(match.Groups["date"].Value, out Date);
			Message = match.Groups["msg"].Value.Replace("\n", "\r\n");
			Message = GetMessage(HttpUtility.HtmlDecode(Message));
		}

		private const int MAX_DISPLAY_LINE_LENGTH = 54;
		/// <summary>
		/// 長い行に改行を挿入し、特殊文字を変換する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <returns>変換後のメッセージ</returns>
		public static string GetMessage(string message)
		{
			// ASCII characters allow half an extra column each. With no ASCII, a break goes in
			// once i - lineStart exceeds 54; twenty ASCII characters raise that limit to 64.
			int maxLength = MAX_DISPLAY_LINE_LENGTH;
			int lineStart = 0;
			int asciiCount = 0;
			for (int i = 0; i < message.Length; i++)
			{
				if (message[i] <= 127) asciiCount++;
				if ((message[i] == '\r') ||
					(message[i] == '\n'))
				{
					lineStart = i;
					asciiCount = 0;
				}
				else if ((i - lineStart) > (maxLength + (asciiCount / 2)))
				{
					// lineStart moves to the displaced character that now follows the new CRLF,
					// and the loop increment resumes just after it.
					message = message.Insert(i, "\r\n");
					lineStart = i = i + 2;
					asciiCount = 0;
				}
			}
			// 文字列に含まれる特殊文字を変換する
			message = SecurityElement.Escape(message);
			return message;
		}

		/// <summary>
		/// ToolTip 表示用のテキストを取得する
		/// </summary>
		public override string GetToolTip(int num)
		{
			return string.Format("{0}({1}) →\n【{2}】\n(全{3:#,0}件)",
				IsBidder ? "落札者" : "出品者",
				IsPartner ? "相手" : "自分",
				Title, num);
		}

		public string GetText(string user, string partner)
		{
			return GetText(new string[]{ user, partner });
		}

		private string GetText(string[] strs)
		{
			// Only an exact NaviBeta instance takes this path, and its info entries supply their
			// own text.
			if (GetType().Equals(typeof(NaviBeta)))
			{
				NaviBeta n = (NaviBeta)this;
				if (n.IsInfo) return n.GetText();
			}
			// x1 is the sender's role index and x2 the other side's. y1 picks the sender's name
			// from {user, partner}, so a partner's message lists the partner first.
			int x1 = IsBidder ? 1 : 0;
			int x2 = (x1 == 0) ? 1 : 0;

			int y1 = IsPartner ? 1 : 0;
			int y2 = (y1 == 0) ? 1 : 0;

			int max = 15;
			string usr = strs[y1];
			// Names are cut to 15 characters plus "..." before HTML encoding, so an entity is
			// never split.
			if (usr.Length > max) usr = usr.Substring(0, max) + "...";
			string prt = strs[y2];
			if (prt.Length > max) prt = prt.Substring(0, max) + "...";
			usr = HttpUtility.HtmlEncode(usr);
			prt = HttpUtility.HtmlEncode(prt);
			string title = GetType().Equals(typeof(NaviBeta)) ? ((NaviBeta)this).Title : Title;
			title = HttpUtility.HtmlEncode(title);
			return "\r\n" +
				"<item>\r\n" +
				string.Format("<title>{0}</title>\r\n", title) +
				string.Format("<from_to>({0}){1} → ({2}){3}</from_to>\r\n", roleMarks[x1], usr, roleMarks[x2], prt) +
				string.Format("<date>{0}</date>\r\n", Date.Equals(DateTime.MinValue) ? string.Empty : Date.ToString("g")) +
				string.Format("<type>{0:D4}</type>\r\n", Type) +
				string.Format("<message>\r\n{0}\r\n</message>\r\n", HttpUtility.HtmlEncode(Message)) +
				"</item>\r\n\r\n";
		}

		#region IComparable メンバ

		/// <summary>
		/// 日付時刻でソートするための比較メソッド
		/// </summary>
		public int CompareTo(object obj)
		{
			NaviData r = (NaviData)obj;
			// The result is negated so sorting puts the newest date first. A non-NaviData argument
			// throws on the cast.
			return -Date.CompareTo(r.Date);
		}

		#endregion

		public override string ToString()
		{
			return TypeText;
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}

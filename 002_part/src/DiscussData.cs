/*
 * A question-and-answer message on an item, built either from fields scraped from a page or from
 * stored fields. Its number and flags are packed into the inherited Type field, and it is written
 * back as an item block.
 */
using System;
using System.Drawing;
using System.Web;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	public class DiscussData : DataClass, IComparable
	{
		public string PostedBy = string.Empty;

		private static string[] answerTitles = new string[] { "投稿", "答え" };
		private static string[] secretTitles = new string[] { "公開", "非公開" };
		private static string[] marks = new string[] { "投", "答" };

		/// <summary>
		/// The number sits above bit 5, and the low bits hold the flags. The setter ORs rather than
		/// replaces, so a Type of 0x06 with Number 3 becomes 0x66, which is 102, and 102 &gt;&gt; 5
		/// gives 3 back.
		/// </summary>
		public int Number
		{
			get { return this.Type >> 5; }
			set { this.Type |= (value << 5); }
		}

		public string Title
		{
			get { return string.Format("{0} {1}({2})", answerTitles[this.IsAnswer ? 1 : 0], this.Number, secretTitles[this.IsSecret ? 1 : 0]); }
		}

		public bool IsSecret
		{
			get { return (this.Type & 0x02) != 0; }
			set
			{
				if (value) { this.Type |= 0x02; return; }
				this.Type &= ~0x02;
			}
		}

		public bool IsAnswer
		{
			get { return (this.Type & 0x04) != 0; }
			set
			{
				if (value) { this.Type |= 0x04; return; }
				this.Type &= ~0x04;
			}
		}

		public bool IsPerson
		{
			get { return (this.Type & 0x08) != 0; }
			set
			{
				if (value) { this.Type |= 0x08; return; }
				this.Type &= ~0x08;
			}
		}

		/// <summary>
		/// Posts by the partner are Crimson, posts by the user are SlateBlue and all others are
		/// LimeGreen. The names are compared with IgnoreCase.
		/// </summary>
		public Color GetColor(ItemData data)
		{
			return (!string.Equals(this.PostedBy, data.Partner, this.IgnoreCase)) ? ((!string.Equals(this.PostedBy, data.User, this.IgnoreCase)) ? Color.LimeGreen : Color.SlateBlue) : Color.Crimson;
		}

		public override Color GetColor()
		{
			return Color.Black;
		}

		public DiscussData(string number, string by, string bidder, string type1, string type2, string date, string msg)
		{
			// Thousands separators are removed first, so "1,234" gives 1234. Unparsable text
			// leaves the number at 0.
			int value = 0; int.TryParse(number.Replace(",", ""), out value);
			this.Number = value; this.PostedBy = HttpUtility.HtmlDecode(by);
			this.IsBidder = string.Equals(bidder, "落札者");
			this.IsAnswer = string.Equals(type1, "答え");
			this.IsSecret = string.Equals(type2, "非公開");
			NtpDateTime.TryParseEx(date, out this.Date);
			this.Message = HttpUtility.HtmlDecode(msg);
			this.Message = this.Message.Trim('\r', '\n', ' ', '　');
			this.Message = this.Message.Replace("\n", "\r\n");
			// A tag followed by a line break becomes a single CRLF before lone tags are replaced,
			// so "<br />\n" gives one break, not two.
			this.Message = this.Message.Replace("<BR>\r\n", "\r\n");
			this.Message = this.Message.Replace("<br />\r\n", "\r\n");
			this.Message = this.Message.Replace("<BR>", "\r\n");
			this.Message = this.Message.Replace("<br />", "\r\n");
			this.Message = NaviData.GetMessage(this.Message);
			return;
		}

		public DiscussData(string date, string type, string msg, string by)
		{
			DateTime.TryParse(date, out this.Date);
			// Type may be stored as decimal or as hex with a "0x" prefix, and all of its bits are
			// restored in either case.
			if (!type.StartsWith("0x", this.IgnoreCase))
			{ int.TryParse(type, out this.Type); }
			else { int.TryParse(type.Substring(2), HexStyle, null, out this.Type); }
			this.Message = HttpUtility.HtmlDecode(msg).Trim('\r', '\n', ' ', '　');
			this.PostedBy = HttpUtility.HtmlDecode(by);
		}

		public override string GetToolTip(int num)
		{
			return string.Format("{0}({1}) →\n【{2}】\n(全{3:#,0}件)", !this.IsBidder ? "出品者" : "落札者", this.PostedBy, this.Title, num);
		}

		public string GetText()
		{
			string type = (this.IsBidder) ? "落" : "出";
			string by = HttpUtility.HtmlEncode(this.PostedBy);
			return "\r\n<item>\r\n"
				+ string.Format("<title>{0}</title>\r\n", this.Title)
				+ string.Format("<from_to>({0}){1} →</from_to>\r\n", type, by)
				+ string.Format("<date>{0:g}</date>\r\n", this.Date)
				+ string.Format("<type>{0:D4}</type>\r\n", this.Type)
				+ string.Format("<message>\r\n{0}\r\n</message>\r\n", HttpUtility.HtmlEncode(this.Message))
				+ "</item>\r\n\r\n";
		}

		public int CompareTo(object obj)
		{
			DiscussData data = (DiscussData)obj;
			// The order is newest first, then the higher number, then an answer before a post with
			// the same number.
			int ret = -this.Date.CompareTo(data.Date);
			if (ret != 0) return ret;
			ret = -this.Number.CompareTo(data.Number);
			if (ret != 0) return ret;
			ret = -((this.IsAnswer ? 1 : 0) - (data.IsAnswer ? 1 : 0));
			return ret;
		}

		public override string ToString()
		{
			return string.Format("{0}{1}", this.IsAnswer ? "答" : "投", this.Number);
		}

		public override bool Equals(object obj)
		{
			// Two DiscussData objects are equal when they have the same Type, so the same number
			// and flags, and the same poster ignoring case. Any other object is compared with
			// Title.
			if (obj.GetType().Equals(typeof(DiscussData)))
			{
				DiscussData data = (DiscussData)obj;
				return (this.Type == data.Type && string.Equals(this.PostedBy, data.PostedBy, this.IgnoreCase));
			}
			return object.Equals(this.Title, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}

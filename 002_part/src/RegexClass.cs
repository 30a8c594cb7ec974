/*
 * Builds and applies named placeholders of the form <%Value%> for text templates. A placeholder
 * can carry a [..] prefix of W, N, U or L letters for width and case conversion, and a trailing
 * [start,count] range. GetRegexList fills the shared static List with the available entries.
 * GetReplaceText finds each placeholder for one entry in a text and replaces it with a value that
 * GetValue reads by reflection from a SlipData, its Item or its Item.Info, as chosen by Types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Reflection;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 正規表現名とデータのクラス
	/// </summary>
	public class RegexClass
	{
		/// <summary>
		/// Shared catalogue that GetRegexList rebuilds from scratch on each call.
		/// </summary>
		public static List<RegexClass> List;
		public string Name;
		public string Value;
		/// <summary>
		/// Chooses the object that GetValue reads from: the slip itself, its Item or its Item.Info;
		/// any other text always yields the &lt;?Value?&gt; marker.
		/// </summary>
		public string Types = "SlipData";
		/// <summary>
		/// Special entries are raw text: GetDefinition returns Value unchanged and ToString shows
		/// only Name.
		/// </summary>
		public bool IsSpecial;
		public RegexClass(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}
		public RegexClass(string name, string value, bool special) :
			this(name, value)
		{
			this.IsSpecial = special;
		}
		public RegexClass(string name, string value, string types) :
			this(name, value)
		{
			this.Types = types;
		}
		/// <summary>
		/// 正規表現変換パターンを返します
		/// </summary>
		public string GetDefinition(bool wide, bool narrow, bool upper, bool lower)
		{
			if (this.IsSpecial)
				return this.Value;
			string prefix = string.Empty;
			// Wide wins over narrow and upper wins over lower, so GetDefinition(true, true, false,
			// true) for Zip gives <%[WL]Zip%>.
			if (wide)
				prefix += "W";
			else if (narrow)
				prefix += "N";
			if (upper)
				prefix += "U";
			else if(lower)
				prefix += "L";
			if (string.IsNullOrEmpty(prefix))
				return string.Format("<%{0}%>", Value);
			return string.Format("<%[{0}]{1}%>", prefix, Value);
		}
		/// <summary>
		/// 変換指定範囲の正規表現を指定文字列に変換する
		/// </summary>
		public string GetReplaceText(SlipData data, string text)
		{
			// 正規表現の指定パターン
			string ptnDefine = @"<\%(\[(?<prefix>[WNUL])+\])?{0}(\[(?<num1>[+-]?\d*),(?<num2>[+-]?\d*)\])?\%>";
			// Value is inserted into the pattern as regex text and matching ignores case; the
			// prefix group captures each letter separately, so [WU] yields the two captures W and
			// U.
			MatchCollection mc = Regex.Matches(text,
				string.Format(ptnDefine, this.Value), RegexOptions.IgnoreCase);
			var compare = StringComparison.CurrentCultureIgnoreCase;
			foreach (Match m in mc)
			{
				string swap = this.GetValue(data);
				bool wide = false;
				bool narrow = false;
				bool upper = false;
				bool lower = false;
				foreach (Capture c in m.Groups["prefix"].Captures)
				{
					wide |= string.Equals("W", c.Value, compare);
					narrow |= string.Equals("N", c.Value, compare);
					upper |= string.Equals("U", c.Value, compare);
					lower |= string.Equals("L", c.Value, compare);
				}
				// Width conversion runs before case conversion, matching the order in
				// GetDefinition.
				if (wide)
					swap = SlipData.GetWideText(swap);
				else if (narrow)
					swap = SlipData.GetNarrowText(swap);
				if (upper)
					swap = SlipData.GetUpperText(swap);
				else if (lower)
					swap = SlipData.GetLowerText(swap);
				// An empty start or count becomes -1. With a count, a missing start counts back
				// from the end; without a count, everything from start to the end is taken. For
				// "1234567", [2,3] gives 345, [,3] gives 567, [2,] gives 34567, and no range gives
				// the whole value.
				String startText = m.Groups["num1"].Value;
				String countText = m.Groups["num2"].Value;
				int Start, Count;
				if (string.IsNullOrEmpty(startText))
					Start = -1;
				else
					int.TryParse(startText, out Start);
				if (string.IsNullOrEmpty(countText))
					Count = -1;
				else
					int.TryParse(countText, out Count);
				if (Count <= 0)
					Count = swap.Length - (Start < 0 ? 0 : Start);
				else if (Start < 0)
					Start = swap.Length - (Count < 0 ? 0 : Count);
				// Clamping keeps Substring in range, so an empty value yields an empty string
				// instead of throwing.
				int from = Math.Max(0, Math.Min(swap.Length - 1, Start));
				swap = swap.Substring(
					from,
					Math.Max(0, Math.Min(swap.Length - from, Count)));
				// Replace swaps every identical occurrence at once, so a later match with the same
				// text finds nothing left to change.
				string match = m.Value;
				if (!string.Equals(swap, match))
					text = text.Replace(match, swap);
			}
			return text;
		}
		/// <summary>
		/// 正規表現名から指定値を返します
		/// </summary>
		public string GetValue(SlipData data)
		{
			// Public fields are tried before properties. A missing member, a null value or a null
			// slip, Item or Info falls through to the <?Value?> marker.
			if (string.Equals(this.Types, "SlipData") && data != null)
			{
				Type tp = typeof(SlipData);
				FieldInfo fi = tp.GetField(Value);
				if (fi != null)
				{
					object field = fi.GetValue(data);
					if (field != null)
						return field.ToString();
				}
				PropertyInfo pi = tp.GetProperty(this.Value);
				if (pi != null)
				{
					object property = pi.GetValue(data, null);
					if (property != null)
						return property.ToString();
				}
			}
			else if (string.Equals(this.Types, "ItemData") && data != null && data.Item != null)
			{
				Type tp = typeof(ItemData);
				FieldInfo fi = tp.GetField(Value);
				if (fi != null)
				{
					object field = fi.GetValue(data.Item);
					if (field != null)
						return field.ToString();
				}
				PropertyInfo pi = tp.GetProperty(this.Value);
				if (pi != null)
				{
					object property = pi.GetValue(data.Item, null);
					if (property != null)
						return property.ToString();
				}
			}
			else if (string.Equals(this.Types, "AuctionInfo") && data != null &&
				data.Item != null && data.Item.Info != null)
			{
				Type tp = typeof(AuctionInfo);
				FieldInfo fi = tp.GetField(Value);
				if (fi != null)
				{
					object field = fi.GetValue(data.Item.Info);
					if (field != null)
						return field.ToString();
				}
				PropertyInfo pi = tp.GetProperty(this.Value);
				if (pi != null)
				{
					object property = pi.GetValue(data.Item.Info, null);
					if (property != null)
						return property.ToString();
				}
			}
			return string.Format("<?{0}?>", Value);
		}

		public override bool Equals(object obj)
		{
			RegexClass rd = obj as RegexClass;
			if (rd == null)
				return base.Equals(obj);
			// Two entries are equal when their Name matches, whatever their Value.
			return string.Equals(this.Name, rd.Name);
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override string ToString()
		{
			if (this.IsSpecial)
				return this.Name;
			// Non-special entries are listed as the name followed by the bare <%Value%> form.
			string def = this.GetDefinition(false, false, false, false);
			return string.Format("{0} : {1}", this.Name, def);
		}

		public static List<RegexClass> GetRegexList(bool special)
		{
			// Entries are added in display order; each run of 300 dashes is a special separator
			// row with an empty Value.
			List = new List<RegexClass>();

			//## オークション
			List.Add(new RegexClass("オークションID", "ID", "ItemData"));
			List.Add(new RegexClass("タイトル", "Title"));
			List.Add(new RegexClass("種別(略)", "TypeText1", "ItemData"));
			List.Add(new RegexClass("種別", "TypeText2", "ItemData"));
			List.Add(new RegexClass("自分のID", "User", "ItemData"));
			List.Add(new RegexClass("相手のID", "Partner", "ItemData"));
			List.Add(new RegexClass("現在日時", "Now", "ItemData"));
			List.Add(new RegexClass("終了日時", "Date", "ItemData"));
			List.Add(new RegexClass("個数", "Num", "ItemData"));
			List.Add(new RegexClass("価格", "Price", "ItemData"));
			List.Add(new RegexClass(new string('-', 300), string.Empty, true));
			//## 住所
			List.Add(new RegexClass("郵便番号", "Zip"));
			List.Add(new RegexClass("郵便番号1", "Zip1"));
			List.Add(new RegexClass("郵便番号2", "Zip2"));
			List.Add(new RegexClass("住所", "Address"));
			List.Add(new RegexClass("住所1", "Address1"));
			List.Add(new RegexClass("住所2", "Address2"));
			List.Add(new RegexClass("住所3", "Address3"));
			List.Add(new RegexClass("住所4", "Address4"));
			List.Add(new RegexClass("名前", "Name"));
			List.Add(new RegexClass("名前1", "Name1"));
			List.Add(new RegexClass("名前2", "Name2"));
			List.Add(new RegexClass("電話番号", "Tel"));
			List.Add(new RegexClass("電話番号1", "Tel1"));
			List.Add(new RegexClass("電話番号2", "Tel2"));
			List.Add(new RegexClass("電話番号3", "Tel3"));
			List.Add(new RegexClass(new string('-', 300), string.Empty, true));
			//## 配送
			List.Add(new RegexClass("配送方法", "ShipMethod"));
			List.Add(new RegexClass("追跡番号", "ShipNumber"));
			List.Add(new RegexClass("送料負担", "ShipCharge", "AuctionInfo"));
			List.Add(new RegexClass("発送までの日数", "ShipDays", "AuctionInfo"));
			List.Add(new RegexClass("重さ", "ShipWeight", "AuctionInfo"));
			List.Add(new RegexClass("サイズ", "ShipSize", "AuctionInfo"));
			//## コメント
			List.Add(new RegexClass("コメント(単一行)", "CommentSingle", "ItemData"));
			List.Add(new RegexClass("コメント(複数行)", "CommentMulti", "ItemData"));
			List.Add(new RegexClass("コメント(日付)", "CommentDate", "ItemData"));

			List.Add(new RegexClass(new string('-', 300), string.Empty, true));
			//## 特殊変換
			if (special)
			{
				List.Add(new RegexClass("正規表現(?<name>)",
					"(?<name>(?:.|\n)+?)", true));
				List.Add(new RegexClass("正規表現(${name})", @"${name}", true));
				List.Add(new RegexClass("カンマ", ",", true));
				List.Add(new RegexClass("スペース", " ", true));
				List.Add(new RegexClass("タブ", "\t", true));
				List.Add(new RegexClass("改行(CR)", "<CR>\n", true));
				List.Add(new RegexClass("改行(LF)", "<LF>\n", true));
				List.Add(new RegexClass("改行(CRLF)", "<CRLF>\n", true));
			}

			return List;
		}
	}
}

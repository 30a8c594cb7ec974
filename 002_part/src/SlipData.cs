/*
 * Represents one shipping slip: the recipient's name, address, phone number and postal code, plus
 * the price and the shipping method and number. A slip can be built from an ItemData, copied from
 * another slip, or parsed from raw text. The full constructor splits each raw string into parts
 * with the static regex helpers, and the computed properties join those parts again. Name and
 * Address use the shared Separater when joining. The width and case helpers call Visual Basic
 * StrConv with locale 1041 (Japanese), and SetValue writes any field or property by name through
 * reflection.
 */
using System;
using System.Text.RegularExpressions;
using System.Reflection;

namespace ヤフオク_取引管理アプリ {
	public class SlipData {
		/// <summary>
		/// Static, so changing it changes how Name and Address are joined on every slip.
		/// </summary>
		public static string Separater = " ";

		public ItemData Item;
		public string ItemName { get; set; } = string.Empty;
		public SlipData() {
			this.Title = this.Name1 = this.Name2 = this.Address1 = this.Address2 = this.Address3 = this.Address4 = this.Tel1 = this.Tel2 = this.Tel3 = string.Empty;
			this.ShipMethod = string.Empty;
			this.ShipNumber = string.Empty;
			this.Zip1 = this.Zip2 = this.Price = 0;
		}
		public SlipData(ItemData data) : this() {
			this.Item = data;
			this.Title = data.Title;
			this.Price = data.Price;
		}
		public SlipData(SlipData slip) : this() {
			this.Item = (slip == null) ? null : slip.Item;
			// A null source, or a source with a zero Price, gives the default price of 300000.
			// Title, name, address, phone and postal code are not copied and stay empty.
			this.Price = (slip == null || slip.Price == 0) ? 30_0000 : slip.Price;
			this.ShipMethod = (slip == null) ? string.Empty : slip.ShipMethod;
			this.ShipNumber = (slip == null) ? string.Empty : slip.ShipNumber;
		}
		/// <summary>
		/// Chains through this(data), so Title and Price come from the item. Each helper returns a
		/// fixed-length array pre-filled with empty strings or zeros, so every index below exists
		/// even when a pattern does not match.
		/// </summary>
		public SlipData(ItemData data, string zip, string name, string address, string tel, string method, string number, string url) : this(data) {
			int[] zipnum = SlipData.GetZipNumber(zip);
			this.Zip1 = zipnum[0];
			this.Zip2 = zipnum[1];
			string[] namedat = SlipData.GetNameText(name);
			this.Name1 = namedat[0];
			this.Name2 = namedat[1];
			string[] addressdat = SlipData.GetAddressText(address);
			this.Address1 = addressdat[0];
			this.Address2 = addressdat[1];
			this.Address3 = addressdat[2];
			this.Address4 = addressdat[3];
			string[] teldat = SlipData.GetTelText(tel);
			this.Tel1 = teldat[0];
			this.Tel2 = teldat[1];
			this.Tel3 = teldat[2];
			this.ShipMethod = method;
			this.ShipNumber = number;
		}
		public string Title;
		public string Name1;
		public string Name2;
		public string Tel1;
		public string Tel2;
		public string Tel3;
		public string Address1;
		public string Address2;
		public string Address3;
		public string Address4;
		public int Zip1;
		public int Zip2;
		public int Price;
		public string ShipMethod;
		public string ShipNumber;
		public string FilePath { get; set; } = @"ClickPost\ClickPost.pdf";
		public string FileDir { get; set; } = "ClickPost";
		public string FileName { get; set; } = "ClickPost.pdf";

		/// <summary>
		/// Zip is empty when both parts are zero; otherwise both parts are zero-padded, e.g. Zip1=5
		/// and Zip2=12 give "005-0012".
		/// </summary>
		public string Zip => ((this.Zip1 + this.Zip2) == 0) ? string.Empty : string.Format("{0:D3}-{1:D4}", this.Zip1, this.Zip2);
		public string Name => string.Format("{0}{2}{1}", this.Name1, this.Name2, Separater);
		public string Address => string.Format("{0}{4}{1}{4}{2}{4}{3}", this.Address1, this.Address2, this.Address3, this.Address4, Separater);
		/// <summary>
		/// Tel is empty only when all three parts are empty.
		/// </summary>
		public string Tel => (this.Tel1 + this.Tel2 + this.Tel3 == string.Empty) ? string.Empty : string.Format("{0}-{1}-{2}", this.Tel1, this.Tel2, this.Tel3);

		public static int[] GetZipNumber(string zip) {
			var dest = new int[2];
			for (int i = 0; i < dest.Length; i++) {
				dest[i] = 0;
			}
			// For "123-4567" this gives 123 and 4567. When there is no match, the groups are
			// empty, TryParse fails and leaves 0.
			Match m = Regex.Match(zip, @"(?<zip1>\d{3}).*?(?<zip2>\d{4})");
			int.TryParse(m.Groups["zip1"].Value, out dest[0]);
			int.TryParse(m.Groups["zip2"].Value, out dest[1]);
			return dest;
		}
		public static string[] GetNameText(string name) {
			var dest = new string[2];
			for (int i = 0; i < dest.Length; i++) {
				dest[i] = string.Empty;
			}
			// The string is split at the first run of whitespace: "A B C" gives "A" and "B C".
			// Input without whitespace gives two empty strings.
			Match m = Regex.Match(name, @"(?<name1>.*?)\s+(?<name2>.*?)$");
			dest[0] = m.Groups["name1"].Value;
			dest[1] = m.Groups["name2"].Value;
			return dest;
		}
		public static string[] GetAddressText(string address) {
            string[] dest = new string[4];
			for (int i = 0; i < dest.Length; i++) {
				dest[i] = string.Empty;
			}
			// The appended newline lets the last token end in a separator too. Tokens after the
			// fourth are added to dest[3] with a space, so "a b c d e" gives "a", "b", "c", "d e".
			MatchCollection matches = Regex.Matches(address + "\n", @"(?<address>.+?)[\s\r\n]");
			for (int i = 0; i < matches.Count; i++) {
				string str = matches[i].Groups["address"].Value;
				if (i <= 3) {
					dest[i] = str;
				}
				else {
					dest[3] = $"{dest[3]} {str}";
				}
			}
			return dest;
		}
		public static string[] GetTelText(string tel) {
            string[] dest = new string[3];
			for (int i = 0; i < dest.Length; i++) {
				dest[i] = string.Empty;
			}
			// The pattern is anchored at the end, and the lazy first group grows until the rest
			// fits. "09012345678" gives "090", "1234", "5678", and "03-1234-5678" gives "03",
			// "1234", "5678".
			Match m = Regex.Match(tel, @"(?<tel1>\d{2,3}?)[-ー－―‐－]?(?<tel2>\d{2,4})[-ー－―‐－]?(?<tel3>\d{4})$");
			dest[0] = m.Groups["tel1"].Value;
			dest[1] = m.Groups["tel2"].Value;
			dest[2] = m.Groups["tel3"].Value;
			return dest;
		}

		public override string ToString() {
			// Returns the Title when it is set; otherwise returns the default type name.
			if(!string.IsNullOrEmpty(this.Title)) return this.Title;
			return base.ToString();
		}

		/// <summary>
		/// When wide is false, the text is returned unchanged.
		/// </summary>
		public static string GetText(string text, bool wide) {
			if(!wide) return text;
			return SlipData.GetWideText(text);
		}

		public static string GetWideText(string text) {
			return Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Wide, 1041);
		}
		public static string GetNarrowText(string text) {
			return Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Narrow, 1041);
		}
		public static string GetUpperText(string text) {
			return Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Uppercase, 1041);
		}
		public static string GetLowerText(string text) {
			return Microsoft.VisualBasic.Strings.StrConv(text, Microsoft.VisualBasic.VbStrConv.Lowercase, 1041);
		}
		/// <summary>
		/// Both a field and a property with the given name are tried. Unknown names are ignored,
		/// and only string-typed members can take the value.
		/// </summary>
		public void SetValue(string name, string value) {
			Type type = this.GetType();
			BindingFlags flags =  BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo field = type.GetField(name, flags);
			if(field != null) {
				field.SetValue(this, value);
			}
			PropertyInfo prop = type.GetProperty(name, flags);
			if(prop != null && prop.CanWrite) {
				prop.SetValue(this, value);
			}
		}
	}
}

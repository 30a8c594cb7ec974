/*
 * Wraps one line of an address book as a SlipData row that a list view can show, sort and copy
 * into another slip. The constructor pulls every double-quoted value out of the line and picks a
 * person or office column layout from how many there are. GetObject and GetToolTipText format the
 * result for display, CompareTo orders the rows, and SetData pushes the zip code, and the address
 * when needed, into a target slip.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 拡張 伝票クラス - 住所録の住所・氏名と郵便番号を入れ替え可能
	/// </summary>
	public class ExSlipData : SlipData, IComparable
	{
		// 表示用
		public bool IsOffice;       // 事業所フラグ
		/// <summary>
		/// Direction flag shown in each row; FromAddress is its inverse, so setting either one
		/// changes both.
		/// </summary>
		public bool FromZip;        // 変換元方向(true:郵便番号)
		public string ZipText
		{
			get { return string.Format("〒{0:D3}-{1:D4}", Zip1, Zip2); }
		}
		public string FromText
		{
			get { return FromZip ? "〒→" : "→〒"; }
		}
		public bool FromAddress
		{
			get { return !FromZip; }
			set { FromZip = !value; }
		}
		/// <summary>
		/// 指定１行から住所録の伝票オブジェクトを取得
		/// </summary>
		public ExSlipData(bool fromZip, string line)
		{
			// 行から必要な列を取得する
			MatchCollection mc = Regex.Matches(line, "\"(?<value>.*?)\"");
			// 個人じゃなかったら事業所
			bool isPerson = (mc.Count == 8);
			// Any count other than eight quoted values is read with the office layout, which also
			// fills Name1, Name2 and Address4.
			this.IsOffice = !isPerson;
			this.FromZip = fromZip;
			// 郵便番号を設定する
			string zip = mc[isPerson ? 1 : 6].Groups["value"].Value;
			// The first three characters go to Zip1 and the rest to Zip2, so "1234567" gives 123
			// and 4567, which ZipText shows as 〒123-4567; a part that does not parse as a number
			// leaves 0.
			int.TryParse(zip.Substring(0, 3), out Zip1);
			int.TryParse(zip.Substring(3), out Zip2);
			// 住所を設定する
			this.Address1 = mc[isPerson ? 5 : 2].Groups["value"].Value;
			this.Address2 = mc[isPerson ? 6 : 3].Groups["value"].Value;
			this.Address3 = mc[isPerson ? 7 : 4].Groups["value"].Value;
			// When Address3 equals this exact literal it is cleared.
			if (string.Equals(this.Address3, "以下に掲載がない場合"))
				this.Address3 = string.Empty;
			if (!isPerson)
			{
				this.Name1 = mc[1].Groups["value"].Value;
				this.Name2 = mc[0].Groups["value"].Value;
				this.Address4 = mc[5].Groups["value"].Value;
			}
		}
		/// <summary>
		/// ToolTip表示用のテキストを返します
		/// </summary>
		public string GetToolTipText()
		{
			string from = FromZip ? "郵便番号から住所へ" : "住所から郵便番号へ";
			if (this.IsOffice)	// 事業所のとき
			{
				return string.Format("【{0}】\r\n[事業所]:{1} {2}({3})",
					from, ZipText, Name1, Name2);
			}
			else
			{
				return string.Format("【{0}】\r\n[個人]:{1} {2}", from, ZipText, Address);
			}
		}
		/// <summary>
		/// リストビューに渡すための配列を返します
		/// </summary>
		public object[] GetObject()
		{
			// The row ends with the object itself, so the list view can reach the ExSlipData
			// behind a row.
			return new object[] { FromText, Zip, Address1, Address2,
					Address3, Address4, this };
		}
		/// <summary>
		/// 取引データを設定する処理
		/// </summary>
		public SlipData SetData(SlipData data)
		{
			data.Zip1 = this.Zip1;
			data.Zip2 = this.Zip2;
			// The zip code is always copied, but the address only when the target's address, with
			// Separater removed, does not already contain this address, so a target that holds
			// this address plus more text keeps its own.
			if (!data.Address.Replace(Separater, "").Contains(
					this.Address.Replace(Separater, "")))
			{
				data.Address1 = this.Address1;
				data.Address2 = this.Address2;
				data.Address3 = this.Address3;
				data.Address4 = this.Address4;
			}
			return data;
		}
		/// <summary>
		/// リストビューのソート比較用の関数
		/// </summary>
		public int CompareTo(object obj)
		{
			var esd = obj as ExSlipData;
			if (esd == null)
				return -1;
			// Negated so rows with FromZip true sort first; after that person rows come before
			// office rows, and Address decides the rest.
			int result = (-1) * this.FromZip.CompareTo(esd.FromZip);
			if (result != 0)
				return result;
			// 事業所が下にくるように
			result = this.IsOffice.CompareTo(esd.IsOffice);
			if (result != 0)
				return result;
			// 住所で比較
			result = string.Compare(this.Address, esd.Address);
			return result;
		}
	}
}

/*
 * Holds the trade messages for one auction item and keeps them in step with a Shift-JIS file on
 * disk and with downloaded trade pages. Entries come in three shapes: NaviData for the older
 * message board, NaviBeta for the newer sectioned page, and StoreData for store sales. For the
 * first two, ReadFile1 and WriteFile1 use an XML file with an XSL stylesheet. For store sales,
 * ReadFile2 and WriteFile2 use an HTML file, and a secondary list kept in Item.Navi2 holds the
 * parsed sections. DoWork picks the scraper from IsStore and IsBeta, and the inherited Type bit
 * field carries the bidder and beta flags between reading, scraping and writing. Callers normally
 * read first, so that the counts and flags from the previous save decide which downloaded entries
 * count as new.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
namespace ヤフオク_取引管理アプリ
{
	public class NaviList : DataList
	{
		public string User
		{
			get { return Item.User; }
		}

		public string Partner
		{
			get { return Item.Partner; }
		}

		public string Url
		{
			get { return Item.UrlNavi; }
		}

		public string Dir
		{
			get { return Item.DirNavi; }
		}

		public string FileName
		{
			get { return Item.FileNavi; }
		}

		/// <summary>
		/// Seller details taken from the newer page. While it still contains a '*', it is treated
		/// as masked: NeedSellerInfo reports true and DoWork1b may replace it with an unmasked
		/// copy.
		/// </summary>
		public string SellerInfo = string.Empty;

		/// <summary>
		/// Returns the first entry only when its runtime type is exactly one of the three entry
		/// classes. The check compares exact types, so a derived type falls through to null, and an
		/// empty list also gives null.
		/// </summary>
		public DataClass Data
		{
			get
			{
				if (Count == 0) return null;
				Type type = this[0].GetType();
				if (type.Equals(typeof(NaviData))) return (NaviData)this[0];
				if (type.Equals(typeof(NaviBeta))) return (NaviBeta)this[0];
				if (type.Equals(typeof(StoreData))) return (StoreData)this[0];
				return null;
			}
		}

		/// <summary>
		/// Bit 0 of Type marks the list as seen from the bidder's side, as opposed to the seller's.
		/// </summary>
		public bool IsBidder
		{
			get { return (Type & 1) != 0; }
			set { if (value) Type |= 1; else Type &= ~1; }
		}

		/// <summary>
		/// Bit 1 of Type marks the newer sectioned page format, whose entries are NaviBeta.
		/// </summary>
		public bool IsBeta
		{
			get { return (Type & 2) != 0; }
			set { if (value) Type |= 2; else Type &= ~2; }
		}

		public bool IsStore
		{
			get { return Item != null && Item.IsStore; }
		}

		/// <summary>
		/// Counts messages. In beta mode, section entries flagged IsInfo are left out, so only real
		/// messages count; otherwise every entry counts. DoWork1b compares this stored count with
		/// the downloaded messages to decide which ones are new.
		/// </summary>
		public int Msg
		{
			get
			{
				if (!IsBeta) return Count;
				int count = 0;
				foreach (object data in this)
					if (!((NaviBeta)data).IsInfo)
						count++;
				return count;
			}
		}

		public bool NeedOpenInfo
		{
			// For the seller, this is true when the second entry's text still holds the prompt
			// telling them to press the button that publishes the trade details.
			get { return !IsBidder && IsBeta && Count > 1 && !((NaviBeta)this[1]).Message.IndexOf(@"「取引情報を公開する」ボタンを押すと表示されます。").Equals(-1); }
		}

		public bool NeedSellerInfo
		{
			get { return IsBidder && IsBeta && !string.IsNullOrEmpty(SellerInfo) && !SellerInfo.IndexOf('*').Equals(-1); }
		}

		public bool HasFirst
		{
			// The first message is kept as the last entry, so only the final entry is checked.
			get { return 0 < Count && ((NaviData)this[Count - 1]).IsFirst; }
		}

		public bool DoneShipment
		{
			get { return IsExpired || Data != null && Data.GetType().Equals(typeof(NaviBeta)) && ((NaviBeta)Data).DoneShipment; }
		}

		public bool DoneReceive
		{
			get { return IsExpired || Data != null && Data.GetType().Equals(typeof(NaviBeta)) && ((NaviBeta)Data).DoneReceive; }
		}

		/// <summary>
		/// Captures the relative link of each message window on the older board page; GetNaviList
		/// turns these into full URLs.
		/// </summary>
		private static Regex regexA = new Regex(@"<div\sclass=""ptsBtnOtrWindow""><a\shref=""(?<url>.*?)""");

		private static Regex regexB = new Regex(@"<item>((?:.|\n)+?)</item>");

		private static Regex regexC = new Regex("<date>(?<date>.*?)</date>\r\n" +
			@"<type>(?<type>.*?)</type>\r\n" +
			@"<message>(?<msg>(?:.|\n)+?)</message>");

		/// <summary>
		/// Matches 評価 followed by any of the listed phrases. Incoming partner messages that match
		/// set EvaFlag in DoWork1a and DoWork1b.
		/// </summary>
		internal static Regex regexD = new Regex(@"評価.*?(不要で|無しで|なしで|しない|いりません)+");

		public NaviList() { Name = @"取引ナビ"; }

		/// <summary>
		/// IsBidder is set here, but ReadFile then overwrites the whole Type field from the file
		/// header. The value from ItemData survives only when no file exists yet.
		/// </summary>
		public NaviList(ItemData data)
		{
			Item = data;
			IsBidder = data.Type == 2;
			ReadFile();
		}

		/// <summary>
		/// Builds a multi-line tooltip from the summary and delivery sections of the beta or
		/// secondary list. Separator lines go after the first and ninth summary lines, and another
		/// goes before the delivery block. The trade counts are always appended at the end.
		/// </summary>
		public string GetToolTip()
		{
			List<string> list = new List<string>();
			string line = new string('-', 148);
			char[] split = new char[] { '\r', '\n' };
			StringSplitOptions remove = StringSplitOptions.RemoveEmptyEntries;
			NaviList navi = null;
			if (Data != null && Data is NaviBeta) navi = this;
			// For store items the secondary list filled by DoWork2b takes priority over this list,
			// even when this list is itself beta.
			if (Data != null && Item.Navi2 != null) navi = Item.Navi2;
			if (navi != null)
			{
				foreach (NaviBeta data in navi)
				{
					if (string.Equals(data.Title, @"取引の概要"))
					{
						list.AddRange(data.Message.Split(split, remove));
						if (1 < list.Count) list.Insert(1, line);
						if (9 < list.Count) list.Insert(9, line);
					}
					if (string.Equals(data.Title, @"お届け情報"))
					{
						if (0 < list.Count) list.Add(line);
						list.AddRange(data.Message.Split(split, remove));
					}
				}
			}
			// With no usable sections, the tooltip falls back to the item title.
			if (list.Count == 0) list.Add(Item.Title);
			list.Add(line);
			list.Add(string.Format("取引回数 : {0:#,0}回 (全ID: {1:#,0}回)", Item.Num1, Item.Num2));
			return string.Join("\r\n", list.ToArray());
		}

		/// <summary>
		/// Loads the saved file if there is one. The header's type attribute becomes Type; a
		/// missing header gives 5, which sets bits 0 and 2, so the list reads as bidder and
		/// non-beta. Store items are then parsed as HTML, and all others as XML items.
		/// </summary>
		public void ReadFile()
		{
			if (!File.Exists(FileName)) return;
			Encoding encode = Encoding.GetEncoding("Shift-JIS");
			string text = Utilities.ExFile.ReadAllText(FileName, encode);
			// The header attribute order must match exactly what WriteFile1 writes, or the match
			// fails and the default applies.
			Match match = Regex.Match(text, @"<items msg=""(?<msg>\d+)"" type=""(?<type>\d+)"">");
			Type = match.Success ? Convert.ToInt32(match.Groups["type"].Value) : 5;
			if (IsStore)
				ReadFile2(text);
			else
				ReadFile1(text);
		}

		/// <summary>
		/// Each &lt;item&gt; block becomes one entry, with elements expected in a fixed order
		/// separated by CRLF. The status and from_to elements are optional; when absent, their
		/// groups yield empty strings.
		/// </summary>
		public void ReadFile1(string text)
		{
			foreach (Match match in regexB.Matches(text))
			{
				Regex regex = new Regex("<title>(?<title>.*?)</title>\r\n" +
					"(<status>(?<status>.*?)</status>\r\n)?" +
					"(<from_to>(?<from_to>.*?)</from_to>\r\n)?" +
					"<date>(?<date>.*?)</date>\r\n" +
					"<type>(?<type>.*?)</type>\r\n" +
					@"<message>(?<msg>(?:.|\n)+?)</message>");
				Match m = regex.Match(match.Groups[1].Value);
				if (IsBeta)
				{
					NaviBeta navi = new NaviBeta(m.Groups["title"].Value, m.Groups["status"].Value, m.Groups["date"].Value,
						m.Groups["type"].Value, m.Groups["msg"].Value);
					// On the bidder side, a saved seller-info section is also copied into
					// SellerInfo, so that DoWork1b can reuse it.
					if (IsBidder && navi.Title.Equals(@"出品者情報"))
						SellerInfo = navi.Message;
					Add(navi);
				}
				else
				{
					NaviData navi = new NaviData(m.Groups["date"].Value,
						m.Groups["type"].Value, m.Groups["msg"].Value);
					Add(navi);
				}
			}
		}

		public void ReadFile2(string text)
		{
			ReadFile2a(text);
			ReadFile2b();
		}

		/// <summary>
		/// Normalises line breaks to LF before the stored HTML is handed to StoreData.
		/// </summary>
		public void ReadFile2a(string text)
		{
			text = text.Replace("\r\n", "\n");
			StoreData data = new StoreData(text);
			Add(data);
		}

		/// <summary>
		/// Creates an empty secondary list tied to the same item. It is filled only when DoWork2b
		/// runs after a download.
		/// </summary>
		public void ReadFile2b()
		{
			Item.Navi2 = new NaviList();
			Item.Navi2.Item = Item;
		}

		/// <summary>
		/// Writes the bundled stylesheet resource. With check false, an existing file is kept; with
		/// check true, it is overwritten.
		/// </summary>
		public void WriteXsl(string xsl, bool check)
		{
			if (check || !File.Exists(xsl))
			{
				Encoding encode = Encoding.GetEncoding("Shift-JIS");
				Utilities.ExFile.WriteAllText(xsl, Properties.Resources.navi, encode);
			}
		}

		/// <summary>
		/// Saves to the item's own path, then makes sure navi.xsl sits in the item directory.
		/// Nothing is written when the list is empty.
		/// </summary>
		public void WriteFile()
		{
			WriteFile(FileName);
			if (Count == 0) return;
			WriteXsl(Path.Combine(Dir, @"navi.xsl"), false);
		}

		public void WriteFile(string file)
		{
			if (Count == 0) return;
			if (Item.IsStore)
				WriteFile2(file);
			else
				WriteFile1(file);
		}

		/// <summary>
		/// Builds the XML by string concatenation: a stylesheet processing instruction, a header
		/// carrying Msg and Type, and each entry's own text. Store lists are stamped with type 5 so
		/// that ReadFile later restores the same bits. The target directory is created when
		/// missing.
		/// </summary>
		public void WriteFile1(string file)
		{
			string path = Path.GetDirectoryName(file);
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			string text = @"<?xml version=""1.0"" encoding=""Shift_JIS"" ?>" + "\r\n";
			text += @"<?xml-stylesheet type=""text/xsl"" href=""navi.xsl"" ?>" + "\r\n";
			string type = IsStore ? "5" : Type.ToString();
			text += @"<items msg=""" + Msg.ToString() + @""" type=""" + type + @""">" + "\r\n";
			foreach (NaviData data in this) text += data.GetText(User, Partner);
			text += @"</items>" + "\r\n";
			Encoding encode = Encoding.GetEncoding("Shift-JIS");
			Utilities.ExFile.WriteAllText(file, text, encode);
		}

		public void WriteFile2(string file)
		{
			WriteFile2a(file);
			WriteFile2b(file);
		}

		/// <summary>
		/// Fills the bundled store HTML template. Each marker-delimited block is replaced by the
		/// matching StoreData fragment when that fragment is non-empty; otherwise the template's
		/// placeholder stays.
		/// </summary>
		public void WriteFile2a(string file)
		{
			Encoding encode = Encoding.GetEncoding("Shift-JIS");
			string path = Path.GetDirectoryName(file);
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			string text = Properties.Resources.no_store;
			StoreData data = (StoreData)this[0];
			// A confirmed trade turns the 未確定 label into 確定, while an expired but unconfirmed one
			// has the label removed.
			if (data.IsConfirmed) text = text.Replace(@"未確定", @"確定");
			else if (data.IsExpired) text = text.Replace(@"未確定", string.Empty);
			if (!string.IsNullOrEmpty(data.Body)) text = Regex.Replace(text, @"<!--<&body>-->(?:.|\n)+?<!--<body&>-->", data.Body);
			if (!string.IsNullOrEmpty(data.Info)) text = Regex.Replace(text, @"<!--<&info>-->(?:.|\n)+?<!--<info&>-->", data.Info);
			if (!string.IsNullOrEmpty(data.Policy)) text = Regex.Replace(text, @"<!--<&policy>-->(?:.|\n)+?<!--<policy&>-->", data.Policy);
			if (!string.IsNullOrEmpty(data.First)) text = Regex.Replace(text, @"<!--<&first>-->(?:.|\n)+?<!--<first&>-->", data.First);
			// Swaps the relative spacer image path for an inline data URI, so the saved page does
			// not depend on the remote image.
			text = text.Replace(@"/images/space.gif", @"data:image/gif;base64,R0lGODlhAQABAID/AMDAwAAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
			Utilities.ExFile.WriteAllText(file, text, encode);
		}

		/// <summary>
		/// The secondary list is saved next to the HTML under the same name with an .xml extension,
		/// in the older XML format.
		/// </summary>
		public void WriteFile2b(string file)
		{
			file = Path.ChangeExtension(file, @".xml");
			Item.Navi2.WriteFile1(file);
		}

		/// <summary>
		/// When called from a worker thread, this re-invokes itself on the form's UI thread before
		/// showing any dialog. It then offers to create navi.xsl, but only for .xml targets whose
		/// folder lacks one.
		/// </summary>
		public void PostWork(Form form, string file)
		{
			if (form.InvokeRequired)
			{
				form.Invoke(new postWorkDelegate(PostWork), new object[] { form, file });
				return;
			}
			string xsl = Path.Combine(Path.GetDirectoryName(file), @"navi.xsl");
			if (!File.Exists(xsl) && string.Equals(Path.GetExtension(file), @".xml"))
			{
				string msg = @"『取引ナビ』をブラウザで開くために、" + "\n「XSLファイル」を作成しますか？";
				string cap = @"[取引ナビの保存]";
				// PadRight widens the message text to at least 20 characters.
				if (MessageBox.Show(form, msg.PadRight(20, ' '), cap, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					WriteXsl(xsl, true);
			}
		}

		public void DoWork(BackgroundWorker worker, Utilities.ExWebClient client)
		{
			DoWork(worker, client, true);
		}

		/// <summary>
		/// Skips expired items. Depending on the side and the settings, it first refreshes payment
		/// data (bidder) or receipt data (seller). kantan true downloads these through the client,
		/// while false uses the Set methods instead. It then scrapes the trade page, allowing up to
		/// 3 retries.
		/// </summary>
		public void DoWork(BackgroundWorker worker, Utilities.ExWebClient client, bool kantan)
		{
			if (IsExpired) return;
			if (IsBidder && Properties.Settings.Default.UpdatePaym && Program.MainForm != null && Program.MainForm.Items != null)
				if (!kantan)
					Program.MainForm.Items.SetPaymData(Item);
				else
					Program.MainForm.Items.GetPaymList(client, Item);
			if (!IsBidder && Properties.Settings.Default.UpdateRecv && Program.MainForm != null && Program.MainForm.Items != null)
				if (!kantan)
					Program.MainForm.Items.SetRecvData(Item);
				else
					Program.MainForm.Items.GetRecvList(client, Item);
			int retry = 3;
			if (!IsStore)
				DoWork1(worker, client, retry);
			else
				DoWork2(worker, client, retry);
		}

		/// <summary>
		/// Downloads the trade page and checks its heading for the two error texts. On an error it
		/// waits and retries until num reaches 0 or the worker is cancelled. Starting from 3, that
		/// is at most 4 downloads. An empty download simply stops.
		/// </summary>
		public void DoWork1(BackgroundWorker worker, Utilities.ExWebClient client, int num)
		{
			string html = client.DownloadText(Url);
			if (string.IsNullOrEmpty(html)) return;
			Match match = Regex.Match(html, @"<h1.*?>((?:.|\n)+?)</h1>");
			if (match.Groups[1].Value.Contains(@"システムエラーが発生しました。") ||
				match.Groups[1].Value.Contains(@"指定されたドキュメントは存在しません。"))
			{
				if (0 < num && !worker.CancellationPending)
				{
					Utilities.ExWebClient.Sleep(Utilities.ExWebClient.Wait);
					DoWork1(worker, client, --num);
				}
				return;
			}
			// Beta mode is only ever switched on here, never off. It happens for an empty list
			// whose page lacks the old board's description paragraph, so an existing older-format
			// list stays in that format.
			IsBeta |= (Count == 0 && !Regex.Match(html, @"<p>オークション終了後の取引連絡が行える、非公開の掲示板形式のツールです。</p>").Success);
			if (!IsBeta)
				DoWork1a(worker, client, html);
			else
				DoWork1b(html);
		}

		/// <summary>
		/// Older board. The page lists links to every message, apparently newest first, and only
		/// the links beyond those already stored are downloaded. Each new message is inserted at
		/// the top, in page order.
		/// </summary>
		public void DoWork1a(BackgroundWorker worker, Utilities.ExWebClient client, string html)
		{
			ArrayList list = GetNaviList(html);
			// Example: 5 links and 3 stored entries, one of which is the first message, give
			// 5-3=2, plus 1 for the first message that has no link, so 3 downloads.
			int num = list.Count - Count;
			if (HasFirst)
				num++;
			else if (Item.HasFirst)
			{
				// With no stored first message but one on the item, it is appended at the end
				// after num has been computed, so it does not change the download count.
				NaviData data = new NaviData(null, @"0", Item.FirstMessage);
				Insert(Count, data);
				data.IsPartner = IsBidder;
				// Clears IsBidder and then sets IsFirst to true.
				data.IsFirst = !(data.IsBidder = false);
			}
			for (int i = 0; i < num; i++)
			{
				html = client.DownloadText(list[i].ToString());
				if (string.IsNullOrEmpty(html)) return;
				NaviData data = new NaviData(html);
				Insert(i, data);
				EvaFlag |= data.IsPartner && regexD.Match(data.Message).Success;
				if (worker.CancellationPending) break;
			}
			// IsNew becomes true when at least one message was expected, even if the loop stopped
			// early.
			IsNew = 0 < num;
		}

		/// <summary>
		/// Newer sectioned page. It keeps the previous status count and message count, then
		/// rebuilds the whole list only when trade-info sections are found. If none are found, the
		/// stored list is left untouched. The rebuilt order is: a status entry at index 0, the
		/// summary, the other sections, the messages, and finally the item's first message if there
		/// is one.
		/// </summary>
		public void DoWork1b(string html)
		{
			// Data is the stored first entry, which after a previous run is the status entry; its
			// Cnt is the number of status lines seen last time.
			int cnt = Data == null ? 0 : ((NaviBeta)Data).Cnt;
			int num = Msg;
			Match match0 = Regex.Match(html, "<!-- TradeInfo -->(?<info>(?:.|\n)+?)<!-- /TradeInfo -->");
			MatchCollection mc1 = Regex.Matches(match0.Groups["info"].Value, @"<div class=""decThWrp"">[" + "\n" + @"\s]*(?<title>(?:.|\n)+?)[" + "\n" + @"\s]*</div>(?<content>(?:.|\n)+?)</table>");
			if (mc1.Count <= 0) return;
			Clear();
			IsBeta = true;
			NaviBeta first = new NaviBeta(@"取引の概要");
			Add(first);
			Match match1 = Regex.Match(html, "<!-- ItemInfo -->(?<info>(?:.|\n)+?)<!-- (/)?ItemInfo -->");
			MatchCollection mc11 = Regex.Matches(match1.Groups["info"].Value, @"<dd.*?class=""(?<name>.*?)"".*?>(?<value>(?:.|\n)+?)</dd>");
			string value = string.Empty;
			// Item-info entries: entry 0 is the title, shortened to 65 characters. Entry 1 is
			// split into three lines for unit price, quantity and a computed total. Entry 2 has
			// its date reformatted. Any later entries pass through as name and value.
			for (int i = 0; i < mc11.Count; i++)
			{
				string[] val = new string[3];
				for (int n = (i == 1) ? 3 : 1, j = 0; j < n; j++)
				{
					string mc = mc11[i].Groups["value"].Value;
					if (n == 3)
					{
						if (j == 0)
						{
							mc = val[j] = Regex.Match(mc, @"</span>(?<value>.+?)$").Groups["value"].Value.Replace(@"円", @" 円");
						}
						if (j == 1)
						{
							mc = val[j] = Regex.Match(mc, @"<span.*?>(?<value>.+?)</span>").Groups["value"].Value + @" 個";
						}
						if (j == 2)
						{
							int[] amounts = new int[3];
							// The shipping fee is not in the item block, so it is taken from the
							// trade-info block.
							val[2] = Regex.Match(match0.Groups["info"].Value, @"（送料：.+?円）\s*</div>").Value;
							for (int k = 0; k < 3; k++)
							{
								// Digits are read after the full-width colon up to 円 or 個, with
								// commas stripped. A value that fails to parse stays 0.
								int.TryParse(Regex.Match(val[k], @"：(?<value>.+?)[円個]").Groups["value"].Value.Trim().Replace(@",", string.Empty), out amounts[k]);
							}
							// Example: unit price 1,500, quantity 2 and shipping 800 give 3,800
							// and use the second format. With shipping 0, the shorter format is
							// used.
							int total = amounts[0] * amounts[1] + amounts[2];
							mc = (amounts[2] <= 0) ?
								string.Format("合計金額：{0:#,0} 円（@{1:#,0} x {2:#,0}）", total, amounts[0], amounts[1]) :
								string.Format(@"合計金額：{0:#,0} 円（@{1:#,0} x {2:#,0} + \{3:#,0}）", total, amounts[0], amounts[1], amounts[2]);
							// Item.Num is set to the parsed quantity.
							Item.Num = amounts[1];
						}
					}
					// After tags are removed, splits the text on its first full-width colon into
					// name and value. Text without a colon leaves the value empty.
					Match matchE = Regex.Match(Regex.Replace(mc, @"<[^<^>]*>", string.Empty), @"^[" + "\n" + @"\s]*(?<name>.+?)\s*(：\s*(?<value>.+?))?[" + "\n" + @"\s]*$");
					string name = matchE.Groups["name"].Value;
					string value2 = matchE.Groups["value"].Value;
					if (i == 2)
					{
						DateTime result;
						if (Utilities.NtpDateTime.TryParseEx(value2, out result))
							value2 = string.Format("{0:yyyy年MM月dd日 HH時mm分}", result);
					}
					name = GetTitleName(name, 8);
					if (i == 0 && 65 < name.Length) name = name.Substring(0, 65);
					// The title line is followed by a blank line; every other line is a padded
					// name, a tab and the value.
					value += (i == 0) ? string.Format("{0}\r\n\r\n", name) : string.Format("{0}\t: {1}\r\n", name, value2);
				}
			}
			if (Item != null)
			{
				string name = @"取引回数";
				string value2 = string.Format("{0:#,0}回 (全ID: {1:#,0}回)", Item.Num1, Item.Num2);
				name = GetTitleName(name, 8);
				value += string.Format("{0}\t: {1}\r\n", name, value2);
			}
			if (Item != null)
			{
				// Payment data for the bidder, or receipt data for the seller, is appended as
				// extra name-value lines after a blank line, using that object's own tooltip text.
				if (IsBidder && Item.Paym != null || !IsBidder && Item.Recv != null)
				{
					string[] lines = (IsBidder ? Item.Paym.GetToolTip() : Item.Recv.GetToolTip())
						.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < lines.Length; i++)
					{
						string[] fields = lines[i].Split(new char[] { '\t' });
						string name = GetTitleName(fields[0], 8);
						string value2 = (fields.Length <= 1) ? string.Empty : fields[1];
						if (i == 0) value += "\r\n";
						value += string.Format("{0}\t: {1}\r\n", name, value2);
					}
				}
			}
			first.Message = value.TrimEnd('\r', '\n');
			first.Message = Regex.Replace(first.Message, @"<.*?>", string.Empty);
			// Bit 8 of an entry's Type decides whether it counts as a bidder entry. IsPartner is
			// true when that differs from this list's side.
			first.IsBidder = ((first.Type >> 8) & 1) == 1;
			first.IsPartner = !IsBidder == first.IsBidder;
			foreach (Match match in mc1)
			{
				// The section title is the first run of characters that are not tags and not
				// whitespace, taken after an optional leading tag.
				string title = Regex.Match(match.Groups["title"].Value, @"^(<.+?>)?(?<value>[^<^>^" + "\\s" + @"^" + "\r" + @"^" + "\n" + @"]+)([<" + "\\s" + @"" + "\r" + @"" + "\n" + @"].*?)?").Groups["value"].Value;
				NaviBeta beta = new NaviBeta(title);
				if (title.Equals(@"取引の状況"))
				{
					Insert(0, beta);
					MatchCollection mc2 = Regex.Matches(match.Groups["content"].Value, "<div class=\"decCnfWr\">・(?<status>.*?。)<span class=\"decTradeTime\">(?<date>.*?)</span>");
					string content = string.Empty;
					// Status lines are walked from last to first. Because of this, the entry's
					// Status and Date end up holding those of the first listed line.
					for (int i = mc2.Count - 1; 0 <= i; i--)
					{
						beta.Status = mc2[i].Groups["status"].Value;
						// A line is the partner's when it says something was received (がありました) or
						// lacks the phrase that the user did it (を行いました).
						beta.IsPartner = mc2[i].Groups["status"].Value.Contains(@"がありました") || !mc2[i].Groups["status"].Value.Contains(@"を行いました");
						Utilities.NtpDateTime.TryParseEx(mc2[i].Groups["date"].Value, out beta.Date);
						// Pads the status to 28 characters with full-width spaces, so that the
						// dates line up in the display.
						content += string.Format(@"・{0}", beta.Status).PadRight(28, '　') + "\t: ";
						content += beta.Date.ToString("g");
						if (i != 0) content += "\r\n";
					}
					beta.IsBidder = !(IsBidder == beta.IsPartner);
					beta.IsStatus = true;
					beta.Message = content;
					beta.Message = Regex.Replace(beta.Message, @"<.*?>", string.Empty);
					// The status entry is marked new when more status lines appear than were
					// counted last time.
					IsNew = mc2.Count > cnt;
				}
				else
				{
					Add(beta);
					string content = string.Empty;
					// Bundled-trade sections start from their flattened text, with tags removed
					// and blank lines collapsed. A non-empty row list below then appends to it.
					if (title.StartsWith(@"まとめて取引"))
					{
						content = Regex.Replace(Regex.Replace(Regex.Replace(
							Regex.Replace(match.Groups["content"].Value, "<.+?>", string.Empty), @"\s*(" + "\r" + @"?" + "\n" + @")+\s*", "\r\n"),
							@"^" + @"\r" + @"\n", string.Empty), @"\r" + @"\n$", string.Empty);
					}
					MatchCollection mc2 = Regex.Matches(match.Groups["content"].Value, "<div class=\"decThWrp\">(?<name>.*?)</div>(?:.|\n)+?<div class=\"decCnfWr\">(\n)?(?<value>(?:.|\n)+?)</div>");
					for (int i = 0; i < mc2.Count; i++)
					{
						string x = mc2[i].Groups["value"].Value;
						x = Regex.Replace(x, @"円&nbsp;数量", @"円 / 数量");
						x = Regex.Replace(x, @"個&nbsp;送料", @"個 / 送料");
						x = Regex.Replace(x, @"&nbsp;&nbsp;", @" / ");
						x = Regex.Replace(x, @"&nbsp;", string.Empty);
						x = HttpUtility.HtmlDecode(x);
						x = x.Replace("<br />", @" ");
						x = x.Replace("&nbsp;", @" ");
						x = Regex.Replace(x, @"[" + "\t" + @"\s]*" + "\n" + @"[" + "\t" + @"\s]*", @" ");
						// Subtotal headings and items are first marked with the &r&n token, which
						// survives the tag removal and is turned into CRLF afterwards.
						x = Regex.Replace(x, @"<dt class=""TradeSubTotal__heading"">", @"&r&n" + new string('-', 112) + @"&r&n");
						x = Regex.Replace(x, @"<li class=""TradeSubTotal__item cf"">", @"&r&n・");
						x = Regex.Replace(x, @"<p class=""TradeSubTotal__price"">(?<price>.*?)</p>", @"　（${price}）");
						x = Regex.Replace(x, "<.*?>", string.Empty);
						x = Regex.Replace(x, @"&r&n", "\r\n");
						string[] lines = x.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
						for (int j = 0; j < lines.Length; j++) lines[j] = lines[j].Trim();
						x = string.Join("\r\n", lines);
						// Values that are not URLs are HTML-encoded again.
						if (!Regex.Match(x, @"^https?://", RegexOptions.IgnoreCase).Success)
							x = HttpUtility.HtmlEncode(x);
						string name = mc2[i].Groups["name"].Value;
						name = Regex.Replace(name, "<.+?>", string.Empty);
						name = GetTitleName(name, 8);
						x = Regex.Replace(x, @"<.+?>(?<tag>.*?)(</.+?>)?", @"${tag}");
						// Drops a trailing breakdown block, meaning a dashed line followed by 内訳：.
						x = Regex.Replace(x, @"\r\n-+?\r\n内訳：(?:.|\n)+?$", string.Empty);
						content += name + "\t: ";
						content += x;
						if (i != mc2.Count - 1) content += "\r\n";
					}
					// A section with a single notice span replaces its content with that notice.
					Match matchX = Regex.Match(match.Groups["content"].Value, "<span class=\"decNnEntTxt\">(?<value>.*?)</span>");
					if (matchX.Success)
					{
						content = @"・" + matchX.Groups["value"].Value;
					}
					// For the bidder's seller-info section, a stored unmasked SellerInfo wins over
					// the page. Otherwise an unmasked copy from the page is remembered.
					if (IsBidder && beta.Title.Equals(@"出品者情報"))
					{
						if (!string.IsNullOrEmpty(SellerInfo) && SellerInfo.IndexOf('*').Equals(-1))
							content = SellerInfo;
						else if (!string.IsNullOrEmpty(content) && content.IndexOf('*').Equals(-1))
							SellerInfo = content;
					}
					beta.Message = content;
					beta.Message = Regex.Replace(beta.Message, @"<.*?>", string.Empty);
					beta.IsBidder = ((beta.Type >> 8) & 1) == 1;
					beta.IsPartner = !IsBidder == beta.IsBidder;
				}
			}
			// When the page had no status section, a synthetic one is put at index 0, with Type
			// bits 1 to 3 set and marked as a bidder status entry. It counts as new only on a list
			// that had no previous status count.
			if (0 < Count && !((NaviBeta)this[0]).IsStatus)
			{
				NaviBeta beta = new NaviBeta(@"取引の状況");
				Insert(0, beta);
				beta.Type |= 1 << 1 | 1 << 2 | 1 << 3;
				beta.IsStatus = beta.IsBidder = true;
				beta.IsPartner = !(IsBidder == beta.IsBidder);
				beta.Message = string.Format(@"・{0}。", beta.Status);
				beta.Message = Regex.Replace(beta.Message, @"<.*?>", string.Empty);
				IsNew |= cnt == 0;
			}
			Match match2 = Regex.Match(html, "<!-- MsgForm -->" + "\n" + @"\s*<div class=""acMdMsgForm"">(?<msg>(?:.|\n)+?)<!-- /MsgForm -->");
			// Each message match captures the role id, the displayed sender, the time and the
			// body.
			MatchCollection mc3 = Regex.Matches(match2.Groups["msg"].Value, "<p id=\"(?<id1>.*?)\">(?<id2>.*?)</p>[" + "\n" + @"\s]*<span class=""decTime"">(?<date>.*?)</span>[" + "\n" + @"\s]*</dt>[" + "\n" + @"\s]*<dd id=""body"">(?<content>(?:.|\n)+?)</dd>");
			for (int i = 0; i < mc3.Count; i++)
			{
				Match m = mc3[i];
				NaviBeta beta = new NaviBeta();
				Add(beta);
				Utilities.NtpDateTime.TryParseEx(m.Groups["date"].Value, out beta.Date);
				beta.Message = m.Groups["content"].Value.Replace("<br />" + "\n", "\r\n");
				beta.Message = Regex.Replace(beta.Message, "<.*?>", string.Empty);
				// The body is HTML-decoded twice and then URL-decoded, before NaviData.GetMessage
				// finishes it.
				beta.Message = HttpUtility.HtmlDecode(beta.Message);
				beta.Message = HttpUtility.HtmlDecode(beta.Message);
				beta.Message = HttpUtility.UrlDecode(beta.Message);
				beta.Message = NaviData.GetMessage(beta.Message);
				// The role id buyerid marks a bidder message, and a sender shown as anything other
				// than あなた marks the partner.
				beta.IsBidder = m.Groups["id1"].Value.Equals(@"buyerid");
				beta.IsPartner = !m.Groups["id2"].Value.Equals(@"あなた");
				// Only the first mc3.Count-num messages are checked for the rating phrase, which
				// treats the page as listing newest first. Example: 5 messages with 3 stored
				// checks indices 0 and 1.
				if (mc3.Count - i > num)
					EvaFlag |= beta.IsPartner && regexD.Match(beta.Message).Success;
			}
			if (Item.HasFirst)
			{
				// The type string 1280 is passed for the item's first message.
				NaviBeta beta = new NaviBeta(null, @"1280", Item.FirstMessage);
				Add(beta);
				beta.IsPartner = IsBidder;
				beta.IsFirst = !(beta.IsBidder = false);
			}
			IsNew |= mc3.Count > num;
		}

		/// <summary>
		/// Fills SellerInfo from the seller-info table of the page, unless an unmasked copy is
		/// already held. Names are padded with full-width spaces to 8 characters, and each row
		/// becomes one line.
		/// </summary>
		public void DoWork1c(string html)
		{
			if (!string.IsNullOrEmpty(SellerInfo) && SellerInfo.IndexOf('*').Equals(-1)) return;
			Match match0 = Regex.Match(html, "<!-- TradeInfo -->(?<info>(?:.|\n)+?)<!-- /TradeInfo -->");
			Match match1 = Regex.Match(match0.Groups["info"].Value, @"<div class=""decThWrp"">出品者情報[" + "\n" + @"\s]*</div>(?<content>(?:.|\n)+?)</table>");
			MatchCollection mc0 = Regex.Matches(match1.Groups["content"].Value, @"<div class=""decThWrp"">(?<name>.*?)</div>(?:.|\n)+?<div class=""decCnfWr"">(\n)?(?<value>.*?)</div>");
			string value1 = string.Empty;
			for (int i = 0; i < mc0.Count; i++)
			{
				string mc = mc0[i].Groups["value"].Value;
				mc = mc.Replace("<br />", @" ");
				mc = mc.Replace("&nbsp;", @" ");
				value1 += mc0[i].Groups["name"].Value.PadRight(8, '　') + "\t: ";
				value1 += Regex.Replace(mc, @"<.+?>(?<tag>.*?)(</.+?>)?", @"${tag}");
				if (i != mc0.Count - 1) value1 += "\r\n";
			}
			SellerInfo = value1;
		}

		/// <summary>
		/// Store path. It downloads the order form page and refreshes the secondary list, unless
		/// the trade is confirmed and the page says the trade info has been deleted. The main
		/// StoreData is rebuilt only while the stored data is unconfirmed or lacks the store info
		/// or the policy.
		/// </summary>
		public void DoWork2(BackgroundWorker worker, Utilities.ExWebClient client, int num)
		{
			// 取引ナビの取得
			string html = client.DownloadText(Item.UrlForm);
			if (string.IsNullOrEmpty(html)) return;
			if (Data == null || !((StoreData)Data).IsConfirmed ||
				!Regex.Match(html, @"<p.*?>※取引情報は、表示期間が終了したため、削除されました。</p>").Success)
				DoWork2b(html);
			if (Data == null || !((StoreData)Data).IsConfirmed ||
				!((StoreData)Data).HasInfo || !((StoreData)Data).HasPolicy)
			{
				#region 503 エラーの処理
				// The busy or over-90-days notice is retried like the errors in DoWork1, at most
				// num more times. It only applies when a rebuild is needed.
				if (Regex.Match(html, "<P>\n現在オーダーフォームにアクセスできません。<BR><BR>アクセスが集中しているか、終了日から90日を過ぎたオークションです。\n <P>").Success)
				{
					if (0 < num && !worker.CancellationPending)
					{
						Utilities.ExWebClient.Sleep(Utilities.ExWebClient.Wait);
						DoWork2(worker, client, --num);
					}
					return;
				}
				#endregion
				DoWork2a(client, html);
			}
		}

		/// <summary>
		/// Assembles four HTML fragments, each wrapped in the same marker comments that WriteFile2a
		/// replaces in the template: the trade body, the store info, the privacy policy and the
		/// first message. Info and policy are downloaded only when the stored data lacks them;
		/// otherwise they are reused. The list is then replaced by a single new StoreData.
		/// </summary>
		public void DoWork2a(Utilities.ExWebClient client, string html)
		{
			StoreData data = Data as StoreData;
			string body, info, policy;
			#region 取引情報の取得
			string summary = Regex.Match(html,
				"<div class=\"TradeSummary__table TradeSummary__table--inset\">(?<body>(?:.|\n)+?)\\s*</div>").Groups["body"].Value;
			string detail = Regex.Match(html,
				"<div class=\"TradeDetail__inner js-expandContent\">\n[\\s\t\\r\\n]*<ul.*?>(?<body>(?:.|\n)+?)\\s*</div>[\\s\t\\r\\n]*<!-- 取引情報エクスパンドの中身はここまで-->").Groups["body"].Value;
			// The summary is wrapped in a list item titled 取引情報, and comments and blank lines are
			// stripped, but only when both blocks were found. Otherwise the raw captures are
			// concatenated.
			if (!string.IsNullOrEmpty(summary) && !string.IsNullOrEmpty(detail))
			{
				summary = Regex.Replace(summary, "<!--(?:.|\n)+?-->", string.Empty);
				string[] lines = summary.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				summary = "<ul>\n    <li>\n        <dl>\n            <dt>取引情報</dt>\n            <dd>\n" + string.Join("\r\n", lines) + "\n            </dd>\n        </dl>\n    </li>\n";
				detail = Regex.Replace(detail, "<!--(?:.|\n)+?-->", string.Empty);
				lines = detail.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				detail = string.Join("\r\n", lines);
			}
			body = summary + detail;
			body = Regex.Replace(body, @"(?<!\r)\n", "\r\n").Trim('\r', '\n', '\t');
			// Attributes are stripped from common block tags, and div tags are then removed
			// entirely.
			body = Regex.Replace(body, @"<(?<tag>(p|div|ul|li|dl|dt|dd)).*?>", @"<${tag}>");
			body = Regex.Replace(body, @"</?div.*?>", string.Empty);
			body = Regex.Replace(body, @"<!--.*?-->", string.Empty);
			body = Regex.Replace(body, @"\n[\s\t]*\n", @"\n");
			// The page's action button becomes a link that switches the saved page to its second
			// tab.
			body = Regex.Replace(body, @"<a class=""Button Button--medium Button--normal"".+?>",
				@"<a href=""#tab2"" class=""tab2"" onclick=""ChangeTab('2'); return false;"">");
			Regex regex1 = new Regex(@"(?<=\n\n<!--<dt name=""confirmed"">).*?(?=</dt>-->\n\n)");
			// Makes sure the confirmed placeholder comment exists, so that a paid state can be
			// written into it. A paid page sets its text to 取引番号.
			if (!regex1.Match(body).Success) body += "\n\n" + @"<!--<dt name=""confirmed""></dt>-->" + "\n\n";
			if (Regex.Match(html, @"<span class=""Button.*?>お支払い済</span>").Success)
				body = regex1.Replace(body, @"取引番号");
			body = "<!--<&body>-->\r\n<td>\r\n" + body + "\r\n</td>\r\n<!--<body&>-->";
			// For a decided trade, the address and payment block is replaced with the stored
			// decision text.
			if (data != null && data.IsDecided)
				body = Regex.Replace(body, @"<!--" + "\n" + @"ADDRESS＆PAY" + "\n" + @"-->(?:.|" + "\n" + @")+?<!--" + "\n" + @"/ADDRESS＆PAY" + "\n" + @"-->", data.Decision);
			#endregion
			#region 店舗情報の取得
			if (data == null || !data.HasInfo)
			{
				info = client.DownloadText(Item.UrlStore);
				info = Regex.Match(info, "(?<info><!--会社概要 -->" + "\n" + @"<TABLE.*?><TR>(?:.|\n)+?)</TD></TR></TABLE>" + "\n\n" + @"</TD></TR>" + "\n" + @"</TABLE>" + "\n" + @"<!--/メイン -->", RegexOptions.IgnoreCase).Groups["info"].Value;
				if (!string.IsNullOrEmpty(info))
				{
					info = Regex.Replace(info, @"<A href=""index\?target=.+?\&policy=1""><B>プライバシーポリシーについて</B></A>", string.Empty, RegexOptions.IgnoreCase);
					info = Regex.Replace(info, @"<A.*?>(?<tag>.*?)</A>", @"${tag}");
					info = Regex.Replace(info, @"(?<!\r)\n", "\r\n").Trim('\r', '\n', '\t');
					info = @"<!--<&info>-->" + "\r\n" + info + @"" + "\r\n" + @"<!--<info&>-->";
				}
			}
			else
			{
				info = data.Info;
			}
			if (data == null || !data.HasPolicy)
			{
				policy = client.DownloadText(Item.UrlPolicy);
				policy = Regex.Match(policy, @"<TABLE.*?>" + "\n" + @"<TR><TD bgcolor=""#ffe566""><B>プライバシーポリシーについて</B></TD></TR>(?<policy>(?:.|\n)+?)</TD></TR></TABLE>" + "\n" + @"</TD></TR>" + "\n" + @"</TABLE>" + "\n" + @"<!--/メイン -->", RegexOptions.IgnoreCase).Groups["policy"].Value;
				if (!string.IsNullOrEmpty(policy))
				{
					policy = Regex.Replace(policy, @"(?<!\r)\n", "\r\n").Trim('\r', '\n', '\t');
					policy = @"<!--<&policy>-->" + "\r\n" + policy + @"" + "\r\n" + @"<!--<policy&>-->";
				}
			}
			else
			{
				policy = data.Policy;
			}
			#endregion
			string first = Item.FirstMessage;
			if (string.IsNullOrEmpty(first))
			{
				// Without a first message on the item, the store's message paragraph on the page
				// is used. If that is also missing, the previously stored fragment is kept.
				Match match = Regex.Match(html, "<p class=\"StoreMessage__text.*?>((?:.|\n)+?)</p>");
				if (match.Success) first = match.Groups[1].Value;
			}
			if (!string.IsNullOrEmpty(first))
			{
				first = first.Replace("\r\n", "<br />\r\n");
				first = "<tr><td>\r\n" + first + "\r\n</td></tr>";
				first = @"<!--<&first>-->" + "\r\n" + first + @"" + "\r\n" + @"<!--<first&>-->";
			}
			else if (data != null && !string.IsNullOrEmpty(data.First)) first = data.First;
			StoreData store = new StoreData(body, info, policy, first);
			store.GetMessageInfo();
			// A body that is not empty gets the item's date on the new StoreData.
			if (!string.IsNullOrEmpty(body)) store.Date = Item.Date;
			if (Count != 0) Clear();
			Add(store);
			// IsNew is only ever raised here, and a confirmed trade raises it.
			IsNew |= store.IsConfirmed;
		}

		/// <summary>
		/// Rebuilds Item.Navi2 from the store page in the NaviBeta layout: the trade-summary title
		/// row, a product summary with trade counts and payment or receipt lines, one entry per
		/// detail section, and then the messages. Any exception is logged, which leaves Navi2
		/// partly filled.
		/// </summary>
		public void DoWork2b(string html)
		{
			try
			{
				Item.Navi2 = new NaviList();
				Item.Navi2.Item = Item;
				#region 取引の概要
				MatchCollection summaries = Regex.Matches(html, @"<div class=""TradeSummary"">(?<value>(?:.|\n)+?)<!-- /.TradeSummary__table -->");
				// Only the first summary block is used.
				for (int i = 0; i < 1 && i < summaries.Count; i++)
				{
					string value1 = summaries[i].Groups["value"].Value;
					string title1 = Regex.Match(value1, @"<h2 class="".+__title"">(?<value>.+?)</h2>").Groups["value"].Value;
					string name1 = Regex.Match(value1, @"<dt class="".+__name"">(?<value>.+?)</dt>").Groups["value"].Value;
					string value2 = Regex.Match(value1, @"<dd class="".+__description"">(?<value>.+?)</dd>").Groups["value"].Value;
					NaviBeta beta = new NaviBeta(title1);
					Item.Navi2.Add(beta);
					string message = string.Empty;
					name1 = GetTitleName(name1, 8);
					message += string.Format(@"{0}" + "\t" + @": {1}", name1, value2);
					if (i != summaries.Count - 1) message += "\r\n";
					beta.Message = message;
				}
				MatchCollection mc1 = Regex.Matches(Regex.Match(html, @"<div class=""ProductInfo__body"">(?<value>(?:.|\n)+?)</div>").Groups["value"].Value, @"<dd.*?>(?<value>(?:.|\n)+?)</dd>");
				NaviBeta summary = new NaviBeta(@"取引の概要");
				Item.Navi2.Add(summary);
				string message1 = string.Empty;
				for (int m = 0; m < mc1.Count; m++)
				{
					string mc = mc1[m].Groups["value"].Value;
					// Product entry 1 holds two tagged values, quantity then price, and yields two
					// lines; every other entry yields one.
					for (int n = (m == 1) ? 2 : 1, j = 0; j < n; j++)
					{
						string text = Regex.Replace(mc, "<.+?>", string.Empty);
						if (m == 1)
						{
							MatchCollection tags = Regex.Matches(mc, "<.+?>(?<value>.+?)</.+?>");
							if (j < tags.Count) text = tags[j].Groups["value"].Value;
						}
						int colon = text.IndexOf(@"：");
						string name = (colon == -1) ? text : text.Substring(0, colon);
						string value2 = (colon == -1) ? text : text.Substring(colon + 1, text.Length - (colon + 1));
						name = GetTitleName(name, 8);
						if (m == 1 && j == 0) value2 += @" 個";
						if (m == 2 || j == 1)
							value2 = value2.Replace(@"円", @" 円");
						if (m == 5) value2 = value2.Replace(@"（評価）", string.Empty);
						message1 += string.Format("{0}\t:{1}", name, value2);
						// For entry 0 the accumulated text is replaced by the bare value followed
						// by a blank line, so the product name heads the summary without a label.
						if (m == 0) message1 = value2 + "\r\n";
						message1 += "\r\n";
					}
				}
				summary.Message = message1;
				if (Item != null)
				{
					string name = @"取引回数";
					string value2 = string.Format("{0:#,0}回 (全ID: {1:#,0}回)", Item.Num1, Item.Num2);
					name = GetTitleName(name, 8);
					message1 += string.Format("{0}\t: {1}\r\n", name, value2);
				}
				if (Item != null)
				{
					if (IsBidder && Item.Paym != null || !IsBidder && Item.Recv != null)
					{
						string[] lines = (IsBidder ? Item.Paym.GetToolTip() : Item.Recv.GetToolTip())
							.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
						for (int k = 0; k < lines.Length; k++)
						{
							string[] fields = lines[k].Split(new char[] { '\t' });
							string name = GetTitleName(fields[0], 8);
							string value2 = (fields.Length <= 1) ? string.Empty : fields[1];
							if (k == 0) message1 += "\r\n";
							message1 += string.Format("{0}\t: {1}\r\n", name, value2);
						}
					}
				}
				summary.Message = message1.TrimEnd('\r', '\n');
				summary.Message = Regex.Replace(summary.Message, @"<.*?>", string.Empty);
				summary.IsBidder = ((summary.Type >> 8) & 1) == 1;
				summary.IsPartner = !IsBidder == summary.IsBidder;
				#endregion
				#region その他の情報
				MatchCollection mc2 = Regex.Matches(Regex.Match(html, "<div class=\"TradeDetail__body is-expandClose js-expand\">(?<value>(?:.|\n)+?)</ul>").Groups["value"].Value, "<li class=\"TradeDetail__item\">(?<value>(?:.|\n)+?)</li>");
				foreach (Match match in mc2)
				{
					string value1 = match.Groups["value"].Value;
					string title = Regex.Match(value1, @"<dt class=""TradeDetail__itemTitle"">(?<name>.+?)</dt>").Groups["name"].Value;
					NaviBeta beta = new NaviBeta(title);
					Item.Navi2.Add(beta);
					string message = string.Empty;
					MatchCollection mc3 = Regex.Matches(value1, @"<dl class=""TradeDetail__row"">(?<value>(?:.|\n)+?)</dl>");
					for (int i = 0; i < mc3.Count; i++)
					{
						Match match2 = Regex.Match(mc3[i].Groups["value"].Value, @"<dt class=""TradeDetail__name"">(?<name>.+?)</dt>[\r\n\s]*<dd class=""TradeDetail__description"">(?<value>(?:.|\n)+?)</dd>");
						string tsname = Regex.Replace(match2.Groups["name"].Value, @"<.+?>", string.Empty);
						string tsvalue = Regex.Replace(Regex.Replace(match2.Groups["value"].Value, @"\s+", @" "), @"[\r\n\s^ ]*", string.Empty);
						tsvalue = HttpUtility.HtmlDecode(tsvalue);
						tsname = GetTitleName(tsname, 8);
						message += tsname + "\t: ";
						message += Regex.Replace(tsvalue, @"<.+?>(?<tag>.*?)(</.+?>)?", @"${tag}");
						if (i != mc3.Count - 1) message += "\r\n";
					}
					if (mc3.Count == 0)
					{
						message = Regex.Match(value1, @"<p class=""TradeDetail__itemText"">(?<value>(?:.|\n)+?)</p>").Groups["value"].Value;
						message = Regex.Replace(Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(message, @"\s+", @" "), @"[\r\n\s^ ]*", string.Empty)), "<BR>", "\r\n", RegexOptions.IgnoreCase), "<.+?>$", string.Empty);
					}
					// The seller-info section also gets the store's company table rows from the
					// stored StoreData info, with a 〒 mark before address-like names.
					if (string.Equals(title, @"出品者情報"))
					{
						StoreData store = (Count <= 0) ? null : this[0] as StoreData;
						if (store != null)
						{
							MatchCollection mc4 = Regex.Matches(Regex.Match(store == null ? string.Empty : store.Info, @"<!--会社概要 -->(?:.|\n)+?<!--/会社概要 -->").Value, @"<tr.*?>\s*"+"\r?\n"+@"\s*<td.*?>(?<name>.+?)</td>(?<value>(?:.|\n)+?)</tr>");
							for (int i = 0; i < mc4.Count; i++)
							{
								Match match2 = mc4[i];
								string mcname = Regex.Replace(match2.Groups["name"].Value, "<.+?>", string.Empty).Trim();
								string mcvalue = Regex.Replace(Regex.Replace(match2.Groups["value"].Value, "<.+?>", " ").Trim(), @"\s*\r?\n\s*", " ");
								mcvalue = HttpUtility.HtmlDecode(mcvalue);
								mcname = GetTitleName(mcname, 8);
								message += mcname + "\t: ";
								if (mcname.StartsWith(@"本店住所") || mcname.StartsWith(@"業務地")) message += "〒";
								message += mcvalue;
								if (i != mc4.Count - 1) message += "\r\n";
							}
						}
					}
					beta.Message = message;
					beta.IsBidder = ((beta.Type >> 8) & 1) == 1;
					beta.IsPartner = !IsBidder == beta.IsBidder;
				}
				#endregion
				#region メッセージ
				MatchCollection mc5 = Regex.Matches(Regex.Match(html, @"<ul class=""Message__items js-message-list"">(?<value>(?:.|\n)+?)</ul>").Groups["value"].Value, @"<li class=""Message__item Message__item--(?<name>.+?)"">(?<value>(?:.|\n)+?)</li>");
				foreach (Match match in mc5)
				{
					string name = match.Groups["name"].Value;
					string value1 = match.Groups["value"].Value;
					string date = Regex.Match(value1, @"<time.+?>(?<value>.+?)</time>").Groups["value"].Value;
					string value2 = HttpUtility.HtmlDecode(Regex.Match(value1, @"<dd.+?>(?<value>.+?)</dd>").Groups["value"].Value);
					value2 = Regex.Replace(value2, @"<BR>", "\r\n", RegexOptions.IgnoreCase);
					value2 = Regex.Replace(value2, @"<.+?>$", string.Empty);
					NaviBeta beta = new NaviBeta();
					Item.Navi2.Add(beta);
					Utilities.NtpDateTime.TryParseEx(date, out beta.Date);
					// A message item whose class suffix starts with own is the user's; any other
					// suffix is the partner's.
					beta.IsPartner = !name.StartsWith(@"own");
					beta.Message = value2;
				}
				#endregion
			}
			catch (Exception ex)
			{
				Program.AppendLog(ex);
			}
		}

		/// <summary>
		/// Pads a label with spaces to num*2 Shift-JIS bytes, which lines up tab-separated columns.
		/// Example: 取引回数 is 8 bytes, so with num 8 four full-width spaces are added to reach 16.
		/// ABC is 3 bytes, so it gets one half-width space and six full-width spaces. Labels
		/// already longer than the width come back unchanged.
		/// </summary>
		public static string GetTitleName(string name, int num)
		{
			Encoding encode = Encoding.GetEncoding("Shift-JIS");
			int nn = num * 2 - encode.GetByteCount(name);
			if (nn % 2 == 1) name += " ";
			if (1 < nn) name += new string('　', nn / 2);
			return name;
		}

		/// <summary>
		/// Refreshes from the web, then writes to the given file unless the worker was cancelled.
		/// </summary>
		public void SaveNavi(BackgroundWorker worker, Utilities.ExWebClient client, string file)
		{
			DoWork(worker, client);
			if (!worker.CancellationPending) WriteFile(file);
		}

		private ArrayList GetNaviList(string html)
		{
			ArrayList list = new ArrayList();
			foreach (Match m in regexA.Matches(html))
			{
				#region URL を追加する
				// Captured links are relative, so each one gets the contact host prepended.
				string url = @"https://contact.auctions.yahoo.co.jp";
				url += m.Groups[@"url"].Value;
				list.Add(url);
				#endregion
			}
			return list;
		}

		/// <summary>
		/// Shows the store summary text, or the message count followed by the first entry, and
		/// gives an empty string for an empty list.
		/// </summary>
		public override string ToString()
		{
			if (Data != null)
			{
				Type type = Data.GetType();
				if (type.Equals(typeof(StoreData)))
				{
					return Data.ToString();
				}
				if (type.Equals(typeof(NaviData)))
				{
					return string.Format(@"{0} 件 {1}", Msg, Data);
				}
				if (type.Equals(typeof(NaviBeta)))
				{
					return string.Format(@"{0} 件 {1}", Msg, Data);
				}
			}
			return string.Empty;
		}
	}
}

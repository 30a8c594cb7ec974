/*
 * Keeps one auction transaction (a listing that ended with or without a buyer, or a won bid),
 * stores it as one tab-separated text line, and derives local file paths and site URLs from ID,
 * Title, User, Partner and the packed Flag. The text constructor and GetText read and write that
 * line, and DoWork, GetEvaData and the Send methods fill or update the record from downloaded
 * pages. Save and the SaveHtml overloads store the page, its images, bid history and Q&A pages
 * under a per-user folder tree and rewrite links to the local copies. SaveFlag checks which of
 * those files exist. Long saves run on a BackgroundWorker: they report progress and poll
 * CancellationPending, and PostWork returns to the UI thread to clean up.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Globalization;
using System.Web;
using System.Collections.Specialized;
using Utilities;
using Microsoft.VisualBasic.FileIO;

using ヤフオク_取引管理アプリ.Properties;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// Flag packs the state: bits 0–1 hold Type, and the single bits 4, 16, 32, 64, 128, 256, 512,
	/// 1024, 2048 and 0x100000 back the boolean properties below. Bits 12–15 hold OldFlag. GetText
	/// writes Flag in hex and the text constructor reads it back.
	/// </summary>
	public class ItemData : IComparable
	{
		/// <summary>
		/// Both arrays are indexed by Type and have three entries, so Type must be 0, 1 or 2. The
		/// types2 names are also used as folder names in the Dir paths.
		/// </summary>
		private static string[] types1 = new string[] { "出", "出", "落" };
		private static string[] types2 = new string[] { "出品終了分(落札者あり)", "出品終了分(落札者なし)", "落札分" };
		/// <summary>
		/// Matches a backslash, whitespace, '/', ':', '*', '?', '"', '&lt;', '&gt;' or '|'.
		/// FileName removes these from Title so it can be used in a file name.
		/// </summary>
		private static Regex regex = new Regex(@"[\\\s/:*\?""<>\|]");
		/// <summary>
		/// Captures the text between the AUCTION-INFO comment markers as block1 and between the
		/// RATION-INFO markers as block2. The markers must be separated by exactly the newlines
		/// written here, or the match fails.
		/// </summary>
		private static Regex regexEva = new Regex(@"<!--\nAUCTION-INFO\n-->(?<block1>(?:.|\n)+?)<!--\n/AUCTION-INFO\n-->\n\n<!--\nRATION-INFO\n-->(?<block2>(?:.|\n)+?)<!--\n/RATION-INFO\n-->");
		/// <summary>
		/// Each match is one SMALL table cell; group 2 is the cell text, with any enclosing bold
		/// tags excluded.
		/// </summary>
		private static Regex regexEvaCell = new Regex("<TD VALIGN=\"top\".*?><SMALL>(<B>)?((?:.|\n)+?)(</B>)?</SMALL></TD>");
		private static Regex regex3 = new Regex("<td class=\"decTabHead01Off\"><p><a href=.*?>連絡掲示板（(?<msg>[\\d,]+)）</a></p></td>");
		private static Regex regexA2 = new Regex("<img\\ssrc=\"(?<img>.*?)\"");
		private Regex regexB1b = new Regex("<div.*?class=\"ProductExplanation__commentBody.*?\".*?>(\r?\n)*(?<text>(?:.|\n)+?)(\r?\n)*\\s*</div>\\s*\r?\n\\s*</div>\\s*\r?\n\\s*</div>\\s*\r?\n\\s*</div>\\s*<!-- /adoc -->\\s*\r?\n");
		private static Regex regexB1a = new Regex("<div id=\"acMdUsrPrv\" class=\"modUsrPrv.*?\">(\r?\n)*<table.*?><tr><td>\r?\n<p>\r?\n(?<text>(?:.|\n)+?)\r?\n</p>\r?\n</td></tr></table>(\r?\n)*</div>(\r?\n)*<div class=\"untFoot\">");
		private static Regex regexB2 = new Regex("<img.*?src=\"?(?<img>.*?)[\"\\s>]", RegexOptions.IgnoreCase);
		/// <summary>
		/// Used by Equals, when it compares Partner, and by the text constructor, when it looks for
		/// a "0x" prefix on the flag column.
		/// </summary>
		public StringComparison IgnoreCase = StringComparison.CurrentCultureIgnoreCase;
		public NumberStyles HexStyle = NumberStyles.HexNumber;

		/// <summary>
		/// Loaded once and shared: Thumbnail returns these same instances for every item that has
		/// no saved image or when thumbnails are hidden.
		/// </summary>
		static readonly Image no_image = Resources.no_image;
		static readonly Image blank_image = Resources.blank_image;

		public AuctionInfo Info;
		public CommentData Comment;

		public object Tag;
		public string ID;
		public string Title;
		public string User;
		public string Partner;
		public string Category = string.Empty;
		public string Page;
		public string Oid;
		public string Edit;
		public string Nr;
		public int Price;
		public int Msg;
		public int Flag;
		public int Num1;
		public int Num2;
		public int Num;
		public DateTime Date;
		public EvaData Eva1;
		public EvaData Eva2;
		public NaviList Navi;
		public NaviList Navi2;
		public DiscussList Discuss;
		public bool EvaFlag;
		public PaymData Paym;
		public RecvData Recv;

		public string CommentMulti
		{
			get
			{
				if (Comment != null)
					return Comment.MultiText;
				return string.Empty;
			}
		}

		public string CommentSingle
		{
			get
			{
				if (Comment != null)
					return Comment.SingleText;
				return string.Empty;
			}
		}

		public DateTime CommentDate
		{
			get { return (Comment == null) ? DateTime.MinValue : Comment.Date; }
		}

		/// <summary>
		/// For example, Price 1200 with Num 3 gives 3600. Rows read from 17-column text leave Num
		/// at 0, which makes this 0.
		/// </summary>
		public int TotalPrice
		{
			get { return Price * Num; }
		}

		public DateTime Now
		{
			get { return DateTime.Now; }
		}

		/// <summary>
		/// Indexes types1 with Type; a Type of 3 (both low bits set) would be out of range.
		/// </summary>
		public string TypeText1
		{
			get { return types1[Type]; }
		}

		public string TypeText2
		{
			get { return types2[Type]; }
		}

		/// <summary>
		/// One letter per SaveFlag bit, in bit order. For example, SaveFlag 5 gives "HF" for a
		/// store item and "HN" otherwise.
		/// </summary>
		public string SaveFlagText
		{
			get
			{
				string text = string.Empty;
				int sf = SaveFlag;
				if ((sf & 1) != 0) text += "H";
				if ((sf & 2) != 0) text += "T";
				if ((sf & 4) != 0) text += IsStore ? "F" : "N";
				if ((sf & 8) != 0) text += "D";
				return text;
			}
		}

		/// <summary>
		/// Adds one line for each saved file that exists. The page line is shown in parentheses
		/// when IsOpened is set, and the trailing newline is trimmed.
		/// </summary>
		public string SaveToolTip
		{
			get
			{
				string text = string.Empty;
				if (File.Exists(FileHtml))
				{
					text += "保存済み：";
					if (IsOpened)
						text += "(Webページ)\n";
					else
						text += "Webページ\n";
				}
				if (File.Exists(FileText))
				{
					text += "保存済み：説明文\n";
				}
				if (File.Exists(FileNavi))
				{
					text += "保存済み：" + ((IsStore) ? "オーダーフォーム" : (Navi.IsBeta) ? "取引ナビ[β]" : "取引ナビ") + "\n";
				}
				if (File.Exists(FileDiscuss))
				{
					text += "保存済み：連絡掲示板";
				}
				return text.Trim( new char[] {'\n'} );
			}
		}

		/// <summary>
		/// Splits on '&gt;' and spaces and drops empty parts, then indents each deeper level by one
		/// more space. For example, "A &gt; B &gt; C" gives "A", then "└B", then " └C" on separate
		/// lines.
		/// </summary>
		public string CateToolTip
		{
			get
			{
				var array = Category.Split(new char[] { '>', ' ' }, StringSplitOptions.RemoveEmptyEntries);
				var text = (array == null) || (array.Length == 0) ? string.Empty : array[0];
				for (int i = 1; i < array.Length; i++)
				{
					text += $"\r\n{new string(' ', i-1)}└{array[i]}";
				}
				return text.Trim( new char[]{ '\r', '\n'} );
			}
		}

		// ---------------------------------------------------- //

		public int Type
		{
			// The getter keeps only the low two bits. The setter assigns the whole Flag, so it
			// also clears every other flag bit.
			get { return Flag & 3; }
			set { Flag = value; }
		}

		/// <summary>
		/// One bit per type, so items can be tested against a combined mask. For example, Type 2
		/// gives 4.
		/// </summary>
		public int Filter
		{
			get { return 1 << Type; }
		}

		/// <summary>
		/// One folder per user next to the executable. Every Dir* path below builds on it, followed
		/// by the types2 name for the item's Type.
		/// </summary>
		public string Dir
		{
			get { return $"{Application.StartupPath}\\TMA({User})"; }
		}

		/// <summary>
		/// For example, ID "x1" with Title "A/B C" gives "(x1)ABC", because regex removes the slash
		/// and the space.
		/// </summary>
		public string FileName
		{
			get { return $"({ID}){regex.Replace(Title, "")}"; }
		}

		/// <summary>
		/// Adds the shortened partner name in brackets. The navi file name uses it, so the same
		/// auction saved for different partners gets different files.
		/// </summary>
		public string FileNameEx
		{
			get { return $"({ID}){regex.Replace(Title, "")}[{sPartner}]"; }
		}

		/// <summary>
		/// The saved page is the folder DirHtml plus ".html", and its images go inside the DirHtml
		/// folder itself.
		/// </summary>
		public string DirType
		{
			get { return $"{Dir}\\{types2[Type]}\\Webページ"; }
		}

		public string DirHtml
		{
			get { return $"{Dir}\\{types2[Type]}\\Webページ\\{FileName}"; }
		}

		public string DirText
		{
			get { return $"{Dir}\\{types2[Type]}\\説明文"; }
		}

		public string DirNavi
		{
			get { return $"{Dir}\\{types2[Type]}\\取引ナビ"; }
		}

		public string DirDiscuss
		{
			get { return $"{Dir}\\{types2[Type]}\\連絡掲示板"; }
		}

		public string FileHtml
		{
			get { return $"{DirHtml}.html"; }
		}

		public string FileText
		{
			get { return $"{DirText}\\{FileName}.txt"; }
		}

		/// <summary>
		/// Store items save the order form as HTML and other items save the navi as XML, so
		/// SaveFlag and SaveToolTip look for different files depending on IsStore.
		/// </summary>
		public string FileNavi
		{
			get { return $"{DirNavi}\\{FileNameEx}.{(IsStore ? "html" : "xml")}"; }
		}

		public string FileNavi2
		{
			get { return $"{DirNavi}\\{FileNameEx}.{"xml"}"; }
		}

		public string FileDiscuss
		{
			get { return $"{DirDiscuss}\\{FileName}.xml"; }
		}

		/// <summary>
		/// Names longer than 12 characters are cut to 12 with "&amp;" added, and '*' becomes '_'.
		/// For example, a 15-character name gives its first 12 characters plus "&amp;".
		/// </summary>
		private string sPartner
		{
			get { return (Partner.Length > 12 ? Partner.Substring(0, 12) + "&" : Partner).Replace("*", "_"); }
		}

		private string sFileName
		{
			get { return (FileName.Length <= 35 ? FileName : FileName.Substring(0, 35) + "…"); }
		}

		/// <summary>
		/// Returns the .jpg path if that file exists, and otherwise the .gif path whether or not
		/// that file exists, so callers still need File.Exists.
		/// </summary>
		public string FileImage
		{
			get
			{
				var file = $"{DirHtml}\\img01.jpg";
				if (!File.Exists(file))
				{
					file = $"{DirHtml}\\img01.gif";
				}
				return file;
			}
		}

		/// <summary>
		/// With thumbnails hidden, returns blank_image without touching the disk. Otherwise returns
		/// a newly scaled Bitmap, or no_image when neither saved first image exists.
		/// </summary>
		public Image Thumbnail
		{
			get
			{
				if (MainForm.ThumbVisible)
				{
					if (File.Exists(FileImage))
					{
						return GetThumbnail(FileImage);
					}
					else
					{
						return no_image;
					}
				}
				else
				{
					return blank_image;
				}
			}
		}

		/// <summary>
		/// Scales the image so it covers a 4:3 box whose width is ThumbWidth clamped to 180–600.
		/// For example, width 200 gives a 200×150 box, and an 800×400 image has ratios 4.0 and
		/// 2.67; the smaller one wins, so the result is 300×150. Any load or draw error returns
		/// no_image. The caller owns the returned Bitmap.
		/// </summary>
		public static Image GetThumbnail(string file)
		{
			try
			{
				using (var orgImg = ExImage.FromFile(file))
				{
					double boxWidth = Math.Min(600, Math.Max(180, MainForm.ThumbWidth));
					double boxHeight = boxWidth * 3.0 / 4.0;
					double resizeRatio = Math.Min(orgImg.Width / boxWidth, orgImg.Height / boxHeight);
					var newWidth = (Int32)(orgImg.Width / resizeRatio);
					var newHeight = (Int32)(orgImg.Height / resizeRatio);

					var bmpImg = new Bitmap(newWidth, newHeight);
					using (var graphic = Graphics.FromImage(bmpImg))
					{
						graphic.DrawImage(orgImg, 0, 0, bmpImg.Width, bmpImg.Height);
					}
					return bmpImg;
				}
			}
			catch
			{
				return Resources.no_image;
			}
		}

		/// <summary>
		/// True unless both the page (bit 1) and the description text (bit 2) are present. Bit 1 is
		/// not counted while IsOpened is set.
		/// </summary>
		public bool NeedSave
		{
			get { return ((SaveFlag & 3) != 3); }
		}

		/// <summary>
		/// Bit 1 = saved page (only counted when not IsOpened), 2 = description text, 4 = navi or
		/// order form, 8 = message board. Each read checks the disk again.
		/// </summary>
		public int SaveFlag
		{
			get
			{
				int flag = 0;
				if (File.Exists(FileHtml) && !IsOpened)
					flag |= 1;
				if (File.Exists(FileText))
					flag |= 2;
				if (File.Exists(FileNavi))
					flag |= 4;
				if (File.Exists(FileDiscuss))
					flag |= 8;
				return flag;
			}
		}

		// ---------------------------------------------------- //

		public int OldFlag
		{
			// Bits 12–15 of Flag. The setter keeps only the low four bits of value, so 0x1A is
			// stored as 0xA, and it leaves every other bit unchanged.
			get { return (Flag >> 12) & 0x0F; }
			set { Flag &= ~(0x0F << 12); Flag |= (value & 0x0F) << 12; }
		}

		public string UrlPage
		{
			get { return $"https://page.auctions.yahoo.co.jp/jp/auction/{ID}"; }
		}

		public string UrlPartner
		{
			get { return $"https://auctions.yahoo.co.jp/seller/{Partner}"; }
		}

		/// <summary>
		/// Type 2 (a won auction) opens the buyer view and the other types open the seller view.
		/// Seller, Buyer and Oid come from the stored line.
		/// </summary>
		public string UrlNavi
		{
			get { return $"https://contact.auctions.yahoo.co.jp/{((Type == 2) ? "buyer" : "seller")}/top?aid={ID}&seller_auc_user_id={Seller}&buyer_auc_user_id={Buyer}&oid={Oid}"; }
		}

		public string UrlForm
		{
			get { return $"https://order.auctions.yahoo.co.jp/jp/show/orderformtop?yahooID={User}&aid={ID}&seller={Partner}"; }
		}

		public string UrlStore
		{
			get { return $"https://auctions.yahoo.co.jp/html/profile/{Partner}.html"; }
		}

		public string UrlPolicy
		{
			get { return $"https://auctions.yahoo.co.jp/html/profile/index?target={Partner}&policy=1"; }
		}

		/// <summary>
		/// Targets the counterpart: a seller rates the Buyer and a bidder rates the Seller.
		/// </summary>
		public string UrlEva
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/leavefeedback?target_auc_user_id={(IsSeller ? Buyer : Seller)}&aID={ID}"; }
		}

		public string UrlReSubmit
		{
			get { return $"https://auctions.yahoo.co.jp/sell/jp/show/resubmit?aID={ID}"; }
		}

		public string UrlDiscuss
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/discussion?aID={ID}#discuss"; }
		}

		public string UrlBids
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/bid_hist?aID={ID}"; }
		}

		public string UrlQandA
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/qanda?aID={ID}"; }
		}

		public string UrlOffer
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/offer_manager?closed=1&aID={ID}"; }
		}

		public string UrlEva1
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/rating?userID={User}"; }
		}

		public string UrlEva2
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/rating?userID={Partner}"; }
		}

		/// <summary>
		/// Bit 4. When set, the saved page is not counted by SaveFlag, and GetObjects and GetData
		/// show no end date.
		/// </summary>
		public bool IsOpened
		{
			get { return (Flag & 4) != 0; }
			set
			{
				if (value)
					Flag |= 4;
				else
					Flag &= ~4;
			}
		}

		/// <summary>
		/// Measured against NtpDateTime.Now rather than the local clock: 90 days for store items
		/// and 120 days otherwise. Expired items are not fetched by GetExpText or GetEvaData.
		/// </summary>
		public bool IsExpired
		{
			get
			{
				var expired = IsStore ? new TimeSpan(90, 0, 0, 0) : new TimeSpan(120, 0, 0, 0);
				return (NtpDateTime.Now - Date) > expired;
			}
		}

		/// <summary>
		/// Bits 16 to 1024 below each mark one thing as new. Setting or clearing one bit leaves all
		/// the others unchanged.
		/// </summary>
		public bool IsNew
		{
			get { return (Flag & 16) != 0; }
			set
			{
				if (value)
					Flag |= 16;
				else
					Flag &= ~16;
			}
		}

		public bool IsNewNavi
		{
			get { return (Flag & 32) != 0; }
			set
			{
				if (value)
					Flag |= 32;
				else
					Flag &= ~32;
			}
		}

		public bool IsNewDiscuss
		{
			get { return (Flag & 64) != 0; }
			set
			{
				if (value)
					Flag |= 64;
				else
					Flag &= ~64;
			}
		}

		public bool IsNewEva1
		{
			get { return (Flag & 128) != 0; }
			set
			{
				if (value)
					Flag |= 128;
				else
					Flag &= ~128;
			}
		}

		public bool IsNewEva2
		{
			get { return (Flag & 256) != 0; }
			set
			{
				if (value)
					Flag |= 256;
				else
					Flag &= ~256;
			}
		}

		public bool IsNewEvaFlag
		{
			get { return (Flag & 512) != 0; }
			set
			{
				if (value)
					Flag |= 512;
				else
					Flag &= ~512;
			}
		}

		public bool IsNewSave
		{
			get { return (Flag & 1024) != 0; }
			set
			{
				if (value)
					Flag |= 1024;
				else
					Flag &= ~1024;
			}
		}

		/// <summary>
		/// Bit 2048 sits just below the OldFlag bits 12–15. It decides the navi file extension, the
		/// SaveFlagText letter, the expiry period and the navi template.
		/// </summary>
		public bool IsStore
		{
			get { return (Flag & 2048) != 0; }
			set
			{
				if (value)
					Flag |= 2048;
				else
					Flag &= ~2048;
			}
		}

		/// <summary>
		/// Bit 0x100000 lies above OldFlag, and it still fits in the six hex digits GetText writes.
		/// </summary>
		public bool IsBeta
		{
			get { return (Flag & 0x100000) != 0; }
			set
			{
				if (value)
					Flag |= 0x100000;
				else
					Flag &= ~0x100000;
			}
		}

		/// <summary>
		/// Types 0 and 1 are both seller records, and only Type 2 is a bidder record.
		/// </summary>
		public bool IsSeller
		{
			get { return (Type != 2); }
		}

		public bool IsBidder
		{
			get { return (Type == 2); }
		}

		public bool DoneShipment
		{
			get { return Navi != null && Navi.DoneShipment; }
		}

		public bool DoneReceive
		{
			get { return Navi != null && Navi.DoneReceive; }
		}

		public bool HasFirst
		{
			get { return !string.IsNullOrEmpty(FirstMessage); }
		}

		public string Seller { get; set; } = string.Empty;
		public string Buyer { get; set; } = string.Empty;
		public string FirstMessage = string.Empty;

		/// <summary>
		/// Because the Type setter assigns the whole Flag, a new item starts with only its type
		/// bits set.
		/// </summary>
		public ItemData(int type)
		{
			Type = type;
		}

		/// <summary>
		/// Reads a line written by GetText. Column 0 is not read because Type comes from the Flag
		/// column. Columns 9, 11, 12 and 14 are skipped, and column 10 is parsed into Msg. There
		/// must be at least 17 columns, or the indexing throws.
		/// </summary>
		public ItemData(string text, string user)
		{
			User = user;
			var items = text.Split('\t');
			int offset = 0;
			ID = items[1 - offset];
			Title = items[2 - offset];
			// Price is written with the currency format, so everything but digits (group commas and
			// the currency sign, which Shift-JIS may turn into "\" or "?") is stripped before
			// parsing, e.g. "\1,200" gives 1200. A failed parse leaves 0, and the same holds for
			// every TryParse below.
			int.TryParse(Regex.Replace(items[3 - offset], @"\D", ""), out Price);
			// A 17-column line has no Num, Num2, Msg or Category. Each skip raises offset so that
			// later columns shift left. For example, Page is read from items[12] and Flag from
			// items[16], instead of items[16] and items[20].
			if (items.Length == 17)
			{
				offset++;
			}
			else
			{
				int.TryParse(items[4-offset], out Num);
			}
			DateTime.TryParse(items[5-offset], out Date);
			Partner = items[6 - offset];
			int.TryParse(items[7 - offset], out Num1);
			if (items.Length == 17)
			{
				offset++;
			}
			else
			{
				int.TryParse(items[8 - offset], out Num2);
			}
			if (items.Length == 17)
			{
				offset++;
			}
			else
			{
				int.TryParse(items[10 - offset], out Msg);
			}
			EvaFlag = items[13 - offset].Equals("1");
			if (items.Length == 17)
			{
				offset++;
			}
			else
			{
				Category = items[15 - offset];
			}
			Page = items[16 - offset];
			Oid = items[17 - offset];
			Seller = items[18 - offset];
			Buyer = items[19 - offset];
			var flagText = items[20 - offset];
			// GetText writes "0x" and hex digits. For example, "0x100802" parses as hex to
			// 0x100802, while text without the prefix is parsed as decimal.
			if (!flagText.StartsWith("0x", IgnoreCase))
			{
				int.TryParse(flagText, out Flag);
			}
			else
			{
				int.TryParse(flagText.Substring(2), HexStyle, null, out Flag);
			}
		}

		/// <summary>
		/// A shallow copy, so Navi, Discuss, Comment and the other references stay shared. Only
		/// _index differs, which CompareTo uses to order clones of the same record.
		/// </summary>
		public ItemData Clone(int index)
		{
			var item = (ItemData)this.MemberwiseClone();
			item._index = index;
			return item;
		}

		/// <summary>
		/// Takes over selected fields from obj, which must be an ItemData or the cast throws. Recv
		/// is shared, and its Item back-reference moves to this item. Returns this.
		/// </summary>
		public ItemData Copy(object obj)
		{
			ItemData item = (ItemData)obj;
			Partner = item.Partner;
			Price = item.Price;
			Num = item.Num;
			Category = item.Category;
			IsBeta = item.IsBeta;
			FirstMessage = item.FirstMessage;
			Recv = item.Recv;
			if (item.Recv != null)
			{
				item.Recv.Item = this;
			}
			Num1 = item.Num1;
			Num2 = item.Num2;
			Seller = item.Seller;
			Buyer = item.Buyer;
			return this;
		}

		/// <summary>
		/// Writes 21 tab-separated columns in the order the text constructor expects. Price and
		/// Date use the current culture, and Flag is padded to at least six hex digits. For
		/// example, IsBeta plus IsStore with Type 2 is written as "0x100802".
		/// </summary>
		public string GetText()
		{
			return $"{TypeText1}\t" +
			$"{ID}\t{Title}\t{Price:c}\t{Num}\t{Date:g}\t{Partner}\t" +
			$"{Num1}\t{Num2}\t{Navi}\t{Discuss}\t{Eva1}\t{Eva2}\t{(EvaFlag ? 1 : 0)}\t{SaveFlagText}\t" +
			$"{Category}\t{Page}\t{Oid}\t{Seller}\t{Buyer}\t0x{Flag:X6}\r\n";
		}

		/// <summary>
		/// Values for one grid row, ending with the item itself. Navi and Discuss must be set
		/// before this is called, because their Data is read directly.
		/// </summary>
		public object[] GetObjects()
		{
			return new object[] { Thumbnail, TypeText1, ID, Title, Price,
				IsOpened ? null : (object)Date, Partner,
				Navi.Data, Discuss.Data, Eva1, Eva2, EvaFlag,
				SaveFlagText, Comment,
				this};
		}

		/// <summary>
		/// Seventeen comma-separated headings that match, in order, the seventeen values of
		/// GetData.
		/// </summary>
		public static string GetHeader()
		{
			return "出品・落札,オークションID,タイトル,落札価格,落札数量,落札総額,終了日時,落札者・出品者,取引ナビ,連絡掲示板,評価自分,評価相手, 評価不要,取引回数,取引回数(全ID),保存,コメント";
		}

		public object[] GetData()
		{
			return new object[] { TypeText1, ID, Title, Price, Num,
				TotalPrice, IsOpened ? null : (object)Date, Partner,
				Navi.Data, Discuss.Data, Eva1, Eva2, EvaFlag,
				Num1, Num2,
				SaveFlagText, CommentSingle};
		}

		public string GetToolTip()
		{
			return string.Empty;
		}

		private int _index;

		/// <summary>
		/// Orders the newest Date first. Ties fall back to ID in descending string order, then to
		/// the Clone index, also descending.
		/// </summary>
		public int CompareTo(object obj)
		{
			ItemData a = (ItemData)obj;
			int result = -IsOpened.CompareTo(a.IsOpened);
			result = -Date.CompareTo(a.Date);
			if (result != 0)
			{
				return result;
			}
			result = -ID.CompareTo(a.ID);
			if (result != 0)
			{
				return result;
			}
			result = -_index.CompareTo(a._index);
			return result;
		}

		/// <summary>
		/// Two ItemData objects are equal when their IDs match exactly and their Partner names
		/// match ignoring case. Any other object is compared by its ToString against ID, so a plain
		/// ID string can equal an item.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (obj.GetType().Equals(typeof(ItemData)))
			{
				ItemData item = (ItemData)obj;
				return string.Equals(ID, item.ID) && string.Equals(Partner, item.Partner, IgnoreCase);
			}
			return ID.Equals(obj.ToString());
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns only Num1 as text, which is what the Navi column of the grid gets when Navi is
		/// formatted.
		/// </summary>
		public override string ToString()
		{
			return Num1.ToString();
		}

		/// <summary>
		/// Keeps the result in Info as well as returning it.
		/// </summary>
		public AuctionInfo GetAuctionInfo(ExWebClient client)
		{
			var info = new AuctionInfo();
			info.DoWork(client, this);
			return Info = info;
		}

		/// <summary>
		/// Reads page HTML into Discuss.Msg, FirstMessage and Category. Discuss must already exist.
		/// Msg becomes -1 when the board link is absent and 0 when its count does not parse.
		/// </summary>
		public void DoWork(string html)
		{
			var match = Regex.Match(html, "<a.*?>連絡掲示板（(?<msg>.+?)）</a>");
			if (match.Success)
			{
				int.TryParse(match.Groups["msg"].Value, out Discuss.Msg);
			}
			else
			{
				Discuss.Msg = -1;
			}

			var match1 = Regex.Match(html, @"<div class=""decMain"">\n*(?<msg>(?:.|\n)+?)\n*\t*</div>");
			var firstmsg = match1.Groups["msg"].Value;
			FirstMessage = NaviData.GetMessage(Regex.Replace(firstmsg, "<br />\n", "\r\n"));

			// Set on every call. Copy passes this to the item it updates.
			IsBeta = true;
			// Takes the "category":{"path":...}] fragment and then each {...} object in it. For
			// example, objects named A and B give "A > B", and no fragment gives an empty
			// Category.
			var path = Regex.Match(html, "\"category\":\\{\"path\":(?:.|\n)+?\\}\\]").Value;
			var cates = Regex.Matches(path, @"\{(.*?)\}");
			var list = new List<string>();
			foreach (Match cate in cates)
			{
				var name = Regex.Match(cate.Value, "\"name\":\"(.+?)\"").Groups[1].Value;
				list.Add(name);
			}
			Category = string.Join(" > ", list);
		}

		/// <summary>
		/// Prepares to save to file. A local copy onto FileHtml itself is refused. If the target's
		/// companion folder already exists and is not DirHtml, the user can delete it permanently
		/// (Yes), send it to the recycle bin (No) or stop (Cancel, returns false).
		/// </summary>
		public bool PreWork(Form form, string file, bool local)
		{
			var name = Path.GetFileNameWithoutExtension(file);
			var dir = Path.Combine(Path.GetDirectoryName(file), name);
			var caption = "ヤフオク!取引管理アプリ  - [Webページの保存]";
			if (local && FileHtml == file)
			{
				MessageBox.Show(form, "同じフォルダにはコピーできません。", caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			if (DirHtml != dir)
			{
				if (Directory.Exists(dir))
				{
					var text = "フォルダが既に存在します。削除しますか？\n\n　・「はい」　　　\t: 直接捨てる\n　・「いいえ」　　\t: ごみ箱に入れる\n　・「キャンセル」\t:処理を中止する\n";
					switch (MessageBox.Show(form, text.PadRight(20, '　'), caption,
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
					{
						case DialogResult.Yes:
							Directory.Delete(dir, recursive: true);
							break;
						case DialogResult.No:
							FileSystem.DeleteDirectory(dir, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
							break;
						default:
							return false;
					}
				}
			}

			// Keeps the message loop running for about one second (40 × 25 ms) before the caller
			// continues.
			for (int i = 0; i < 40; i++)
			{
				System.Threading.Thread.Sleep(25);
				Application.DoEvents();
			}
			return true;
		}

		/// <summary>
		/// Asks whether to remove a partly saved page. Yes deletes the folder and then the file
		/// permanently, No sends them to the recycle bin, and Cancel keeps both. Progress code -1
		/// carries only status text.
		/// </summary>
		public void PostWork(Form form, BackgroundWorker worker, string file, string dir)
		{
			// SaveHtml calls this from the worker thread. Invoke runs the dialog on the form's
			// thread and blocks the worker until it is answered.
			if (form.InvokeRequired)
			{
				form.Invoke(new postWorkDelegate(PostWork), form, worker, file, dir);
				return;
			}

			var caption = "ヤフオク!取引管理アプリ  - [Webページの保存]";
			var text = "保存途中のフォルダ・ファイルを削除しますか？\n\n　・「はい」　　　\t: 直接捨てる\n　・「いいえ」　　\t: ごみ箱に入れる\n　・「キャンセル」\t: 削除しない\n";
			switch (MessageBox.Show(form, text.PadRight(20, '　'), caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					worker.ReportProgress(-1, "フォルダの削除中･･･。");
					if (Directory.Exists(dir))
						Directory.Delete(dir, recursive: true);
					worker.ReportProgress(-1, "ファイルの削除中･･･。");
					if (File.Exists(file))
						File.Delete(file);
					break;
				case DialogResult.No:
					worker.ReportProgress(-1, "ファイルの削除中･･･。(ごみ箱)");
					if (Directory.Exists(dir))
						FileSystem.DeleteDirectory(dir, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
					worker.ReportProgress(-1, "ファイルの削除中･･･。(ごみ箱)");
					if (File.Exists(file))
						FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
					break;
			}
		}
		private delegate void postWorkDelegate(Form form, BackgroundWorker worker, string file, string dir);
		
		/// <summary>
		/// Uses the html already downloaded for both jobs. Each job runs only when its file is not
		/// yet on disk and no cancellation is pending, and it creates its folder first.
		/// </summary>
		public void Save(Form form, BackgroundWorker worker, ExWebClient client, string html, bool job1, bool job2)
		{
			if (job1 && !File.Exists(FileHtml) && !worker.CancellationPending)
			{
				if (!Directory.Exists(DirHtml))
					Directory.CreateDirectory(DirHtml);
				SaveHtml(form, worker, client, html, FileHtml, DirHtml, FileName);
			}
			if (job2 && !File.Exists(FileText) && !worker.CancellationPending)
			{
				if (!Directory.Exists(DirText))
					Directory.CreateDirectory(DirText);
				SaveText(html, FileText);
			}
		}

		/// <summary>
		/// The companion folder is the target path without its extension, for example "x.html"
		/// gives folder "x". A local save copies the existing saved page, and otherwise the page is
		/// downloaded. With no network an exception is thrown.
		/// </summary>
		public void SaveHtml(Form form, BackgroundWorker worker, ExWebClient client, string file, bool local)
		{
			var name = Path.GetFileNameWithoutExtension(file);
			var dir = Path.Combine(Path.GetDirectoryName(file), name);
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);

			if (local)
			{
				CopyHtml(worker, file, dir, name);
			}
			else if (NetworkInterface.GetIsNetworkAvailable())
			{
				var html = client.DownloadText(UrlPage);
				SaveHtml(form, worker, client, html, file, dir, name);
			}
			else
			{
				throw new Exception("Webページを取得できませんでした。");
			}
		}

		/// <summary>
		/// Saves the page with its images, bid history and Q&amp;A pages. Every link is rewritten
		/// to the relative path "./name/...", and the file is written only if the save was not
		/// cancelled.
		/// </summary>
		public void SaveHtml(Form form, BackgroundWorker worker, ExWebClient client, string html, string file, string dir, string name)
		{
			// The encoded name forms the relative links, and CopyHtml later searches for this same
			// encoded form.
			name = HttpUtility.UrlEncode(name);

			// html1 is the part before the description block and html2 is the block itself. If
			// there is no block, Index is 0, html1 is empty and no product images are collected.
			var matchD = Regex.Match(html, "<div id=\"description\">(?:.|\n)+?</section>[\r\n\\s]*</div>");
			var html1 = html.Substring(0, matchD.Index);
			var html2 = matchD.Value;
			bool canceled = false;

			// 商品画像の保存
			var matchesA = Regex.Matches(html1, "<img src=\"(?<img>[^>]+?)\"[^>]*?_画像\\d[^>]*?/>");
			var urls = new List<string>();
			int k = 1;
			// Product images are the img tags whose attributes contain "_画像" plus a digit. They
			// are saved as img01, img02, and so on, with the extension taken from the URL path
			// without its query.
			foreach (Match matchA in matchesA)
			{
				worker.ReportProgress(-3, "商品画像の保存中･･･。");
				var url = matchA.Groups["img"].Value;
				var ext = Path.GetExtension(url.Split('?')[0]);
				var file1 = $"./{name}/img{k:D2}{ext}";
				var file2 = $"{dir}\\img{k:D2}{ext}";
				// A URL seen before is skipped and k does not advance, so the numbering stays
				// continuous and follows first appearance.
				if (!urls.Contains(url))
				{
					var image = client.GetImage(url);
					urls.Add(url);

					try
					{
						// A failed write is logged and the loop goes on, so the link is still
						// rewritten to a file that may not exist.
						using (var stream = File.Create(file2)) image.Save(stream, image.RawFormat);
					}
					catch (System.Exception e)
					{
						Program.AppendLog(e);
					}
					if (image != null) image.Dispose();
					// Replaces every quoted occurrence of the URL, including any suffix up to the
					// closing quote, anywhere in the page.
					html = Regex.Replace(html, "\"" + Regex.Escape(url) + ".*?\"", "\"" + file1 + "\"");
					// サムネイル画像へのリンクを修正
					var matchT = Regex.Match(matchA.Value, "alt=\"(.+?)_(画像\\d+)\"");
					// The thumbnail for image N has the alt text "<prefix>_サムネイル画像N". It is
					// pointed at the same saved full image.
					var tmb = matchT.Groups[1].Value + "_サムネイル" + matchT.Groups[2].Value;
					html = Regex.Replace(html, "<img src=\"([^>]+?)\"([^>]*? alt=\"" + Regex.Escape(tmb) + "\"[^>]*?)/>", "<img src=\"" + file1 + "\"${2}/>");

					k++;
					if (worker.CancellationPending)
					{
						canceled = true;
						break;
					}
				}
			}

			// 商品説明中の画像の保存
			if (!canceled)
			{
				// Only images in the description block are saved here, as ex01, ex02, and so on.
				// Numbering restarts at 1, separate from the img files.
				var matchesB = Regex.Matches(html2, "<img[^>]*?src=\"(?<img>[^>]+?)\"[^>]*?/>");
				k = 1;
				foreach (Match matchB in matchesB)
				{
					worker.ReportProgress(-3, "追加画像の保存中･･･。");
					var img = matchB.Groups["img"].Value;
					var ext = Path.GetExtension(img.Split('?')[0]);
					// Inline data: images are already inside the page and need no download.
					if (!img.StartsWith("data:"))
					{
						var image = client.GetImage(img);
						// Images no larger than 300×200, and failed downloads (null), are neither
						// saved nor relinked and do not advance k.
						if ((image != null) && (image.Width > 300) && (image.Height > 200))
						{
							// When the URL has no extension, one is taken from the decoded image
							// format. An unlisted format leaves the file without an extension.
							if (string.IsNullOrEmpty(ext))
							{
								if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
									ext = ".jpg";
								else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
									ext = ".bmp";
								else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Gif))
									ext = ".gif";
								else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png))
									ext = ".png";
								else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Exif))
									ext = ".exif";
								else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
									ext = ".tif";
								else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Icon))
									ext = ".ico";
							}
							var file1 = $"./{name}/ex{k:D2}{ext}";
							var file2 = $"{dir}\\ex{k:D2}{ext}";
							try
							{
								using (var stream = File.Create(file2)) image.Save(stream, image.RawFormat);
							}
							catch (System.Exception e)
							{
								Program.AppendLog(e);
							}
							// A plain string replace of the exact src value, so every occurrence
							// in the whole page is redirected.
							html = html.Replace(img, file1);

							k++;
						}
						if (image != null) image.Dispose();
					}
					if (worker.CancellationPending)
					{
						canceled = true;
						break;
					}
				}
			}

			if (!canceled)
			{
				// 入札履歴
				SaveBids(worker, client, dir, name);
				// The '?' in UrlBids is escaped so the pattern matches the literal URL. Any quoted
				// link that starts with it, whatever follows, is pointed at the first saved page,
				// bids01.html.
				html = Regex.Replace(html, "\"" + UrlBids.Replace("?", "\\?") + ".*?\"", "\"./" + name + "/bids01.html\"");

				// 質問一覧
				if (!worker.CancellationPending)
				{
					SaveQandA(worker, client, dir, name);
					html = Regex.Replace(html, "\"" + UrlQandA.Replace("?", "\\?") + ".*?\"", "\"./" + name + "/qanda01.html\"");
				}
			}

			// Cancellation can arrive at any step, so it is checked last. A cancelled save writes
			// no page file and lets the user remove what was saved.
			if (worker.CancellationPending)
			{
				PostWork(form, worker, file, dir);
			}
			else
			{
				// Turns every LF into CRLF before the file is written.
				html = Regex.Replace(html, "\n", "\r\n");
				ExFile.WriteAllText(file, html);
			}
		}

		/// <summary>
		/// Inserts the show_image resource, with its line ends made LF, at the end of the head
		/// contents. The head tag's attributes are dropped. A page with no head gets the script
		/// appended at the end.
		/// </summary>
		public string AppendJava(string html)
		{
			var js = Resources.show_image;
			js = js.Replace("\r\n", "\n");
			const string regexp = "<head.*?>(?<head>(?:.|\n)+?)</head>";
			var match = Regex.Match(html, regexp);
			var head = "<head>" + match.Groups["head"].Value + "\n" + js;
			if (match.Success)
			{
				html = html.Replace(match.Value, head);
			}
			else
			{
				html += "\n" + js;
			}
			return html;
		}

		/// <summary>
		/// Anchors that wrap an img with id "imgN" and whose href starts with javascript:void(0);
		/// are changed to call showImage. For example, img5 becomes showImage('5'). Other anchors
		/// are left unchanged.
		/// </summary>
		public string ReplaceJava(string html)
		{
			var matches1 = Regex.Matches(html, @"(?<a><a.+?><img id=""img(?<num>\d+)"".+?></a>)");
			foreach (Match match1 in matches1) {
				if (match1.Success)
				{
					var num = match1.Groups["num"].Value;
					var a = match1.Groups["a"].Value.Replace("<a href=\"javascript:void(0);", "<a href=\"javascript:showImage('" + num + "');");
					html = html.Replace(match1.Groups["a"].Value, a);
				}
			}
			return html;
		}

		/// <summary>
		/// Copies the saved page and then every top-level file of DirHtml into the new folder. Only
		/// files ending in exactly ".html" get their links rewritten, and other files overwrite any
		/// existing copy.
		/// </summary>
		public void CopyHtml(BackgroundWorker worker, string file, string dir, string name)
		{
			// ローカルのファイルからコピーする場合
			worker.ReportProgress(-1, "ファイルのコピー中…。");
			CopyHtml(FileHtml, file, name);
			string[] files = Directory.GetFiles(DirHtml, "*", System.IO.SearchOption.TopDirectoryOnly);
			for (int i = 0; i < files.Length; i++)
			{
				// Integer percent after each file; for example, file 3 of 8 gives 37.
				var percent = (i+1) * 100 / files.Length;
				var text = "ファイルのコピー中…。" + $"{i + 1:#,0}/ {files.Length:#,0}".PadLeft(36);
				worker.ReportProgress(percent, text);
				var src = files[i];
				var dst = Path.Combine(dir, Path.GetFileName(src));
				if ((Path.GetExtension(src).Equals(".html")))
				{
					CopyHtml(src, dst, name);
				}
				else
				{
					File.Copy(src, dst, true);
				}
			}
		}

		public void CopyHtml(string src, string dst, string name)
		{
			var html = ExFile.ReadAllText(src);
			// SaveHtml writes the links with the URL-encoded FileName, which begins with the ID in
			// parentheses, so it is escaped to be used inside the pattern.
			var replace = Regex.Escape(HttpUtility.UrlEncode(FileName));
			// Finds links that start with "./" or "../" followed by the old name and then ".html"
			// or "/". It swaps in the new name and keeps both ends of the tag.
			html = Regex.Replace(html, "(?<tag1><.+?\"\\.?\\./)" + replace + "(?<tag2>(\\.html|/).*?>)", "${tag1}" + name + "${tag2}", RegexOptions.IgnoreCase);
			ExFile.WriteAllText(dst, html);
		}

		/// <summary>
		/// A target ending in .html or .htm gets the description wrapped in a minimal page with a
		/// stylesheet link and Title as its title. Either way the file is written in Shift-JIS.
		/// </summary>
		public void SaveText(ExWebClient client, string file)
		{
			var encode = Encoding.GetEncoding("Shift-JIS");
			var text = GetExpText(client);
			if (file.EndsWith(".html") || file.EndsWith(".htm"))
			{
				text = "<html><head>\r\n" +
					   "<link rel=\"stylesheet\" type=\"text/css\" href=\"https://s.yimg.jp/images/auc/pc/item/css/1.0.18/item.min.css?5bae792\">\r\n" +
					   "<title>" + Title + "</title>\r\n</head><body>\r\n\r\n" + text + "\r\n\r\n</body></html>";
			}
			ExFile.WriteAllText(file, text, encode);
		}

		// HTMLからデータを得る
		public void SaveText(string html, string file)
		{
			// Shift-JISに再エンコード
			var encode = Encoding.GetEncoding("Shift-JIS");
			// Only the description block is stored. An empty string is written when the page has
			// no such block.
			var text = GetExpText(html);
			ExFile.WriteAllText(file, text, encode);
		}

		/// <summary>
		/// Prefers a fresh download when online and the item is not expired. Otherwise it reads the
		/// saved description text, then the saved page, both as Shift-JIS, and throws if neither
		/// exists.
		/// </summary>
		public string GetExpText(ExWebClient client)
		{
			var encode = Encoding.GetEncoding("Shift-JIS");
			if (NetworkInterface.GetIsNetworkAvailable() && !IsExpired)
			{
				var html = client.DownloadText(UrlPage);
				return GetExpText(html);
			}
			else
			{
				if (File.Exists(FileText))
				{
					return ExFile.ReadAllText(FileText, encode);
				}
				else if (File.Exists(FileHtml))
				{
					var html = ExFile.ReadAllText(FileHtml, encode);
					return GetExpText(html);
				}
				else
				{
					throw new Exception("説明文を取得できませんでした。");
				}
			}
		}
					
		public string GetExpText(string html)
		{
			var text = Regex.Match(html, "<div id=\"description\">(?:.|\n)+?</section>[\r\n\\s]*</div>").Value;
			// Only lone LFs are changed, because of the lookbehind; for example, "a\nb\r\nc"
			// becomes "a\r\nb\r\nc".
			return Regex.Replace(text, @"(?<!\r)\n", "\r\n");
		}

		/// <summary>
		/// Saves the pages in order as bids01.html, bids02.html and so on. The back link points to
		/// ../name.html, the all-bids link is made absolute, and the previous and next links point
		/// to the neighbouring local pages.
		/// </summary>
		public void SaveBids(BackgroundWorker worker, ExWebClient client, string dir, string name)
		{
			string html, url, file;
			int page = 1;
			while (true)
			{
				worker.ReportProgress(-3, $"入札履歴の保存中･･･。   {page:#,0}ページ目");
				url = $"{UrlBids}&apg={page}";
				file = $"{dir}\\bids{page:D2}.html";
				html = client.DownloadText(url);
				var regex1 = new Regex("<a href=\"(?<url1>.+?)\"><strong>前の50件</strong></a>");
				var regex2 = new Regex("<a href=\"(?<url2>.+?)\"><strong>次の50件</strong></a>");
				html = Regex.Replace(html, "<a class=\"pageBack\" href=\"(?<url>.+?)\">商品ページに戻る</a>", "<a class=\"pageBack\" href=\"../" + name + ".html\">商品ページに戻る</a>");
				html = Regex.Replace(html, "<a href=\"(?<url>.+?)\">すべての入札履歴</a></p></td>", "<a href=\"" + "https://auctions.yahoo.co.jp${url}" + "\">すべての入札履歴</a></p></td>");
				html = regex1.Replace(html, $"<a href=\"./bids{page - 1:D2}.html\"><strong>前の50件</strong></a>");
				html = regex2.Replace(html, $"<a href=\"./bids{page + 1:D2}.html\"><strong>次の50件</strong></a>");
				html = Regex.Replace(html, "\n", "\r\n");
				if (!string.IsNullOrEmpty(html))
				{
					ExFile.WriteAllText(file, html);
				}
				
				// The rewritten next link still matches regex2, so the loop keeps going while a
				// next page exists and stops at the last page or on cancellation.
				if (!regex2.Match(html).Success || worker.CancellationPending)
					break;

				page++;
			}
		}

		public void SaveQandA(BackgroundWorker worker, ExWebClient client, string dir, string name)
		{
			string html, url, file;
			int page = 1;
			while (true)
			{
				worker.ReportProgress(-3, $"出品者への質問の保存中･･･。   {page:#,0}ページ目");
				url = $"{UrlQandA}&apg={page}";
				file = $"{dir}\\qanda{page:D2}.html";
				html = client.DownloadText(url);
				var regex1 = new Regex("<a href=\"(?<url1>.+?)\"><strong>前の50件</strong></a>");
				var regex2 = new Regex("<a href=\"(?<url2>.+?)\"><strong>次の50件</strong></a>");
				html = Regex.Replace(html, "<a href=\"(?<url>.+?)\"><span class=\"decTx01\">商品ページに戻る</span></a></p>", "<a href=\"../" + name + ".html\"><span class=\"decTx01\">商品ページに戻る</span></a></p>");
				html = regex1.Replace(html, $"<a href=\"./qanda{page - 1:D2}.html\"><strong>前の50件</strong></a>");
				html = regex2.Replace(html, $"<a href=\"./qanda{page + 1:D2}.html\"><strong>次の50件</strong></a>");
				html = Regex.Replace(html, "\n", "\r\n");
				if (!string.IsNullOrEmpty(html))
				{
					ExFile.WriteAllText(file, html);
				}
				if (!regex2.Match(html).Success || worker.CancellationPending)
					break;

				page++;
			}
		}

		/// <summary>
		/// Works like SaveBids, but its file names are not zero-padded (offer1.html, offer2.html),
		/// and its links use the same unpadded form.
		/// </summary>
		public void SaveOffer(BackgroundWorker worker, ExWebClient client, string dir, string name)
		{
			string html, url, file;
			int page = 1;
			while (true)
			{
				worker.ReportProgress(-3, $"値下げ交渉の保存中･･･。   {page:#,0}ページ目");
				url = $"{UrlOffer}&apg={page}";
				file = $"{dir}\\offer{page}.html";
				html = client.DownloadText(url);
				var regex1 = new Regex("<a href=\"(?<url1>.+?)\"><strong>前の50件</strong></a>");
				var regex2 = new Regex("<a href=\"(?<url2>.+?)\"><strong>次の50件</strong></a>");
				html = Regex.Replace(html, "<p><a href=\"(?<url>.+?)\">この商品の商品ページに戻る</a></p>", "<p><a href=\"../" + name + ".html\">この商品の商品ページに戻る</a></p>");
				html = regex1.Replace(html, $"<a href=\"./offer{page - 1}.html\"><strong>前の50件</strong></a>");
				html = regex2.Replace(html, $"<a href=\"./offer{page + 1}.html\"><strong>次の50件</strong></a>");
				html = Regex.Replace(html, "\n", "\r\n");
				if (!string.IsNullOrEmpty(html))
				{
					ExFile.WriteAllText(file, html);
				}
				if (!regex2.Match(html).Success || worker.CancellationPending)
					break;

				page++;
			}
		}

		/// <summary>
		/// Returns null without a request when the item is expired. It also returns null when the
		/// page lacks both marked blocks or the rating block is empty.
		/// </summary>
		public EvaData GetEvaData(ExWebClient client)
		{
			if (IsExpired) return null;
			if (string.IsNullOrEmpty(UrlEva)) return null;

			var data = new EvaData();
			//評価ページの情報取得
			data.ID = ID;
			data.Title = Title;
			data.Date1 = Date;
			// Holds the counterpart's role: a Type 2 bidder record rates the seller.
			data.Type = (Type == 2) ? "出品者" : "落札者";
			data.Partner = IsSeller ? Buyer : Seller;

			var html = client.DownloadText(UrlEva);
			var match = regexEva.Match(html);
			if (!match.Success)
				return null;

			//評価の取得
			{
				//評価はない
				if (string.IsNullOrEmpty(match.Groups["block2"].Value))
					return null;

				var matches = regexEvaCell.Matches(match.Groups["block2"].Value);
				// Cell 0 is the rating, cell 1 its date and cell 2 the comment with tabs removed.
				// With fewer than three cells the data is returned with only the fields set above.
				if (matches.Count > 2)
				{
					data.Eva = matches[0].Groups[2].Value;
					DateTime.TryParse(matches[1].Groups[2].Value, out data.Date2);
					data.Comment = matches[2].Groups[2].Value.Replace("\t", "");
				}
			}
			return data;
		}

		/// <summary>
		/// Returns true when the page shows no error block. Tag then holds the whole html;
		/// otherwise Tag holds the error text, or a network message when offline.
		/// </summary>
		public bool GetReSubmitHtml(ExWebClient client)
		{
			if (NetworkInterface.GetIsNetworkAvailable())
			{
				var html = client.DownloadText(UrlReSubmit);
				var match = Regex.Match(html, "<div class=\"decJS\">\n+(<.+><.+>\n)?(?<error>.*?)\n+(</strong></p>\n)?</div>");
				Tag = match.Success ? match.Groups["error"].Value : html;
				return !match.Success;
			}
			else
			{
				Tag = "ネットワークに接続されていません。";
				return false;
			}
		}

		/// <summary>
		/// A GET with a referer and a 500 ms timeout. It returns the Content-Length value, 0 when
		/// that header is absent or not a number, and -1 on any exception.
		/// </summary>
		private int GetContentLength(string url)
		{
			try
			{
				var req = WebRequest.Create(url);
				((HttpWebRequest)req).Referer = "https://auctions.yahoo.co.jp/";
				req.Timeout = 500;
				using (var res = req.GetResponse())
				{
					var s = res.Headers["Content-Length"];
					int length = 0;
					int.TryParse(s, out length);
					return length;
				}
			}
			catch
			{
				return -1;
			}
		}


		/// <summary>
		/// Returns 1 when the navi page has no receive button, 3 when the follow-up page confirms
		/// receipt, and 0 otherwise. Navi must exist.
		/// </summary>
		public int SendReceive(ExWebClient client)
		{
			var resp = string.Empty;
			var result = 0;
			var html = client.DownloadText(UrlNavi);
			var match = Regex.Match(html, "<input.*?class=\"libBtnRedL jsOnReceiveButton\".*?location.href='(?<url>.+?)';");
			if (!match.Success)
			{
				resp = html;
				result = 1;
			}
			else
			{
				var url = "https://contact.auctions.yahoo.co.jp" + match.Groups["url"].Value;
				var html2 = client.DownloadText(url);
				match = Regex.Match(html2, @"<p.*?>出品者に受け取り連絡をしました。.*?</p>");
				if (match.Success)
				{
					resp = html2;
					result = 3;
				}
			}
			// Navi parses whatever response was kept, which is an empty string when the result is
			// 0, and saves it.
			Navi.DoWork1b(resp);
			Navi.WriteFile();
			return result;
		}

		/// <summary>
		/// Returns 1 when the navi page already offers a link to rate the bidder, 3 when the final
		/// response confirms the shipment notice, and 0 otherwise. Navi is then updated from that
		/// page and written.
		/// </summary>
		public int SendShipment(ExWebClient client, ShipmentData ship)
		{
			const string domain = "https://contact.auctions.yahoo.co.jp";

			// 取引ナビを取得
			var html = client.DownloadText(UrlNavi);
			int result = 0;
			var match0 = Regex.Match(html, @"<a.*?><span>落札者を評価する</span></a>");
			if (match0.Success)
			{
				result = 1;
			}
			else
			{
				// 発送連絡入力ページを取得
				var match1 = Regex.Match(html, "<input.*?class=\"libBtnBlueL\".*?location.href='(?<url>.+?)'");
				var page = domain + match1.Groups["url"].Value;
				var html1 = client.DownloadText(page);

				// ポストデータ（プレビュー）を取得
				var match2 = Regex.Match(html1, "<form.*?action=\"(?<url>/seller/preview)\"(?:.|\n)+?</form>");
				// Hidden inputs are copied only when their value is non-empty, because the pattern
				// requires at least one character inside the quotes.
				var matches2 = Regex.Matches(match2.Value, "<input type=\"hidden\" name=\"(?<name>[^\"]+)\" value=\"(?<value>[^\"]+)\" />");

				// コレクションに詰める
				var post = new NameValueCollection();
				foreach (Match hidden in matches2)
				{
					post.Add(hidden.Groups["name"].Value, hidden.Groups["value"].Value);
				}
				// With no tracking number the form is sent with registration "1" and empty fields.
				// With a number it is sent with "2", the number and the tracking URL.
				post["shipInvoiceNumReg"] = string.IsNullOrEmpty(ship.Number) ? "1" : "2";
				post["shipInvoiceNumber1"] = string.IsNullOrEmpty(ship.Number) ? string.Empty : ship.Number;
				post["shipUrl"] = string.IsNullOrEmpty(ship.Number) ? string.Empty : ship.URL;

				// APIにポストしてレスポンスデータ（プレビュー）を取得
				var url1 = domain + match2.Groups["url"].Value;
				// Preview and submit are two separate posts. The submit form's hidden fields come
				// from the preview response, so the order cannot be changed.
				var resp1 = client.UploadValues(url1, "post", post);
				html1 = Encoding.UTF8.GetString(resp1);

				// ポストデータ（送信）を取得
				var match3 = Regex.Match(html1, "<form.*?action=\"(?<url>/seller/submit)\"(?:.|\n)+?</form>");
				var matches3 = Regex.Matches(match3.Value, "<input type=\"hidden\" name=\"(?<name>[^\"]+)\" value=\"(?<value>[^\"]+)\" />");

				// コレクションに詰める
				var post1 = new NameValueCollection();
				foreach (Match hidden in matches3)
				{
					post1.Add(hidden.Groups["name"].Value, hidden.Groups["value"].Value);
				}

				// APIにポストしてレスポンスの取得
				var url2 = domain + match3.Groups["url"].Value;
				var resp2 = client.UploadValues(url2, "post", post1);

				// バイナリをデコード
				html1 = Encoding.UTF8.GetString(resp2);
				// Only a confirmed send replaces html with the response. Otherwise Navi is updated
				// from the first navi page.
				match0 = Regex.Match(html1, @"<p.*?>落札者に発送連絡をしました。.*?</p>");
				if (match0.Success)
				{
					html = html1;
					result = 3;
				}
			}

			Navi.DoWork1b(html);
			Navi.WriteFile();
			return result;
		}

		/// <summary>
		/// Reads the first marker of the form "&lt;&amp;=service&gt;number&lt;=&amp;&gt;" in the
		/// comment. For example, "&lt;&amp;=A&gt;123&lt;=&amp;&gt;" gives Service "A" and Number
		/// "123". Business gets a fixed carrier name only when a service was found.
		/// </summary>
		public ShipmentData GetShipmentData()
		{
			var match = Regex.Match(((Comment == null) ? string.Empty : Comment.MultiText), @"<&=(?<name>.+?)>(?<value>.+?)<=&>");
			var ship = new ShipmentData() { Service = match.Groups["name"].Value, Number = match.Groups["value"].Value };
			ship.Business = string.IsNullOrEmpty(ship.Service) ? string.Empty : "日本郵便";
			ship.URL = ship.GetURL();
			return ship;
		}

		/// <summary>
		/// Chooses the store or navi template. When Navi exists, the "&gt;&lt;!--background--&gt;"
		/// placeholder is replaced with one of three inline background images: store, bidder, or
		/// other. Without Navi the placeholder stays.
		/// </summary>
		public string GetNaviHtml()
		{
			string html = IsStore ? Resources.no_store : Resources.no_navi;
			if (Navi != null)
			{
				if (IsStore)
				{
					html = html.Replace("><!--background-->",
						" background=\"data:image/gif;base64,R0lGODlhAQAeAMQAAAAAAP/////+//78//36//br//Pm//Di//Hk//Lm//nz//v3//z5//79/+/h//Pp//bu//fw//jy//n0//Tr//r2//z6//38//7+/////wAAAAAAAAAAAAAAAAAAAAAAACH5BAEAABkALAAAAAABAB4AAAUWYCCOAtY0w0VYzFJNihRBBfUYCXI4IQA7\">");
				}
				else if (Navi.IsBidder)
				{
					html = html.Replace("><!--background-->",
						" background=\"data:image/gif;base64,R0lGODlhAQAeAMQAAAAAAP////7++f//+////P///f///v387Pz4zPv4z/z51f798vv2yfz40v351/363/364f376vz2x/353P775//+9v/+9/787/765f/99P/++v///wAAAAAAAAAAAAAAACH5BAEAABsALAAAAAABAB4AAAUYYCAGhlEQgyZYVbZcR0Rh0DM5SpMgjBQCADs=\">");
				}
				else
				{
					html = html.Replace("><!--background-->",
						" background=\"data:image/gif;base64,R0lGODlhAQAeAMQAAAAAAP////7//vv/+fn/9fz/+vT/6/r/9u//4fH/5fb/7vf/8Pj/8vH/5PH/4vP/5vT/6fn/8/3/+/7//fb/7P3/+vz/9/7//P///v///wAAAAAAAAAAAAAAAAAAAAAAACH5BAEAABkALAAAAAABAB4AAAUWYCCOmDBNl1QVg3UQEbMolAE9SeMgIQA7\">");
				}
			}
			return html;
		}

		/// <summary>
		/// Always uses the navi template with one fixed background, whatever the values of Navi and
		/// IsStore.
		/// </summary>
		public string GetNaviHtml2()
		{
			string html = Resources.no_navi;
			html = html.Replace("><!--background-->",
				" background=\"data:image/gif;base64,R0lGODlhAQAeAMQAAAAAAP/////+//78//36//br//Pm//Di//Hk//Lm//nz//v3//z5//79/+/h//Pp//bu//fw//jy//n0//Tr//r2//z6//38//7+/////wAAAAAAAAAAAAAAAAAAAAAAACH5BAEAABkALAAAAAABAB4AAAUWYCCOAtY0w0VYzFJNihRBBfUYCXI4IQA7\">");
			return html;
		}
	}
}

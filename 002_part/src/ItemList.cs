/*
 * Keeps one account's auction items, loaded from and saved to a Shift-JIS text file in the
 * account's folder, with per-item notes in a separate XML file. ReadFile builds each item from one
 * line, attaches its navigation, discussion and note objects, and reuses a stored note when one
 * matches. Payment and receipt lists are downloaded as whole pages and cached, so the Set methods
 * can attach entries to later items without another download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 1つのIDのオークションリスト
	/// </summary>
	public class ItemList : List<ItemData>
	{
		/// <summary>
		/// The same encoding is used for reading and writing, so the file round-trips unchanged.
		/// </summary>
		private static Encoding enc = Encoding.GetEncoding("Shift-JIS");

		public UserInfo User;
		private List<PaymData> payms = new List<PaymData>();
		private List<RecvData> recvs = new List<RecvData>();

		/// <summary>
		/// 支払い・受け取りの一覧のURL
		/// </summary>
		public string UrlPaym
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/payment_list?userID={User.ID}"; }
		}

		public string UrlRecv
		{
			get { return $"https://auctions.yahoo.co.jp/jp/show/receive_list?userID={User.ID}"; }
		}

		public string FileName
		{
			get { return $"{User.Dir}\\オークションリスト.txt"; }
		}

		public string FileComment
		{
			get { return $"{User.Dir}\\コメント.xml"; }
		}

		public ItemList(UserInfo user)
		{
			User = user;
		}

		/// <summary>
		/// リストのファイルとコメントを読み込む
		/// </summary>
		public void ReadFile()
		{
			Clear();
			// When no list file exists yet, the list is left empty without an error.
			if (!File.Exists(FileName)) return;
			List<CommentData> comments = File.Exists(FileComment) ? CommentData.Deserialize(FileComment) : new List<CommentData>();
			// Both CRLF and LF endings split lines, and blank lines are dropped.
			foreach (string line in ExFile.ReadAllText(FileName, enc).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				ItemData item = new ItemData(line, User.ID);
				item.Navi = new NaviList(item);
				item.Discuss = new DiscussList(item);
				// A stored note is reused when it equals a fresh note for this item; otherwise the
				// item gets a new empty one.
				item.Comment = comments.Find(c => c.Equals(new CommentData(item))) ?? new CommentData(item);
				Add(item);
			}
		}

		/// <summary>
		/// リストのファイルを書き込む
		/// </summary>
		public void WriteFile()
		{
			Directory.CreateDirectory(User.Dir);
			StringBuilder text = new StringBuilder();
			foreach (ItemData item in this)
				text.Append(item.GetText());
			ExFile.WriteAllText(FileName, text.ToString(), enc);
		}

		/// <summary>
		/// コメントのファイルを書き込む
		/// </summary>
		public void WriteComment()
		{
			Directory.CreateDirectory(User.Dir);
			// Only items with a non-empty note are written, so the XML holds no blank entries.
			CommentData.Serialize(FileComment, FindAll(item => item.Comment != null && !item.Comment.IsEmpty).ConvertAll(item => item.Comment));
		}
	
		/// <summary>
		/// 保持している支払いの一覧から設定する
		/// </summary>
		public void SetPaymData(ItemData item)
		{
			// When no downloaded entry has the item's ID, the item keeps its previous payment
			// data.
			item.Paym = payms.Find(p => p.ID == item.ID) ?? item.Paym;
		}

		/// <summary>
		/// 支払いの一覧をダウンロードして設定する
		/// </summary>
		public void GetPaymList(ExWebClient client, ItemData item)
		{
			payms = PaymData.Parse<PaymData>(client.DownloadText(UrlPaym));
			SetPaymData(item);
		}

		public void SetRecvData(ItemData item)
		{
			RecvData recv = recvs.Find(p => p.ID == item.ID);
			if (recv == null) return;
			// The link goes both ways, so the receipt entry and the item refer to each other.
			recv.Item = item;
			item.Recv = recv;
		}

		public void GetRecvList(ExWebClient client, ItemData item)
		{
			recvs = PaymData.Parse<RecvData>(client.DownloadText(UrlRecv));
			SetRecvData(item);
		}
	}
}

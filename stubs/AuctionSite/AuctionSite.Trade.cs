// A stand-in for the auction site for runs and tests on this machine: trade navi (old and new layouts),
// receive and shipment notices, store order form and profile, payment and receipt lists, relisting.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs
{
	public partial class AuctionSite
	{
		const string ContactHost = "https://contact.auctions.yahoo.co.jp";
		static readonly string[] oldTitles = { "連絡先、支払い、発送などについて", "送付先住所、支払い、発送などについて", "入金を確認しました", "支払いが完了しました", "商品を発送しました", "商品を受け取りました", "その他", "その他" };

		/// <summary>A trade event as the seller or the buyer reads it in the navi's status list.</summary>
		static string EventText(Entry e, bool seller)
		{
			switch (e.Kind)
			{
				case "won": return seller ? "落札がありました。" : "落札を行いました。";
				case "paid": return seller ? "落札者から支払いがありました。" : "支払いを行いました。";
				case "shipped": return seller ? "発送連絡を行いました。" : "出品者から発送連絡がありました。";
				case "received": return seller ? "落札者から受け取り連絡がありました。" : "受け取り連絡を行いました。";
				default: return e.Text.TrimEnd('。') + "。";
			}
		}

		/// <summary>Message text as the new navi carries it (the program HTML-decodes it, then URL-decodes it).</summary>
		static string NaviText(string s) { return Lines(s, "<br />\n").Replace("%", "%25").Replace("+", "%2B"); }

		void AddEvent(Auction a, string kind, string text, string url)
		{
			a.Events.Add(new Entry { Kind = kind, Date = SiteData.Stamp(DateTime.Now), Text = text ?? "", Url = url ?? "" });
			data.Save(a);
		}

		/// <summary>The trade navi top page for the seller or the buyer; note is a confirmation line shown above it.</summary>
		string Navi(Auction a, bool seller, string note)
		{
			if (a == null || a.Buyer == "") return Page("エラー", "<h1>指定されたドキュメントは存在しません。</h1>");
			var role = seller ? "seller" : "buyer";
			var sb = new StringBuilder("<h1>取引ナビ</h1>\n");
			if (a.OldLayout)
			{
				sb.Append("<p>オークション終了後の取引連絡が行える、非公開の掲示板形式のツールです。</p>\n");
				for (int i = a.Messages.Count; i > 0; i--)
					sb.Append("<div class=\"ptsBtnOtrWindow\"><a href=\"/" + role + "/message?aid=" + a.Id + "&no=" + i + "\">" + OldTitle(a, a.Messages[i - 1]) + "</a></div>\n");
				return Page("取引ナビ", sb.ToString());
			}
			if (note != null) sb.Append("<p class=\"decCnfMsg\">" + note + "</p>\n");
			sb.Append("<!-- ItemInfo -->\n<dl class=\"decItmInfo\">\n<dd class=\"decItmName\">" + H(a.Title) + "</dd>\n<dd class=\"decPrice\"><span>数量：" + a.Quantity + "</span>落札価格：" + a.Price.ToString("#,0") + "円</dd>\n");
			sb.Append("<dd class=\"decEndTime\">終了日時：" + Jp(SiteData.When(a.End)) + "</dd>\n</dl>\n<!-- /ItemInfo -->\n<!-- TradeInfo -->\n");
			sb.Append("<div class=\"decThWrp\">取引の状況</div>\n<table><tr><td>\n");
			foreach (var e in a.Events.AsEnumerable().Reverse())
				sb.Append("<div class=\"decCnfWr\">・" + H(EventText(e, seller)) + "<span class=\"decTradeTime\">" + Jp(SiteData.When(e.Date)) + "</span></div>\n");
			sb.Append("</td></tr></table>\n<div class=\"decThWrp\">お届け情報</div>\n<table>\n<tr><td><div class=\"decThWrp\">配送方法</div>\n<div class=\"decCnfWr\">" + H(a.ShipMethod) + "（送料：" + a.Postage.ToString("#,0") + "円）</div></td></tr>\n");
			if (a.ShipName != "")
				foreach (var row in new[] { new[] { "氏名", a.ShipName }, new[] { "住所", "〒" + a.ShipZip + " " + a.ShipAddress }, new[] { "電話番号", a.ShipTel } })
					sb.Append("<tr><td><div class=\"decThWrp\">" + row[0] + "</div>\n<div class=\"decCnfWr\">" + H(row[1]) + "</div></td></tr>\n");
			var shipped = a.Event("shipped");
			if (shipped != null && shipped.Text != "")
				sb.Append("<tr><td><div class=\"decThWrp\">伝票番号</div>\n<div class=\"decCnfWr\">" + H(shipped.Text) + "</div></td></tr>\n");
			sb.Append("</table>\n");
			if (!seller)
				sb.Append("<div class=\"decThWrp\">出品者情報</div>\n<table>\n<tr><td><div class=\"decThWrp\">出品者</div>\n<div class=\"decCnfWr\">" + H(a.Seller) + "</div></td></tr>\n</table>\n");
			sb.Append("<!-- /TradeInfo -->\n");
			if (!seller && shipped != null && a.Event("received") == null)
				sb.Append("<input type=\"button\" class=\"libBtnRedL jsOnReceiveButton\" value=\"受け取り連絡\" onclick=\"location.href='/buyer/receive?aid=" + a.Id + "';\">\n");
			if (seller && shipped == null)
				sb.Append("<input type=\"button\" class=\"libBtnBlueL\" value=\"発送連絡\" onclick=\"location.href='/seller/ship?aid=" + a.Id + "'\">\n");
			if (seller && shipped != null)
				sb.Append("<a href=\"" + AucHost + "/jp/show/leavefeedback?target_auc_user_id=" + a.Buyer + "&aID=" + a.Id + "\"><span>落札者を評価する</span></a>\n");
			sb.Append("<!-- MsgForm -->\n<div class=\"acMdMsgForm\">\n<form method=\"post\" action=\"/" + role + "/message\"><input type=\"hidden\" name=\"aid\" value=\"" + a.Id + "\"><textarea name=\"body\"></textarea></form>\n");
			foreach (var msg in a.Messages.AsEnumerable().Reverse())
			{
				bool fromSeller = Same(msg.From, a.Seller);
				sb.Append("<dl>\n<dt>\n<p id=\"" + (fromSeller ? "sellerid" : "buyerid") + "\">" + (fromSeller == seller ? "あなた" : H(msg.From)) + "</p>\n");
				sb.Append("<span class=\"decTime\">" + Jp(SiteData.When(msg.Date)) + "</span>\n</dt>\n<dd id=\"body\">" + NaviText(msg.Text) + "</dd>\n</dl>\n");
			}
			sb.Append("</div>\n<!-- /MsgForm -->");
			return Page("取引ナビ", sb.ToString());
		}

		static string OldTitle(Auction a, Entry msg)
		{
			int kind;
			return oldTitles[int.TryParse(msg.Kind, out kind) && kind >= 0 && kind < 8 ? kind : Same(msg.From, a.Seller) ? 0 : 1];
		}

		/// <summary>One message of the old layout. The class says whose it is (Person: the reader's own); the dt names the reader's partner.</summary>
		string OldMessage(Auction a, bool seller, string no)
		{
			int n;
			if (a == null || !int.TryParse(no, out n) || n < 1 || n > a.Messages.Count) return Page("エラー", "<h1>指定されたドキュメントは存在しません。</h1>");
			var msg = a.Messages[n - 1];
			return Page("取引メッセージ", "<div class=\"ptsMsgPopTtl " + (Same(msg.From, a.Seller) == seller ? "Person" : "Partner") + "\">\n<h1>" + OldTitle(a, msg) + "</h1>\n</div>\n<p class=\"decMDT\">" + Jp(SiteData.When(msg.Date))
				+ "</p>\n<dl>\n<dt>\n取引相手：" + (seller ? "落札者 " + H(a.Buyer) : "出品者 " + H(a.Seller)) + "\n</dt>\n<dd>\n<pre>\n" + H(msg.Text.Replace("\r\n", "\n")) + "\n</pre>\n</dd>\n</dl>");
		}

		string PostMessage(string aid, bool seller, string body)
		{
			var a = data.Load(aid);
			if (a == null || a.Buyer == "" || string.IsNullOrEmpty(body)) return Navi(a, seller, null);
			// In this stub the sender is taken only from the path, seller or buyer, and no sign-in
			// is checked. The public trade navi is open only to the signed-in seller and buyer of
			// the auction.
			a.Messages.Add(new Entry { From = seller ? a.Seller : a.Buyer, Date = SiteData.Stamp(DateTime.Now), Text = body });
			data.Save(a);
			return Navi(a, seller, "メッセージを送信しました。");
		}

		string Receive(string aid)
		{
			var a = data.Load(aid);
			if (a == null || a.Event("received") != null) return Navi(a, false, null);
			AddEvent(a, "received", null, null);
			return Navi(a, false, "出品者に受け取り連絡をしました。");
		}

		static string Hidden(NameValueCollection fields)
		{
			return string.Concat(fields.AllKeys.Where(k => !string.IsNullOrEmpty(fields[k])).Select(k => "<input type=\"hidden\" name=\"" + k + "\" value=\"" + Q(fields[k]) + "\" />\n"));
		}

		string ShipInput(string aid)
		{
			var a = data.Load(aid);
			if (a == null || a.Buyer == "") return Navi(a, true, null);
			return Page("発送連絡", "<h1>発送連絡</h1>\n<form method=\"post\" action=\"/seller/preview\" name=\"ship\">\n" + Hidden(new NameValueCollection { { "aid", a.Id }, { "oid", a.Oid }, { "crumb", "stand-in" } }) + "</form>");
		}

		string ShipPreview(NameValueCollection form)
		{
			return Page("発送連絡の確認", "<h1>発送連絡の確認</h1>\n<p>伝票番号：" + H(form["shipInvoiceNumber1"]) + "</p>\n<form method=\"post\" action=\"/seller/submit\" name=\"ship\">\n" + Hidden(form) + "</form>");
		}

		string ShipSubmit(NameValueCollection form)
		{
			var a = data.Load(form["aid"]);
			if (a == null || a.Buyer == "") return Navi(a, true, null);
			if (a.Event("shipped") == null) AddEvent(a, "shipped", form["shipInvoiceNumber1"], form["shipUrl"]);
			return Navi(a, true, "落札者に発送連絡をしました。");
		}

		/// <summary>The store's order form as the buyer sees it; the busy page for unknown or 90-day-old orders.</summary>
		string OrderForm(string aid, string user)
		{
			var a = data.Load(aid);
			if (a == null || !a.Store || a.Buyer == "" || SiteData.When(a.End) < DateTime.Now.AddDays(-90))
				return Page("注文フォーム", "<P>\n現在オーダーフォームにアクセスできません。<BR><BR>アクセスが集中しているか、終了日から90日を過ぎたオークションです。\n <P>");
			var paid = a.Event("paid");
			var sb = new StringBuilder("<div class=\"TradeSummary\">\n<h2 class=\"TradeSummary__title\">取引の状況</h2>\n<dl>\n<dt class=\"TradeSummary__name\">状況</dt>\n");
			sb.Append("<dd class=\"TradeSummary__description\">" + (paid == null ? "お支払いをお待ちしています" : "お支払いが完了しました") + "</dd>\n</dl>\n<div class=\"TradeSummary__table TradeSummary__table--inset\">\n<dl>\n");
			if (paid != null) sb.Append("<dt class=\"TradeSummary__tableName\">取引番号</dt>\n<dd class=\"TradeSummary__tableData\">" + H(a.Oid) + "</dd>\n");
			sb.Append("<dt class=\"TradeSummary__tableName\">注文日時</dt>\n<dd class=\"TradeSummary__tableData\">" + Jp(SiteData.When(a.End)) + "</dd>\n</dl>\n</div>\n<!-- /.TradeSummary__table -->\n</div>\n");
			if (paid != null) sb.Append("<span class=\"Button Button--disabled\">お支払い済</span>\n");
			sb.Append("<div class=\"ProductInfo__body\">\n<dl>\n<dd class=\"ProductInfo__title\">" + H(a.Title) + "</dd>\n<dd class=\"ProductInfo__price\"><span>数量：" + a.Quantity + "</span><span>価格：" + a.Price.ToString("#,0") + "円</span></dd>\n");
			sb.Append("<dd class=\"ProductInfo__total\">合計：" + (a.Price * a.Quantity + a.Postage).ToString("#,0") + "円</dd>\n<dd class=\"ProductInfo__id\">オークションID：" + a.Id + "</dd>\n");
			sb.Append("<dd class=\"ProductInfo__date\">終了日時：" + Jp(SiteData.When(a.End)) + "</dd>\n<dd class=\"ProductInfo__seller\">出品者：" + H(a.Seller) + "（評価）</dd>\n</dl>\n</div>\n");
			sb.Append("<div class=\"TradeDetail__body is-expandClose js-expand\">\n<div class=\"TradeDetail__inner js-expandContent\">\n<ul class=\"TradeDetail__list\">\n");
			foreach (var g in a.Details.GroupBy(d => d.Group))
			{
				sb.Append("<li class=\"TradeDetail__item\">\n<dt class=\"TradeDetail__itemTitle\">" + H(g.Key) + "</dt>\n");
				foreach (var d in g)
					sb.Append("<dl class=\"TradeDetail__row\"><dt class=\"TradeDetail__name\">" + H(d.Name) + "</dt>\n<dd class=\"TradeDetail__description\">" + H(d.Value) + "</dd></dl>\n");
				sb.Append("</li>\n");
			}
			sb.Append("<li class=\"TradeDetail__item\">\n<dt class=\"TradeDetail__itemTitle\">出品者情報</dt>\n<p class=\"TradeDetail__itemText\">" + H(a.Seller) + "</p>\n</li>\n</ul>\n</div>\n<!-- 取引情報エクスパンドの中身はここまで-->\n</div>\n");
			if (a.FirstMessage != "") sb.Append("<p class=\"StoreMessage__text\">" + Lines(a.FirstMessage, "<br>") + "</p>\n");
			sb.Append("<ul class=\"Message__items js-message-list\">\n");
			foreach (var msg in a.Messages.AsEnumerable().Reverse())
				sb.Append("<li class=\"Message__item Message__item--" + (Same(msg.From, string.IsNullOrEmpty(user) ? a.Buyer : user) ? "own" : "other") + "\"><time datetime=\"" + msg.Date + "\">" + Jp(SiteData.When(msg.Date)) + "</time><dl><dd class=\"Message__text\">" + Lines(msg.Text, "<br>") + "</dd></dl></li>\n");
			sb.Append("</ul>");
			return Page("注文フォーム", sb.ToString());
		}

		string Profile(string id)
		{
			var u = data.LoadUser(id);
			if (u == null) return NotFound();
			var rows = string.Concat(u.Company.Select(f => "<TR>\n<TD><SMALL><B>" + H(f.Name) + "</B></SMALL></TD><TD><SMALL>" + Lines(f.Value, "<BR>") + "</SMALL></TD></TR>\n"));
			return Page(id + " 会社概要", "<TABLE><TR><TD>\n<!--会社概要 -->\n<TABLE WIDTH=\"100%\"><TR><TD>\n<TABLE>\n" + rows + "</TABLE>\n<!--/会社概要 -->\n<A href=\"index?target=" + id + "&policy=1\"><B>プライバシーポリシーについて</B></A>\n</TD></TR></TABLE>\n\n</TD></TR>\n</TABLE>\n<!--/メイン -->");
		}

		string Policy(string id)
		{
			var u = data.LoadUser(id);
			if (u == null) return NotFound();
			return Page(id + " プライバシーポリシー", "<TABLE><TR><TD>\n<TABLE WIDTH=\"100%\">\n<TR><TD bgcolor=\"#ffe566\"><B>プライバシーポリシーについて</B></TD></TR><TR><TD>\n" + Lines(u.Policy.Trim(), "<BR>\n") + "\n</TD></TR></TABLE>\n</TD></TR>\n</TABLE>\n<!--/メイン -->");
		}

		/// <summary>The account's payments (as buyer) or receipts (as seller): one row per won auction, in the shape ItemList's PaymData reads.</summary>
		string TradeList(string user, bool payments)
		{
			var sb = new StringBuilder("<table class=\"TradeList\">\n<tr><th>状況</th><th>方法</th><th>金額</th><th>日時</th></tr>\n");
			foreach (var a in data.All().Where(x => x.Buyer != "" && Same(payments ? x.Buyer : x.Seller, user)))
			{
				var paid = a.Event("paid");
				var status = paid == null ? (payments ? "未払い" : "入金待ち") : (payments ? "支払い済み" : "受け取り済み");
				sb.Append("<tr data-aid=\"" + a.Id + "\">\n<td class=\"status\">" + status + "</td>\n<td class=\"method\">" + H(a.Payment.Split(',')[0].Trim()) + "</td>\n");
				sb.Append("<td class=\"price\">" + (a.Price * a.Quantity + a.Postage).ToString("#,0") + "</td>\n<td class=\"date\">" + (paid == null ? "" : Jp(SiteData.When(paid.Date))) + "</td>\n</tr>\n");
			}
			return Page(payments ? "支払い一覧" : "受け取り一覧", sb + "</table>");
		}

		/// <summary>The relisting page: every listing field as one hidden input a line, or the site's error block.</summary>
		string Resubmit(string aid)
		{
			var a = data.Load(aid);
			var err = a == null ? "指定されたオークションは存在しません。" : a.ResubmitError != "" ? a.ResubmitError : a.Buyer != "" ? "落札者がいるオークションは再出品できません。"
				: a.RelistedAs != "" ? "このオークションは既に再出品されています。" : SiteData.When(a.End) > DateTime.Now ? "このオークションはまだ終了していません。" : null;
			if (err != null) return Page("エラー", "<div class=\"decJS\">\n<p><strong>\n" + H(err) + "\n</strong></p>\n</div>");
			var listed = a.Listing.FirstOrDefault(f => f.Name == "Duration");
			var days = listed != null ? listed.Value : Math.Max(1, (SiteData.When(a.End) - SiteData.When(a.Start)).Days).ToString();
			var fields = new NameValueCollection { { "aID", a.Id }, { "Title", a.Title }, { "StartPrice", a.StartPrice.ToString() }, { "BidOrBuyPrice", a.BuyNow > 0 ? a.BuyNow.ToString() : "" },
				{ "Quantity", a.Quantity.ToString() }, { "submitUnixtime", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
				{ "auc_payment_ypmOK", a.Payment.Contains("かんたん決済") ? "ypmOK" : "" } };
			foreach (var f in a.Listing) fields[f.Name] = f.Value;
			var sb = new StringBuilder("<script>\nvar FORMTIME = new setDefaultTime(\"" + DateTime.Now.Year + "\", \"" + DateTime.Now.Month + "\", \"" + DateTime.Now.Day + "\", \"" + days + "\");\n</script>\n");
			if (a.OldForm) sb.Append("<div class=\"ptsBoxWht\">こちらは旧出品フォームです。</div>\n");
			sb.Append("<form method=\"post\" id=\"auction\" name=\"auction\" action=\"" + AucHost + "/sell/jp/show/preview\">\n");
			foreach (var k in fields.AllKeys.Where(k => k != "Description"))
				sb.Append("<input type=\"hidden\" name=\"" + k + "\" value=\"" + Q(fields[k]) + "\">\n");
			sb.Append("<input type=\"hidden\" name=\"Description\" id=\"Description\" value=\"" + H(a.Description.Trim()) + "\">\n</form>");
			return Page("再出品", sb.ToString());
		}

		/// <summary>Records the posted fields on the auction and answers them back as the hidden inputs of the confirmation form.</summary>
		string ResubmitPreview(NameValueCollection form)
		{
			var a = data.Load(form["aID"]);
			if (a != null)
			{
				a.Preview = form.AllKeys.Where(k => k != null).Select(k => new Field { Name = k, Value = form[k] }).ToList();
				data.Save(a);
			}
			var sb = new StringBuilder("<h1>出品内容の確認</h1>\n<form method=\"post\" name=\"auction\">\n");
			foreach (var k in form.AllKeys.Where(k => k != null))
				foreach (var v in form.GetValues(k))
					sb.Append("<input type=\"hidden\" name=\"" + k + "\" value=\"" + (k == "Description" ? H(v) : Q(v)) + "\">\n");
			return Page("確認", sb + "</form>");
		}

		/// <summary>Lists the posted fields as a new auction (next free id), copying the old one's images, and marks the old one relisted.</summary>
		string ResubmitSubmit(NameValueCollection form)
		{
			var old = data.Load(form["aID"]);
			if (old == null) return Page("エラー", "<p><strong>出品できませんでした。</strong></p>");
			var a = data.Load(old.Id);
			var m = Regex.Match(old.Id, @"^(.*?)(\d+)$");
			string prefix = m.Success ? m.Groups[1].Value : old.Id + "r", digits = m.Success ? m.Groups[2].Value : "0";
			for (long n = long.Parse(digits) + 1; data.Load(a.Id) != null; n++) a.Id = prefix + n.ToString().PadLeft(digits.Length, '0');
			// No field is checked here: a missing title keeps the old one, and an unreadable start
			// price becomes 0. The public site refuses an incomplete listing form instead of
			// listing it.
			int price, buy, qty, days;
			int.TryParse(form["StartPrice"], out price);
			int.TryParse(form["BidOrBuyPrice"], out buy);
			a.Title = form["Title"] ?? a.Title;
			a.StartPrice = a.Price = price;
			a.BuyNow = buy;
			a.Quantity = int.TryParse(form["Quantity"], out qty) ? qty : 1;
			a.Description = form["Description"] ?? a.Description;
			a.Start = SiteData.Stamp(DateTime.Now);
			a.End = SiteData.Stamp(DateTime.Now.AddDays(int.TryParse(form["Duration"], out days) ? days : 7));
			a.Buyer = a.Oid = a.RelistedAs = "";
			a.RelistedFrom = old.Id;
			a.Bids.Clear(); a.Questions.Clear(); a.Board.Clear(); a.Messages.Clear(); a.Events.Clear(); a.Feedbacks.Clear(); a.Preview.Clear();
			a.Listing = form.AllKeys.Where(k => k != null && k != "Description").Select(k => new Field { Name = k, Value = form[k] }).ToList();
			data.Save(a);
			foreach (var file in Directory.GetFiles(data.AuctionDir(old.Id)).Where(f => Path.GetFileName(f) != "auction.xml"))
				File.Copy(file, Path.Combine(data.AuctionDir(a.Id), Path.GetFileName(file)), true);
			old.RelistedAs = a.Id;
			data.Save(old);
			return Page("出品完了", "<p><strong>出品：完了</strong></p>\n<p>オークションID：<a href=\"" + PageHost + "/jp/auction/" + a.Id + "\">" + a.Id + "</a></p>");
		}
	}
}

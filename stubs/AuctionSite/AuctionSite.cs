// A stand-in for the auction site for runs and tests on this machine: a small HTTP server that computes
// the pages the trade manager reads (auction page, bids, Q&A, board, trade navi, order form, ratings,
// relisting) from its data folder, and records what is posted to it there.
// Run: mono AuctionSite.exe <port> <dataDir>; or in-process: new Stubs.AuctionSite(dataDir).Start(port).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace Stubs
{
	public partial class AuctionSite
	{
		const string PageHost = "https://page.auctions.yahoo.co.jp", AucHost = "https://auctions.yahoo.co.jp";
		const string ImageHost = "https://auctions.c.yimg.jp/images.auctions.yahoo.co.jp/image/";
		static readonly string[] week = { "日", "月", "火", "水", "木", "金", "土" };
		readonly SiteData data;
		HttpListener listener;
		string contentType;

		public AuctionSite(string dataDir) { data = new SiteData(dataDir); }

		/// <summary>The address to put into the SiteAddress setting, e.g. "http://127.0.0.1:8080/".</summary>
		public string Address { get; private set; }

		public static void Main(string[] args)
		{
			var site = new AuctionSite(args.Length > 1 ? args[1] : "data").Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
			Console.WriteLine("auction site stand-in: " + site.Address + " data: " + site.data.Dir);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>Listens on every host name (Mono's HttpListener matches the Host header against the prefix), answering loopback clients only.</summary>
		public AuctionSite Start(int port)
		{
			listener = new HttpListener();
			listener.Prefixes.Add("http://*:" + port + "/");
			listener.Start();
			Address = "http://127.0.0.1:" + port + "/";
			new Thread(Loop) { IsBackground = true }.Start();
			return this;
		}

		public void Stop() { listener.Close(); }

		void Loop()
		{
			while (true)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); }
				catch (Exception) { return; }
				Handle(c);
			}
		}

		void Handle(HttpListenerContext c)
		{
			var res = c.Response;
			try
			{
				// This stub answers only loopback clients, over plain HTTP (see the prefix in
				// Start). The public site answers any client over HTTPS.
				if (!IPAddress.IsLoopback(c.Request.RemoteEndPoint.Address)) { res.StatusCode = 403; return; }
				NameValueCollection form = null;
				if (c.Request.HasEntityBody)
					using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
						form = HttpUtility.ParseQueryString(r.ReadToEnd());
				contentType = "text/html; charset=UTF-8";
				var body = Route(c.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(c.Request.Url.Query), form);
				if (body == null) { res.StatusCode = 404; body = Page("Not Found", "<h1>Not Found</h1>"); }
				var bytes = body as byte[] ?? Encoding.UTF8.GetBytes(((string)body).Replace("\r\n", "\n"));
				res.ContentType = contentType;
				res.ContentLength64 = bytes.Length;
				res.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				try { res.StatusCode = 500; } catch (Exception) { }
			}
			finally { res.Close(); }
		}

		/// <summary>Paths differ between the site's hosts, so the path alone picks the page (the Host header is not needed).</summary>
		object Route(string path, NameValueCollection q, NameValueCollection form)
		{
			var aid = q["aID"] ?? q["aid"] ?? form?["aID"] ?? form?["aid"];
			Match m;
			if ((m = Regex.Match(path, "^/jp/auction/([^/]+)$")).Success) return AuctionPage(m.Groups[1].Value);
			if ((m = Regex.Match(path, @"^/html/profile/([^/]+)\.html$")).Success) return Profile(m.Groups[1].Value);
			if ((m = Regex.Match(path, "/image/([^/]+)/([^/]+)$")).Success) return FileBytes(m.Groups[1].Value, m.Groups[2].Value);
			if ((m = Regex.Match(path, @"/([^/]+)\.zip$")).Success) return Zip(m.Groups[1].Value);
			switch (path)
			{
				case "/jp/show/bid_hist": return Paged(aid, q["apg"], true);
				case "/jp/show/qanda": return Paged(aid, q["apg"], false);
				case "/jp/show/discussion": return Board(aid);
				case "/jp/show/leavefeedback": return LeaveFeedback(aid, q["target_auc_user_id"]);
				case "/jp/show/rating": return Rating(q["userID"]);
				// Payment and receipt lists are built for whatever userID the query names, with no
				// sign-in. The public lists show only the signed-in account's own trades.
				case "/jp/show/payment_list": return TradeList(q["userID"], true);
				case "/jp/show/receive_list": return TradeList(q["userID"], false);
				case "/html/profile/index": return Policy(q["target"]);
				case "/sell/jp/show/resubmit": return Resubmit(aid);
				case "/sell/jp/show/preview": return form == null ? null : ResubmitPreview(form);
				case "/sell/jp/config/submit": return form == null ? null : ResubmitSubmit(form);
				case "/jp/show/orderformtop": return OrderForm(aid, q["yahooID"]);
				case "/seller/top": case "/buyer/top": return Navi(data.Load(aid), path.StartsWith("/seller"), null);
				case "/seller/message": case "/buyer/message": return form == null ? OldMessage(data.Load(aid), path.StartsWith("/seller"), q["no"]) : PostMessage(aid, path.StartsWith("/seller"), form["body"]);
				case "/buyer/receive": return Receive(aid);
				case "/seller/ship": return ShipInput(aid);
				case "/seller/preview": return form == null ? null : ShipPreview(form);
				case "/seller/submit": return form == null ? null : ShipSubmit(form);
			}
			return null;
		}

		static string H(string s) { return HttpUtility.HtmlEncode(s ?? ""); }
		static string Q(string s) { return (s ?? "").Replace("\"", "&quot;"); }
		static string Jp(DateTime d) { return d.ToString("yyyy年M月d日 H時mm分"); }
		static string Lines(string s, string br) { return H(s).Replace("\r\n", "\n").Replace("\n", br); }
		static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		static string Page(string title, string body)
		{
			return "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"UTF-8\">\n<title>" + H(title) + "</title>\n</head>\n<body>\n" + body + "\n</body>\n</html>\n";
		}

		static string Dotted(DateTime d) { return d.ToString("yyyy.MM.dd") + "（" + week[(int)d.DayOfWeek] + "）" + d.ToString("HH:mm"); }

		static string NotFound() { return Page("エラー", "<h1>エラー</h1>\n<p><strong>\n指定されたドキュメントは存在しません。\n</strong></p>"); }

		static int Grade(string kind) { return kind.Contains("悪い") ? 4 : kind.Contains("良い") ? 0 : 2; }

		/// <summary>Feedback the user received in every auction: (entry, user was the seller).</summary>
		List<Tuple<Entry, bool>> Received(string user)
		{
			return data.All().SelectMany(a => a.Feedbacks.Where(f => Same(f.To, user)).Select(f => Tuple.Create(f, Same(a.Seller, user))))
				.OrderByDescending(t => SiteData.When(t.Item1.Date)).ToList();
		}

		int Score(string user) { return Received(user).Sum(t => 2 - Grade(t.Item1.Kind)) / 2; }

		string AuctionPage(string id)
		{
			var a = data.Load(id);
			if (a == null) return NotFound();
			var sb = new StringBuilder();
			var cats = a.Category.Split(new[] { '>' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
			if (cats.Count > 0)
				sb.Append("<script>\nvar pageData = {\"category\":{\"path\":[" + string.Join(",", cats.Select((s, i) => "{\"id\":\"" + i + "\",\"name\":\"" + s + "\"}")) + "]}};\n</script>\n");
			sb.Append("<!--\nTopicPath\n-->\n" + string.Join(" &gt; ", cats.Select(s => "<a href=\"" + AucHost + "/category/list/\" >" + H(s) + "</a>")) + "\n<!--\n/TopicPath\n-->\n");
			sb.Append("<h1 class=\"ProductTitle__text\">" + H(a.Title) + "\n</h1>\n");
			// The summary in the older markup that RebuildForm reads back from a saved page.
			sb.Append("<div class=\"hslice\" id=\"" + a.Id + "\">\n<h1 property=\"auction:Title\">" + H(a.Title) + "</h1>\n<p property=\"auction:Price\" class=\"decTxtAucPrice\">" + a.Price.ToString("#,0") + "円</p><p class=\"decTxtTaxIn\">（税込" + a.Price.ToString("#,0") + "円）</p>\n");
			sb.Append("<table><tr><td property=\"auction:StartTime\">" + Jp(SiteData.When(a.Start)) + "</td><td property=\"auction:EndTime\">" + Jp(SiteData.When(a.End)) + "</td></tr></table>\n");
			if (a.Oid != "") sb.Append("<a href=\"" + ContactHost + "/top?aid=" + a.Id + "&oid=" + a.Oid + "\" class=\"libBtnBlueL\">取引ナビ</a>\n");
			sb.Append("</div>\n");
			for (int i = 0; i < a.Images.Count; i++)
				sb.Append("<img src=\"" + ImageHost + a.Id + "/" + a.Images[i] + "\" alt=\"" + H(a.Title) + "_画像" + (i + 1) + "\" />\n");
			for (int i = 0; i < a.Images.Count; i++)
				sb.Append("<img src=\"" + ImageHost + a.Id + "/" + a.Images[i] + "\" width=\"60\" height=\"45\" alt=\"" + H(a.Title) + "_サムネイル画像" + (i + 1) + "\" />\n");
			sb.Append("<!--\nBIDINFO\n-->\n");
			// The tax is always shown as 0 yen, and the tax-in price above is the price itself. On
			// the public site, store listings can show tax.
			sb.Append("<dl class=\"Price\">\n<dt class=\"Price__title\">現在価格\n</dt>\n<dd class=\"Price__value\">\n" + a.Price.ToString("#,0") + "円<span class=\"Price__tax\">（税 0 円）</span></dd>\n</dl>\n");
			if (a.BuyNow > 0)
				sb.Append("<dl class=\"Price\">\n<dt class=\"Price__title\">即決価格\n</dt>\n<dd class=\"Price__value\">\n" + a.BuyNow.ToString("#,0") + "円<span class=\"Price__tax\">（税 0 円）</span></dd>\n</dl>\n");
			sb.Append("<span class=\"Count__detail\">" + a.Bids.Count + "件</span>\n<!--\n/BIDINFO\n-->\n");
			sb.Append("<p><a href=\"" + AucHost + "/jp/show/bid_hist?aID=" + a.Id + "&typ=log\">入札履歴</a></p>\n");
			sb.Append("<p><a href=\"" + AucHost + "/jp/show/qanda?aID=" + a.Id + "\">質問（" + a.Questions.Count + "）</a></p>\n");
			if (a.Buyer != "")
				sb.Append("<p><a href=\"" + AucHost + "/jp/show/discussion?aID=" + a.Id + "#discuss\">連絡掲示板（" + a.Board.Count + "）</a></p>\n");
			if (a.Buyer != "" && a.FirstMessage != "")
				sb.Append("<div class=\"decMain\">\n" + Lines(a.FirstMessage, "<br />\n") + "\n</div>\n");
			sb.Append("<table class=\"Section__table\">\n");
			// Every auction is shown as not shipping abroad, whatever its data says.
			var rows = new[] { "状態", a.Condition, "個数", a.Quantity.ToString(), "開始日時", Dotted(SiteData.When(a.Start)), "終了日時", Dotted(SiteData.When(a.End)),
				"オークションID", a.Id, "開始価格", a.StartPrice.ToString("#,0") + "円", "返品", a.Returns, "発送元", a.ShipFrom, "海外発送", "対応しません", "発送までの日数", a.ShipDays };
			for (int i = 0; i < rows.Length; i += 2)
				sb.Append("<tr><th class=\"Section__tableHead\">" + rows[i] + "</th><td>" + H(rows[i + 1]) + "</td></tr>\n");
			sb.Append("</table>\n<!--\nPAYMENT\n-->\n<div class=\"ProductProcedure ProductProcedure__payment\">\n<div class=\"ProductProcedure__body\">\n<div class=\"ProductProcedure__items\">\n<ul>\n");
			foreach (var p in a.Payment.Split(',').Select(s => s.Trim()).Where(s => s != ""))
				sb.Append("<li class=\"ProductProcedure__item\"><span class=\"ProductProcedure__bullet\">・</span>" + H(p) + "</li>\n");
			sb.Append("</ul>\n</div>\n</div>\n</div><!-- /.ProductProcedure.ProductProcedure__payment -->\n<ul>\n");
			sb.Append("<li class=\"ProductProcedure__item\">送料負担：" + H(a.ShipCharge) + "</li>\n");
			// Postage is always shown as one flat nationwide amount. The public page can list
			// postage by region.
			if (a.ShipMethod != "")
				sb.Append("<li class=\"ProductProcedure__item\">発送方法<ul><li><span class=\"ProductProcedure__bullet\">：</span>" + H(a.ShipMethod) + "：<dt class=\"ProductProcedure__rowHead\">全国一律</dt><dd class=\"ProductProcedure__rowBody\">" + a.Postage.ToString("#,0") + "円</dd></li></ul></li>\n");
			if (a.Size != "") sb.Append("<li class=\"ProductProcedure__item\"><span class=\"ProductProcedure__bullet\">：</span>縦、横、高さの合計：" + H(a.Size) + "</li>\n");
			if (a.Weight != "") sb.Append("<li class=\"ProductProcedure__item\"><span class=\"ProductProcedure__bullet\">：</span>重さ：" + H(a.Weight) + "</li>\n");
			sb.Append("</ul>\n<!--\n/PAYMENT\n-->\n");
			if (a.Buyer != "")
				sb.Append("<div class=\"ServiceInfo\">\n<div class=\"Partner\">\n<table>\n<tr>\n<td class=\"PartnerTable__data\">" + H(a.Buyer) + " / " + Score(a.Buyer) + "</td>\n<td class=\"PartnerTable__data\">" + a.Quantity + "</td>\n<td class=\"PartnerTable__data\">" + a.Price.ToString("#,0") + " 円</td>\n</tr>\n</table>\n</div>\n</div><!-- /.ServiceInfo -->\n");
			var got = Received(a.Seller);
			var good = got.Count == 0 ? 100.0 : got.Count(t => Grade(t.Item1.Kind) == 0) * 100.0 / got.Count;
			sb.Append("<!--\nSELLERINFO\n-->\n<span class=\"Seller__name\"><a href=\"" + AucHost + "/seller/" + a.Seller + "\">" + H(a.Seller) + "</a><span class=\"Seller__badge\"></span></span>\n");
			sb.Append("<span class=\"Seller__ratingSum\"><a href=\"" + AucHost + "/jp/show/rating?userID=" + a.Seller + "\">" + Score(a.Seller) + "</a></span>\n");
			sb.Append("<span class=\"Seller__ratingGood\"><a href=\"" + AucHost + "/jp/show/rating?userID=" + a.Seller + "\">" + good.ToString("0.#") + "%</a></span>\n<!--\n/SELLERINFO\n-->\n");
			sb.Append("<div id=\"description\">\n<section class=\"ProductExplanation\">\n<div class=\"ProductExplanation\">\n<div class=\"adoc\">\n<div class=\"ProductExplanation__body\">\n<div class=\"ProductExplanation__commentArea\">\n<div class=\"ProductExplanation__commentBody\">\n");
			sb.Append((a.Description.Trim() == "" ? "&nbsp;" : a.Description.Trim()) + "\n</div>\n</div>\n</div>\n</div><!-- /adoc -->\n</div><!-- /.ProductExplanation -->\n</section>\n</div>");
			return Page(a.Title + " - オークション", sb.ToString()).Replace("</head>", "<link rel=\"canonical\" href=\"" + PageHost + "/jp/auction/" + a.Id + "\">\n</head>");
		}

		/// <summary>Bid history or Q&A, 50 entries a page; the "next 50" link only while more entries follow.</summary>
		string Paged(string aid, string apg, bool bids)
		{
			var a = data.Load(aid);
			if (a == null) return NotFound();
			int page;
			if (!int.TryParse(apg, out page) || page < 1) page = 1;
			var list = bids ? a.Bids : a.Questions;
			var path = bids ? "/jp/show/bid_hist" : "/jp/show/qanda";
			var sb = new StringBuilder();
			sb.Append(bids ? "<p><a class=\"pageBack\" href=\"" + PageHost + "/jp/auction/" + a.Id + "\">商品ページに戻る</a></p>\n"
				: "<p><a href=\"" + PageHost + "/jp/auction/" + a.Id + "\"><span class=\"decTx01\">商品ページに戻る</span></a></p>\n");
			sb.Append("<h1>" + (bids ? "入札履歴" : "出品者への質問") + "</h1>\n<p>" + H(a.Title) + "</p>\n<table>\n");
			int n = (page - 1) * 50;
			foreach (var e in list.Skip(n).Take(50))
				sb.Append(bids ? "<tr><td>" + H(e.From) + "</td><td>" + e.Price.ToString("#,0") + "円</td><td>" + Jp(SiteData.When(e.Date)) + "</td></tr>\n"
					: "<tr><td>" + (++n) + "</td><td>" + H(e.From) + "</td><td>" + Jp(SiteData.When(e.Date)) + "</td></tr>\n<tr><td colspan=\"3\">質問：" + Lines(e.Text, "<br>") + "</td></tr>\n<tr><td colspan=\"3\">回答：" + Lines(e.Answer, "<br>") + "</td></tr>\n");
			sb.Append("</table>\n");
			if (bids) sb.Append("<table><tr><td><p><a href=\"" + path + "?aID=" + a.Id + "&typ=log\">すべての入札履歴</a></p></td></tr></table>\n");
			if (page > 1) sb.Append("<p><a href=\"" + path + "?aID=" + a.Id + "&apg=" + (page - 1) + "\"><strong>前の50件</strong></a></p>\n");
			if (list.Count > page * 50) sb.Append("<p><a href=\"" + path + "?aID=" + a.Id + "&apg=" + (page + 1) + "\"><strong>次の50件</strong></a></p>\n");
			return Page(bids ? "入札履歴" : "質問", sb.ToString());
		}

		string Board(string aid)
		{
			var a = data.Load(aid);
			if (a == null) return Page("エラー", "<p><strong>指定されたドキュメントは存在しません。</strong></p>");
			var sb = new StringBuilder("<a name=\"discuss\"></a>\n<TABLE><TR>\n<TD><SMALL><B>1</B>ページ中<B>1</B>ページ目を表示（投稿合計：<B>" + a.Board.Count + "</B>件）</SMALL></TD>\n</TR></TABLE>\n");
			sb.Append("<TABLE CELLPADDING=\"2\" CELLSPACING=\"0\" BORDER=\"0\" WIDTH=\"100%\">\n");
			int posts = 0, answers = 0;
			foreach (var p in a.Board)
			{
				bool answer = p.Kind == "答え";
				sb.Append("<tr>\n<td nowrap width=\"1%\"><b>" + (answer ? "答え " + (++answers) : "投稿 " + (++posts)) + "</b>(" + (p.Secret ? "非公開" : "公開") + ")</td>\n<td>\n<small>投稿者:\n");
				sb.Append("<a href=\"" + AucHost + "/jp/show/rating?userID=" + p.From + "\">" + H(p.From) + "</a>\n（評価 " + Score(p.From) + "）\n（" + (Same(p.From, a.Seller) ? "出品者" : "落札者") + "）\n</small>\n</td>\n");
				sb.Append("<td align=\"right\"><small>" + Jp(SiteData.When(p.Date)) + "</small></td>\n</tr>\n<tr><td colspan=\"3\">" + Lines(p.Text, "<br />\n") + "</td></tr>\n");
			}
			sb.Append("</TABLE>");
			return Page("連絡掲示板", sb.ToString());
		}

		/// <summary>The leave-feedback page: shows the feedback already left for the target in this auction.</summary>
		string LeaveFeedback(string aid, string target)
		{
			var a = data.Load(aid);
			if (a == null) return NotFound();
			var f = a.Feedbacks.FirstOrDefault(e => Same(e.To, target));
			var sb = new StringBuilder("<!--\nAUCTION-INFO\n-->\n<table><tr><td>" + H(a.Title) + "</td><td>" + a.Id + "</td><td>" + H(target) + "</td></tr></table>\n<!--\n/AUCTION-INFO\n-->\n\n<!--\nRATION-INFO\n-->\n");
			if (f != null)
				sb.Append("<TABLE>\n<TR>\n<TD VALIGN=\"top\" WIDTH=\"20%\"><SMALL><B>" + H(f.Kind) + "</B></SMALL></TD>\n<TD VALIGN=\"top\"><SMALL>" + SiteData.When(f.Date).ToString("yyyy/MM/dd HH:mm") + "</SMALL></TD>\n<TD VALIGN=\"top\"><SMALL>" + Lines(f.Text, "<BR>") + "</SMALL></TD>\n</TR>\n</TABLE>\n");
			sb.Append("<!--\n/RATION-INFO\n-->");
			return Page("評価", sb.ToString());
		}

		/// <summary>The account's rating page: totals (overall, as seller, as buyer, rates), the recent grid (rows good/neutral/bad; 1 week, 1 month, 6 months, last 100 and 1000 raters) and the overall breakdown.</summary>
		string Rating(string user)
		{
			var got = Received(user);
			int[] grades = { 0, 2, 4 };
			Func<int, int> count = g => got.Count(t => Grade(t.Item1.Kind) == g);
			Func<bool, int> scoreAs = seller => got.Where(t => t.Item2 == seller).Sum(t => 2 - Grade(t.Item1.Kind)) / 2;
			var sb = new StringBuilder("<h1>" + H(user) + "さんの評価</h1>\n<!--\nTITLE\n-->\n<table>\n<tr><td>総合評価</td><td><font size=\"5\">" + Score(user) + "</font></td></tr>\n");
			sb.Append("<tr><td>出品者としての評価</td><td align=\"center\">" + scoreAs(true) + "</td></tr>\n<tr><td>落札者としての評価</td><td align=\"center\">" + scoreAs(false) + "</td></tr>\n");
			// Good rates overall, as seller and as buyer (neutral ratings left out), as EvaStat reads them.
			foreach (var role in new[] { "総合", "出品者として", "落札者として" })
			{
				var rated = got.Where(t => Grade(t.Item1.Kind) != 2 && (role == "総合" || t.Item2 == (role == "出品者として"))).ToList();
				sb.Append("<tr><td>" + role + "の良い評価の割合</td><td align=\"center\">" + (rated.Count == 0 ? 0 : rated.Count(t => Grade(t.Item1.Kind) == 0) * 100.0 / rated.Count).ToString("0.0") + "%</td></tr>\n");
			}
			sb.Append("</table>\n<b><small>直近の評価の内訳</small></b>\n<table>\n<tr><td></td><td><small>1週間</small></td><td><small>1ヶ月</small></td><td><small>6ヶ月</small></td><td><small>直近100人</small></td><td><small>直近1000人</small></td></tr>\n");
			var since = new[] { DateTime.Now.AddDays(-7), DateTime.Now.AddMonths(-1), DateTime.Now.AddMonths(-6) };
			var firsts = got.GroupBy(t => t.Item1.From.ToLower()).Select(x => x.First()).ToList();
			foreach (var g in grades)
			{
				var cells = since.Select(d => got.Count(t => Grade(t.Item1.Kind) == g && SiteData.When(t.Item1.Date) >= d))
					.Concat(new[] { 100, 1000 }.Select(w => firsts.Take(w).Count(t => Grade(t.Item1.Kind) == g)));
				sb.Append("<tr><td><small>" + new[] { "良い", "", "どちらでもない", "", "悪い" }[g] + "</small></td>" + string.Concat(cells.Select(c => "<td><small>" + c + "</small></td>")) + "</tr>\n");
			}
			sb.Append("</table>\n<b>総合評価の内訳</b>\n");
			foreach (var g in grades)
				sb.Append("<p>" + new[] { "良い", "", "どちらでもない", "", "悪い" }[g] + "の評価：" + firsts.Count(t => Grade(t.Item1.Kind) == g) + "人（" + count(g) + "件）</p>\n");
			sb.Append("<!--\nTITLE\n-->");
			return Page("評価", sb.ToString());
		}

		object FileBytes(string id, string name)
		{
			var a = data.Load(id);
			if (a == null || !SiteData.SafeName(name)) return null;
			var file = Path.Combine(data.AuctionDir(id), name);
			if (!File.Exists(file) || name == "auction.xml") return null;
			var ext = Path.GetExtension(name).ToLower().TrimStart('.');
			contentType = "image/" + (ext == "jpg" ? "jpeg" : ext);
			return File.ReadAllBytes(file);
		}

		/// <summary>The postal-code downloads: data/zip/{name}.csv zipped on the fly.</summary>
		object Zip(string name)
		{
			var csv = SiteData.SafeName(name) ? Path.Combine(data.Dir, "zip", name + ".csv") : null;
			if (csv == null || !File.Exists(csv)) return null;
			using (var ms = new MemoryStream())
			{
				using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				using (var s = zip.CreateEntry(Path.GetFileName(csv)).Open())
				{
					var bytes = File.ReadAllBytes(csv);
					s.Write(bytes, 0, bytes.Length);
				}
				contentType = "application/zip";
				return ms.ToArray();
			}
		}
	}
}

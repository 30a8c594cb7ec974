/*
 * Turns an auction item page's HTML, either a saved local copy or freshly downloaded text, into a
 * filled HTML table and a filled description by replacing placeholder tokens in two resource
 * templates. DoWork chooses the source and then hands the text to one of two parsers. DoWork1
 * handles the layout whose sections are bounded by named HTML comments, and DoWork2 handles the
 * layout with class-named elements. Both parsers write the public Table, Explain and Ship* fields,
 * which callers read after DoWork returns. GetHtmlString and GetHtmlDateTime pull labeled values,
 * and GetNoImageExp drops large images from the description, probing sizes over HTTP through
 * GetContentLength.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
    public class AuctionInfo
    {
        /// <summary>
        /// Set to the ItemData passed to the latest DoWork call; DoWork1 reads Partner, Type,
        /// DirHtml and FileName from it when building the winner rows and rewriting local image
        /// paths.
        /// </summary>
        private ItemData item;

        /// <summary>
        /// Culture-aware, case-insensitive comparison used only to match a winner's name against
        /// item.Partner; it is a public field, so callers can change it before calling DoWork.
        /// </summary>
        public StringComparison IgnoreCase = StringComparison.CurrentCultureIgnoreCase;

        /// <summary>
        /// Holds the filled table HTML after DoWork; it is null until the first call and is rebuilt
        /// from the template on every parse.
        /// </summary>
        public string Table;
        /// <summary>
        /// Filled description HTML; each parse reloads it from its own template.
        /// </summary>
        public string Explain = string.Empty;

        /// <summary>
        /// The four Ship* values are copied as raw page text while the table is filled; each parser
        /// assigns all four, and any part the page lacks leaves an empty string, except ShipDays in
        /// DoWork1, which becomes "-".
        /// </summary>
        public string ShipCharge = string.Empty;
        public string ShipDays = string.Empty;
        public string ShipWeight = string.Empty;
        public string ShipSize = string.Empty;

        /// <summary>
        /// Fills Table, Explain and the Ship* fields for one item; throws when a download returns
        /// nothing.
        /// </summary>
        public void DoWork(ExWebClient client, ItemData data)
        {
            // The saved file is used when it exists and the item is either unopened or expired.
            // Example: IsOpened false, IsExpired false, file present gives true; if Type is 1, the
            // next line forces a download anyway because the item has not expired.
            var local = (!data.IsOpened || data.IsExpired) && System.IO.File.Exists(data.FileHtml);
            if (data.Type == 1 && !data.IsExpired) local = false;
            item = data;
            // Local text has CRLF converted to LF because every pattern below matches a literal
            // "\n"; downloaded text is passed on unchanged.
            var html = local ? ExFile.ReadAllText(data.FileHtml).Replace("\r\n", "\n") : client.DownloadText(data.UrlPage);
            // Only an empty download throws; an empty local file continues and is handled by the
            // parser's not-found check.
            if (!local && string.IsNullOrEmpty(html)) { throw new Exception("ネットワークに接続されていません。"); }
            // The presence of the ProductTitle__text heading followed by a newline selects
            // DoWork2; any other page, including an empty one, goes to DoWork1.
            if (!Regex.Match(html, "<h1 class=\"ProductTitle__text\">(.*?)\n").Success)
                DoWork1(html, local);
            else
                DoWork2(html);
        }

        /// <summary>
        /// Parses the comment-sectioned layout. Every step is a string Replace on a template token,
        /// which replaces all occurrences and does nothing if the token is gone, so the first
        /// replacement of a token wins.
        /// </summary>
        private void DoWork1(string html, bool local)
        {
            // The template is reloaded on each call, so tokens left over from an earlier parse
            // never carry over.
            Table = Properties.Resources.auc_table;

            // 表を作成 -------------------------------------------------------------

            if (Regex.Match(html, "<p><strong>\n指定されたドキュメントは存在しません。\n</strong></p>").Success || string.IsNullOrEmpty(html))
                Table = Table.Replace("<&タイトル>", "<font color=orange>指定されたドキュメントは存在しません。</font>");

            // 落札者・落札金額行を設定

            var m = Regex.Match(html, "<p property=\"auction:.*?Price\">(?<price1>[\\d,]+)円</p><p class=.*?>（税込(?<price2>[\\d,]+)円）</p>");
            // pay is the pre-tax price shown on the page; it stays 0 when the pattern does not
            // match, because TryParse fails on an empty group.
            int.TryParse(m.Groups["price1"].Value.Replace(",", ""), out var pay);

            int.TryParse(m.Groups["price2"].Value.Replace(",", ""), out var price);
            // The tax rate is derived from the two prices. Example: pay 1000 and price 1100 give
            // 110.0, and Math.Ceiling keeps 110, so rate becomes 1.10; pay 1001 and price 1101
            // give 109.99…, which rounds up to the same 1.10. When pay is 0, rate stays 1.0 and no
            // tax-included text is added.
            var rate = (pay == 0) ? 1.0f : (price * 100.0f / pay); // 消費税率
            if (rate != 1.0f) { rate = (float)Math.Ceiling(rate); rate /= 100; }

            // Captures the block between the LISTTABLE or SELLERINFORMATION comment markers; its
            // presence decides whether the winner section is filled or hidden.
            var match1 = Regex.Match(html, "<!--\n(LISTTABLE|SELLERINFORMATION)\n-->(?<info>(?:.|\n)+?)<!--\n/(LISTTABLE|SELLERINFORMATION)\n-->");
            if (match1.Success)
            {
                // Each match yields one winner row: the name before " /", then the quantity cell
                // and the price cell, which must appear in that order.
                var winners = Regex.Matches(match1.Groups["info"].Value, "<td class=\"decBg01 decBg05\">(?<partner>.*?) /(?:.|\n)+?<td class=\"decBg01 decBg05\">(?<num>[\\d]+)</td>(?:.|\n)+?<td class=\"decBg01 decBg05\">(?<price>[\\d,]+) 円.*?</td>");
                var sum = 0;
                var count = 0;
                var body = string.Empty;
                for (var i = 0; i < winners.Count; i++)
                {
                    int.TryParse(winners[i].Groups["price"].Value.Replace(",", ""), out int pay_price);
                    int.TryParse(winners[i].Groups["num"].Value.Replace(",", ""), out int pay_num);
                    // When the page-level price was found, it overrides each row's own price, so
                    // every row uses the same unit price.
                    if (pay != 0) pay_price = pay;
                    // Running totals across rows. Example: two rows of 2 and 1 units at 500 give
                    // sum 1500 and count 3.
                    sum += pay_price * pay_num;
                    count += pay_num;
                    var partner = "&nbsp;" + winners[i].Groups["partner"].Value;
                    // The row whose name equals the item's partner is shown in bold.
                    if (string.Equals(winners[i].Groups["partner"].Value, item.Partner, IgnoreCase))
                        partner = "<B>" + partner + "</B>";
                    var title = string.Format("{0:#,0} 円 × {1:#,0} 個 = {2:#,0} 円", pay_price, pay_num, pay_price * pay_num);
                    if (rate != 1.0f)
                        title += string.Format("&nbsp;&nbsp;<SMALL>(税込 @{0:#,0} 円)</SMALL>", Math.Floor(pay_price * rate));
                    // The first winner fills the fixed row in the template; later winners are
                    // appended to body as extra rows.
                    if (i == 0)
                    {
                        Table = Table.Replace("<&落札者>", partner);
                        Table = Table.Replace("<&落札金額>", title);
                    }
                    else
                    {
                        body += "<TR BGCOLOR=\"#ffffff\"><TD VALIGN=\"middle\" BGCOLOR=\"#DCDCDC\" HEIGHT=\"21px\" NOWRAP><SMALL>";
                        body += partner;
                        body += "</SMALL></TD><TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\"><SMALL>";
                        body += title;
                        body += "</SMALL></TD>\r\n";
                    }
                }
                if (winners.Count > 1)
                {
                    body += "<TR><TD ALIGN=\"CENTER\" BGCOLOR=\"#ffffff\"><IMG SRC=\"data:image/gif;base64,R0lGODlhAQABAID/AMDAwAAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==\" WIDTH=\"1\" HEIGHT=\"1\" ALT=\"\"></TD></TR>\r\n";
                    Table = Table.Replace("<!--<&落札情報>-->", body);
                }
                // Total line, for example "1,500 円（3 個）", with a floored tax-included total
                // appended when a rate was found.
                var title2 = string.Format("{0:#,0} 円（{1:#,0} 個）", sum, count);
                if (rate != 1.0f)
                    title2 += string.Format("&nbsp;&nbsp;<small>（税込 {0:#,0} 円）</small>", Math.Floor(sum * rate));
                Table = Table.Replace("<&合計金額>", title2);
                Table = Table.Replace("<&落札情報>", (item.Type != 2) ? "落札者一覧" : "落札結果");
            }
            else
            {
                // With no winner block, the template text between the two marker comments becomes
                // one HTML comment, which hides that section.
                Table = Table.Replace("<!--&タイプ3a-->", "<!--");
                Table = Table.Replace("<!--&タイプ3b-->", "-->");
                Table = Table.Replace("<!--<&落札情報>-->", "");
            }

            // カテゴリを設定

            var match2 = Regex.Match(html, "<!--\nTopicPath\n-->(?<category>(?:.|\n)+?)<!--\n/TopicPath\n-->");
            // Collects the text of each link or bold tag in the breadcrumb block; the leading
            // character class skips whitespace and the characters of a <b> tag. A missing block
            // gives an empty category.
            var list = Regex.Matches(match2.Groups["category"].Value, "<a.+?\\s>[\n|\\s|<b>]*(.*?)</[ab]>");
            var array = new string[list.Count];
            for (var i = 0; i < list.Count; i++) array[i] = list[i].Groups[1].Value;
            Table = Table.Replace("<&カテゴリ>", string.Join(" > ", array));

            // 商品情報を設定

            var info = Regex.Match(html, "<h1.*?property=\"auction:Title\".*?>(?<タイトル>.*?)</h1>(?:.|\n)+?" +
                "<!--\nITEMSUMMARY\n-->(?:.|\n)+?" +
                "(<p property=\"auction:Price\" class=\"decTxtAucPrice\">(?<現在の価格>.*?)円</p>(?:.|\n)+?)?" +
                "(<p property=\"auction:BidOrBuyPrice\" class=\"decTxtBuyPrice\">(?<即決価格>.*?)円</p>(?:.|\n)+?)?" +
                "<b property=\"auction:Bids\">(?<入札件数>.*?)</b>(?:.|\n)+?" +
                "<td property=\"auction:Quantity\".*?>(?<個数>.*?)</td>(?:.|\n)+?" +
                "<td property=\"auction:StartPrice\">(?<開始時の価格>.*?) 円</td>(?:.|\n)+?" +
                "(<th >落札者</th>\n<td>：&nbsp;</td>\n<td>\n\n(?<落札者>.*?) /\n(?:.|\n)+?)?" +
                "<td property=\"auction:StartTime\">(?<開始日>.*?)\n(?<開始時間>.*?)</td>(?:.|\n)+?" +
                "<td property=\"auction:EndTime\">(?<終了日>.*?)\n(?<終了時間>.*?)<br>(?:.|\n)+?" +
                "<td property=\"auction:AuctionID\">(?<オークションID>.*?)</td>(?:.|\n)+?" +
                "<td property=\"auction:ItemStatus\".*?>\n(?<商品の状態>.*?)(\n)?</td>(?:.|\n)+?" +
                "<td property=\"auction:ReturnPolicy\".*?>\n(?<返品の可否>.*?)</td>(?:.|\n)+?" +
                "<!--\n/ITEMSUMMARY\n-->");
            // The large pattern above must find every non-optional field in its fixed order, or
            // every group comes back empty; only current price, buy-now price and winner are
            // optional. Span tags are removed from the status text.
            var item_status = Regex.Replace(info.Groups["商品の状態"].Value, "<span.*?>|</span>", "");
            Table = Table.Replace("<&タイトル>", info.Groups["タイトル"].Value);
            // A parenthesized weekday after the date is removed, so "D(W)" plus " " plus the time
            // becomes "D time" before parsing.
            var stime = Regex.Replace(info.Groups["開始日"].Value, "(?<date>.+?)\\(.+?\\)", "${date}") + " " + info.Groups["開始時間"].Value;
            var etime = Regex.Replace(info.Groups["終了日"].Value, "(?<date>.+?)\\(.+?\\)", "${date}") + " " + info.Groups["終了時間"].Value;
            DateTime startTime;
            DateTime endTime;
            // Local text is parsed with DateTime.TryParse, which leaves DateTime.MinValue on
            // failure; downloaded text goes through NtpDateTime.TryParseEx, and the end-time parse
            // is given the parsed start time.
            if (local)
            {
                DateTime.TryParse(stime, out startTime);
                DateTime.TryParse(etime, out endTime);
            }
            else
            {
                NtpDateTime.TryParseEx(stime, out startTime);
                NtpDateTime.TryParseEx(etime, startTime, out endTime);
            }
            // The optional price rows replace their comment placeholders only when the page has
            // the value; otherwise the placeholder stays as an invisible comment.
            if (!string.IsNullOrEmpty(info.Groups["現在の価格"].Value))
            {
                Table = Table.Replace("<!--&現在の価格-->", "<TR BGCOLOR=\"#ffffff\"><TD VALIGN=\"middle\" BGCOLOR=\"#DCDCDC\" HEIGHT=\"21px\" NOWRAP><SMALL><B>現在の価格</B></SMALL></TD><TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\"><SMALL>" + info.Groups["現在の価格"].Value + " 円</SMALL></TD></TR>");
            }
            if (!string.IsNullOrEmpty(info.Groups["即決価格"].Value))
            {
                Table = Table.Replace("<!--&即決価格-->", "<TR BGCOLOR=\"#ffffff\"><TD VALIGN=\"middle\" BGCOLOR=\"#DCDCDC\" HEIGHT=\"21px\" NOWRAP><SMALL><B>即決価格</B></SMALL></TD><TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\"><SMALL>" + info.Groups["即決価格"].Value + " 円</SMALL></TD></TR>");
            }
            // Dates are printed with the year for downloads or for local text whose start date has
            // a four-digit year; other local pages show month, day and time only.
            var format = (!local || Regex.Match(stime, "\\d{4}年.+?").Success) ? "yyyy年M月d日(ddd) H時m分" : "M月d日 H時m分";
            Table = Table.Replace("<&入札件数>", info.Groups["入札件数"].Value + " 件");
            Table = Table.Replace("<&個数>", info.Groups["個数"].Value + " 個");
            Table = Table.Replace("<&開始時の価格>", info.Groups["開始時の価格"].Value + " 円");
            Table = Table.Replace("<&開始日時>", startTime.ToString(format));
            Table = Table.Replace("<&終了日時>", endTime.ToString(format));
            Table = Table.Replace("<&オークションID>", info.Groups["オークションID"].Value);
            Table = Table.Replace("<&商品の状態>", item_status);
            Table = Table.Replace("<&返品の可否>", info.Groups["返品の可否"].Value);

            // 出品情報を設定

            var info_match = Regex.Match(html, "<!--\nSTATISTICS\n-->(?:.|\n)+?" +
                "アクセス総数</th>\n<td>： (?<アクセス総数>.*?)</td>(?:.|\n)+?" +
                "ウォッチリストに追加された数</th>\n<td>： (?<ウォッチリスト>.*?)</td>(?:.|\n)+?" +
                "(友だちにメールを送られた数</a></th>\n<td>： (?<友だちにメール>.*?)</td>(?:.|\n)+?)?" +
                "<!--\n/STATISTICS\n-->");
            // The statistics rows are filled when the STATISTICS block matches, and the mail count
            // becomes empty when its optional part is absent. When the block is missing, the
            // section is hidden with the type-1 markers.
            if (info_match.Success)
            {
                Table = Table.Replace("<&アクセス総数>", info_match.Groups["アクセス総数"].Value);
                Table = Table.Replace("<&ウォッチリスト>", info_match.Groups["ウォッチリスト"].Value);
                Table = Table.Replace("<&友だちにメール>", info_match.Groups["友だちにメール"].Value);
            }
            else
            {
                Table = Table.Replace("<!--&タイプ1a-->", "<!--");
                Table = Table.Replace("<!--&タイプ1b-->", "-->");
            }

            // Seller ID, rating and the two counts must all match in order, or the seller section
            // is hidden with the type-2 markers.
            var info_match2 = Regex.Match(html, "<!--\nSELLERSUMMARY\n-->(?:.|\n)+?<b property=\"auction:SellerID\">(?<出品者>.*?)</b>(?:.|\n)+?<b property=\"auction:SellerRating\">(?<評価>.*?)</b>(?:.|\n)+?margin-right:3px;\">(?<良い>.*?)&nbsp(?:.|\n)+?margin-right:3px;\">(?<悪い>.*?)） <br>(?:.|\n)+?<!--\n/SELLERSUMMARY\n-->");
            if (info_match2.Success)
            {
                Table = Table.Replace("<&出品者>", info_match2.Groups["出品者"].Value);
                Table = Table.Replace("<&評価>", info_match2.Groups["評価"].Value);
                Table = Table.Replace("<&良い>", info_match2.Groups["良い"].Value);
                Table = Table.Replace("<&悪い>", info_match2.Groups["悪い"].Value);
            }
            else
            {
                Table = Table.Replace("<!--&タイプ2a-->", "<!--");
                Table = Table.Replace("<!--&タイプ2b-->", "-->");
            }

            // 決済情報を設定

            var match3 = Regex.Match(html, "<!--\nPAYMENT\n-->((?:.|\n)+?)(?<方法種類>(?:.|\n)+?)<!--\n/PAYMENT\n-->");

            // list1 finds the payment-method cells, list2 finds the dash-prefixed sub-items, and
            // list3 finds the bank names. The class in the list2 pattern ends each item at the
            // first '-', '&', 'n', 'b', 's', 'p', '|' or newline.
            var list1 = Regex.Matches(match3.Groups["方法種類"].Value, "<td.*?property=\"auction:PaymentMethod\".*?>(?<支払い方法>.*?)<.*?>");
            var list2 = Regex.Matches(match3.Groups["方法種類"].Value, "-&nbsp;(?<支払い種類>.*?)[-&nbsp|\n]");
            var list3 = Regex.Matches(match3.Groups["方法種類"].Value, "<td.*?property=\"auction:PaymentBankName\".*?>(?<支払い種類>.*?)</td>");

            // Row span for the payment cell: one row per method plus the extra rows of each
            // sub-list. Example: list1 = 2, list2 = 3 and list3 = 1 give 2 + 2 + 0 = 4.
            var row = list1.Count;
            if (list2.Count != 0) row += list2.Count - 1;
            if (list3.Count != 0) row += list3.Count - 1;
            Table = Table.Replace("<&決済数>", string.Format("ROWSPAN=\"{0}\"", row));

            string payment = string.Empty;
            // Each group opens with a label cell spanning its items. The first item adds cells and
            // a </TR> without opening a row, so it continues the row that holds the label; later
            // items open their own <TR>.
            if (list2.Count != 0)
            {
                payment += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"1%\" ROWSPAN=\"" + list2.Count + "\"><SMALL>Yahoo!かんたん決済</SMALL><BR>\n";
                payment += "<IMG SRC=\"data:image/gif;base64,R0lGODlhAQABAID/AMDAwAAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==\" BORDER=\"0\" WIDTH=\"175\" HEIGHT=\"1\" ALT=\"\"></TD>\n";
                for (var i = 0; i < list2.Count; i++)
                {
                    var match = list2[i];
                    if (i != 0) payment += "<TR>";
                    payment += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"98%\"><SMALL>" + match.Groups["支払い種類"].Value + "</SMALL></TD></TR>\n";
                }
            }
            if (list3.Count != 0)
            {
                payment += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"1%\" ROWSPAN=\"" + list3.Count + "\"><SMALL>銀行振込</SMALL><BR>\n";
                payment += "<IMG SRC=\"data:image/gif;base64,R0lGODlhAQABAID/AMDAwAAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==\" BORDER=\"0\" WIDTH=\"175\" HEIGHT=\"1\" ALT=\"\"></TD>\n";
                for (var i = 0; i < list3.Count; i++)
                {
                    var match = list3[i];
                    if (i != 0) payment += "<TR>";
                    payment += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"98%\"><SMALL>" + match.Groups["支払い種類"].Value + "</SMALL></TD></TR>\n";
                }
            }
            // The placeholder becomes empty when neither group was found.
            Table = Table.Replace("<!--&決済方法-->", payment);

            // 配送情報を設定

            var match4 = Regex.Match(html, "<!--\nSHIPPING&HANDLING\n-->(?:.|\n)+?<tr><th>送料負担</th><td.*?>(?<送料負担>.*?)</td></tr>(?:.|\n)+?<tr><th>商品発送元地域</th><td.*?>(?<商品発送元地域>.*?)</td></tr>(?:.|\n)+?<tr><th>海外発送</th><td.*?>\n(?<海外発送>.*?)</td></tr>(?:.|\n)+?<th width=\"1%\".*?>配送方法</th>(?<配送方法>(?:.|\n)+?)(</table>|<tr><td colspan=.*?class=\"decBg06\"></td></tr>)(?:.|\n)+?" +
                "(縦、横、高さの合計</td>\n<td class=\"decBg07\">： (?<寸法>.*?)</td>\n</tr>(?:.|\n)+?重さ</td>\n<td class=\"decBg07\">： (?<重さ>.*?)</td>\n</tr>(?:.|\n)+?)?" +
                "<!--\n/SHIPPING&HANDLING\n-->");

            // The days value is stored in ShipDays and written to the table in one step; "-" is
            // used when the row is absent.
            var match5 = Regex.Match(html, "<tr><th>発送日までの日数</th><td.*?>\n(?<発送日数>.*?)\\s*\n</td></tr>");
            Table = Table.Replace("<&発送日数>", ShipDays = (!match5.Success ? "-" : match5.Groups["発送日数"].Value));

            var body1 = string.Empty;
            // Newlines are removed so that each <td> matches on one line. The cells are then read
            // as key/value pairs at positions i and i+1.
            var list4 = Regex.Matches(Regex.Replace(match4.Groups["配送方法"].Value, "\n", ""), "<td.*?>.*?</td>");
            for (var i = 0; i < list4.Count; i += 2)
            {
                // The key is HTML-decoded, and its tags and a fixed trailing label text are
                // removed.
                var key = Regex.Replace(HttpUtility.HtmlDecode(list4[i].Value), "<.*?>|（外部リンク）", "");
                // The value keeps the text after an optional leading tag and before any trailing
                // tagged text; an odd last cell gets an empty value.
                var value = (i + 1 >= list4.Count) ? string.Empty : Regex.Match(list4[i + 1].Value, "^(<.+?>)?\\s*(?<value>.*?)(<.+?>.+?)?$").Groups["value"].Value;
                if (i == 0)
                {
                    Table = Table.Replace("<&配送方法1a>", key);
                    Table = Table.Replace("<&配送方法1b>", value);
                }
                else
                {
                    body1 += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"1%\"><SMALL>" + key + "</SMALL>\n";
                    body1 += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"98%\"><SMALL>" + value + "</SMALL></TD></TR>\n";
                }
            }
            // Each image tag in the charge text is replaced by its alt text in parentheses, so
            // `<img alt="X">` becomes "(X)".
            Table = Table.Replace("<&送料負担>", ShipCharge = Regex.Replace(match4.Groups["送料負担"].Value, "<.*?alt=\"(?<alt>.*?)\".*?>", "(${alt})"));
            Table = Table.Replace("<&商品発送元地域>", match4.Groups["商品発送元地域"].Value);
            Table = Table.Replace("<&海外発送>", match4.Groups["海外発送"].Value);
            Table = Table.Replace("<&寸法>", ShipSize = match4.Groups["寸法"].Value);
            Table = Table.Replace("<&重さ>", ShipWeight = match4.Groups["重さ"].Value);
            // The row span counts pairs: 5 cells give 2.
            Table = Table.Replace("<&配送数>", string.Format("ROWSPAN=\"{0}\"", list4.Count / 2));
            // No cells fill the first row with dashes. Four or more cells, which is two or more
            // pairs, insert the extra rows. With 2 or 3 cells the extra-row placeholder remains as
            // a comment.
            if (list4.Count == 0)
            {
                Table = Table.Replace("<&配送方法1a>", " - ");
                Table = Table.Replace("<&配送方法1b>", " - ");
            }
            else if (list4.Count >= 4)
            {
                Table = Table.Replace("<!--&配送方法2-->", body1);
            }

            // 商品説明を設定

            var match6 = Regex.Match(html, "<div id=\"acMdUsrPrv\".*?>\n*<table.*?><tr><td>\n<p>\n(?<商品説明>(?:.|\n)+?)</p>\n</td></tr></table>\n*</div>\n*<div class=\"untFoot\">");
            // The description body is taken from the fixed wrapper markup; when that wrapper is
            // missing, the description is empty.
            var explain = match6.Groups["商品説明"].Value;
            explain = GetNoImageExp(explain);
            // In a saved page, image sources of the form ./{FileName}{rest} become "{dir}/{rest}".
            // In dir each doubled backslash becomes '/', and FileName is escaped so it matches
            // literally.
            if (local)
            {
                var dir = item.DirHtml.Replace(@"\\", "/");
                var name = Regex.Escape(item.FileName);
                explain = Regex.Replace(explain, "(?<tag1><img.*?src=)\"?./" + name + "(?<img>.*?)\"?(?<tag2>[\\s>])", "${tag1}\"" + dir + "/${img}\"${tag2}", RegexOptions.IgnoreCase);
            }
            Explain = Properties.Resources.auc_exp;
            Explain = Explain.Replace("<&商品説明>", explain);
        }
        /// <summary>
        /// Parses the class-named layout with the same token-replacement approach. The winner
        /// section is always hidden here, and local image paths are not rewritten.
        /// </summary>
        private void DoWork2(string html)
        {
            Table = Properties.Resources.auc_table;

            // 表を作成 -------------------------------------------------------------

            if (Regex.Match(html, "<p><strong>\n指定されたドキュメントは存在しません。\n</strong></p>").Success || string.IsNullOrEmpty(html))
                Table = Table.Replace("<&タイトル>", "<font color=orange>指定されたドキュメントは存在しません。</font>");

            // タイトルを設定

            var match1 = Regex.Match(html, "<h1 class=\"ProductTitle__text\">(.*?)\n");
            // This has no effect when the not-found message above has already replaced the title
            // token.
            Table = Table.Replace("<&タイトル>", match1.Groups[1].Value);

            // 商品情報を設定

            var match = Regex.Match(html, "<!--\nDETAIL\n-->((?:.|\n)+?)<!-- /.ProductDetail -->");
            var info2 = Regex.Match(match.Groups[1].Value, "<dt class=\"ProductDetail__title\">開始日時</dt>\n.*?</span>(.*?)</dd>");
            var info3 = Regex.Match(match.Groups[1].Value, "<dt class=\"ProductDetail__title\">終了日時</dt>\n.*?</span>(.*?)</dd>");

            var match2 = Regex.Match(html, "<!--\nBIDINFO\n-->((?:.|\n)+?)<!--\n/BIDINFO\n-->");
            var info12 = Regex.Match(match2.Groups[1].Value, "<dt class=\"Price__title\">現在価格\n+</dt>\n+<dd class=\"Price__value.*?\">\n*(.*?)<span.*?>");
            var info13 = Regex.Match(match2.Groups[1].Value, "<dt class=\"Price__title\">即決価格\n+</dt>\n+<dd class=\"Price__value.*?\">\n*(.*?)<span.*?>");

            var format = "yyyy年M月d日(ddd) H時m分";
            DateTime.TryParse(Regex.Replace(info2.Groups[1].Value, "(?<year>[\\d]+)\\.(?<month>[\\d]+)\\.(?<day>[\\d]+)（.*?）(?<time>[\\d:]+)", "${year}/${month}/${day} ${time}"), out var startTime);
            DateTime.TryParse(Regex.Replace(info3.Groups[1].Value, "(?<year>[\\d]+)\\.(?<month>[\\d]+)\\.(?<day>[\\d]+)（.*?）(?<time>[\\d:]+)", "${year}/${month}/${day} ${time}"), out var endTime);
            if (info12.Success)
            {
                Table = Table.Replace("<!--&現在の価格-->", "<TR BGCOLOR=\"#ffffff\"><TD VALIGN=\"middle\" BGCOLOR=\"#DCDCDC\" HEIGHT=\"21px\" NOWRAP><SMALL><B>現在の価格</B></SMALL></TD><TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\"><SMALL>" + info12.Groups[1].Value.TrimEnd('円') + " 円</SMALL></TD></TR>");
            }
            if (info13.Success)
            {
                Table = Table.Replace("<!--&即決価格-->", "<TR BGCOLOR=\"#ffffff\"><TD VALIGN=\"middle\" BGCOLOR=\"#DCDCDC\" HEIGHT=\"21px\" NOWRAP><SMALL><B>即決価格</B></SMALL></TD><TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\"><SMALL>" + info13.Groups[1].Value.TrimEnd('円') + " 円</SMALL></TD></TR>");
            }
            var item_status = Regex.Match(html, "<th.*?>状態</th>(?<value>(?:.|\n)+?)</li>").Groups["value"].Value;
            item_status = Regex.Replace(item_status, "(<.+?>|\r|\n)", "").Trim();
            // These values come from labeled lookups through GetHtmlString, which accepts either
            // page structure.
            var auc_id = GetHtmlString(html, "オークションID");
            var returns = GetHtmlString(html, "返品");
            var num_of_pieces = GetHtmlString(html, "個数");
            var starting_cost = GetHtmlString(html, "開始価格");
            startTime = GetHtmlDateTime(html, "開始日時");
            endTime = GetHtmlDateTime(html, "終了日時");
            item_status = GetHtmlString(html, "状態");

            // The bid count is the text before 件 in the Count__detail span, trimmed.
            var num_of_bid = Regex.Match(html, "<span.*?class=\"Count__detail\".*?>(.+?)件</span>").Groups[1].Value.Trim();

            Table = Table.Replace("<&入札件数>", num_of_bid + " 件");
            Table = Table.Replace("<&個数>", num_of_pieces + " 個");
            // Unlike the other layout, no unit is added here, so whatever text the page shows is
            // used as it stands.
            Table = Table.Replace("<&開始時の価格>", starting_cost);
            Table = Table.Replace("<&開始日時>", startTime.ToString(format));
            Table = Table.Replace("<&終了日時>", endTime.ToString(format));
            Table = Table.Replace("<&オークションID>", auc_id);
            Table = Table.Replace("<&商品の状態>", item_status);
            Table = Table.Replace("<&返品の可否>", returns);

            // 出品情報を設定

            var info_match = Regex.Match(html, "<dl class=\"StatisticsInfo\">((?:.|\n)+?)</dl>");
            // The access and watch counts are the span that follows each label's span on the next
            // line, with an optional CR.
            var info_match1 = Regex.Match(info_match.Groups[1].Value, "<span.*?>アクセス</span>\r?\n\\s*<span.*?>(.*?)</span>");
            var info_match2 = Regex.Match(info_match.Groups[1].Value, "<span.*?>ウォッチ</span>\r?\n\\s*<span.*?>(.*?)</span>");
            if (info_match.Success)
            {
                Table = Table.Replace("<&アクセス総数>", info_match1.Groups[1].Value);
                Table = Table.Replace("<&ウォッチリスト>", info_match2.Groups[1].Value);
                // The mail-count cell is always "-" in this layout.
                Table = Table.Replace("<&友だちにメール>", "-");
            }
            else
            {
                Table = Table.Replace("<!--&タイプ1a-->", "<!--");
                Table = Table.Replace("<!--&タイプ1b-->", "-->");
            }

            var info_match3 = Regex.Match(html, "<!--\nSELLERINFO\n-->((?:.|\n)+?)<!--\n/SELLERINFO\n-->");
            // Seller name, rating sum and good percentage are read from the SELLERINFO block,
            // trimming surrounding whitespace inside the links.
            var info_match4 = Regex.Match(info_match3.Groups[1].Value, "<span class=\"Seller__name\">.*?<a.*?>[\r\n\\s]*(.*?)[\r\n\\s]*</a><span.*?>");
            var info_match5 = Regex.Match(info_match3.Groups[1].Value, "<span class=\"Seller__ratingSum\">.*?<a.*?>[\r\n\\s]*(.*?)[\r\n\\s]*</a></span>");
            var info_match6 = Regex.Match(info_match3.Groups[1].Value, "<span class=\"Seller__ratingGood\">.*?<a.*?>[\r\n\\s]*(.*?)[\r\n\\s]*</a></span>");
            // The seller rows are filled only when there is no statistics list and the seller
            // block exists; in every other case the section is hidden.
            if (!info_match.Success && info_match3.Success)
            {
                Table = Table.Replace("<&出品者>", info_match4.Groups[1].Value);
                Table = Table.Replace("<&評価>", info_match5.Groups[1].Value);
                Table = Table.Replace("<&良い>", info_match6.Groups[1].Value);
                // The bad percentage is 100 minus the good one: "98.5%" gives "1.5%". When parsing
                // fails, val is 0 and "100.0%" is shown.
                double.TryParse(Regex.Replace(info_match6.Groups[1].Value, "[%]", string.Empty), out var val);
                Table = Table.Replace("<&悪い>", string.Format("{0:f1}%", 100 - val));
            }
            else
            {
                Table = Table.Replace("<!--&タイプ2a-->", "<!--");
                Table = Table.Replace("<!--&タイプ2b-->", "-->");
            }

            // 落札情報を設定

            Table = Table.Replace("<!--&タイプ3a-->", "<!--");
            Table = Table.Replace("<!--&タイプ3b-->", "-->");
            Table = Table.Replace("<!--<&落札情報>-->", "");

            // 決済情報を設定

            var match3 = Regex.Match(html, "<!--\nPAYMENT\n-->((?:.|\n)+?)<!--\n/PAYMENT\n-->");

            // Splits the payment procedure block into items, each starting at a "・" bullet and
            // ending at the next item or at the closing markup.
            var list = Regex.Matches(Regex.Match(match3.Groups[1].Value, "<div class=\"ProductProcedure__items\">\n((?:.|\n)+?)\n</div><!-- /.ProductProcedure.ProductProcedure__payment -->").Groups[1].Value, "<span class=\"ProductProcedure__bullet\">・</span>(?<value>(?:.|\n)+?)(<li class=\"ProductProcedure__item\">|</ul>\n</div>\n</div>)");
            var info_payment = string.Empty;
            var row = 0;
            for (var i = 0; i < list.Count; i++)
            {
                // Separates each method's name from its optional sub-item list.
                var method = Regex.Match(list[i].Groups["value"].Value, "(?<name>(?:.|\n)+?)(<ul class=\"ProductProcedure__subItems\">(?<items>(?:.|\n)+?)</ul>|</li>)");
                var list1 = Regex.Matches(method.Groups["items"].Value, "</span>(?<item>.+?)<.*?>");
                var name = Regex.Replace(method.Groups["name"].Value, "(<.*?>|\n)", "");
                // A method without sub-items takes one row whose cell spans both columns; a method
                // with sub-items gets a label cell spanning them. Example: A with none and B with
                // 3 give row 1 + 3 = 4.
                if (list1.Count == 0)
                {
                    info_payment += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"1%\" COLSPAN=\"2\"><SMALL>" + name + "</SMALL></TD></TR>\n";
                    row += 1;
                }
                else
                {
                    info_payment += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"1%\" ROWSPAN=\"" + list1.Count + "\"><SMALL>" + name + "</SMALL><BR>\n";
                    info_payment += "<IMG SRC=\"data:image/gif;base64,R0lGODlhAQABAID/AMDAwAAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==\" BORDER=\"0\" WIDTH=\"175\" HEIGHT=\"1\" ALT=\"\"></TD>\n";
                    row += list1.Count;
                }
                for (var j = 0; j < list1.Count; j++)
                {
                    if (j != 0) info_payment += "<TR>";
                    info_payment += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"98%\"><SMALL>" + list1[j].Groups["item"].Value + "</SMALL></TD></TR>\n";
                }
            }
            Table = Table.Replace("<&決済数>", string.Format("ROWSPAN=\"{0}\"", row));
            Table = Table.Replace("<!--&決済方法-->", info_payment);

            // 配送情報を設定

            var info_shipp1 = Regex.Match(match3.Groups[1].Value, "<li class=\"ProductProcedure__item\">送料負担：((?:.|\n)+?)</li>\n");
            // The shipping-method block and the size and weight values are found inside the
            // PAYMENT block.
            var info_shipp5 = Regex.Match(match3.Groups[1].Value, "<li class=\"ProductProcedure__item\">発送方法((?:.|\n)+?)</li>\n");
            var info_shipp6 = Regex.Match(match3.Groups[1].Value, "<span class=\"ProductProcedure__bullet\">：</span>縦、横、高さの合計：((?:.|\n)+?)</li>\n");
            var info_shipp7 = Regex.Match(match3.Groups[1].Value, "<span class=\"ProductProcedure__bullet\">：</span>重さ：((?:.|\n)+?)</li>\n");

            // Each entry starts after a "：" bullet and ends at the next list tag.
            var list2 = Regex.Matches(info_shipp5.Groups[1].Value, "<span class=\"ProductProcedure__bullet\">：</span>((?:.|\n)+?)(</li>|</ul>|<li.*?>)");
            var info_shipp8 = string.Empty;
            for (var i = 0; i < list2.Count; i++)
            {
                // Splits an entry into its name, an optional head/body pair and any remaining
                // text.
                var shipping_match = Regex.Match(list2[i].Groups[1].Value, "^(?<name>.+?)(<.+?>|：)(<dt class=\"ProductProcedure__rowHead\">(?<head>.+?)</dt><dd class=\"ProductProcedure__rowBody\">(?<body>.+?)</dd>)?(?<etc>.*?)\n*$");
                var name = Regex.Replace(shipping_match.Groups["name"].Value, "<.*?>", "");
                var value = shipping_match.Groups["head"].Value + shipping_match.Groups["body"].Value;
                var etc = Regex.Replace(shipping_match.Groups["etc"].Value, "(.+?：)?<.*?>", "");
                // When no name could be split off, the whole entry with its tags removed is used
                // as the name.
                if (string.IsNullOrEmpty(name))
                    name = Regex.Replace(list2[i].Groups[1].Value, "<.*?>", "");
                // When there is both a head/body pair and extra text, " 他..." is appended; when
                // there is only extra text, that text is used as the value.
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(etc))
                    value += " 他...";
                else if (string.IsNullOrEmpty(value))
                    value = etc;
                if (i == 0)
                {
                    Table = Table.Replace("<&配送方法1a>", name);
                    Table = Table.Replace("<&配送方法1b>", value);
                }
                else
                {
                    info_shipp8 += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"1%\"><SMALL>" + name + "</SMALL>\n";
                    info_shipp8 += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"98%\"><SMALL>" + value + "</SMALL></TD></TR>\n";
                }
            }
            // The DeliveryTable layout is tried only when no extra rows were built. That also
            // happens when list2 gave a single entry, and then list3 replaces list2 for the row
            // count below.
            var list3 = list2;
            if (string.IsNullOrEmpty(info_shipp8))
            {
                list3 = Regex.Matches(info_shipp5.Groups[1].Value, "<div class=\"DeliveryTable__subItem.+?\">(?<name>.*?)</div>(?<value>.*?)</li>");
                info_shipp8 = string.Empty;
                for (var i = 0; i < list3.Count; i++)
                {
                    var name = Regex.Replace(list3[i].Groups["name"].Value, "<.*?>", "");
                    var value = Regex.Replace(list3[i].Groups["value"].Value, "<.*?>", "");
                    if (i == 0)
                    {
                        Table = Table.Replace("<&配送方法1a>", name);
                        Table = Table.Replace("<&配送方法1b>", value);
                    }
                    else
                    {
                        info_shipp8 += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"1%\"><SMALL>" + name + "</SMALL>\n";
                        info_shipp8 += "<TD VALIGN=\"middle\" BGCOLOR=\"#EEEEEE\" WIDTH=\"98%\"><SMALL>" + value + "</SMALL></TD></TR>\n";
                    }
                }
            }
            // The row span equals the entry count. Zero entries give dashes, and two or more
            // entries insert the extra rows.
            Table = Table.Replace("<&配送数>", string.Format("ROWSPAN=\"{0}\"", list3.Count));
            if (list3.Count == 0)
            {
                Table = Table.Replace("<&配送方法1a>", " - ");
                Table = Table.Replace("<&配送方法1b>", " - ");
            }
            else if (list3.Count >= 2)
            {
                Table = Table.Replace("<!--&配送方法2-->", info_shipp8);
            }

            var charge = info_shipp1.Groups[1].Value;
            charge = Regex.Replace(info_shipp1.Groups[1].Value, "<.*?alt=\"(?<alt>.*?)\".*?>", "(${alt})");
            charge = Regex.Replace(charge, "</.+?>", "");
            charge = Regex.Replace(charge, "<.+?>", " ");
            // The charge, region, overseas and days values all come from labeled lookups; the
            // charge and days values are also kept in ShipCharge and ShipDays.
            charge = GetHtmlString(html, "送料負担");
            var region = GetHtmlString(html, "発送元");
            var overseas = GetHtmlString(html, "海外発送");
            var days = GetHtmlString(html, "発送までの日数");
            Table = Table.Replace("<&送料負担>", ShipCharge = charge);
            Table = Table.Replace("<&商品発送元地域>", region);
            Table = Table.Replace("<&海外発送>", overseas);
            Table = Table.Replace("<&発送日数>", ShipDays = days);
            Table = Table.Replace("<&寸法>", ShipSize = info_shipp6.Groups[1].Value);
            Table = Table.Replace("<&重さ>", ShipWeight = info_shipp7.Groups[1].Value);

            // カテゴリを設定

            var match7 = Regex.Match(html, "<!--\nTopicPath\n-->((?:.|\n)+?)<!--\n/TopicPath\n-->");
            // Same breadcrumb extraction as in DoWork1, joined with " > " in a loop.
            var list5 = Regex.Matches(match7.Groups[1].Value, "<a.+?\\s>[\n|\\s|<b>]*(.*?)</[ab]>");
            var category = string.Empty;
            for (var i = 0; i < list5.Count; i++)
            {
                if (i != 0) category += " > ";
                category += list5[i].Groups[1].Value;
            }
            Table = Table.Replace("<&カテゴリ>", category);

            // 商品説明を設定

            var match8 = Regex.Match(html, "<div class=\"ProductExplanation__commentBody.*?\">\n((?:.|\n)+?)\n</div>\n</div>\n</div>\n</div><!-- /adoc -->\n</div><!-- /.ProductExplanation -->");
            Explain = Properties.Resources.auc_exp;
            var info_explain = match8.Groups[1].Value;
            // Large images are removed before the description is placed in the template.
            info_explain = GetNoImageExp(info_explain);
            Explain = Explain.Replace("<&商品説明>", info_explain);
        }

        /// <summary>
        /// Prefers a list item written as "name：value"; otherwise it takes a table head whose text
        /// contains name and reads up to the next &lt;/td&gt;. Tags are removed and the result
        /// trimmed, giving an empty string when neither form matches. name is used as a regex
        /// fragment, so it must not contain metacharacters.
        /// </summary>
        public static string GetHtmlString(string html, string name)
        {
            var match1 = Regex.Match(html, @"<li.*?class=""ProductProcedure__item"">" + name + "：(.+?)</li>");
            var match2 = Regex.Match(html, @"<th.*?class=""Section__tableHead"".*?>.*?" + name + ".*?</th>((?:.|\n)+?)</td>");
            return Regex.Replace(match1.Success ? match1.Groups[1].Value : match2.Groups[1].Value, @"<(?:.|\n)+?>", string.Empty).Trim();
        }
        /// <summary>
        /// Full-width parenthesized parts such as the weekday become a space, and dots become
        /// slashes, before parsing; DateTime.MinValue is returned when parsing fails or the label
        /// is missing.
        /// </summary>
        public static DateTime GetHtmlDateTime(string html, string name)
        {
            var value = Regex.Replace(Regex.Replace(GetHtmlString(html, name), @"\（.*?\）", " "), "\\.", "/").Trim();
            DateTime.TryParse(value, out var date);
            return date;
        }

        /// <summary>
        /// An image is removed when its width exceeds 200 px or its height exceeds 150 px, or 20
        /// when the value has a '%'. It is also removed when neither size parses and the probed
        /// size exceeds 10 KB. Examples: width="300" is removed, width="50%" is removed, and no
        /// size with a failed probe is removed.
        /// </summary>
        private string GetNoImageExp(string explain)
        {
            var matches = Regex.Matches(explain, "(?<tag><img.*?src\\s*=\\s*(\")?(?<src>.+?)(\")?(\\s|>).*?)", RegexOptions.IgnoreCase);
            foreach (Match m in matches)
            {
                var m1 = Regex.Match(m.Groups["tag"].Value, "width\\s*=\\s*\"(?<value>.*?)(?<per>%)?\\s*\"", RegexOptions.IgnoreCase);
                var m2 = Regex.Match(m.Groups["tag"].Value, "height\\s*=\\s*\"(?<value>.*?)(?<per>%)?\\s*\"", RegexOptions.IgnoreCase);
                int.TryParse(m1.Groups["value"].Value.Trim(), out var w);
                int.TryParse(m2.Groups["value"].Value.Trim(), out var h);
                var width = string.IsNullOrEmpty(m1.Groups["per"].Value) ? 200 : 20;
                var height = string.IsNullOrEmpty(m2.Groups["per"].Value) ? 150 : 20;
                if (w > width || h > height || ((w == 0 && h == 0) && (GetContentLength(m.Groups["src"].Value) > 10 * 1024)))
                {
                    // The escaped tag text is removed everywhere it occurs in the description.
                    explain = Regex.Replace(explain, Regex.Escape(m.Groups["tag"].Value), "");
                }
            }
            return explain;
        }
        /// <summary>
        /// Sends a request and returns the Content-Length header, or 0 when the header is missing
        /// or not a number. Any exception returns int.MaxValue, so the caller treats the image as
        /// large. Such exceptions include a relative URL that WebRequest.Create rejects, a non-HTTP
        /// scheme that fails the cast, and a timeout.
        /// </summary>
        private int GetContentLength(string url)
        {
            try
            {
                var req = WebRequest.Create(url);
                ((HttpWebRequest)req).Referer = "https://auctions.yahoo.co.jp/";
                // The timeout is 500 ms, which bounds the wait per image; when it expires, the
                // exception is caught and int.MaxValue is returned.
                req.Timeout = 500;
                using (var response = req.GetResponse())
                {
                    var contentLength = response.Headers["Content-Length"];
                    int.TryParse(contentLength, out var length);
                    return length;
                }
            }
            catch
            {
                return int.MaxValue;
            }
        }
    }
}

/*
 * Rebuilds an account's auction list file from auction web pages saved as HTML, running the work
 * on a BackgroundWorker with a progress bar, cancel and a result message. The start button runs
 * DoWork, which gathers the .html files of three saved-page folders and moves any existing list
 * file to a numbered backup. It then parses each page into records through the two GetItemList
 * overloads, and sorts and writes the list unless cancelled. The GetDateTime overloads give a
 * reference date from a record's navi or discussion entries, so an end time shown without a year
 * can be given one. Log lines are gathered in a shared list during the run; on completion they are
 * appended to a log file next to the executable, which is opened in Notepad and scrolled to its
 * end.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
    public partial class RebuildForm : Form
    {
        /// <summary>
        /// Win32 message codes sent to Notepad's edit control in ShowLogFile to read the text
        /// length, move the caret and scroll it into view.
        /// </summary>
        private static int WM_GETTEXTLENGTH = 0x000E;
        private static int EM_SETSEL = 0x00B1;
        private static int EM_SCROLLCARET = 0x00B7;

        /// <summary>
        /// Process showing the log file. It stays null until ShowLogFile runs, so button1_Click
        /// asks about other running instances only before the first rebuild.
        /// </summary>
        System.Diagnostics.Process process;
        /// <summary>
        /// Account ID passed to the constructor. It is shown in label3, written to the log, used to
        /// build the list, and set as the seller of each parsed record.
        /// </summary>
        private string user = string.Empty;
        /// <summary>
        /// Label of the section or file being worked on. DoWork updates it before each file, so an
        /// error logged in RunWorkerCompleted names the file that failed.
        /// </summary>
        private string target = string.Empty;
        /// <summary>
        /// Log lines gathered during a run, first by DoWork on the worker thread and then by
        /// RunWorkerCompleted on the UI thread; ShowLogFile appends them to the log file and
        /// empties the list.
        /// </summary>
        private List<string> log = new List<string>();

        /// <summary>
        /// Sends a Win32 message to a window and returns its result; used with Notepad's edit
        /// control.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SendMessage(
            IntPtr hwnd, int msg, int wParam, int lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private extern static IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// Finds a child window by class and title under a parent window; used to reach Notepad's
        /// edit control.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private extern static IntPtr FindWindowEx(IntPtr hWnd, IntPtr hChild, string lpClassName, string lpWindowName);

        /// <summary>
        /// Takes the account ID to rebuild for. A failure while building the controls is reported
        /// through Program.ShowMessage instead of being thrown.
        /// </summary>
        public RebuildForm(string arg)
        {
            try
            {
                InitializeComponent();
                user = arg;
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        private void RebuildForm_Load(object sender, EventArgs e)
        {
            try
            {
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // ラベルに対象とバージョンを表示
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                label3.Text = string.Format("Target : {0}", user);
                // The version comes from the running application, so the label always matches the
                // executable that is running.
                label4.Text = string.Format("Version {0}", Application.ProductVersion);

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // コントロールの配置
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                CenterToScreen();
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        /// <summary>
        /// Starts a rebuild: it ignores clicks while one is running, switches button2 to its cancel
        /// role, resets the progress bar, and asks for confirmation before the first run only.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // RunWorkerAsync throws if the worker is already running, so a second click is
                // dropped here.
                if (backgroundWorker1.IsBusy)
                {
                    return;
                }

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // ボタンのテキスト更新
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                button2.Text = "中止";

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // プログレスバーリセット
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                progressBar1.Value = 0;

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // 他のアプリを確認
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                if (process == null)
                {
                    ////////////////////////////////////////////////////////////////////////////////////////////////////
                    // キャンセル
                    ////////////////////////////////////////////////////////////////////////////////////////////////////
                    if (MessageBox.Show(this, "開始する前に、他に実行している「ヤフオク!取引管理アプリ」を全て終了して下さい。",
                        Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return;
                    }
                }

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // バックグラウンドスレッドの開始
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                backgroundWorker1.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        /// <summary>
        /// The button text, set by button1_Click and RunWorkerCompleted, decides the action: 中止
        /// requests cancellation of a running worker and 閉じる closes the form. Because the two
        /// checks are separate, a click while the text reads 中止 never closes the form.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                //////////////////////////////////////////////////
                // 中止
                //////////////////////////////////////////////////
                if (string.Equals(button2.Text, "中止") && backgroundWorker1.IsBusy)
                {
                    // Only sets CancellationPending; DoWork sees it before its next file, and
                    // RunWorkerCompleted later puts the text back to 閉じる.
                    backgroundWorker1.CancelAsync();
                }

                //////////////////////////////////////////////////
                // 閉じる
                //////////////////////////////////////////////////
                if (string.Equals(button2.Text, "閉じる"))
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        /// <summary>
        /// Runs on the worker thread, so it touches no controls and reports progress only through
        /// ReportProgress. An exception here ends the run and reaches RunWorkerCompleted as
        /// e.Error.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // ログファイルに出力
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            log.Add(string.Format("日時 \t: {0}", DateTime.Now));
            log.Add(string.Format("対象 \t: {0}", user));

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // ヤフオクリストの出力準備
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            Utilities.UserInfo userData = new Utilities.UserInfo(user, string.Empty);
            // Records from every page are added to this list. Its FileName is both the file backed
            // up below and the file WriteFile writes at the end.
            ItemList list = new ItemList(userData);
            // Type-0 item used only to look up folders. Its DirType is read once per type, with
            // Type changed between the reads, and its Dir is where the backup goes.
            ItemData item = new ItemData(0);
            item.User = userData.ID;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 対象ページの取得
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            target = "出品終了分(落札者あり)";
            // A missing folder yields an empty array instead of an exception, so that category
            // adds no files and no progress steps.
            string[] html1 = !Directory.Exists(item.DirType) ? new string[0] : Directory.GetFiles(item.DirType, "*.html", SearchOption.TopDirectoryOnly);
            log.Add(string.Format("・{0} \t: {1:#,0} ファイル", target, html1.Length));
            item.Type = 1;
            target = "出品終了分(落札者なし)";
            string[] html2 = !Directory.Exists(item.DirType) ? new string[0] : Directory.GetFiles(item.DirType, "*.html", SearchOption.TopDirectoryOnly);
            log.Add(string.Format("・{0} \t: {1:#,0} ファイル", target, html2.Length));
            item.Type = 2;
            target = "落札分                ";
            string[] html3 = !Directory.Exists(item.DirType) ? new string[0] : Directory.GetFiles(item.DirType, "*.html", SearchOption.TopDirectoryOnly);
            log.Add(string.Format("・{0} \t: {1:#,0} ファイル", target, html3.Length));

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 元ファイルのバックアップ
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            if (File.Exists(list.FileName))
            {
                // Picks the first free name オークションリスト(NN).txt in item.Dir, starting at 01.
                string file = GetFileName(item.Dir, "オークションリスト", "txt", 1);
                // The file is moved, not copied, so until WriteFile runs there is no file under
                // list.FileName. A cancelled run leaves the old list only under this backup name.
                File.Move(list.FileName, file);
                log.Add(string.Format("複製 \t: 「{0}」を作成しました。(バックアップ)", Path.GetFileName(file)));
            }

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            //ページ分ループ
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            int total = html1.Length + html2.Length + html3.Length;
            // count is 1-based so the report after the last file is exactly 100. With total 4 the
            // reports are 25, 50, 75, 100; with total 3 they are 33, 66, 100 after truncation.
            // When total is 0 no loop body runs, so the division is never reached.
            int count = 1;
            // The three loops differ only in the type passed to GetItemList (0, 1, 2), which must
            // match the folder the files came from.
            foreach (string path in html1)
            {
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // キャンセルボタンが押されたか
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                if (worker.CancellationPending)
                {
                    // Leaves this loop only. The following loops see the same flag at their first
                    // file and end too, so a cancel skips every remaining file.
                    break;
                }

                // Set before reading, so an exception while reading or parsing is logged against
                // this file.
                target = Path.GetFileName(path);

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                //ファイルの読み込み
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                string content = Utilities.ExFile.ReadAllText(path).Replace("\r\n", "\n");

                // Each page yields one record per partner row found, or the single template record
                // when there are none.
                list.AddRange(GetItemList(content, 0));

                // プログレスバーを更新する
                worker.ReportProgress((int)((double)count * 100 / total));
                count++;
            }
            foreach (string path in html2)
            {
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // キャンセルボタンが押されたか
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                if (worker.CancellationPending)
                {
                    break;
                }

                target = Path.GetFileName(path);

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                //ファイルの読み込み
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                string content = Utilities.ExFile.ReadAllText(path).Replace("\r\n", "\n");

                list.AddRange(GetItemList(content, 1));

                //プログレスバーを更新する
                worker.ReportProgress((int)((double)count * 100 / total));
                count++;
            }
            foreach (string path in html3)
            {
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // キャンセルボタンが押されたか
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                if (worker.CancellationPending)
                {
                    break;
                }

                target = Path.GetFileName(path);

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                //ファイルの読み込み
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                string content = Utilities.ExFile.ReadAllText(path).Replace("\r\n", "\n");

                list.AddRange(GetItemList(content, 2));

                //プログレスバーを更新する
                worker.ReportProgress((int)((double)count * 100 / total));
                count++;
            }

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 終了
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            if (!worker.CancellationPending)
            {
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                //再構築したデータをソートしてファイルに書き出し
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                list.Sort();
                // Reached only when no cancel was requested, so the file written always holds
                // every page's records, sorted.
                list.WriteFile();
                e.Result = list;

                // Logged after WriteFile, so the count is the number of records in the written
                // list.
                log.Add(string.Format("出力 \t: 「{0}」を作成しました。({1:#,0} 件)", Path.GetFileName(list.FileName), list.Count));
            }
            else
            {
                // Setting e.Cancel makes RunWorkerCompleted see e.Cancelled; the records gathered
                // so far are not written.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread. The value is clamped to the bar's range because ProgressBar.Value
        /// throws outside Minimum..Maximum, and any other failure is ignored so a progress update
        /// never ends the run.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                progressBar1.Value = Math.Max(progressBar1.Minimum, Math.Min(progressBar1.Maximum, e.ProgressPercentage)); ;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. Error is tested before Cancelled, so a run that
        /// failed is reported as an error even if a cancel was requested. Each branch shows a
        /// message and keeps its text in result for the log.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                string result = string.Empty;

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // エラーの発生
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                if (e.Error != null)
                {
                    MessageBox.Show(this, (result = "・エラーが発生しました。").PadRight(30),
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // target still holds the file or section that was being processed when the
                    // exception was thrown, so the log names it.
                    log.Add(string.Format("・{0} \t: {1}", target, e.Error.Message));
                }

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // 中止
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                else if (e.Cancelled)
                {
                    MessageBox.Show(this, (result = "・再構築を中止しました。").PadRight(30),
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // 正常
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                else
                {
                    MessageBox.Show(this, (result = "・再構築を完了しました。").PadRight(30), 
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // The leading ・ is dropped for the log line. The two blank lines that follow
                // separate this run from the next one in the log file.
                log.Add(string.Format("結果 \t: {0}", result.TrimStart('・')));
                log.Add(string.Empty);
                log.Add(string.Empty);

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // ボタンのテキスト更新
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                button2.Text = "閉じる";

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // バックグラウンド処理完了
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                ShowLogFile();
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        /// <summary>
        /// Returns dir/name(NN).ext for the first index, counting up from the given one, whose file
        /// does not exist. The index has at least two digits, so 1 gives (01) and 100 gives (100),
        /// and a leading dot on ext is ignored. With (01) and (02) present, a call with 1 recurses
        /// twice and returns the (03) path.
        /// </summary>
        private string GetFileName(string dir, string name, string ext, int index)
        {
            string path = Path.Combine(dir, string.Format("{0}({1:D2}).{2}", name, index, ext.TrimStart('.')));
            return File.Exists(path) ? GetFileName(dir, name, ext, index += 1) : path;
        }

        /// <summary>
        /// Parses one saved page into records of the given type. It fills a template item with
        /// fields shared by the whole page, lets the other overload clone it once per partner row,
        /// and falls back to the template alone when no row is found. A field whose pattern does
        /// not match stays empty, and a number that does not parse becomes 0.
        /// </summary>
        private List<ItemData> GetItemList(string html, int type)
        {
            ItemData item = new ItemData(type);

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 出品物のID
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.ID = Regex.Match(html, @"<div class=""hslice"" id=""(?<id>.+?)"">").Groups["id"].Value;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 落札物のタイトル
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            string title1 = Regex.Match(html, @"<h1 property=""auction:Title"">(?<title>.+?)</h1>").Groups["title"].Value;
            // The two title patterns cover different page layouts. The longer match wins, so an
            // empty result never replaces a found title.
            string title2 = Regex.Match(html, @"<h1 class=""ProductTitle__text"">(?<title>.*?)</h1>").Groups["title"].Value;
            item.Title = title1.Length > title2.Length ? title1 : title2;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 出品者のID
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.User = user;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 落札者のID
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.Partner = string.Empty;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 発送連絡メール済み
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.IsOpened = false;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // オークションストア
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.IsStore |= Regex.Match(html, @"ステップ1&nbsp;お支払い、お届け先をオーダーフォームに入力しましょう").Success;
            // IsStore becomes true if any of the three store patterns matches, and |= keeps an
            // earlier match from being cleared by a later miss.
            item.IsStore |= Regex.Match(html, @"お届け先、お支払い方法を(<a href=.+?>)?オーダーフォーム(</a>.*?)?に入力しましょう").Success;
            item.IsStore |= Regex.Match(html, @"<div id=""modLeadtxt"">\n*<p>\n*このオークションは、オークションストアによる開催です。以下の手順で落札確定の手続きをしてください。\n*</p>\n*</div><!-- /#modLeadtxt -->").Success;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 落札価格
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            int.TryParse(Regex.Replace(Regex.Match(html, @"<p property=""auction:.*?Price"" class=""decTxt.*?Price"">(?<price>.*?)円</p>").Groups["price"].Value, ",", ""), out item.Price);

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 落札連絡メールのID
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.Oid = Regex.Match(html, "<a href=\"https://contact.auctions.yahoo.co.jp/top?.+?&oid=(?<oid>.+?)\" class=\"libBtnBlueL\">").Groups["oid"].Value;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // ページとファイル名
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.Edit = item.Page = Regex.Match(html, "<link rel=\"canonical\" href=\"http(s)?://page(?<page>.*?).auctions.yahoo.co.jp/jp/auction/(?<id>.+?)\"").Groups["page"].Value;

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 連絡画面の番号
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            item.Nr = "1";

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 終了日時
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            string close = Regex.Match(html, @"<td property=""auction:EndTime"">(?<date>(?:.|\n)+?)<.+?>").Groups["date"].Value;
            // Joins the date and time into one line, dropping the weekday in parentheses and any
            // line breaks between them: M月D日(weekday), a newline, then H時MM分 becomes M月D日 H時MM分.
            close = Regex.Replace(close, @"(?<date>.+?月.+?日)(\(.+?\))?\n*(?<time>.+?時.+?分)", "${date} ${time}");
            // If parsing fails, item.Date is left at DateTime.MinValue.
            DateTime.TryParse(close, out item.Date);

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 出品情報を返す
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            List<ItemData> list = GetItemList(html, item);
            // With no partner rows, the template is the page's only record and its end date is not
            // adjusted.
            if (list.Count == 0)
            {
                list.Add(item);
            }
            else if (close.IndexOf("年") == -1)
            {
                // Reached only when the end time text has no 年, so the year has to be worked out.
                // The reference is the earliest navi or discussion date of the records, or now
                // when they have none. The start time is parsed with the reference year and moved
                // back one year if that puts it after the reference.
                DateTime startDate;
                DateTime referenceDate = GetDateTime(list);
                string start = Regex.Match(html, @"<td property=""auction:StartTime"">(?<date>(?:.|\n)+?)<.+?>").Groups["date"].Value;
                start = Regex.Replace(start, @"(?<date>.+?月.+?日)(\(.+?\))?\n*(?<time>.+?時.+?分)", "${date} ${time}");
                DateTime.TryParse(string.Format("{0} 年 {1}", referenceDate.Year, start), out startDate);
                // Example: with a reference in January of year N, a start in late December parses
                // to December of N, which is later, so it becomes December of N-1. An end in early
                // January is then moved to N-1, falls before the start, and is pushed forward to
                // January of N.
                if (startDate > referenceDate)
                {
                    startDate = startDate.AddYears(-1);
                }
                // Moves the end date to the year that was worked out while keeping its month, day
                // and time; an end before the start falls in the next year. Every record parsed
                // from this page then gets the same end date, and one log line is written for each
                // record.
                item.Date = item.Date.AddYears(startDate.Year - item.Date.Year);
                if (item.Date < startDate)
                {
                    item.Date = item.Date.AddYears(1);
                }
                foreach (ItemData data in list)
                {
                    data.Date = item.Date;
                    log.Add(string.Format("・{0} \t: 終了日時に年を追加しました。({1})", data.FileName, item.Date));
                }
            }

            return list;
        }

        /// <summary>
        /// Builds one record per partner row on the page, each a clone of the template numbered
        /// from 1. Category is set on the template before any Clone call, while partner, price,
        /// quantity and message lists are set on each clone.
        /// </summary>
        private List<ItemData> GetItemList(string html, ItemData item)
        {
            List<ItemData> list = new List<ItemData>();

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // カテゴリ
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            MatchCollection links = Regex.Matches(Regex.Match(html, "<!--\nTopicPath\n-->(?<category>(?:.|\n)+?)<!--\n/TopicPath\n-->").Groups["category"].Value, @"<a.+?\s>[\n|\s|<b>]*(.*?)</[ab]>");
            // The breadcrumb block between the TopicPath comments is searched for links, and their
            // texts are joined with " > ". For example, links A, B and C give "A > B > C"; with no
            // block the category is empty.
            string[] categories = new string[links.Count];
            for (int i = 0; i < categories.Length; i++)
            {
                categories[i] = links[i].Groups[1].Value;
            }
            item.Category = string.Join(" > ", categories);

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 消費税
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            Match prices = Regex.Match(html, @"<p property=""auction:.*?Price"">(?<price1>[\d,]+)円</p><p class=.*?>（税込(?<price2>[\d,]+)円）</p>");
            // Prices before and after tax; a missing match leaves both at 0.
            int.TryParse(prices.Groups["price1"].Value.Replace(",", ""), out int taxless);
            int.TryParse(prices.Groups["price2"].Value.Replace(",", ""), out int taxed);
            float rate;
            {
                // Example: 1,000 and 1,100 give 110, and 1,000 and 1,099 give 109.9; both are
                // rounded up to 110 and become 1.10. With no tax-free price the rate stays 1.00
                // and is not scaled.
                rate = taxless == 0 ? 1.00f : taxed * 100f / taxless;
                if (rate != 1.00f)
                {
                    rate = (float)Math.Ceiling(rate);
                    rate /= 100;
                }
            }

            ////////////////////////////////////////////////////////////////////////////////////////////////////
            // 取引情報(複数あり)
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            MatchCollection partners = Regex.Matches(Regex.Match(html, @"<div class=""Partner.*?"">(?<info>(?:.|\n)+?)<!-- /.ServiceInfo -->").Groups["info"].Value,@"<td class=""PartnerTable__data"">(?<partner>.*?) /(?:.|\n)+?(<a href=""http(s)?://.*?&oid=(?<oid>.*?)"">(?:.|\n)+?)?<td class=""PartnerTable__data"">(?<num>[\d,]+)</td>(?:.|\n)+?<td class=""PartnerTable__data"">(?<price>[\d,]+) 円.*?</td>");
            // Rows are searched only inside the Partner div, up to the ServiceInfo end comment.
            // Each match gives the partner name before " /", the quantity and the price in yen,
            // and numbering follows the order of the rows on the page.
            int number = 1;
            foreach (Match match in partners)
            {
                ItemData data = item.Clone(number);
                data.Partner = match.Groups["partner"].Value;

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // 数量
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                int.TryParse(match.Groups["price"].Value.Replace(",", ""), out data.Price);
                // A price or quantity that does not parse becomes 0.
                int.TryParse(match.Groups["num"].Value.Replace(",", ""), out data.Num);

                // Navi and Discuss are built from the clone after its partner, price and quantity
                // are set. GetDateTime later reads their dates for the year inference.
                data.Navi = new NaviList(data);
                data.Discuss = new DiscussList(data);

                // The message count is searched for in the whole page, so every record from this
                // page gets the same value. -1 marks a page without the link, and a count that
                // does not parse becomes 0.
                Match navi = Regex.Match(html, @"<a.*?>連絡掲示板（(?<msg>.+?)）</a>");
                if (navi.Success)
                {
                    int.TryParse(navi.Groups["msg"].Value, out data.Discuss.Msg);
                }
                else
                {
                    data.Discuss.Msg = -1;
                }

                list.Add(data);
                number++;
            }

            return list;
        }

        /// <summary>
        /// Earliest dated entry over all records, or DateTime.Now when no record has one (including
        /// an empty list), so the caller always gets a usable reference.
        /// </summary>
        private DateTime GetDateTime(List<ItemData> list)
        {
            DateTime date = DateTime.MaxValue;
            foreach (ItemData item in list)
            {
                DateTime itemDate = GetDateTime(item);
                if(itemDate < date)
                {
                    date = itemDate;
                }
            }
            return date == DateTime.MaxValue ? DateTime.Now : date;
        }

        /// <summary>
        /// Navi dates are preferred; Discuss is consulted only when Navi has no dated entry.
        /// </summary>
        private DateTime GetDateTime(ItemData data)
        {
            DateTime date = GetDateTime(data.Navi);
            return date == DateTime.MaxValue ? GetDateTime(data.Discuss) : date;
        }

        /// <summary>
        /// Minimum date in the list, skipping entries left at DateTime.MinValue. It returns
        /// DateTime.MaxValue for a null list or a list with no dated entry, and callers treat that
        /// as none.
        /// </summary>
        private DateTime GetDateTime(DataList list)
        {
            DateTime date = DateTime.MaxValue;
            if (list == null)
            {
                return date;
            }

            foreach (DataClass item in list)
            {
                if (item.Date == DateTime.MinValue)
                {
                    continue;
                }
                if (item.Date < date)
                {
                    date = item.Date;
                }
            }
            return date;
        }

        /// <summary>
        /// Appends this run's log lines to リストの再構築.txt beside the executable in Shift-JIS, empties
        /// the list, and shows the file. Notepad is started only when no viewer process is running.
        /// When the file already held earlier runs, Notepad's edit control is then scrolled to its
        /// end.
        /// </summary>
        private void ShowLogFile()
        {
            try
            {
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                // ログファイルの出力
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                string logPath = Path.Combine(Application.StartupPath, "リストの再構築.txt");
                // Checked before appending. A new file holds only this run, so the wait and scroll
                // steps are skipped for it.
                bool isFirst = !File.Exists(logPath);
                Utilities.ExFile.AppendAllLines(logPath, log.ToArray(), Encoding.GetEncoding("Shift-JIS"));
                // Emptied so that the next run's lines do not repeat these.
                log.Clear();

                if (process == null || process.HasExited)
                {
                    process = new System.Diagnostics.Process();
                    string notepad = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "notepad.exe");
                    // Without notepad.exe in the system folder, the log file itself is given as
                    // the file to start, with no arguments.
                    process.StartInfo.FileName = File.Exists(notepad) ? notepad : logPath;
                    if (File.Exists(notepad))
                    {
                        process.StartInfo.Arguments = logPath;
                    }
                    process.Start();

                    // Waits up to 50 × 20 ms, about one second, pumping messages so the form stays
                    // responsive. If the viewer exits during the wait, there is no window to
                    // scroll.
                    for (int i = 0; !isFirst && i < 50; i++) //1秒待つ
                    {
                        Thread.Sleep(20);
                        Application.DoEvents();
                        if (process.HasExited)
                        {
                            return;
                        }
                    }
                }

                if (!isFirst)
                {
                    // A zero handle means no main window was found, and the scroll is skipped.
                    IntPtr hWnd = process.MainWindowHandle;
                    if (hWnd == IntPtr.Zero)
                    {
                        return;
                    }

                    ////////////////////////////////////////////////////////////////////////////////////////////////////
                    // FindWindowEx関数
                    // 機能: すでに開いているウィンドウやアイコンのタイトルやクラス名を指定して、ウィンドウハンドルを取得
                    ////////////////////////////////////////////////////////////////////////////////////////////////////
                    IntPtr editorHwnd = FindWindowEx(hWnd, IntPtr.Zero, "Edit", "");
                    if (editorHwnd == IntPtr.Zero)
                    {
                        return;
                    }

                    ////////////////////////////////////////////////////////////////////////////////////////////////////
                    // SendMessage関数
                    // 機能: ウィンドウプロシージャに対して指定したメッセージを送信
                    ////////////////////////////////////////////////////////////////////////////////////////////////////
                    int length = SendMessage(editorHwnd, WM_GETTEXTLENGTH, 0, 0);
                    // Selecting an empty range at the text length puts the caret after the last
                    // character, and EM_SCROLLCARET then brings it into view.
                    SendMessage(editorHwnd, EM_SETSEL, length, length);
                    SendMessage(editorHwnd, EM_SCROLLCARET, 0, 0);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including writing the log file, is shown as a message box with
                // the exception text.
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}

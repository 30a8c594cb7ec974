/*
 * Shows a dialog that looks up Japanese postal data for one slip: it matches the slip's postal
 * code to address lines, and the slip's address to postal codes, then lets the user pick one
 * result. When the dialog is shown, a background worker expands the downloaded zip archives to CSV
 * files with a VBScript run by cscript. It then reads the CSV text into static buffers that every
 * instance of the form shares. When that worker finishes, up to four lookup workers search the
 * general and office buffers, and each result list is appended to the grid, sorted and checked
 * against the slip. The download button fetches one or both archives and tracks progress in jobs;
 * when the combined progress reaches 100, it runs the load again with overwrite. On closing, the
 * selected row's data is left in ExSlip for the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
    // 郵便番号から住所を取得
    public class ZipForm : Form
    {
        // 選択されたデータ
        public ExSlipData ExSlip;

        // 伝票データ
        private SlipData slip;

        private IContainer components;
        private Button button1;
        private Button button2;
        private Button button3;
        /// <summary>
        /// Each row holds display values plus a hidden DataColumn cell carrying the ExSlipData,
        /// which the formatting, match check and closing code read back.
        /// </summary>
        private DataGridView dataGridView1;
        /// <summary>
        /// Searches the general buffer text1 by postal code; workers 3 and 4 do the same two
        /// searches on the office buffer text2.
        /// </summary>
        private BackgroundWorker backgroundWorker1;
        /// <summary>
        /// Searches the general buffer text1 by the slip's address to find postal codes.
        /// </summary>
        private BackgroundWorker backgroundWorker2;
        private BackgroundWorker backgroundWorker3;
        private BackgroundWorker backgroundWorker4;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewTextBoxColumn DataColumn;
        /// <summary>
        /// Expands archives and loads the CSV buffers; its completion is what starts the four
        /// lookup workers.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        private Label label1;

        /// <summary>
        /// Per-download state indexed by the WebClient user token: -1 means not requested or
        /// failed, 0 to 100 is the percent received; index 0 is the general data, index 1 the
        /// office data.
        /// </summary>
        int[] jobs = new int[] { -1, -1 };

        // デフォルトコンストラクタ
        public ZipForm()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // コンストラクタ
        public ZipForm(SlipData data)
            : this()
        {
            try
            {
                // Handlers read slip's Zip1, Zip2 and Address without a null check, so the form
                // expects to be built through this constructor.
                this.slip = data;
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // ロード
        private void ZipForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (this.Owner != null)
                {
                    // Places the dialog beside its owner and keeps it on the primary screen's
                    // working area.
                    this.ZipForm_Location(this.Owner);
                }
                else
                {
                    this.CenterToScreen();
                }
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // 表示
        private void ZipForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Lets the form finish painting before the load starts.
                Application.DoEvents();
                if (!this.backgroundWorker.IsBusy)
                {
                    this.button1.Enabled = false;
                    // false means an archive is expanded only when its CSV is missing; the
                    // download path passes true to replace existing CSVs.
                    this.backgroundWorker.RunWorkerAsync(false);
                }
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // 閉じる
        private void ZipForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Set on every close, including cancel, so callers should check DialogResult; it
                // is null when no row is selected.
                this.ExSlip = (this.dataGridView1.SelectedRows.Count == 0) ? null : this.dataGridView1.SelectedRows[0].Cells["DataColumn"].Value as ExSlipData;
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // フォームの移動
        private void ZipForm_Location(Form form)
        {
            // Prefers the owner's left side when the whole dialog fits there, e.g. owner Left 600
            // and dialog width 504 gives Left 96.
            if (form.Left - this.Width > 0)
            {
                this.Left = form.Left - this.Width;
                this.Top = form.Top + (form.Height - this.Height) / 2;
            }
            else if (form.Width > form.Height)
            {
                // For a landscape owner the dialog's top-left corner goes to the owner's centre;
                // otherwise the dialog goes to the owner's right edge.
                this.Left = form.Left + form.Width / 2;
                this.Top = form.Top + form.Height / 2;
            }
            else
            {
                this.Left = form.Left + form.Width;
                this.Top = form.Top + (form.Height - this.Height) / 2;
            }
            // The clamps use the working area's width and height as limits measured from 0.
            Rectangle rect = Screen.PrimaryScreen.WorkingArea;
            if (this.Left < 0)
            {
                this.Left = 0;
            }
            if (this.Right > rect.Width)
            {
                this.Left = rect.Width - this.Width;
            }
            if (this.Top < 0)
            {
                this.Top = 0;
            }
            if (this.Bottom > rect.Height)
            {
                this.Top = rect.Height - this.Height;
            }
        }

        // セルの描画
        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                // Only the header cell of the first column is custom-painted, so `no` is always
                // the row count here.
                if (e.ColumnIndex == 0 && e.RowIndex < 0)
                {
                    int no = (e.RowIndex < 0) ? this.dataGridView1.Rows.Count : e.RowIndex + 1;
                    // 1234 rows shows "1,234"; an empty grid shows nothing.
                    string text = (no == 0) ? string.Empty : no.ToString("#,0");
                    // Paints the normal header background and border before drawing the count over
                    // it.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                    Rectangle client = e.CellBounds;
                    client.Inflate(-2, -2);
                    TextRenderer.DrawText(e.Graphics, text, e.CellStyle.Font, client, e.CellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    // Stops the grid from painting the default header text over the count.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        // 表示の変更
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0)
                {
                    ExSlipData obj = this.dataGridView1.Rows[e.RowIndex].Cells["DataColumn"].Value as ExSlipData;

                    // Rows from the postal-code search are Azure, office rows OldLace, and the
                    // rest use the window colour.
                    e.CellStyle.BackColor = obj.FromZip ? Color.Azure : obj.IsOffice ? Color.OldLace : SystemColors.Window;

                    if (e.ColumnIndex == 1)
                    {
                        // The postal-code column turns Crimson when a row's code differs from the
                        // slip's code.
                        e.CellStyle.ForeColor = (this.slip.Zip1 == obj.Zip1 && this.slip.Zip2 == obj.Zip2) ? Color.Black : Color.Crimson;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // 選択の変更
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // OK is only usable with a row selected, so ExSlip is set when the dialog returns
                // OK from this button.
                this.button2.Enabled = (this.dataGridView1.SelectedRows.Count > 0);
            }
            catch (Exception)
            {
            }
        }

        // ダウンロード開始
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // The general data is requested without a prompt when its CSV is missing;
                // otherwise the user is asked whether to replace it.
                this.jobs[0] = (!File.Exists(file1) || MessageBox.Show(this, "既にファイルが存在します。「郵便番号データ」をダウンロードしますか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) ? 0 : -1;
                this.jobs[1] = MessageBox.Show(this, (File.Exists(file2) ? "既にファイルが存在します。" : "") + "「事業所の個別郵便番号データ」をダウンロードしますか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes ? 0 : -1;
                // Values are only 0 or -1 here, so the product is 0 when at least one download was
                // requested, e.g. {0, -1} gives 0 and {-1, -1} gives 1.
                if (this.jobs[0] * this.jobs[1] == 0)
                {
                    if (!Directory.Exists(ZipForm.zip_dir))
                    {
                        Directory.CreateDirectory(ZipForm.zip_dir);
                    }
                    this.button1.Enabled = false;
                }
                if (this.jobs[0] == 0)
                {
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadProgressChanged += this.webClient_DownloadProgressChanged;
                        webClient.DownloadFileCompleted += this.webClient_DownloadFileCompleted;
                        Uri address = new Uri(ZipForm.ZipHost + "/zipcode/dl/kogaki/zip/ken_all.zip");
                        // The user token 0 is the jobs index updated by the progress and
                        // completion handlers.
                        webClient.DownloadFileAsync(address, ZipForm.zip1, 0);
                    }
                }
                if (this.jobs[1] == 0)
                {
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadProgressChanged += this.webClient_DownloadProgressChanged;
                        webClient.DownloadFileCompleted += this.webClient_DownloadFileCompleted;
                        Uri address = new Uri(ZipForm.ZipHost + "/zipcode/dl/jigyosyo/zip/jigyosyo.zip");
                        // The user token 1 selects jobs[1], the office data.
                        webClient.DownloadFileAsync(address, ZipForm.zip2, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // OK
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                // The form stays usable while downloads run; closing does not stop them.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // エスケープ
        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                // button3 is also the form's CancelButton, so Escape ends here too.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // ダウンロード更新
        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // The token identifies which download this event belongs to.
                int i = (int)e.UserState;
                this.jobs[i] = e.ProgressPercentage;
                // A negative product means exactly one download is active, and its percent is
                // shown, e.g. {-1, 40} gives 40.
                int percent = this.jobs[0] * this.jobs[1];
                // With both active, the average is shown, e.g. {50, 100} gives 75; integer
                // division turns {-1, 0} into 0.
                percent = ((percent < 0) ? (-percent) : (this.jobs[0] + this.jobs[1]) / 2);
                this.button1.Text = string.Format("{0}%", percent);
            }
            catch (Exception)
            {
            }
        }

        // ダウンロード完了
        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A failed download counts as not requested, so the other one can still start
                // the reading; with neither left the button is given back for another try.
                if (e.Error != null)
                {
                    // The token is the same index into jobs as in the progress handler.
                    this.jobs[(int)e.UserState] = -1;
                    if (this.jobs[0] == -1 && this.jobs[1] == -1)
                    {
                        this.button1.Text = "ダウンロード";
                        this.button1.Enabled = true;
                    }
                }
                int percent = this.jobs[0] * this.jobs[1];
                // Same combination as the progress handler. Reading starts only when it reaches
                // 100, e.g. {100, 100} or {-1, 100}. A partial download leaves it below 100.
                percent = ((percent < 0) ? (-percent) : (this.jobs[0] + this.jobs[1]) / 2);
                if (percent == 100 && !this.backgroundWorker.IsBusy)
                {
                    // LoadFile only reads a buffer when it is empty, so clearing both forces the
                    // new CSVs to be read.
                    ZipForm.text1 = ZipForm.text2 = string.Empty;
                    this.button1.Enabled = false;
                    // true makes ExpandFile replace CSVs that already exist with the new archive
                    // contents.
                    this.backgroundWorker.RunWorkerAsync(true);
                }
                if (e.Error != null)
                {
                    // The error is shown after the bookkeeping, so the button state is already
                    // settled when the message appears.
                    Program.ShowMessage(this, e.Error);
                }
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }

        // ファイルの読込み
        private void LoadFile()
        {
            try
            {
                // The postal CSV files are read as Shift-JIS text.
                Encoding thisEncoding = Encoding.GetEncoding("Shift-JIS");
                // Buffers are static, so a file read by one dialog is reused by later ones until a
                // download clears them.
                if (string.IsNullOrEmpty(ZipForm.text1) && File.Exists(ZipForm.file1))
                {
                    ZipForm.text1 = File.ReadAllText(ZipForm.file1, thisEncoding);
                }
                if (string.IsNullOrEmpty(ZipForm.text2) && File.Exists(ZipForm.file2))
                {
                    ZipForm.text2 = File.ReadAllText(ZipForm.file2, thisEncoding);
                }
            }
            catch (Exception)
            {
                // Any read error becomes this single message, which reaches the user through
                // RunWorkerCompleted's Error.
                throw new Exception("データファイルの読込みに失敗しました。");
            }
        }

        // ファイルの解凍
        private void ExpandFile(bool overwrite)
        {
            try
            {
                // An archive is expanded only if it exists and either overwrite is set or its CSV
                // is missing; null is allowed in using and skipped.
                using (Process process = (File.Exists(ZipForm.zip1) && (overwrite || !File.Exists(ZipForm.file1))) ? this.ExpandFile(ZipForm.zip1, ZipForm.file1) : null)
                using (Process process2 = (File.Exists(ZipForm.zip2) && (overwrite || !File.Exists(ZipForm.file2))) ? this.ExpandFile(ZipForm.zip2, ZipForm.file2) : null)
                {
                    // Both processes are started before either is awaited, so the two archives
                    // expand at the same time.
                    if (process != null && !process.HasExited)
                    {
                        process.WaitForExit();
                    }
                    if (process2 != null && !process2.HasExited)
                    {
                        process2.WaitForExit();
                    }
                }
            }
            catch (Exception)
            {
                // Failures starting or waiting on the script surface as this one message.
                throw new Exception("Zipファイルの解凍に失敗しました。");
            }
        }

        // ファイルの解凍
        private Process ExpandFile(string zip)
        {
            Process process = new Process();
            process.StartInfo.FileName = "rundll32.exe";
            // Hands the archive to the shell's zip folder handler and returns without waiting for
            // it.
            process.StartInfo.Arguments = "zipfldr.dll,RouteTheCall " + zip;
            process.Start();
            return process;
        }

        // ファイルの解凍(Vbscript)
        private Process ExpandFile(string zip, string file)
        {
            string script = Path.Combine(ZipForm.zip_dir, "expand.vbs");
            // The embedded script is written once into the data directory and reused afterwards.
            if (!File.Exists(script))
            {
                File.WriteAllText(script, Properties.Resources.expand);
            }
            Process process = new Process();
            process.StartInfo.FileName = "cscript.exe";
            // Arguments are the script, the archive and the CSV's directory, e.g. the ken_all
            // subfolder for the general data, each quoted to allow spaces.
            process.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" \"{2}\"", script, zip, Path.GetDirectoryName(file));
            process.StartInfo.CreateNoWindow = true;
            // UseShellExecute must be false for CreateNoWindow to hide the console.
            process.StartInfo.UseShellExecute = false;
            process.Start();
            return process;
        }

        // 郵便番号から住所を取得
        private List<ExSlipData> GetAddress(string text)
        {
            // Builds the quoted seven-digit code as it appears as a CSV field, e.g. Zip1 5 and
            // Zip2 42 give "0050042" with its quotes.
            string key = string.Format("\"{0:D3}{1:D4}\"", this.slip.Zip1, this.slip.Zip2);
            List<string> lines = ZipForm.SearchLines(text, key);
            List<ExSlipData> result = new List<ExSlipData>();
            foreach (string line in lines)
            {
                // true marks rows from the postal-code search; CheckMatch and the row colouring
                // rely on it.
                result.Add(new ExSlipData(true, line));
            }
            return result;
        }
        // 住所から郵便番号を取得
        private List<ExSlipData> GetZipCode(string text)
        {
            // Removes separators and widens the address, then splits it into an optional
            // prefecture, a city part (a ward inside a city, or up to the first 市, 区, 町 or 村) and
            // the rest.
            Match match = Regex.Match(SlipData.GetWideText(Regex.Replace(this.slip.Address, SlipData.Separater, "")), "^(?<add1>京都府|.+?[都道府県])?(?<add2>(.+市.+区|.+?[市区町村]))(?<add3>.*)$");
            // The key holds the quoted city field, preceded by the quoted prefecture field when
            // one was found, so it matches adjacent CSV columns.
            string key = string.Format("\"{0}\"", match.Groups["add2"].Value);
            if (!string.IsNullOrEmpty(match.Groups["add1"].Value))
            {
                key = string.Format("\"{0}\",{1}", match.Groups["add1"].Value, key);
            }
            List<string> lines = ZipForm.SearchLines(text, key);
            string rest = match.Groups["add3"].Value;
            List<string> hits = new List<string>();
            // Narrows the candidates by the rest of the address, dropping its last character until
            // some line matches, e.g. "本町１丁目２" then "本町１丁目".
            while (rest.Length >= 0 && hits.Count == 0)
            {
                foreach (string line in lines)
                {
                    // Full-width bracketed notes are removed from the line before matching; an
                    // empty rest accepts every candidate line.
                    if (rest.Length == 0 || Regex.Match(Regex.Replace(line, "（.+?）", ""), rest).Success)
                    {
                        hits.Add(line);
                    }
                }
                // Stops after the pass with an empty rest, which takes all candidates.
                if (string.IsNullOrEmpty(rest))
                {
                    break;
                }
                rest = ((rest.Length > 0) ? rest.Substring(0, rest.Length - 1) : string.Empty);
            }
            List<ExSlipData> result = new List<ExSlipData>();
            foreach (string line in hits)
            {
                // false marks rows found by address.
                result.Add(new ExSlipData(false, line));
            }
            return result;
        }
        // 行を検索
        private static List<string> SearchLines(string text, string word)
        {
            List<string> list = new List<string>();
            int index = 0;
            string line;
            // Stops at the end of the text or when no further line is found.
            while (index < text.Length && !string.IsNullOrEmpty(line = ZipForm.SearchLine(text, word, ref index)))
            {
                list.Add(line);
                // Moves past the current hit so the next search finds a later occurrence.
                index++;
            }
            return list;
        }

        // 行を検索
        private static string SearchLine(string text, string word, ref int index)
        {
            // IndexOf returns -1 when the word is absent, which the next call turns into an empty
            // string.
            index = text.IndexOf(word, index);
            return ZipForm.SearchLine(text, index);
        }

        // 行を取得
        private static string SearchLine(string text, int index)
        {
            // Walks back from just before the hit to the previous CRLF, so the returned line
            // starts with that CRLF.
            int start = index - 2;
            while (start > 0 && !string.Equals(text.Substring(start, 2), "\r\n"))
            {
                start--;
            }
            // The line ends before the next CRLF after the hit.
            int length = text.IndexOf("\r\n", index + 1) - start;
            // No line is returned for a missing hit or a negative start.
            if (start < 0 || length <= 0)
            {
                return string.Empty;
            }
            return text.Substring(start, length);
        }

        // Zipアーカイブの読込み
        private static string ReadZipArchive(string file)
        {
            using (FileStream fileStream = File.OpenRead(file))
            {
                using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, false))
                {
                    List<byte> list = new List<byte>();
                    int item;
                    // Decompresses the stream one byte at a time into a list, then decodes it all
                    // as Shift-JIS.
                    while ((item = gzipStream.ReadByte()) != -1)
                    {
                        list.Add((byte)item);
                    }
                    return Encoding.GetEncoding("Shift-JIS").GetString(list.ToArray());
                }
            }
        }

        // 一致をチェック
        private int CheckMatch()
        {
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                ExSlipData obj = row.Cells["DataColumn"].Value as ExSlipData;
                // Only the first row from the postal-code search decides the result; rows are
                // already sorted when this runs.
                if (obj.FromZip)
                {
                    // Returns 1 when that row's code equals the slip's code and the slip's
                    // address, with separators removed, contains the row's address; otherwise -1.
                    return (this.slip.Zip1 == obj.Zip1 && this.slip.Zip2 == obj.Zip2 && this.slip.Address.Replace(SlipData.Separater, "").Contains(obj.Address.Replace(SlipData.Separater, ""))) ? 1 : -1;
                }
            }
            // 0 means no postal-code row exists, and the label is left blank.
            return 0;
        }


        // ファイル読み込み
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool overwrite = (bool)e.Argument;
            // Progress text goes to button1; the last report restores its download caption.
            this.backgroundWorker.ReportProgress(0, "解凍中…");
            this.ExpandFile(overwrite);
            this.backgroundWorker.ReportProgress(0, "読込中…");
            this.LoadFile();
            this.backgroundWorker.ReportProgress(0, "ダウンロード");
        }

        // 郵便番号から住所を取得
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // A code of 0-0 counts as no postal code and gives an empty result.
            e.Result = (this.slip.Zip1 == 0 && this.slip.Zip2 == 0) ? new List<ExSlipData>() : this.GetAddress(ZipForm.text1);
        }

        // 住所から郵便番号を取得
        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            // An address that is empty after removing separators gives an empty result.
            e.Result = string.IsNullOrEmpty(this.slip.Address.Replace(SlipData.Separater, "")) ? new List<ExSlipData>() : this.GetZipCode(ZipForm.text1);
        }

        // 郵便番号から住所を取得
        private void backgroundWorker3_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same search as worker 1, but on the office buffer.
            e.Result = (this.slip.Zip1 == 0 && this.slip.Zip2 == 0) ? new List<ExSlipData>() : this.GetAddress(ZipForm.text2);
        }

        // 住所から郵便番号を取得
        private void backgroundWorker4_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same search as worker 2, but on the office buffer.
            e.Result = string.IsNullOrEmpty(this.slip.Address.Replace(SlipData.Separater, "")) ? new List<ExSlipData>() : this.GetZipCode(ZipForm.text2);
        }


        // バックグラウンド処理の進行状況
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // UserState carries the stage text reported by the load worker.
                this.button1.Text = e.UserState.ToString();
            }
            catch (Exception)
            {
            }
        }

        // バックグラウンド処理の完了
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // This handler serves all five workers; sender tells them apart.
                if (e.Error != null)
                {
                    Program.ShowMessage(this, e.Error);
                    // A failed load can be fixed by downloading again.
                    if (sender == this.backgroundWorker)
                    {
                        this.button1.Text = "ダウンロード";
                        this.button1.Enabled = true;
                    }
                }
                else if (e.Cancelled)
                {
                    Program.ShowMessage(this, "キャンセルしました。", MessageBoxIcon.Exclamation);
                }
                else if (e.Result != null)
                {
                    // Lookup workers always return a list, possibly empty, so each completion
                    // appends its rows and reruns the sorting and the match check.
                    foreach (ExSlipData obj in (e.Result as List<ExSlipData>))
                    {
                        int index = this.dataGridView1.Rows.Add(obj.GetObject());
                        foreach (DataGridViewCell cell in this.dataGridView1.Rows[index].Cells)
                        {
                            // Every cell of the row gets the same tooltip.
                            cell.ToolTipText = obj.GetToolTipText();
                        }
                    }
                    // Orders rows by the hidden ExSlipData values, so results from separate
                    // workers interleave.
                    this.dataGridView1.Sort(this.dataGridView1.Columns["DataColumn"], ListSortDirection.Ascending);
                    foreach (DataGridViewRow row in this.dataGridView1.SelectedRows)
                    {
                        // Clears the selection that adding rows creates, so OK stays disabled
                        // until the user picks a row.
                        row.Selected = false;
                    }
                    this.dataGridView1.Invalidate();
                    // Recomputed after every batch, because postal-code rows may arrive after
                    // address rows.
                    int match = this.CheckMatch();
                    this.label1.Text = ((match == 1) ? "【 一致 】" : ((match == -1) ? "【 不一致 】" : string.Empty));
                    this.label1.ForeColor = ((match == -1) ? Color.Crimson : Color.Black);
                }
                else
                {
                    // The load worker sets no Result, which is how this branch knows it finished
                    // and new lookups can start.
                    this.dataGridView1.Rows.Clear();
                    // Lookups run only on buffers that were loaded, so the office searches are
                    // skipped when its CSV is absent.
                    if (!string.IsNullOrEmpty(ZipForm.text1))
                    {
                        this.backgroundWorker1.RunWorkerAsync();
                        this.backgroundWorker2.RunWorkerAsync();
                    }
                    if (!string.IsNullOrEmpty(ZipForm.text2))
                    {
                        this.backgroundWorker3.RunWorkerAsync();
                        this.backgroundWorker4.RunWorkerAsync();
                    }
                    // Downloading is allowed again once loading has finished.
                    this.button1.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Program.ShowMessage(this, ex);
            }
        }


        // 破棄
        protected override void Dispose(bool disposing)
        {
            // Releases the designer-created components along with the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        // コンポーネントの初期化

        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ZipForm));
            this.button1 = new Button();
            this.button2 = new Button();
            this.button3 = new Button();
            this.dataGridView1 = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewTextBoxColumn();
            this.Column5 = new DataGridViewTextBoxColumn();
            this.Column6 = new DataGridViewTextBoxColumn();
            this.DataColumn = new DataGridViewTextBoxColumn();
            this.backgroundWorker1 = new BackgroundWorker();
            this.backgroundWorker2 = new BackgroundWorker();
            this.backgroundWorker3 = new BackgroundWorker();
            this.backgroundWorker4 = new BackgroundWorker();
            this.backgroundWorker = new BackgroundWorker();
            this.label1 = new Label();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            base.SuspendLayout();
            this.button1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.button1.Enabled = false;
            this.button1.Location = new Point(10, 166);
            this.button1.Name = "button1";
            this.button1.Size = new Size(142, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "ダウンロード";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.button2.Enabled = false;
            this.button2.Location = new Point(337, 166);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 0;
            this.button2.Text = "OK";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            this.button3.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.button3.DialogResult = DialogResult.Cancel;
            this.button3.Location = new Point(418, 166);
            this.button3.Name = "button3";
            this.button3.Size = new Size(75, 23);
            this.button3.TabIndex = 1;
            this.button3.Text = "キャンセル";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[]
            {
                this.Column1,
                this.Column2,
                this.Column3,
                this.Column4,
                this.Column5,
                this.Column6,
                this.DataColumn
            });
            this.dataGridView1.Location = new Point(10, 12);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new Size(484, 148);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
            this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView1_SelectionChanged);
            dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle;
            this.Column1.HeaderText = "";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 35;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.Column2.DefaultCellStyle = dataGridViewCellStyle2;
            this.Column2.HeaderText = "郵便\r\n番号";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 60;
            this.Column3.HeaderText = "都道\r\n府県";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Width = 60;
            this.Column4.HeaderText = "市区町村";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.Width = 120;
            this.Column5.HeaderText = "町域/番地";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.Width = 120;
            this.Column6.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column6.HeaderText = "(事業所用)";
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            this.DataColumn.HeaderText = "Dummy";
            this.DataColumn.Name = "DataColumn";
            this.DataColumn.ReadOnly = true;
            this.DataColumn.Visible = false;
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker2.WorkerReportsProgress = true;
            this.backgroundWorker2.WorkerSupportsCancellation = true;
            this.backgroundWorker2.DoWork += new DoWorkEventHandler(this.backgroundWorker2_DoWork);
            this.backgroundWorker2.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker3.WorkerReportsProgress = true;
            this.backgroundWorker3.WorkerSupportsCancellation = true;
            this.backgroundWorker3.DoWork += new DoWorkEventHandler(this.backgroundWorker3_DoWork);
            this.backgroundWorker3.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker4.WorkerReportsProgress = true;
            this.backgroundWorker4.WorkerSupportsCancellation = true;
            this.backgroundWorker4.DoWork += new DoWorkEventHandler(this.backgroundWorker4_DoWork);
            this.backgroundWorker4.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorker4.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.label1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(159, 172);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0, 12);
            this.label1.TabIndex = 4;
            base.AcceptButton = this.button2;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.button3;
            base.ClientSize = new Size(504, 196);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.dataGridView1);
            base.Controls.Add(this.button3);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button1);
            base.Icon = Properties.Resources.main;
            base.MaximizeBox = false;
            base.MaximumSize = new Size(700, 400);
            base.MinimizeBox = false;
            base.MinimumSize = new Size(400, 200);
            base.Name = "ZipForm";
            this.Text = "ヤフオク!取引管理アプリ  - 郵便番号住所変換";
            base.FormClosing += new FormClosingEventHandler(this.ZipForm_FormClosing);
            base.Load += new EventHandler(this.ZipForm_Load);
            base.Shown += new EventHandler(this.ZipForm_Shown);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        #endregion


        // 郵便番号データの配布元(設定ZipAddressが空なら日本郵便)
        private static string ZipHost => string.IsNullOrEmpty(Properties.Settings.Default.ZipAddress) ? "http://www.post.japanpost.jp" : Properties.Settings.Default.ZipAddress.TrimEnd('/');

        // データファイルのあるディレクトリ
        private static string zip_dir = Path.Combine(Application.StartupPath, "郵便番号データ");

        // データファイル(郵便番号データ)
        private static string zip1 = Path.Combine(ZipForm.zip_dir, "ken_all.zip");

        // データファイル(事業所の個別郵便番号データ)
        private static string zip2 = Path.Combine(ZipForm.zip_dir, "jigyosyo.zip");

        // データファイル(郵便番号データ)
        private static string file1 = Path.Combine(ZipForm.zip_dir, "ken_all\\ken_all.csv");

        // データファイル(事業所の個別郵便番号データ)
        private static string file2 = Path.Combine(ZipForm.zip_dir, "jigyosyo\\jigyosyo.csv");

        // データバッファ
        private static string text1 = string.Empty;

        // データバッファ
        private static string text2 = string.Empty;
    }
}

/*
 * Validates a WinForms re-listing form for an auction item, re-lists the item through the auction
 * site, and handles the form's input events. ReSubmit(ItemData) drives the re-listing. It fetches
 * the item's re-listing page, loads it into the controls, applies any title/description template
 * from RegexList.csv, and posts this.dict to the preview endpoint. It then copies the preview
 * page's hidden inputs and posts them to the submit endpoint. All requests go through the shared
 * exWebClient. Text limits are counted in Shift_JIS bytes, so a limit of N full-width characters
 * allows 2N bytes. The event handlers keep the three price boxes consistent, switch control
 * enablement, and rebuild the end-time list.
 */
namespace ヤフオク_取引管理アプリ {
    using System;
    using System.Drawing;
    using System.Text;
    using Utilities;
    using System.Web;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.VisualBasic.FileIO;

    public partial class ReSubmitForm : Form {
        /// <summary>
        /// Runs the checks in a fixed order and stops at the first one that fails. On failure it
        /// switches to the tab holding the field, focuses it, shows a warning and returns false.
        /// Some checks also change the form before returning: they tick fixed-price mode, clear the
        /// minimum-price box, or select the offending shipping entry. The user sees that state when
        /// they submit again.
        /// </summary>
        private bool CheckValues() {
            int limitlen = 0;

            //「タイトル」が無い場合
            if (string.IsNullOrEmpty(this.textBox1.Text)) {
                this.tabControl1.SelectedIndex = 0;
                this.textBox1.Select();
                string msg = "『タイトル』が入力されていません。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }
            //「タイトル」が「65文字超過」場合
            limitlen = 65;
            if (this.GetTextLength(this.textBox1.Text) > (limitlen * 2)) {
                this.tabControl1.SelectedIndex = 0;
                this.textBox1.Select();
                string msg = string.Format("『タイトル』の文字数が上限(全角{0:#,0}文字)を超えています。", limitlen).PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            //「説明」が無い場合
            if (string.IsNullOrEmpty(this.textBox2.Text)) {
                this.tabControl1.SelectedIndex = 2;
                this.textBox2.Select();
                string msg = "『商品説明』が入力されていません。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }
            //「説明」が「25500文字超過」場合
            limitlen = 25500;
            if (this.GetTextLength(this.textBox2.Text) > (limitlen * 2)) {
                this.tabControl1.SelectedIndex = 2;
                this.textBox2.Select();
                string msg = string.Format("『商品説明』の文字数が上限(全角{0:#,0}文字)を超えています。", limitlen).PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            //「商品の状態（コメント）」が「15文字超過」場合
            limitlen = 15;
            if (this.GetTextLength(this.textBox3.Text) > (limitlen * 2)) {
                this.tabControl1.SelectedIndex = 0;
                this.textBox3.Select();
                string msg = string.Format("『商品の状態』の文字数が上限(全角{0:#,0}文字)を超えています。", limitlen).PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            //「商品発送元の地域」が「未選択」の場合
            if (!(this.exComboBox6.SelectedIndex > 0)) {
                this.tabControl1.SelectedIndex = 1;
                this.exComboBox6.Select();
                string msg = string.Format("『商品発送元の地域』が選択されていません。").PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            //「商品発送元の地域(市区町村)」が「15文字超過」場合
            limitlen = 15;
            if (this.GetTextLength(this.textBox4.Text) > (limitlen * 2)) {
                string msg = string.Format("『商品発送元の地域(市区町村)』の文字数が上限(全角{0:#,0}文字)を超えています。", limitlen).PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                this.tabControl1.SelectedIndex = 1;
                this.textBox4.Select();
                return false;
            }

            //「返品の可否」が「30文字超過」場合
            limitlen = 30;
            if (this.GetTextLength(this.textBox6.Text) > (limitlen * 2)) {
                this.tabControl1.SelectedIndex = 1;
                this.textBox6.Select();
                string msg = string.Format("『返品の可否』の文字数が上限(全角{0:#,0}文字)を超えています。", limitlen).PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            //「開始価格」と「即決価格」が同じ場合
            if (this.radioButton1.Checked && this.numericUpDown1.Value == this.numericUpDown2.Value && !string.IsNullOrEmpty(this.numericUpDown2.Text)) {
                this.tabControl1.SelectedIndex = 0;
                this.radioButton2.Select();
                string msg = "『開始価格』と『即決価格』に同じ価格を入力した場合、\n自動的に「定額で出品」となります。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                this.radioButton2.Checked = true;
                return false;
            }
            //「最低落札価格」が「開始価格」または「即決価格」と同じ場合
            if (this.radioButton1.Checked && !string.IsNullOrEmpty(this.numericUpDown4.Text) && (this.numericUpDown4.Value == this.numericUpDown1.Value || !string.IsNullOrEmpty(this.numericUpDown2.Text) && this.numericUpDown4.Value == this.numericUpDown2.Value)) {
                this.tabControl1.SelectedIndex = 0;
                this.numericUpDown4.Select();
                if (this.numericUpDown4.Value == this.numericUpDown1.Value) {
                    string msg = "『開始価格』と『最低落札価格』に同じ価格を入力した場合、\n「最低落札価格オプション」は無効になります。".PadRight(Program.MsgPad);
                    this.ShowError(msg, MessageBoxIcon.Warning);
                }
                if (!string.IsNullOrEmpty(this.numericUpDown2.Text) && this.numericUpDown4.Value == this.numericUpDown2.Value) {
                    string msg = "『即決価格』と『最低落札価格』に同じ価格を入力した場合、\n「最低落札価格オプション」は無効になります。".PadRight(Program.MsgPad);
                    this.ShowError(msg, MessageBoxIcon.Warning);
                }
                this.numericUpDown4.Text = string.Empty;
                return false;
            }

            //「開始価格」が「空白」の場合
            if (this.radioButton1.Checked && string.IsNullOrEmpty(this.numericUpDown1.Text)) {
                this.tabControl1.SelectedIndex = 0;
                this.numericUpDown1.Select();
                string msg = "『開始価格』に、価格を入力して下さい。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }
            //「即決価格」が「空白」の場合
            if (!this.radioButton1.Checked && string.IsNullOrEmpty(this.numericUpDown2.Text)) {
                this.tabControl1.SelectedIndex = 0;
                this.numericUpDown2.Select();
                string msg = "『即決価格』に、価格を入力して下さい。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            // This check fires when this shipping method is in the list and radioButton18 is
            // checked. Then a size total (exComboBox9) and a weight (exComboBox10) must both be
            // chosen past their placeholder entry at index 0.
            if (this.exComboBox11.Items.Contains("ヤフネコ!パック (宅急便)") && this.radioButton18.Checked) {
                if (this.exComboBox9.SelectedIndex <= 0 || this.exComboBox10.SelectedIndex <= 0) {
                    this.exComboBox11.SelectedIndex = this.exComboBox11.Items.IndexOf("ヤフネコ!パック (宅急便)");
                    this.tabControl1.SelectedIndex = 1;
                    if (this.exComboBox9.SelectedIndex <= 0) {
                        this.exComboBox9.Select();
                    } else {
                        this.exComboBox10.Select();
                    }
                    // This builds the field names for the message. For example, size index 0 and
                    // weight index 3 give only the size-total name. Size index 2 and weight index
                    // 0 give only the weight name. Both at index 0 give both names.
                    string msg = this.exComboBox9.SelectedIndex <= 0 ? exComboBox10.SelectedIndex <= 0 ? "『縦、横、高さの合計』および『重量』" : "『縦、横、高さの合計』" : "『重量』";
                    msg = string.Format("発送方法に「ヤフネコ!パック (宅急便)」を選択の場合、{0}を指定して下さい。", msg).PadRight(Program.MsgPad);
                    this.ShowError(msg, MessageBoxIcon.Warning);
                    return false;
                }
            }

            if (this.exComboBox11.Items.Contains("ゆうパック (お手軽版)") && this.radioButton18.Checked) {
                if (this.exComboBox9.SelectedIndex <= 0 || this.exComboBox10.SelectedIndex <= 0) {
                    this.exComboBox11.SelectedIndex = this.exComboBox11.Items.IndexOf("ゆうパック (お手軽版)");
                    this.tabControl1.SelectedIndex = 1;
                    if (this.exComboBox9.SelectedIndex <= 0) {
                        this.exComboBox9.Select();
                    } else {
                        this.exComboBox10.Select();
                    }
                    string msg = this.exComboBox9.SelectedIndex <= 0 ? exComboBox10.SelectedIndex <= 0 ? "『縦、横、高さの合計』および『重量』" : "『縦、横、高さの合計』" : "『重量』";
                    msg = string.Format("発送方法に「ゆうパック (お手軽版)」を選択の場合、{0}を指定して下さい。", msg).PadRight(Program.MsgPad);
                    this.ShowError(msg, MessageBoxIcon.Warning);
                    return false;
                }
            }

            // In beta mode (isBeta), index 7 in either the size or the weight combo is rejected
            // for this method. The message names the entries involved.
            if (this.exComboBox11.Items.Contains("ヤフネコ!パック (宅急便)") && this.isBeta) {
                if (this.exComboBox9.SelectedIndex == 7 || this.exComboBox10.SelectedIndex == 7) {
                    this.exComboBox11.SelectedIndex = this.exComboBox11.Items.IndexOf("ヤフネコ!パック (宅急便)");
                    this.tabControl1.SelectedIndex = 1;
                    if (this.exComboBox9.SelectedIndex == 7) {
                        this.exComboBox9.Select();
                    } else {
                        this.exComboBox10.Select();
                    }
                    string msg = this.exComboBox9.SelectedIndex == 7 ? exComboBox10.SelectedIndex == 7 ? "『～170cm』及び『～30kg』" : "『～170cm』" : "『～30kg』";
                    msg = string.Format("発送方法に「ヤフネコ!パック (宅急便)」を選択の場合、{0}は選択できません。", msg).PadRight(Program.MsgPad);
                    this.ShowError(msg, MessageBoxIcon.Warning);
                    return false;
                }
            }

            //着払いに対応していない配送方法は登録できない
            if (this.radioButton20.Checked) {
                // This runs when radioButton20 is checked. The source comment calls that option
                // cash on delivery. Each listed shipping item is looked up by name in
                // exComboBox12, and its position must be one of the listed indices. A name missing
                // from exComboBox12 gives -1, so that item is rejected too. The first failing item
                // is selected.
                foreach (ShipItem item in this.exComboBox11.Items) {
                    int index = this.exComboBox12.Items.IndexOf(item.Name);
                    if (Array.IndexOf(new int[] { 10, 11, 12, 13, 16 }, index) == -1) {
                        this.exComboBox11.SelectedItem = item;
                        this.tabControl1.SelectedIndex = 1;
                        this.exComboBox11.Select();
                        string msg = string.Format("発送方法に「着払い」を選択の場合、『{0}』は登録出来ません。", item.Name).PadRight(Program.MsgPad);
                        this.ShowError(msg, MessageBoxIcon.Warning);
                        return false;
                    }
                }
            }

            // At least one shipping method is required unless checkBox16 is ticked.
            if (!(this.exComboBox11.Items.Count > 0) && !this.checkBox16.Checked) {
                this.tabControl1.SelectedIndex = 1;
                this.exComboBox11.Select();
                string msg = "『配送方法』が設定されていません。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            // At least one of the five payment checkboxes must be ticked.
            if (!(this.checkBox11.Checked || this.checkBox12.Checked || this.checkBox13.Checked || this.checkBox14.Checked || this.checkBox15.Checked)) {
                this.tabControl1.SelectedIndex = 1;
                this.exComboBox11.Select();
                string msg = "『支払方法』が設定されていません。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            //「はこBOON mini」の発送元店舗が未選択の場合
            if (this.exComboBox11.Items.Contains("はこBOON mini") && this.exComboBox13.SelectedIndex <= 0) {
                this.exComboBox11.SelectedIndex = this.exComboBox11.Items.IndexOf("はこBOON mini");
                this.tabControl1.SelectedIndex = 1;
                this.exComboBox11.Select();
                string msg = "「はこBOON mini」の『発送元店舗』が設定されていません。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }

            // Whenever this method is present in the list, validation fails. Its message says the
            // method is suspended.
            if (this.exComboBox11.Items.Contains("はこBOON")) {
                this.exComboBox11.SelectedIndex = this.exComboBox11.Items.IndexOf("はこBOON");
                this.tabControl1.SelectedIndex = 1;
                this.exComboBox11.Select();
                string msg = "「はこBOON」休止中の為、登録できません。".PadRight(Program.MsgPad);
                this.ShowError(msg, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies this.dict into a form collection and posts it url-encoded to the preview
        /// endpoint. It returns the response body decoded as UTF-8. ReSubmit(string) then scrapes
        /// that HTML.
        /// </summary>
        private string Preview() {
            NameValueCollection param = new NameValueCollection();
            foreach (KeyValuePair<string, string> kv in this.dict) {
                param.Add(kv.Key, kv.Value);
            }
            string uri = "https://auctions.yahoo.co.jp/sell/jp/show/preview";

            exWebClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            byte[] responseData = exWebClient.UploadValues(uri, param);
            return (Encoding.UTF8.GetString(responseData));
        }

        private bool ReSubmit(string html) {
            // The outer pattern takes the first form named "auction". It uses (?:.|\n) because .
            // does not match newlines. The inner pattern captures only hidden inputs whose type,
            // name and value attributes appear in that order. If the form is missing, the outer
            // group is empty, no inputs match, and an empty collection is posted.
            MatchCollection mc = Regex.Matches(Regex.Match(html, "<form method=\"post\" name=\"auction\">(?<form>(?:.|\n)+?)</form>").Groups["form"].Value, "<input.*?type=\"hidden\".*?name=\"(?<name>.*?)\".*?value=\"(?<value>(?:.|\n)*?)\".*?>");
            NameValueCollection param = new NameValueCollection();
            foreach (Match m in mc) {
                string name = m.Groups["name"].Value;
                string value = m.Groups["value"].Value;
                // Only the description value is HTML-decoded before posting. This turns entities
                // inside the value attribute back into the text, and UploadValues then url-encodes
                // it. All other values are posted exactly as they appear in the page.
                if (name.Equals("Description")) {
                    value = HttpUtility.HtmlDecode(value);
                }
                param.Add(name, value);
            }

            string uri = "https://auctions.yahoo.co.jp/sell/jp/config/submit";
            exWebClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            byte[] responseData = exWebClient.UploadValues(uri, param);
            // The result is true only when the response contains the completion marker. Any other
            // page, such as an error page, gives false.
            return Regex.Match(Encoding.UTF8.GetString(responseData), "<strong>出品：完了</strong>").Success;
        }

        /// <summary>
        /// Runs ReSubmit(ItemData) on the thread that owns the given form and blocks until it
        /// returns. The boxed bool result is unboxed by the cast.
        /// </summary>
        public bool ReSubmit(Form form, ItemData data) {
            return (bool)form.Invoke(new itemDelegate(this.ReSubmit), data);
        }

        /// <summary>
        /// After GetReSubmitHtml succeeds, data.Tag holds the page HTML. On failure the method
        /// throws with Tag's text as the message. The steps must run in order. GetDictionary parses
        /// the page, SetValues fills the controls, and LoadValue applies the template to the title
        /// and description. GetValues runs next, and Preview then posts whatever this.dict holds.
        /// The preview HTML is passed on to the final submit.
        /// </summary>
        public bool ReSubmit(ItemData data) {
            itemData = data;
            if (!itemData.GetReSubmitHtml(exWebClient)) {
                throw new Exception(itemData.Tag.ToString());
            }
            string html = data.Tag.ToString();
            this.GetDictionary(html);
            this.SetValues();
            this.LoadValue();
            this.GetValues();
            html = this.Preview();
            return this.ReSubmit(html);
        }

        /// <summary>
        /// DocumentCompleted is raised for each frame. Comparing the URL against the browser's own
        /// Url sets the Tag flag only for the top-level document.
        /// </summary>
        private void dummyBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            try {
                if (e.Url == dummyBrowser.Url) {
                    dummyBrowser.Tag = true;
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Returns true when at least one character takes more than one Shift-JIS byte. For
        /// example, "abc" is 3 characters and 3 bytes, so false. "aあ" is 2 characters and 3 bytes,
        /// so true.
        /// </summary>
        private bool Is2byte(string str) {
            return (str.Length != Encoding.GetEncoding("Shift-JIS").GetBytes(str).Length);
        }

        /// <summary>
        /// In the mode selected by radioButton4, the plain text is converted to HTML. One trailing
        /// CRLF is dropped and the text is split on CRLF. Each non-empty line is wrapped in a div,
        /// and each empty line becomes a br. For example, "A\r\n\r\nB\r\n" gives
        /// "&lt;div&gt;A&lt;/div&gt;&lt;br /&gt;&lt;div&gt;B&lt;/div&gt;". Otherwise the text is
        /// returned unchanged.
        /// </summary>
        private string GetDescription(string text) {
            if (this.radioButton4.Checked) {
                string[] lines = Regex.Replace(text, "\r\n$", "").Split(new string[] { "\r\n" }, StringSplitOptions.None);
                for (int i = 0; i < lines.Length; i++) {
                    if (!string.IsNullOrEmpty(lines[i])) {
                        lines[i] = string.Format("<div>{0}</div>", lines[i]);
                    } else {
                        lines[i] = "<br />";
                    }
                }
                text = string.Join(string.Empty, lines);
            }
            return text;
        }

        private string GetEscape(string text) {
            //商品説明のHTMLモードでの記号対策
            if (this.radioButton5.Checked) {
                // The % sign must be replaced first. If it came later, the %xx sequences added by
                // the other replacements would be escaped again. For example, a&"b becomes
                // a%26%22b.
                text = text.Replace("%", "%25");
                text = text.Replace("\"", "%22");
                text = text.Replace("\'", "%27");
                text = text.Replace("&", "%26");
            }
            return text;
        }

        /// <summary>
        /// Reads Template\RegexList.csv as Shift_JIS. Each row holds a title pattern, a replacement
        /// and a description file. The method returns false without changes when the CSV is
        /// missing. Rows with fewer than three fields are skipped. An invalid pattern makes Regex
        /// throw out of this method.
        /// </summary>
        private bool LoadValue() {
            bool flag = true;
            Encoding sjis = Encoding.GetEncoding("Shift_JIS");
            string folder = Path.Combine(Application.StartupPath, "Template");
            string file = Path.Combine(folder, @"RegexList.csv");
            bool ret = false;
            if (!File.Exists(file)) {
                return ret;
            }
            using (TextFieldParser parser = new TextFieldParser(file, sjis)) {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                while (parser.EndOfData == false) {
                    string[] fieldlist = parser.ReadFields();
                    if (fieldlist.Length < 3) {
                        continue;
                    }
                    // Each row whose pattern matches the current title is applied. The loop stops
                    // after the first row that changed something. If the description file is
                    // missing, the continue skips that break, so later rows are still tested
                    // against the possibly rewritten title.
                    if (Regex.Match(this.textBox1.Text, fieldlist[0]).Success) {
                        if (!string.IsNullOrEmpty(fieldlist[1])) {
                            this.textBox1.Text = Regex.Replace(this.textBox1.Text, fieldlist[0], fieldlist[1]);
                            ret |= flag;
                        }
                        if (!string.IsNullOrEmpty(fieldlist[2])) {
                            string descFile = fieldlist[2];
                            // Relative description paths are resolved inside the Template folder.
                            // Rooted paths are used as given.
                            if (!(Path.IsPathRooted(descFile))) {
                                descFile = Path.Combine(folder, descFile);
                            }
                            if (!File.Exists(descFile)) {
                                continue;
                            }
                            this.textBox2.Text = File.ReadAllText(descFile, sjis);
                            ret |= flag;
                        }
                        if (ret) { break; }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Tab changes are refused until loadFlag is set. Once it is set, the user cannot leave the
        /// title tab (0) with a blank title, or the description tab (2) with a blank description.
        /// Text that is only whitespace counts as blank. tabIndex tracks the current tab and is
        /// updated only when a switch is allowed.
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e) {
            try {
                if (!this.loadFlag) {
                    e.Cancel = true;
                    return;
                }
                if (this.loadFlag) {
                    if (((this.tabIndex == 0) && string.IsNullOrEmpty(this.textBox1.Text.Trim())) || ((this.tabIndex == 2) && string.IsNullOrEmpty(this.textBox2.Text.Trim()))) {
                        string msg = string.Format("{0}を空白にする事はできません。", (tabIndex == 0) ? "タイトル" : "商品説明");
                        this.ShowError(msg, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;
                    }
                }
                this.tabIndex = e.TabPageIndex;
            } catch (Exception) {
            }
        }

        private void comboBox_KeyDown(object sender, KeyEventArgs e) {
            try {
                ComboBox comboBox = ((ComboBox)sender);
                // Ctrl+A selects all the text. The & operator evaluates both bool operands without
                // short-circuiting, which gives the same result here.
                if ((comboBox != null) && (e.Control & (e.KeyCode == Keys.A))) {
                    comboBox.SelectAll();
                };
            } catch (Exception) {
            }
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e) {
            try {
                TextBox textBox = ((TextBox)sender);
                if ((textBox != null) && (e.Control & (e.KeyCode == Keys.A))) {
                    textBox.SelectAll();
                };
            } catch (Exception) {
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e) {
            try {
                //Returnキー, Escキー, Ctrl-Aキー
                if (e.KeyChar.Equals('\r') || e.KeyChar.Equals('\x1b') || e.KeyChar.Equals('\x01')) {
                    e.Handled = true;
                }
            } catch (Exception) {
            }
        }

        private void textBox2_KeyPress(object sender, KeyPressEventArgs e) {
            try {
                //Ctrl-Aキー
                if (e.KeyChar.Equals('\x01')) {
                    e.Handled = true;
                }
            } catch (Exception) {
            }
        }

        private void numericUpDown_KeyDown(object sender, KeyEventArgs e) {
            try {
                //Returnキー, Escキー, Spaceキー
                if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Escape) || (e.KeyCode == Keys.Space)) {
                    e.SuppressKeyPress = true;
                }
            } catch (Exception) {
            }
        }

        private void textBox_TextChanged(object sender, EventArgs e) {
            try {
                Control control = (Control)sender;
                // The limit is chosen by sender: 65 for the title, 30 for textBox6, 25500 for the
                // description, and 15 for any other box wired to this handler.
                int limitlen = (this.textBox1.Equals(sender)) ? 65 :
                               (this.textBox6.Equals(sender)) ? 30 :
                               (this.textBox2.Equals(sender)) ? 25500 : 15;
                int length = this.GetTextLength(control.Text);
                // control.Tag holds a "warned" flag, so each over-limit episode shows only one
                // warning. A null or empty Tag counts as not warned. radioButtonB_CheckedChanged
                // sets the description's Tag to true before replacing its text, which keeps the
                // swap from warning.
                bool warned = (control.Tag != null && (!string.IsNullOrEmpty(control.Tag.ToString()))) && Convert.ToBoolean(control.Tag);
                bool blank = false;
                if (!warned) {
                    // A blank title or description sets the flag without a message and skips the
                    // length check, so the flag stays set until the next edit.
                    if ((this.textBox1.Equals(sender) && (length == 0)) || (this.textBox2.Equals(sender) && (length == 0))) {
                        warned = true;
                        control.Tag = true;
                        blank = true;
                    }
                }
                if (!blank) {
                    if (length > (limitlen * 2)) {
                        if (!warned) {
                            warned = true;
                            control.Tag = true;
                            string msg = string.Format("文字数が上限(全角{0:#,0}文字)を超えています。", limitlen).PadRight(Program.MsgPad);
                            this.ShowError(msg, MessageBoxIcon.Warning);
                        }
                    } else {
                        // Once the text is back within the limit, the flag is cleared so the next
                        // overflow warns again.
                        warned = false;
                        control.Tag = false;
                    }
                }
                // For example, 131 bytes shows "全角65.5文字 (131バイト)".
                string tip = string.Format("全角{0:#,0.0}文字 ({1:#,0}バイト)", (float)length / 2, length);
                this.toolTip1.SetToolTip(control, tip);
                this.toolTip1.Show(tip, control, 1500);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Counts Shift_JIS bytes, so half-width characters count 1 and full-width characters count
        /// 2. Every limit check in this form compares against twice its full-width limit.
        /// </summary>
        private int GetTextLength(string text) {
            return Encoding.GetEncoding("Shift_JIS").GetByteCount(text);
        }

        private void labelNum_DoubleClick(object sender, EventArgs e) {
            try {
                // Each price label's Tag holds its NumericUpDown, and double-clicking the label
                // blanks that box. Boxes 6 to 9 are blanked with the sentinel Value -1, and the
                // others by clearing their Text. numericUpDown_Paint then keeps them showing
                // blank.
                NumericUpDown numericUpDown = (NumericUpDown)((Label)sender).Tag;
                if (numericUpDown.Enabled) {
                    if (this.numericUpDown6.Equals(numericUpDown) || this.numericUpDown7.Equals(numericUpDown) || this.numericUpDown8.Equals(numericUpDown) || this.numericUpDown9.Equals(numericUpDown)) {
                        numericUpDown.Value = -1;
                        numericUpDown.Increment = 1;
                        numericUpDown.Invalidate();
                    } else {
                        numericUpDown.Text = string.Empty;
                    }
                }
            } catch (Exception) {
            }
        }

        private void toolTip1_Popup(object sender, PopupEventArgs e) {
        }

        private void toolTip2_Popup(object sender, PopupEventArgs e) {
            try {
                ExComboBox combo = e.AssociatedControl as ExComboBox;
                // Any associated control other than exComboBox11 gets the payment title. Showing
                // the shipping combo's tip also sets toolTipFlag.
                this.toolTip2.ToolTipTitle = (this.exComboBox11.Equals(combo)) ? "【発送方法】" : "【決済方法】";
                if (this.exComboBox11.Equals(combo)) {
                    this.toolTipFlag = true;
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Keeps the blank look of the sentinel values. Boxes 6 to 9 show nothing for a negative
        /// value, and the other boxes show nothing for 0.
        /// </summary>
        private void numericUpDown_Paint(object sender, PaintEventArgs e) {
            try {
                NumericUpDown numericUpDown = (NumericUpDown)sender;
                if (this.numericUpDown6.Equals(sender) || this.numericUpDown7.Equals(numericUpDown) || this.numericUpDown8.Equals(numericUpDown) || this.numericUpDown9.Equals(numericUpDown)) {
                    if (numericUpDown.Value < 0) {
                        numericUpDown.Text = string.Empty;
                    }
                } else {
                    if (numericUpDown.Value == 0) {
                        numericUpDown.Text = string.Empty;
                    }
                }
            } catch (Exception) {
            }
        }

        private void exComboBox_DrawItem(object sender, DrawItemEventArgs e) {
            try {
                Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);

                ExComboBox combo = (ExComboBox)sender;

                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Near;

                // The selected item is painted in the combo's BackColor and every other item in
                // the window color. When e.Index is -1, the background is filled, then the item
                // lookup throws and the catch leaves the text undrawn.
                Color color = (e.Index != combo.SelectedIndex) ? SystemColors.Window : combo.BackColor;
                using (SolidBrush brush = new SolidBrush(color)) e.Graphics.FillRectangle(brush, r);

                string txt = combo.Items[e.Index].ToString();
                e.Graphics.DrawString(txt, this.Font, Brushes.Black, r, sf);
                sf.Dispose();
            } catch (Exception) {
            }
        }

        //****************************************************************
        //●「開始価格」「最低落札価格」「即決価格」関連の処理
        //****************************************************************
        private void numericUpDownA_ValueChanged(object sender, EventArgs e) {
            try {
                NumericUpDown numericUpDown = (NumericUpDown)sender;

                // For numericUpDown5, a value of 1 jumps to 20 and a value of 19 drops to 0. When
                // stepping by one, this skips 1 to 19 in both directions.
                if (this.numericUpDown5.Equals(sender)) {
                    int i = (int)numericUpDown.Value;
                    if (i == 1) {
                        numericUpDown.Value = 20;
                    }
                    if (i == 19) {
                        numericUpDown.Value = 0;
                    }
                }

                else {
                    //開始価格/最低落札価格/即決価格
                    if (this.radioButton1.Checked) {//オークション出品
                        // A buy-now price below the start price is handled according to which box
                        // the user edited. If the user edited buy-now, it is raised to the start
                        // price. If the user edited the start price, buy-now is blanked. For
                        // example, start 1000 with buy-now edited to 800 gives buy-now 1000.
                        if (this.numericUpDown2.Value < this.numericUpDown1.Value) {
                            if (this.numericUpDown2.Equals(sender)) {
                                this.numericUpDown2.Value = this.numericUpDown1.Value;
                            } else {
                                this.numericUpDown2.Text = string.Empty;
                            }
                        }
                        //最低落札価格は、「開始価格」を下回らない様にする
                        if (this.numericUpDown4.Value < this.numericUpDown1.Value) {
                            if (this.numericUpDown4.Equals(sender)) {
                                this.numericUpDown4.Value = this.numericUpDown1.Value;
                            } else {
                                this.numericUpDown4.Text = string.Empty;
                            }
                        }
                        //最低落札価格は、「即決価格」を上回らない様にする
                        if (this.numericUpDown4.Value > this.numericUpDown2.Value) {
                            //即決価格が未設定の場合、「即決価格」は「最低落札価格」に同値にする
                            if (this.numericUpDown2.Text.Length.Equals(0)) {
                                this.numericUpDown2.Value = this.numericUpDown4.Value;
                                this.numericUpDown2.Text = string.Empty;
                                //入力された「最低落札価格」を優先させる場合、「最低落札価格」は「即決価格」に同値にする
                            } else if (this.numericUpDown4.Equals(sender)) {
                                this.numericUpDown4.Value = this.numericUpDown2.Value;
                                //入力された「即決価格」を優先させる場合、「最低落札価格」は未設定にする
                            } else {
                                this.numericUpDown4.Text = string.Empty;
                            }
                        }
                    }

                    // The base price has changed: the start price in auction mode, or buy-now in
                    // fixed-price mode. exComboBox4's handler is re-run so it can recompute from
                    // the new price.
                    if (this.numericUpDown1.Equals(sender) && this.radioButton1.Checked || this.numericUpDown2.Equals(sender) && !this.radioButton1.Checked) {
                        this.exComboBox4_SelectedIndexChanged(sender, e);
                    }
                }

                if ((int)numericUpDown.Value <= 0) {
                    numericUpDown.Invalidate();      //数値[0]はNumericUpDown.OnPaint()で編集エリアに空白を表示させる為、Invalidate()する
                }
            } catch (Exception) {
            }
        }

        //****************************************************************
        //「最小数値」を「空白」に設定可能なNumericUpDownCustom
        //****************************************************************
        private void numericUpDownB_ValueChanged(object sender, EventArgs e) {
            try {
                NumericUpDown numericUpDown = (NumericUpDown)sender;
                if ((int)numericUpDown.Value <= 0) {
                    numericUpDown.Invalidate();      //数値[0]はNumericUpDown.OnPaint()で編集エリアに空白を表示させる為、Invalidate()する
                }
                // SetBackColor runs only for edits in the focused box. Values set by code while
                // another control has focus do not trigger it.
                if (numericUpDown.Focused) {
                    this.SetBackColor();
                }
            } catch (Exception) {
            }
        }

        private void textBox5_TextChanged(object sender, EventArgs e) {
            try {
                if (this.textBox5.Focused) {
                    this.SetBackColor();      //プロパティ変更で反応する背景色を変更させる処理
                }
            } catch (Exception) {
            }
        }

        private void radioButtonA_CheckedChanged(object sender, EventArgs e) {
            try {
                // The start price, the minimum price and their labels are enabled only in auction
                // mode.
                this.numericUpDown1.Enabled = this.labelNum1.Enabled = this.labelYen1.Enabled = this.numericUpDown4.Enabled = this.labelNum4.Enabled = this.labelYen4.Enabled = this.radioButton1.Checked;
                if (this.radioButton1.Checked) {
                    // When entering auction mode, the start price shows blank if it is 0. It keeps
                    // its own value if that is below buy-now or buy-now is unset. Otherwise it
                    // shows buy-now. For example, start 1500 with buy-now 1000 shows 1000. The
                    // minimum price is always cleared.
                    this.numericUpDown1.Text = (this.numericUpDown1.Value == 0) ? string.Empty : ((this.numericUpDown1.Value < this.numericUpDown2.Value) || (this.numericUpDown2.Value <= 0)) ? this.numericUpDown1.Value.ToString() : this.numericUpDown2.Value.ToString();
                    this.numericUpDown2.Text = (this.numericUpDown2.Value == 0) ? string.Empty : this.numericUpDown2.Value.ToString();
                    this.numericUpDown4.Text = string.Empty;
                } else {
                    this.numericUpDown1.Text = string.Empty;
                    // When leaving auction mode, the start price is blanked. An unset buy-now
                    // takes the start price. For example, start 800 with buy-now 0 gives buy-now
                    // 800.
                    this.numericUpDown2.Text = (this.numericUpDown2.Value == 0) ? this.numericUpDown1.Value.ToString() : this.numericUpDown2.Value.ToString();
                    this.numericUpDown4.Text = string.Empty;
                }
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        //****************************************************************
        //●商品説明エリア関連
        //****************************************************************
        private void radioButtonB_CheckedChanged(object sender, EventArgs e) {
            try {
                //ラジオボタンがチェック状態に移行する時にエディタ表示モードを切り替える
                this.textBox2.Tag = true;      //SelectionChanged()による上書きを抑える
                // The description box swaps between two buffers. Switching to radioButton4 saves
                // the current text as _html and shows _text, and switching back does the reverse.
                // button2 is usable only outside radioButton4 mode.
                if (this.radioButton4.Checked) {
                    this._html = this.textBox2.Text;
                    this.textBox2.Text = this._text;
                } else {
                    this._text = this.textBox2.Text;
                    this.textBox2.Text = this._html;
                }
                this.button2.Enabled = !this.radioButton4.Checked;
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        private void radioButtonC_CheckedChanged(object sender, EventArgs e) {
            try {
                this.checkBox3.Enabled = this.label18.Enabled = this.radioButton6.Checked;
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        private void radioButtonD_CheckedChanged(object sender, EventArgs e) {
            try {
                // The three radioButton18–20 options are enabled only under radioButton9. The E
                // handler then recomputes the dependent state, but only when the sender has focus.
                this.radioButton18.Enabled = this.radioButton19.Enabled = this.radioButton20.Enabled = this.radioButton9.Checked;
                this.radioButtonE_CheckedChanged(sender, e);
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        private void radioButtonE_CheckedChanged(object sender, EventArgs e) {
            try {
                RadioButton radioButton = (RadioButton)sender;
                // Only a user click, which gives focus, triggers the recomputation. focusFlag is
                // set to true only while SetEnabled, SetBackColor and SetLabelColor run.
                if (radioButton.Focused) {
                    focusFlag = true;
                    SetEnabled();
                    SetBackColor();
                    SetLabelColor();
                    focusFlag = false;
                }
            } catch (Exception ex) {
                ShowError(ex);
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e) {
            try {
                // exComboBox4 and labelPriceDown are enabled only when checkBox1 is ticked and
                // exComboBox3 has a selection past its first entry.
                this.exComboBox4.Enabled = this.labelPriceDown.Enabled = ((this.exComboBox3.SelectedIndex > 0) && this.checkBox1.Checked);
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        private void checkBox12_CheckedChanged(object sender, EventArgs e) {
            try {
                this.exComboBox7.Enabled = this.checkBox12.Checked;
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        private void checkBox15_CheckedChanged(object sender, EventArgs e) {
            try {
                this.exComboBox8.Enabled = this.checkBox15.Checked;
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        private void checkBox18_CheckedChanged(object sender, EventArgs e) {
            try {
                // Boxes 7 to 9 and their labels are enabled only when both checkBox18 and
                // radioButton18 are checked.
                this.numericUpDown7.Enabled = this.labelNum7.Enabled = this.labelYen7.Enabled = this.numericUpDown8.Enabled = this.labelNum8.Enabled = this.labelYen8.Enabled = this.numericUpDown9.Enabled = this.labelNum9.Enabled = this.labelYen9.Enabled = this.checkBox18.Checked && this.radioButton18.Checked;
                if (this.checkBox18.Focused) {
                    SetBackColor();
                }
            } catch (Exception ex) {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the hour list for the chosen end day. Afterwards it reselects the previously
        /// selected hour, falling back to the first entry.
        /// </summary>
        private void exComboBox1_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                if (this.exComboBox1.SelectedIndex == -1) {
                    return;
                }
                EndDayItem endDay = (EndDayItem)this.exComboBox1.SelectedItem;
                int prevValue = (this.exComboBox2.SelectedIndex == -1) ? 0 : ((EndTimeItem)this.exComboBox2.SelectedItem).Value;
                DateTime endtime = endDay.Date;
                //当日以外は0時を含むその他時刻全てを表示
                if (this.exComboBox1.SelectedIndex != 0) {
                    endtime = endtime.AddHours(-endtime.Hour);
                }
                this.exComboBox2.Items.Clear();
                // Hours are added until the day rolls over or endDate is reached, so the last
                // day's list is cut short at endDate.
                while ((endtime.Day == endDay.Date.Day) && (endtime < this.endDate)) {
                    this.exComboBox2.Items.Add(new EndTimeItem(endtime));
                    endtime = endtime.AddHours(1);
                }
                int index = this.exComboBox2.Items.IndexOf(prevValue);
                // When the previous hour is not found, the lookup gives -1 and the first entry is
                // selected.
                this.exComboBox2.SelectedIndex = (index == -1) ? 0 : index;
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }

        private void exComboBox2_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                if (this.exComboBox2.SelectedIndex == -1) {
                    return;
                }
                EndTimeItem endtime = (EndTimeItem)this.exComboBox2.SelectedItem;
                // Shows the listing duration in days, measured from startDate. It then re-runs
                // exComboBox3's handler so dependent settings follow the new end time.
                int days = endtime.GetDuration(this.startDate);
                this.labelDuration.Text = string.Format("({0}日間)", days);
                this.exComboBox3_SelectedIndexChanged(sender, e);
            } catch (Exception ex) {
                this.ShowError(ex);
            }
        }
    }
}//ヤフオク_取引管理アプリ

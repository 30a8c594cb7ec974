/*
 * Shows a modal message box built on a WinForms form, with Japanese button captions, a system icon
 * and sound, and a message body wrapped across as many labels as it needs. The public static Show
 * overloads first close any dialog held in the shared static Instance, then create a new form and
 * call an instance ShowDialog overload. That overload stores the text, title, button set, icon and
 * default button in fields before calling Form.ShowDialog. Those fields are read when the form
 * loads and paints, so they must be set before it is shown. Load records the form in Instance,
 * sizes the label and form through SetLabelText, maps the button set onto the three buttons, plays
 * the sound and centres the dialog; FormClosed disposes the extra labels and Dispose clears
 * Instance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Media;

namespace Utilities
{
    /// <summary>拡張メッセージボックスを表します。</summary>
    public class ExMessageBox : Form
    {
        /// <summary>フォームの唯一のインスタンスを表します。</summary>
        public static Form Instance;

        /// <summary>ダイアログ ボックスに表示するボタンを表します。</summary>
        public MessageBoxButtons Buttons;

        /// <summary>メッセージ ボックスの既定ボタンを表します。</summary>
        public MessageBoxDefaultButton Default;

        /// <summary>ExMessageBox.Text プロパティを登録します。</summary>
        public string Text = string.Empty;

        /// <summary>ExMessageBox.Title プロパティを登録します。</summary>
        public string Title
        {
            // The window caption is Form.Text, reached through base because this class declares
            // its own public Text field, which hides Form.Text and holds the message body instead.
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>ExMessageBox.Icon プロパティを登録します。</summary>
        public MessageBoxIcon Icon = MessageBoxIcon.Asterisk;

        /// <summary>使用可能なボタンを登録します。</summary>
        private readonly Button[] buttons = new Button[3];

        /// <summary>使用可能なボタンのテキストを登録します。</summary>
        private readonly string[] texts = new string[]
        {
            string.Empty,
            "OK",
            "キャンセル",
            "中止(&A)",
            "再試行(&R)",
            "無視(&I)",
            "はい(&Y)",
            "いいえ(&N)"
        };

        /// <summary>ボタングループのインデックスを登録します。</summary>
        private readonly int[][] indexes = new int[][]
        {
            new int[] {0, 0, 1},
            new int[] {0, 1, 2},
            new int[] {3, 4, 5},
            new int[] {6, 7, 2},
            new int[] {0, 6, 7},
            new int[] {0, 4, 2}
        };

        /// <summary>ボタンのキーを登録します。</summary>
        private readonly Keys[] keys = new Keys[]
        {
            Keys.A, Keys.R, Keys.I, Keys.Y, Keys.N
        };

        /// <summary>変換比を登録します。</summary>
        private double ratio = 1;

        #region コンストラクタ

        /// <summary>ExMessageBox クラスのインスタンスを生成します。</summary>
        public ExMessageBox()
        {
            // A failure building the controls is reported through ShowError and leaves the
            // constructor early, so ratio stays 1 and the buttons array keeps its three null
            // slots.
            try { InitializeComponent(); }
            catch (Exception ex) { ShowError(ex); return; }

            try
            {
                // ratio compares the size after designer scaling with the 450×180 design size and
                // takes the smaller axis; a form that stays 450×180 gives 1, one scaled to 675×270
                // gives 1.5, and every design-pixel offset in the Load handler is multiplied by
                // it.
                ratio = Math.Min(Width / 450.0, Height / 180.0);
                // The array order decides which button each column of an indexes row drives:
                // button1 is leftmost at x 185 and button3 rightmost at x 347, all anchored
                // bottom-right.
                buttons = new Button[] { button1, button2, button3 };
            }
            catch (Exception ex) { ShowError(ex); return; }
        }
        #endregion

        #region イベントハンドラ

        /// <summary>ExMessageBox_Load イベントの処理です。</summary>
        private void ExMessageBox_Load(object sender, EventArgs e)
        {
            // Instance is set here rather than in the constructor, so a form counts as the open
            // dialog only once it starts loading; CloseDialog and Dispose read and clear it.
            try { Instance = this; }
            catch (Exception ex) { ShowError(ex); return; }

            try
            {
                // The assignment inside the condition both shows or hides the icon and picks the
                // label layout; MessageBoxIcon.None hides the icon and widens the label to the
                // left.
                if (pictureBox.Visible = (Icon != MessageBoxIcon.None))
                {
                    // Both layouts end the label at 411 design pixels (61 + 350 and 21 + 390), so
                    // dropping the icon moves only the left edge.
                    label.Left = (int)(61 * ratio);
                    label.Width = (int)(350 * ratio);
                }
                else
                {
                    label.Left = (int)(21 * ratio);
                    label.Width = (int)(390 * ratio);
                }

                // SetLabelText must run after the label's left and width are fixed, because it
                // wraps the text against label.Width and returns the bottom of the last line in
                // panel coordinates.
                int height = SetLabelText();

                // The panel is anchored top and bottom, so it grows with the form, and the target
                // is a panel 16 scaled pixels taller than the text. At ratio 1 with the form still
                // 180 high and the panel 101, text ending at 150 gives 166 > 101, a form height of
                // 150 + 196 − 101 = 245, and a panel of 101 + 65 = 166.
                if (height + (int)(16 * ratio) > panel.Height)
                {
                    int formHeight = height + (int)(196 * ratio) - panel.Height;
                    // Minimum and maximum are set equal before Size, since WinForms clamps Size to
                    // those bounds; the equal bounds also stop the user from resizing the dialog.
                    this.MinimumSize = this.MaximumSize = new Size(Width, formHeight);
                    Size = new Size(Width, formHeight);
                }
                else
                {
                    // Text that fits the design panel keeps the fixed design height, scaled by
                    // ratio.
                    int formHeight = (int)(180 * ratio);
                    this.MinimumSize = this.MaximumSize = new Size(Width, formHeight);
                    Size = new Size(Width, formHeight);
                }

                // Each row of this.indexes belongs to one MessageBoxButtons value, used as the row
                // number. It lists an entry of texts for button1 to button3, and each entry's
                // position equals the DialogResult value of that caption (1 OK, 2 Cancel, up to 7
                // No), with 0 as the empty caption. YesNo (4) gives {0, 6, 7}: button1 hidden,
                // button2 Yes, button3 No.
                int[] indexes = this.indexes[(int)Buttons];
                // MessageBoxDefaultButton uses 0, 0x100 and 0x200; starting at 128 and shifting
                // left after each visible button gives 256 at the second visible one and 512 at the
                // third, so Button1 (0) selects none here, Button2 the second and Button3 the third.
                int value = 128;

                for (int i = 0; i < 3; i++)
                {
                    // ボタンの表示文字の変換
                    int index = indexes[i];
                    // An empty caption hides its button, and empty entries come first in each row,
                    // so the visible buttons line up at the right. Casting the index to
                    // DialogResult works because texts is ordered by DialogResult value, so
                    // clicking a button closes the modal dialog with the result its caption names.
                    buttons[i].Text = texts[index];
                    buttons[i].Visible = !(string.IsNullOrEmpty(buttons[i].Text));

                    // ボタンの値の変換
                    buttons[i].DialogResult = (DialogResult)index;

                    // ダイアログの既定ボタンを選択する
                    if (((int)Default & value) != 0) buttons[i].Select();
                    // Only visible entries advance value, so the default-button bits count visible
                    // buttons rather than columns. For YesNo with Button2 (256), button2 still
                    // sees 128 and then value becomes 256, so button3 (No) is selected.
                    if (index != 0) value <<= 1;
                }

                // システムの警告音を鳴らす
                PlaySounds();

                // ダイアログをオーナフォームの中央に表示する
                if (Owner == null) CenterToScreen();
                else CenterToParent();
            }
            catch (Exception ex) { ShowError(ex); return; }
        }

        /// <summary>ExMessageBox_FormClosing イベントの処理です。</summary>
        private void ExMessageBox_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>ExMessageBox_FormClosed イベントの処理です。</summary>
        private void ExMessageBox_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The designer label keeps the name "label", so only the lines added by SetLabelText
            // match this key.
            try
            {
                // Disposes every extra line label added by SetLabelText, all of which share the
                // name "work"; disposing removes one from the panel per call, hence the loop.
                while (panel.Controls.ContainsKey("work"))
                    panel.Controls["work"].Dispose();
            }
            catch (Exception ex) { ShowError(ex); return; }
        }

        /// <summary>ExMessageBox_Activated イベントの処理です。</summary>
        private void ExMessageBox_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>ExMessageBox_KeyDown イベントの処理です。</summary>
        private void ExMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The handler is attached to the form and to each button, since a focused button
            // receives the key before the form.
            try
            {
                // keys lists the mnemonic letters of texts entries 3 to 7 in order, so a position
                // in keys plus 3 is the DialogResult of that caption, from A for Abort (3) through
                // N for No (7).
                int index = Array.IndexOf(keys, e.KeyCode);

                // A key counts only if that result appears in the current button row. N in YesNo
                // gives 4 + 3 = 7, which is found in {0, 6, 7}, so DialogResult becomes No and the
                // modal dialog closes; N in OKCancel is ignored.
                if ((index != -1) && (Array.IndexOf(this.indexes[(int)Buttons], index + 3) != -1))
                    DialogResult = (DialogResult)(index + 3);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>ExMessageBox_KeyPress イベントの処理です。</summary>
        private void ExMessageBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Carriage return, escape (27) and control character 1 are marked handled so the
                // key press is not processed further; other characters pass through untouched.
                if ((e.KeyChar == '\r') || (e.KeyChar == (char)27) || (e.KeyChar == (char)1))
                    e.Handled = true;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region メソッド

        /// <summary>ExMessageBox.label コントロールのテキストを変換します。</summary>
        /// <returns>変換されたラベル コントロールの高さを表す System.Int32 の値。</returns>
        private int SetLabelText()
        {
            // Wraps the message by hand: label shows the first line, and each further line gets a
            // new Label placed below the previous one. An empty Text skips the loop, leaving label
            // as designed and returning label.Top plus one line height.
            int top = label.Top;
            int width = label.Width;
            Label work = label;

            for (int i = 0; i < Text.Length; )
            {
                for (int j = 1; j < (Text.Length - i) + 1; j++)
                {
                    // 表示幅を計算する
                    work.Text = Text.Substring(i, j);

                    // The inner loop measures ever longer substrings from i until one is too wide,
                    // ends in a newline or reaches the end. If "abcdef" fits only up to "abcde", j
                    // = 6 is too wide and the line is cut back to j = 5; a substring ending in
                    // "\n" closes the line with the newline kept.
                    if (work.PreferredWidth > width || work.Text.EndsWith("\n") || (i + j >= Text.Length))
                    {
                        // 表示幅以下で出力できるギリギリのところまで減らす
                        if (work.PreferredWidth > width && j > 0) work.Text = Text.Substring(i, j -= 1);

                        // 図示領域の高さが画面の高さを超えてしまったら出力処理を中止する
                        if (top + 120 > Screen.GetWorkingArea(this).Height) i = Text.Length;

                        // A new label is made only while text remains. When the screen-height
                        // check above has pushed i to the end, i + j is past it, so the rest of
                        // the message is dropped and the outer loop ends after this line.
                        if (i + j < Text.Length)
                        {
                            // work コントロールを複製し下に表示
                            work = new Label();
                            // Each new line copies font, colour and bounds from the original
                            // label, not from the previous line, so every line shares label's left
                            // edge.
                            work.Font = label.Font;
                            work.ForeColor = label.ForeColor;
                            work.Bounds = label.Bounds;
                            // top advances by one line height plus 3 pixels per added line, and
                            // the return value is built on it.
                            work.Top = top += label.PreferredHeight + 3;
                            // The added line is 20 pixels wider than label.Width, the width its
                            // text was measured against.
                            work.Width += 20;
                            // The shared name "work" lets the FormClosed handler find and dispose
                            // every added line.
                            work.Name = "work";
                            panel.Controls.Add(work);
                        }

                        // j is the length of the line just placed, so i moves to the first
                        // unplaced character, and the break restarts the inner loop at j = 1 from
                        // there.
                        i += j;
                        break;
                    }
                }
            }

            // The result is the bottom of the last line: the top of the last placed label plus one
            // line height of the original label.
            return top + label.PreferredHeight;
        }

        /// <summary>pictureBox コントロールの Paint イベントの処理です。</summary>
        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // MessageBoxIcon gives several names the same value (Information equals Asterisk,
                // Error and Stop equal Hand, Warning equals Exclamation), so these four cases
                // cover them all; None draws nothing.
                switch (Icon)
                {
                    case MessageBoxIcon.Asterisk:
                        e.Graphics.DrawIcon(SystemIcons.Asterisk, 0, 0);
                        break;
                    case MessageBoxIcon.Hand:
                        e.Graphics.DrawIcon(SystemIcons.Error, 0, 0);
                        break;
                    case MessageBoxIcon.Exclamation:
                        e.Graphics.DrawIcon(SystemIcons.Exclamation, 0, 0);
                        break;
                    case MessageBoxIcon.Question:
                        e.Graphics.DrawIcon(SystemIcons.Question, 0, 0);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>システムの警告音を鳴らします。</summary>
        private void PlaySounds()
        {
            try
            {
                // Uses the same mapping as the icon drawing in pictureBox_Paint, so the sound
                // matches the picture; None plays nothing.
                switch (Icon)
                {
                    case MessageBoxIcon.Asterisk:
                        SystemSounds.Asterisk.Play();
                        break;
                    case MessageBoxIcon.Hand:
                        SystemSounds.Hand.Play();
                        break;
                    case MessageBoxIcon.Exclamation:
                        SystemSounds.Exclamation.Play();
                        break;
                    case MessageBoxIcon.Question:
                        SystemSounds.Question.Play();
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>ErrorMessagebox。</summary>
        private void ShowError(Exception ex)
        {
            // The error appears in a standard MessageBox owned by this form, captioned with the
            // message body field Text; a failure while showing it is ignored.
            try { MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error); }
            catch { }
        }
        #endregion

        #region ダイアログ メソッド

        /// <summary>指定したテキストを含むメッセージ ボックスを、フォームの現在の所有者として
        /// モーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public new DialogResult ShowDialog(string text)
        {
            // The overloads only store fields here, and those fields take effect in the Load
            // handler that base.ShowDialog raises, so they must be set first. Overloads without
            // buttons, icon or default button leave the field defaults OK, Asterisk and Button1.
            Text = text;
            return base.ShowDialog();
        }

        /// <summary>指定したテキストとタイトルを含むメッセージ ボックスを、現在のフォームのデータをオーナーに
        /// してモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(string text, string title)
        {
            Text = text;
            Title = title;
            return base.ShowDialog();
        }

        /// <summary>指定したテキスト、タイトル、ボタンを含むメッセージ ボックスを、現在のフォームの所有者としてモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(string text, string title, MessageBoxButtons buttons)
        {
            Text = text;
            Title = title;
            Buttons = buttons;
            return base.ShowDialog();
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコンを含むメッセージ ボックスを、現在のフォームの所有者として
        /// モーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Text = text;
            Title = title;
            Buttons = buttons;
            Icon = icon;
            return base.ShowDialog();
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコン、既定ボタンを含むメッセージ ボックスを、
        /// 現在のフォームの所有者としてモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <param name="defaultButton">メッセージ ボックスの既定値となるボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            Text = text;
            Title = title;
            Buttons = buttons;
            Icon = icon;
            Default = defaultButton;
            return base.ShowDialog();
        }

        /// <summary>指定したテキストを含むメッセージ ボックスを、現在のフォームの所有者としてモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public new DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, string text)
        {
            Text = text;
            // Works like the owner-less overloads, except that owner is passed on to
            // Form.ShowDialog as the dialog's parent window.
            return base.ShowDialog(owner);
        }

        /// <summary>指定したテキストとタイトルを含むメッセージ ボックスを、現在のフォームの所有者としてモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, string text, string title)
        {
            Text = text;
            Title = title;
            return base.ShowDialog(owner);
        }

        /// <summary>指定したテキスト、タイトル、ボタンを含むメッセージ ボックスを、現在のフォームの所有者としてモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, string text, string title, MessageBoxButtons buttons)
        {
            Text = text;
            Title = title;
            Buttons = buttons;
            return base.ShowDialog(owner);
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコンを含むメッセージ ボックスを、現在のフォームの所有者としてモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Text = text;
            Title = title;
            Buttons = buttons;
            Icon = icon;
            return base.ShowDialog(owner);
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコン、既定ボタンを含むメッセージ ボックスを、
        /// 現在のフォームの所有者としてモーダル ダイアログ ボックスで表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <param name="defaultButton">メッセージ ボックスの既定値となるボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            Text = text;
            Title = title;
            Buttons = buttons;
            Icon = icon;
            Default = defaultButton;
            return base.ShowDialog(owner);
        }

        /// <summary>指定したテキストを含むメッセージ ボックスを表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(string text)
        {
            // Any dialog still recorded in Instance is closed and disposed before a new one is
            // made, so each static Show replaces the previous dialog. A form shown with ShowDialog
            // is not disposed when it closes, so the previous one is released here at the next
            // Show.
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(text);
        }

        /// <summary>指定したテキストとタイトルを含むメッセージ ボックスを表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(string text, string title)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(text, title);
        }

        /// <summary>指定したテキスト、タイトル、ボタンを含むメッセージ ボックスを表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(string text, string title, MessageBoxButtons buttons)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(text, title, buttons);
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコンを含むメッセージ ボックスを表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(text, title, buttons, icon);
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコン、既定ボタンを含むメッセージ ボックスを表示します。</summary>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <param name="defaultButton">メッセージ ボックスの既定値となるボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(text, title, buttons, icon, defaultButton);
        }

        /// <summary>指定したテキストを含むメッセージ ボックスを指定したオーナーとして表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(IWin32Window owner, string text)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(owner, text);
        }

        /// <summary>指定したテキスト、タイトルを含むメッセージ ボックスを指定したオーナーとして表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(IWin32Window owner, string text, string title)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(owner, text, title);
        }

        /// <summary>指定したテキスト、タイトル、ボタンを含むメッセージ ボックスを指定したオーナーとして表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons buttons)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(owner, text, title, buttons);
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコンを含むメッセージ ボックスを指定したオーナーの中として表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(owner, text, title, buttons, icon);
        }

        /// <summary>指定したテキスト、タイトル、ボタン、アイコン、既定ボタンを含むメッセージ ボックスを指定したオーナーの中として表示します。</summary>
        /// <param name="owner">すべてのモーダル ダイアログが表示されるオーナーを表現する System.Windows.Forms.IWin32Window オブジェクト。</param>
        /// <param name="text">表示するテキスト。</param>
        /// <param name="title">表示するテキストのタイトル。</param>
        /// <param name="buttons">表示するボタンを示す列挙型の値の 1 つ。</param>
        /// <param name="icon">表示する icon を示す列挙型の値の 1 つ。</param>
        /// <param name="defaultButton">メッセージ ボックスの既定値となるボタンを示す列挙型の値の 1 つ。</param>
        /// <returns>メッセージ ボックス ダイアログ ボックスの値の System.Windows.Forms.DialogResult の定数。</returns>
        public static DialogResult Show(IWin32Window owner, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            CloseDialog();
            var dialog = new ExMessageBox();
            return dialog.ShowDialog(owner, text, title, buttons, icon, defaultButton);
        }

        /// <summary>インスタンスが存在すれば モーダル ダイアログ ボックスを閉じます。</summary>
        public static void CloseDialog()
        {
            // Instance is checked again before Dispose because the Dispose override below sets it
            // to null whenever a form is disposed.
            if (Instance != null) Instance.Close();
            if ((Instance != null) && (Instance.IsDisposed != true)) Instance.Dispose();
        }
        #endregion

        #region リソースの解放

        /// <summary>フォームによって使用されているすべてのリソースをクリーンアップします。</summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true。破棄しない場合は false。</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components container is disposed only on explicit disposal, not from a
            // finalizer.
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
            // Instance is cleared on any disposal of an ExMessageBox, so a later CloseDialog finds
            // nothing to close.
            Instance = null;
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// These are the designer-created controls: the three buttons sit bottom-right, and the
        /// panel holds pictureBox and label, which SetLabelText uses for the first line of the
        /// message.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button button1;
        private Button button2;
        private Button button3;
        private PictureBox pictureBox;
        private Panel panel;
        private Label label;

        /// <summary>デザイナ サポートに必要なメソッドです。</summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.panel = new System.Windows.Forms.Panel();
            this.label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(185, 111);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "はい(&Y)";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExMessageBox_KeyPress);
            this.button1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExMessageBox_KeyDown);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(266, 111);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "いいえ(&N)";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExMessageBox_KeyPress);
            this.button2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExMessageBox_KeyDown);
            // 
            // button3
            // 
            this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button3.Location = new System.Drawing.Point(347, 111);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 2;
            this.button3.Text = "キャンセル";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExMessageBox_KeyPress);
            this.button3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExMessageBox_KeyDown);
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(21, 21);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 32);
            this.pictureBox.TabIndex = 3;
            this.pictureBox.TabStop = false;
            this.pictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            // 
            // panel
            // 
            this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panel.Controls.Add(this.pictureBox);
            this.panel.Controls.Add(this.label);
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(434, 101);
            this.panel.TabIndex = 5;
            // 
            // label
            // 
            this.label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label.Location = new System.Drawing.Point(61, 21);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(350, 12);
            this.label.TabIndex = 4;
            // 
            // ExMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 142);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(450, 180);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 180);
            this.Name = "ExMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.ExMessageBox_Load);
            this.Activated += new System.EventHandler(this.ExMessageBox_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExMessageBox_FormClosed);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExMessageBox_KeyPress);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExMessageBox_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExMessageBox_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}

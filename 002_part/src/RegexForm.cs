/*
 * Edits a list of saved jobs that either append text to the end of a file or run a
 * regular-expression replacement on it. In both modes, the destination text is first expanded
 * through every non-special RegexClass definition against the slip data. Jobs are RegexData items
 * held in comboBox1. comboBox1.Tag points at the job being edited, and comboBox1_TextChanged
 * compares a fresh GetRegexData snapshot with that Tag to enable the add, modify and delete
 * buttons. The list is read from an XML file beside the executable when the form is shown, and
 * written back, renumbered, when it closes. Definitions in listBox1 can be dragged into the
 * destination box, and the preview tab shows the expanded result.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ヤフオク_取引管理アプリ
{
    public class RegexForm : Form
    {
        /// <summary>
        /// The source-text page, set to tabPage1 in Load; kept here so it can be taken out of the
        /// tab control in append mode and put back at index 0 in replace mode.
        /// </summary>
        private TabPage tabPage;
        /// <summary>
        /// Passed to every GetReplaceText call in Preview; stays null when the form is built with
        /// the parameterless constructor.
        /// </summary>
        private SlipData slip;

        /// <summary>
        /// Client position of the last left press on listBox1; Point.Empty means no drag is
        /// pending, and every mouse-up, mouse-leave or finished drag resets it.
        /// </summary>
        private Point listPoint = Point.Empty;
        /// <summary>
        /// Settings file read in Shown and written or deleted in FormClosing.
        /// </summary>
        private string filePath = Path.Combine(Application.StartupPath, "追記置換設定ファイル.xml");
        /// <summary>
        /// Last key code pressed on the list; Control or Shift chooses which variant of a
        /// definition's text is dragged.
        /// </summary>
        private Keys listKeys = Keys.None;
        private bool editFlag = false;
        /// <summary>
        /// Cleared when loading the settings file fails, so FormClosing will not delete a file it
        /// could not read.
        /// </summary>
        private bool loadFlag = true;

        private IContainer components;
        private ComboBox comboBox1;
        private Button button1;
        private Button button2;
        private TextBox textBox1;
        private Button button4;
        private GroupBox groupBox1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private RichTextBox richTextBox1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private GroupBox groupBox2;
        private Button button5;
        private OpenFileDialog openFileDialog1;
        private Button button6;
        private TextBox textBox2;
        private Button button7;
        private Button button3;
        private Label labelA;
        private Label labelB;
        private ListBox listBox1;
        private RichTextBox richTextBox2;
        private RichTextBox richTextBox3;
        private ToolTip toolTip1;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem 元に戻すToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem 切り取りToolStripMenuItem;
        private ToolStripMenuItem コピーToolStripMenuItem;
        private ToolStripMenuItem 貼り付けToolStripMenuItem;
        private ToolStripMenuItem 削除ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem すべて選択ToolStripMenuItem;
        private SplitContainer splitContainer1;

        /// <summary>
        /// Exceptions from control creation are reported through Program.ShowMessage instead of
        /// propagating to the caller.
        /// </summary>
        public RegexForm()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the controls exist before the slip is
        /// stored.
        /// </summary>
        public RegexForm(SlipData data) : this()
        {
            try
            {
                this.slip = data;
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Wires the controls that need it at runtime, fills the definition list, and then
        /// positions the form next to its owner or centres it on screen.
        /// </summary>
        private void RegexForm_Load(object sender, EventArgs e)
        {
            try
            {
                tabPage = tabPage1;
                button4.Tag = textBox1;
                button6.Tag = textBox2;

                richTextBox1.EnableAutoDragDrop = true;
                richTextBox2.EnableAutoDragDrop = true;
                richTextBox2.DragEnter += new DragEventHandler(richTextBox2_DragEnter);
                richTextBox2.DragDrop += new DragEventHandler(richTextBox2_DragDrop);

                foreach (RegexClass item in RegexClass.GetRegexList(true))
                {
                    listBox1.Items.Add(item);
                }

                // Called directly so that the tab layout matches the radio state. radioButton1
                // starts checked in the designer, so this removes the source tab and leaves the
                // destination and preview pages.
                radioButton_CheckedChanged(sender, e);

                if (this.Owner != null)
                {
                    RegexForm_Location(this.Owner);
                }
                else
                {
                    CenterToScreen();
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Loading happens here rather than in Load so that the adjusted position is painted first.
        /// </summary>
        private void RegexForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // ロケーションの修正結果を再表示
                Application.DoEvents();

                // ファイルがあれば読み込む
                if (File.Exists(filePath))
                {
                    List<RegexData> list = RegexData.Deserialize(filePath);
                    // Sort uses RegexData's own ordering. Selecting index 0 then fires
                    // comboBox1_SelectedIndexChanged, which loads that job into the editors.
                    list.Sort();
                    foreach (RegexData item in list)
                    {
                        comboBox1.Items.Add(item);
                    }
                    if (comboBox1.Items.Count > 0)
                    {
                        comboBox1.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception excep)
            {
                loadFlag = false;
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Hides the owner while this form is minimized and shows it again on restore; any failure
        /// is ignored.
        /// </summary>
        private void RegexForm_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.Owner != null)
                {
                    if ((WindowState == FormWindowState.Minimized))
                    {
                        this.Owner.Hide();
                    }
                    else
                    {
                        this.Owner.Show();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Removes the drag handlers added in Load, then saves every job in the combo's current
        /// order.
        /// </summary>
        private void RegexForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                richTextBox2.DragEnter -= new DragEventHandler(richTextBox2_DragEnter);
                richTextBox2.DragDrop -= new DragEventHandler(richTextBox2_DragDrop);

                // ファイルに保存する
                List<RegexData> list = new List<RegexData>();
                foreach (RegexData item in comboBox1.Items)
                {
                    // Index follows list position from 1; with three jobs in the combo, the top
                    // one gets 1 and the bottom one gets 3. Add and modify insert at position 0,
                    // so the newest job gets 1.
                    item.Index = list.Count + 1;
                    list.Add(item);
                }
                if (list.Count > 0)
                {
                    RegexData.Serialize(filePath, list);
                }
                else if (loadFlag)
                {
                    // With no jobs left the file is deleted rather than written empty; File.Delete
                    // does not throw when the file is absent. A file that failed to load is kept.
                    File.Delete(filePath);
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Prefers the space left of the owner, centred vertically. If there is no room there, a
        /// landscape owner gets this form's top-left corner at its centre, and a portrait owner
        /// gets the form on its right. Example: with the owner at Left 700 and this form 400 wide,
        /// Left becomes 300. The result is then clamped against the width and height of the primary
        /// screen's working area.
        /// </summary>
        private void RegexForm_Location(Form form)
        {
            if ((form.Left - this.Width) > 0)
            {
                this.Left = form.Left - this.Width;
                this.Top = form.Top + (form.Height - this.Height) / 2;
            }
            else if (form.Width > form.Height)
            {
                this.Left = form.Left + form.Width / 2;
                this.Top = form.Top + form.Height / 2;
            }
            else
            {
                this.Left = form.Left + form.Width;
                this.Top = form.Top + (form.Height - this.Height) / 2;
            }
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            if (this.Left < 0)
            {
                this.Left = 0;
            }
            if ((this.Right > area.Width))
            {
                this.Left = area.Width - this.Width;
            }
            if (this.Top < 0)
            {
                this.Top = 0;
            }
            if ((this.Bottom > area.Height))
            {
                this.Top = area.Height - this.Height;
            }
        }

        /// <summary>
        /// Text is accepted as Copy and files as Link. textBox_DragDrop reads the effect chosen
        /// here to decide which data format to take.
        /// </summary>
        private void textBox_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                e.Effect = e.Data.GetDataPresent(DataFormats.Text) ? DragDropEffects.Copy :
                           e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Link : DragDropEffects.None;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A file drop puts only the first dropped path into the box. A text drop replaces the
        /// box's whole content with the dropped Unicode text.
        /// </summary>
        private void textBox_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (e.Effect == DragDropEffects.Link)
                    textBox.Text = ((string[])e.Data.GetData(DataFormats.FileDrop, false))[0];
                if (e.Effect == DragDropEffects.Copy)
                    textBox.Text = (string)e.Data.GetData(DataFormats.UnicodeText);
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        private void listBox1_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    listPoint = listBox1.PointToClient(Control.MousePosition);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Starts the drag only after a press over the list; moving over empty space below the
        /// items does nothing.
        /// </summary>
        private void listBox1_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (listPoint == Point.Empty)
                {
                    return;
                }
                Point pos = listBox1.PointToClient(Control.MousePosition);
                int index = listBox1.IndexFromPoint(pos);
                if (index != -1)
                {
                    RegexClass item = listBox1.Items[index] as RegexClass;
                    if (item != null)
                    {
                        // Control sets the wide flag and Shift sets the upper flag; the narrow and
                        // lower flags are always passed as false.
                        bool wide = (listKeys == Keys.ControlKey);
                        bool narrow = false;
                        bool upper = (listKeys == Keys.ShiftKey);
                        bool lower = false;
                        string text = item.GetDefinition(wide, narrow, upper, lower);
                        // Any move while pressed over an item starts the drag; DoDragDrop returns
                        // only when the drag ends, and the list gets no mouse-up for it.
                        listBox1.DoDragDrop(text, DragDropEffects.All);
                        listPoint = Point.Empty;
                    }
                }
            }
            catch (Exception) { }
        }

        private void listBox1_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                listPoint = Point.Empty;
            }
            catch (Exception) { }
        }

        private void listBox1_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                listPoint = Point.Empty;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// listBox1_KeyUp is also hooked to the form's KeyUp, and KeyPreview is on, so releasing
        /// the key anywhere clears the choice.
        /// </summary>
        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                listKeys = e.KeyCode;
            }
            catch (Exception) { }
        }

        private void listBox1_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                listKeys = Keys.None;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Focuses the destination box so the caret shows where the dragged text will land.
        /// </summary>
        private void richTextBox2_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                e.Effect = e.Data.GetDataPresent(DataFormats.Text) ? DragDropEffects.Copy : DragDropEffects.None;
                richTextBox2.Focus();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Inserts dropped text at the pointer itself. This happens when the effect is Copy, or
        /// when the text holds a line break. The effect is then set to None.
        /// </summary>
        private void richTextBox2_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                RichTextBox rtbox = sender as RichTextBox;
                string text = e.Data.GetData(DataFormats.UnicodeText) as string;

                if (e.Effect == DragDropEffects.Copy || text.Contains("\r") || text.Contains("\n"))
                {
                    e.Effect = DragDropEffects.None; // 禁止

                    Point pos = rtbox.PointToClient(new Point(e.X, e.Y));
                    int index = rtbox.GetCharIndexFromPosition(pos);
                    int last = rtbox.Text.Length;
                    // GetCharIndexFromPosition returns the nearest character. Near the end, the
                    // pointer's X is compared with the positions of the end and of the last
                    // character, so a drop past the last character can append. Example: for "abc",
                    // last is 3; if the pointer is nearer the position of index 3 than index 2,
                    // the insert goes to index 3.
                    if (index >= last - 2)
                    {
                        Point lastPoint = rtbox.GetPositionFromCharIndex(last);
                        Point beforePoint = rtbox.GetPositionFromCharIndex(last - 1);
                        int diff1 = Math.Abs(pos.X - lastPoint.X);
                        int diff2 = Math.Abs(pos.X - beforePoint.X);
                        if (diff1 < diff2) index = last;
                    }
                    // The inserted text is selected afterwards so it stands out.
                    rtbox.Text = rtbox.Text.Insert(index, text);
                    rtbox.Select(index, text.Length);
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// When a drag enters the tabs while the preview (always the last page) is shown, switches
        /// to the page before it. In replace mode (3 pages) that is index 1, and in append mode (2
        /// pages) index 0; both are the destination page.
        /// </summary>
        private void tabControl1_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                int count = tabControl1.TabPages.Count;
                if (tabControl1.SelectedIndex == count - 1)
                {
                    tabControl1.SelectedIndex = count - 2;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Adds the edited values as a new job, unless the combo already holds an equal RegexData
        /// (Contains uses the item's equality). It is inserted at the top and becomes both Tag and
        /// selection.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                RegexData data = GetRegexData();
                if (!comboBox1.Items.Contains(data))
                {
                    comboBox1.Items.Insert(0, data);
                    comboBox1.Tag = data;
                    comboBox1.SelectedItem = data;
                    comboBox1_TextChanged(sender, e);
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Replaces the job in Tag with a fresh snapshot at the top of the list. The button is
        /// enabled only when Tag is non-null and the snapshot differs. Setting SelectedIndex
        /// reloads the same values through comboBox1_SelectedIndexChanged.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                RegexData current = comboBox1.Tag as RegexData;
                RegexData data = GetRegexData();
                comboBox1.Items.Remove(current);
                comboBox1.Items.Insert(0, data);
                comboBox1.SelectedIndex = 0;
                comboBox1.Tag = data;
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Removes the selected job and clears Tag before loading a new default RegexData, so the
        /// editors no longer refer to the deleted item.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                RegexData item = comboBox1.SelectedItem as RegexData;
                if (item != null)
                {
                    comboBox1.Items.Remove(item);
                    comboBox1.Tag = null;
                    SetRegexData(new RegexData());
                    comboBox1_TextChanged(sender, e);
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Shared by both browse buttons; each button's Tag, set in Load, names the text box it
        /// fills.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                TextBox textBox = btn.Tag as TextBox;

                // Only the executable browse demands an existing file; the target-file browse
                // accepts a new name, because Append and Replace create a missing file.
                openFileDialog1.CheckFileExists = !(btn.Equals(button6)); ;

                // The box holds quoted, comma-separated fields. Quotes and commas both split, and
                // empty pieces are dropped, so "C:\a.exe","-x" gives ["C:\a.exe", "-x"]. A comma
                // inside a quoted value splits it too.
                string[] fields = textBox.Text.Split(new string[] { "\"", ",", }, StringSplitOptions.RemoveEmptyEntries);
                string path = (fields.Length > 0) ? fields[0] : string.Empty;
                char[] chs = Path.GetInvalidPathChars();
                if (!string.IsNullOrEmpty(path) && (path.IndexOfAny(chs) < 0))
                {
                    openFileDialog1.InitialDirectory = Path.GetDirectoryName(path);
                    openFileDialog1.FileName = Path.GetFileName(path);
                }
                else
                {
                    openFileDialog1.InitialDirectory = Application.StartupPath;
                    openFileDialog1.FileName = string.Empty;
                }
                openFileDialog1.Filter = "すべて(*.*)|*.*";
                openFileDialog1.FilterIndex = 1;
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    path = openFileDialog1.FileName.Trim('"');
                    textBox.Text = string.Format("\"{0}\"", path);
                    // Fields after the first are kept and written back quoted, so choosing a new
                    // file does not lose the arguments or the encoding.
                    for (int i = 1; i < fields.Length; i++)
                    {
                        textBox.Text += string.Format(",\"{0}\"", fields[i]);
                    }
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Starts the executable from the first field with the second field as its argument string;
        /// any further fields are ignored.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            try
            {
                string[] fields = textBox1.Text.Split(new string[] { "\"", ",", }, StringSplitOptions.RemoveEmptyEntries);
                string path = (fields.Length > 0) ? fields[0] : string.Empty;
                string arg = (fields.Length > 1) ? fields[1] : string.Empty;

                if (string.IsNullOrEmpty(path))
                {
                    Program.ShowMessage(this, "実行ファイルが指定されていません。");
                }
                else if (!File.Exists(path))
                {
                    Program.ShowMessage(this, "実行ファイルが存在しません。");
                }
                else
                {
                    // Disposing the Process object only releases the handle; the started program
                    // keeps running.
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = path;
                        process.StartInfo.Arguments = arg;
                        process.Start();
                    }
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Runs the job on the target file. The second field names the encoding and defaults to
        /// Shift-JIS; a name GetEncoding rejects becomes null and is reported.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            try
            {
                string[] fields = textBox2.Text.Split(new string[] { "\"", ",", }, StringSplitOptions.RemoveEmptyEntries);
                string file = (fields.Length > 0) ? fields[0] : string.Empty;
                string code = (fields.Length > 1) ? fields[1] : "Shift-JIS";

                Encoding enc;
                try
                {
                    enc = Encoding.GetEncoding(code);
                }
                catch
                {
                    enc = null;
                }

                if (string.IsNullOrEmpty(file))
                {
                    Program.ShowMessage(this, "処理ファイルが指定されていません。");
                }
                else if (enc == null)
                {
                    Program.ShowMessage(this, "テキストエンコーディングの指定が不正です。");
                }
                else if (!radioButton1.Checked && string.IsNullOrEmpty(richTextBox1.Text))
                {
                    Program.ShowMessage(this, "置換元が指定されていません。");
                }
                else
                {
                    if (radioButton1.Checked)
                    {
                        Append(file, enc);
                    }
                    else
                    {
                        Replace(file, enc);
                    }
                    // Marks the selected job as executed and adds an asterisk to the button.
                    // comboBox1_TextChanged removes both on the next edit.
                    RegexData data = comboBox1.SelectedItem as RegexData;
                    if (data != null)
                    {
                        data.ExeFlag = true;
                    }
                    button7.Text = "実行*";
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Only radioButton1 has this handler. Switching between the two buttons changes its state,
        /// so this runs on every mode change. It shows or hides the source tab and reloads the
        /// source box from Tag in replace mode. It empties the box in append mode.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (radioButton1.Checked)
                {
                    tabPage2.Text = "追記文字列";
                    if (tabControl1.TabPages.Contains(tabPage))
                    {
                        tabControl1.TabPages.Remove(tabPage);
                    }
                }
                else
                {
                    tabPage2.Text = "置換文字列";
                    if (!tabControl1.TabPages.Contains(tabPage))
                    {
                        tabControl1.TabPages.Insert(0, tabPage);
                    }
                }
                RegexData item = comboBox1.Tag as RegexData;
                richTextBox1.Text = (!radioButton1.Checked && item != null) ? item.SrcText : string.Empty;
                richTextBox3.Text = Preview();
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
            finally
            {
                // Runs in finally so the button states are refreshed even after an error.
                comboBox1_TextChanged(sender, e);
            }
        }

        /// <summary>
        /// Rebuilds the preview each time the last page, which is always the preview, is selected.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int count = tabControl1.TabPages.Count;
                if (tabControl1.SelectedIndex == count - 1)
                {
                    richTextBox3.Text = Preview();
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Tag follows the selection and becomes null when the selection is cleared. The editors
        /// are left untouched in that case, so typed values stay.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                RegexData item = comboBox1.SelectedItem as RegexData;
                comboBox1.Tag = item;
                if (item != null)
                {
                    SetRegexData(item);
                }
                comboBox1_TextChanged(sender, e);
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Central refresh, bound to the TextChanged events of the combo, both path boxes, both
        /// radio buttons and the destination box, and also called directly. Add needs a name and no
        /// equal job. Modify needs a name, an edited job and a difference from it. Delete needs a
        /// selection. Any call marks the edited job as edited and not executed.
        /// </summary>
        private void comboBox1_TextChanged(object sender, EventArgs e)
        {
            try
            {
                RegexData current = comboBox1.Tag as RegexData;
                RegexData data = GetRegexData();
                bool nameOK = !string.IsNullOrEmpty(comboBox1.Text);
                bool changed = editFlag = data.IsChanged(current);

                button1.Enabled = (nameOK && !comboBox1.Items.Contains(data));
                button2.Enabled = (nameOK && current != null && changed);
                button3.Enabled = (comboBox1.SelectedIndex != -1);
                if (current != null)
                {
                    current.ExeFlag = false;
                    current.EditFlag = true;
                }
                button7.Text = "実行";
            }
            catch (Exception) { }
        }

        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {
            try
            {
                comboBox1_TextChanged(sender, e);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The combo shows each job through its ToString; a non-RegexData item shows as empty.
        /// </summary>
        private void comboBox1_Format(object sender, ListControlConvertEventArgs e)
        {
            try
            {
                RegexData data = e.ListItem as RegexData;
                e.Value = (data == null) ? String.Empty : data.ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Feeds the destination text through each non-special definition in RegexClass.List order.
        /// Each output is the next one's input, so the list order can change the result.
        /// </summary>
        public string Preview()
        {
            string srcText = richTextBox2.Text;

            foreach (RegexClass item in RegexClass.List)
            {
                if (!item.IsSpecial)
                {
                    srcText = item.GetReplaceText(this.slip, srcText);
                }
            }

            return srcText;
        }

        /// <summary>
        /// Turns the &lt;CR&gt;, &lt;LF&gt; and &lt;CRLF&gt; markers into real line breaks, and
        /// drops the newlines right after a marker so they are not doubled. Example:
        /// "a&lt;CRLF&gt;\nb" becomes "a\r\nb". A plain "\n" without a marker stays as it is.
        /// "&lt;CR&gt;" cannot match inside "&lt;CRLF&gt;", because it needs "&gt;" right after
        /// "CR".
        /// </summary>
        public void Append(string file, Encoding enc)
        {
            string txt = Preview();
            txt = Regex.Replace(txt, @"<CR>\n*", "\r");
            txt = Regex.Replace(txt, @"<LF>\n*", "\n");
            txt = Regex.Replace(txt, @"<CRLF>\n*", "\r\n");
            File.AppendAllText(file, txt, enc);
        }

        /// <summary>
        /// Rewrites each line break of the file as a visible marker plus "\n", so a pattern typed
        /// in a RichTextBox can match across lines. The source text is used as the regex pattern
        /// and the preview as the replacement, so replacement syntax such as $1 applies. The
        /// markers are then converted back, and the whole file is rewritten. A missing file is
        /// treated as empty.
        /// </summary>
        public void Replace(string file, Encoding enc)
        {
            string oldTxt = richTextBox1.Text;
            string newTxt = Preview();
            string srcTxt = File.Exists(file) ? File.ReadAllText(file, enc) : string.Empty;

            // The lookbehind skips breaks already preceded by a marker. Example: "x\r\ny" becomes
            // "x<CRLF>\ny" here, and the "\n" step below leaves that new "\n" alone because
            // "<CRLF>" precedes it.
            srcTxt = Regex.Replace(srcTxt, @"(?<!<(CR|LF)+>)\r\n", "<CRLF>\n");
            srcTxt = Regex.Replace(srcTxt, @"(?<!<(CR|LF)+>)\r", "<CR>\n");
            srcTxt = Regex.Replace(srcTxt, @"(?<!<(CR|LF)+>)\n", "<LF>\n");
            srcTxt = Regex.Replace(srcTxt, oldTxt, newTxt);

            srcTxt = Regex.Replace(srcTxt, @"<CR>\n*", "\r");
            srcTxt = Regex.Replace(srcTxt, @"<LF>\n*", "\n");
            srcTxt = Regex.Replace(srcTxt, @"<CRLF>\n*", "\r\n");

            File.WriteAllText(file, srcTxt, enc);
        }

        /// <summary>
        /// Snapshots the editors as an unsaved RegexData. SrcText is empty in append mode, so the
        /// hidden source box does not affect equality or IsChanged.
        /// </summary>
        private RegexData GetRegexData()
        {
            RegexData data = new RegexData();
            data.Name = comboBox1.Text;
            data.IsAppend = radioButton1.Checked;
            data.ExePath = textBox1.Text;
            data.FilePath = textBox2.Text;
            data.SrcText = (radioButton1.Checked) ? string.Empty : richTextBox1.Text;
            data.DstText = richTextBox2.Text;
            return data;
        }

        /// <summary>
        /// Each assignment fires its control's change handler, so button states refresh several
        /// times along the way. Setting radioButton1 reloads the source box from Tag, so callers
        /// set Tag first. The explicit source line that follows then applies this job's own
        /// SrcText.
        /// </summary>
        private void SetRegexData(RegexData data)
        {
            comboBox1.Text = data.Name;
            radioButton1.Checked = data.IsAppend;
            radioButton2.Checked = data.IsReplace;
            textBox1.Text = data.ExePath;
            textBox2.Text = data.FilePath;
            richTextBox1.Text = radioButton1.Checked ? string.Empty : data.SrcText;
            richTextBox2.Text = data.DstText;
            richTextBox3.Text = Preview();
        }

        /// <summary>
        /// On the read-only preview box, only Copy, the second separator and Select All stay
        /// visible. The menu does not open for any source that is not a RichTextBox. The box is
        /// focused, so the action applies to it.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                RichTextBox rtb = (sender as ContextMenuStrip).SourceControl as RichTextBox;
                ToolStripMenuItem undo = 元に戻すToolStripMenuItem;
                ToolStripMenuItem cut = 切り取りToolStripMenuItem;
                ToolStripMenuItem paste = 貼り付けToolStripMenuItem;
                paste.Visible = cut.Visible = undo.Visible = toolStripSeparator1.Visible = 削除ToolStripMenuItem.Visible = !richTextBox3.Equals(rtb);
                if (rtb != null)
                {
                    undo.Enabled = rtb.CanUndo;
                    cut.Enabled = rtb.SelectionLength > 0;
                    コピーToolStripMenuItem.Enabled = rtb.SelectionLength > 0;
                    paste.Enabled = Clipboard.ContainsText();
                    削除ToolStripMenuItem.Enabled = rtb.SelectionLength > 0;
                    すべて選択ToolStripMenuItem.Enabled = rtb.Text.Length > 0;
                    rtb.Select();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Each menu handler finds its target box through the owning menu's SourceControl, so one
        /// menu serves all three rich text boxes.
        /// </summary>
        private void 元に戻すToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RichTextBox rtb = ((sender as ToolStripDropDownItem).Owner as ContextMenuStrip).SourceControl as RichTextBox;
                if (rtb != null && rtb.CanUndo)
                {
                    rtb.Undo();
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        private void 切り取りToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RichTextBox rtb = ((sender as ToolStripDropDownItem).Owner as ContextMenuStrip).SourceControl as RichTextBox;
                if (rtb != null && rtb.SelectionLength > 0)
                {
                    rtb.Cut();
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        private void コピーToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RichTextBox rtb = ((sender as ToolStripDropDownItem).Owner as ContextMenuStrip).SourceControl as RichTextBox;
                if (rtb != null && rtb.SelectionLength > 0)
                {
                    rtb.Copy();
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// A selection is removed by rebuilding Text, with the caret put back at its start, before
        /// the clipboard text is pasted there.
        /// </summary>
        private void 貼り付けToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RichTextBox rtb = ((sender as ToolStripDropDownItem).Owner as ContextMenuStrip).SourceControl as RichTextBox;
                if (rtb != null && Clipboard.ContainsText())
                {
                    if (rtb.SelectionLength > 0)
                    {
                        string text = rtb.Text;
                        int index = rtb.SelectionStart;
                        int len = rtb.SelectionLength;
                        rtb.Text = text.Substring(0, index) + text.Substring(index + len);
                        rtb.SelectionStart = index;
                    }
                    rtb.Paste();
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        /// <summary>
        /// Deletes the selection by rebuilding Text from the parts around it, leaving the caret
        /// where the selection began.
        /// </summary>
        private void 削除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RichTextBox rtb = ((sender as ToolStripDropDownItem).Owner as ContextMenuStrip).SourceControl as RichTextBox;
                if (rtb != null && rtb.SelectionLength > 0)
                {
                    string text = rtb.Text;
                    int index = rtb.SelectionStart;
                    int len = rtb.SelectionLength;
                    rtb.Text = text.Substring(0, index) + text.Substring(index + len);
                    rtb.SelectionStart = index;
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        private void すべて選択ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                RichTextBox rtb = ((sender as ToolStripDropDownItem).Owner as ContextMenuStrip).SourceControl as RichTextBox;
                if (rtb != null && rtb.Text.Length > 0)
                {
                    rtb.SelectAll();
                }
            }
            catch (Exception excep)
            {
                Program.ShowMessage(this, excep);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout and event wiring. The radio buttons' TextChanged, the path boxes
        /// and the destination box all route to comboBox1_TextChanged, while only radioButton1 gets
        /// CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RegexForm));
            this.comboBox1 = new ComboBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.textBox1 = new TextBox();
            this.button4 = new Button();
            this.groupBox1 = new GroupBox();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.richTextBox1 = new RichTextBox();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.元に戻すToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.切り取りToolStripMenuItem = new ToolStripMenuItem();
            this.コピーToolStripMenuItem = new ToolStripMenuItem();
            this.貼り付けToolStripMenuItem = new ToolStripMenuItem();
            this.削除ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.すべて選択ToolStripMenuItem = new ToolStripMenuItem();
            this.tabPage2 = new TabPage();
            this.richTextBox2 = new RichTextBox();
            this.tabPage3 = new TabPage();
            this.richTextBox3 = new RichTextBox();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.groupBox2 = new GroupBox();
            this.listBox1 = new ListBox();
            this.button5 = new Button();
            this.openFileDialog1 = new OpenFileDialog();
            this.button6 = new Button();
            this.textBox2 = new TextBox();
            this.button7 = new Button();
            this.button3 = new Button();
            this.labelA = new Label();
            this.labelB = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.splitContainer1 = new SplitContainer();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new Point(13, 13);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(182, 20);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            this.comboBox1.Format += new ListControlConvertEventHandler(this.comboBox1_Format);
            this.comboBox1.TextChanged += new EventHandler(this.comboBox1_TextChanged);
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new Point(201, 10);
            this.button1.Name = "button1";
            this.button1.Size = new Size(50, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "追加";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Enabled = false;
            this.button2.Location = new Point(257, 10);
            this.button2.Name = "button2";
            this.button2.Size = new Size(50, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "修正";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // textBox1
            // 
            this.textBox1.AllowDrop = true;
            this.textBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.textBox1.Location = new Point(93, 40);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(367, 19);
            this.textBox1.TabIndex = 7;
            this.toolTip1.SetToolTip(this.textBox1, "ファイル名の後に、オプション・パラメータ(引数)を指定できます。\n(ダブルクォーテーション括り、カンマ区切り)");
            this.textBox1.TextChanged += new EventHandler(this.comboBox1_TextChanged);
            this.textBox1.DragDrop += new DragEventHandler(this.textBox_DragDrop);
            this.textBox1.DragEnter += new DragEventHandler(this.textBox_DragEnter);
            // 
            // button4
            // 
            this.button4.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.button4.Location = new Point(466, 38);
            this.button4.Name = "button4";
            this.button4.Size = new Size(50, 23);
            this.button4.TabIndex = 8;
            this.button4.Text = "開く";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tabControl1);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(426, 242);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "処理内容";
            // 
            // tabControl1
            // 
            this.tabControl1.AllowDrop = true;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(3, 15);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(420, 224);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabControl1.DragEnter += new DragEventHandler(this.tabControl1_DragEnter);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.richTextBox1);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(412, 198);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "置換元";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // richTextBox1
            // 
            this.richTextBox1.AllowDrop = true;
            this.richTextBox1.ContextMenuStrip = this.contextMenuStrip;
            this.richTextBox1.Dock = DockStyle.Fill;
            this.richTextBox1.EnableAutoDragDrop = true;
            this.richTextBox1.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.richTextBox1.Location = new Point(3, 3);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new Size(406, 192);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            this.richTextBox1.TextChanged += new EventHandler(this.richTextBox1_TextChanged);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.元に戻すToolStripMenuItem,
            this.toolStripSeparator1,
            this.切り取りToolStripMenuItem,
            this.コピーToolStripMenuItem,
            this.貼り付けToolStripMenuItem,
            this.削除ToolStripMenuItem,
            this.toolStripSeparator2,
            this.すべて選択ToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new Size(144, 148);
            this.contextMenuStrip.Opening += new CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // 元に戻すToolStripMenuItem
            // 
            this.元に戻すToolStripMenuItem.Name = "元に戻すToolStripMenuItem";
            this.元に戻すToolStripMenuItem.Size = new Size(143, 22);
            this.元に戻すToolStripMenuItem.Text = "元に戻す(&U)";
            this.元に戻すToolStripMenuItem.Click += new EventHandler(this.元に戻すToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(140, 6);
            // 
            // 切り取りToolStripMenuItem
            // 
            this.切り取りToolStripMenuItem.Name = "切り取りToolStripMenuItem";
            this.切り取りToolStripMenuItem.Size = new Size(143, 22);
            this.切り取りToolStripMenuItem.Text = "切り取り(&T)";
            this.切り取りToolStripMenuItem.Click += new EventHandler(this.切り取りToolStripMenuItem_Click);
            // 
            // コピーToolStripMenuItem
            // 
            this.コピーToolStripMenuItem.Name = "コピーToolStripMenuItem";
            this.コピーToolStripMenuItem.Size = new Size(143, 22);
            this.コピーToolStripMenuItem.Text = "コピー(&C)";
            this.コピーToolStripMenuItem.Click += new EventHandler(this.コピーToolStripMenuItem_Click);
            // 
            // 貼り付けToolStripMenuItem
            // 
            this.貼り付けToolStripMenuItem.Name = "貼り付けToolStripMenuItem";
            this.貼り付けToolStripMenuItem.Size = new Size(143, 22);
            this.貼り付けToolStripMenuItem.Text = "貼り付け(&P)";
            this.貼り付けToolStripMenuItem.Click += new EventHandler(this.貼り付けToolStripMenuItem_Click);
            // 
            // 削除ToolStripMenuItem
            // 
            this.削除ToolStripMenuItem.Name = "削除ToolStripMenuItem";
            this.削除ToolStripMenuItem.Size = new Size(143, 22);
            this.削除ToolStripMenuItem.Text = "削除(&D)";
            this.削除ToolStripMenuItem.Click += new EventHandler(this.削除ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(140, 6);
            // 
            // すべて選択ToolStripMenuItem
            // 
            this.すべて選択ToolStripMenuItem.Name = "すべて選択ToolStripMenuItem";
            this.すべて選択ToolStripMenuItem.Size = new Size(143, 22);
            this.すべて選択ToolStripMenuItem.Text = "すべて選択(&A)";
            this.すべて選択ToolStripMenuItem.Click += new EventHandler(this.すべて選択ToolStripMenuItem_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.richTextBox2);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(412, 198);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "置換文字列";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // richTextBox2
            // 
            this.richTextBox2.ContextMenuStrip = this.contextMenuStrip;
            this.richTextBox2.Dock = DockStyle.Fill;
            this.richTextBox2.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.richTextBox2.Location = new Point(3, 3);
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.Size = new Size(406, 192);
            this.richTextBox2.TabIndex = 3;
            this.richTextBox2.Text = "";
            this.richTextBox2.TextChanged += new EventHandler(this.comboBox1_TextChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.richTextBox3);
            this.tabPage3.Location = new Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new Size(412, 198);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "プレビュー";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // richTextBox3
            // 
            this.richTextBox3.AcceptsTab = true;
            this.richTextBox3.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.richTextBox3.ContextMenuStrip = this.contextMenuStrip;
            this.richTextBox3.EnableAutoDragDrop = true;
            this.richTextBox3.Font = new Font("MS UI Gothic", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.richTextBox3.Location = new Point(3, 3);
            this.richTextBox3.Name = "richTextBox3";
            this.richTextBox3.ReadOnly = true;
            this.richTextBox3.Size = new Size(406, 192);
            this.richTextBox3.TabIndex = 3;
            this.richTextBox3.Text = "";
            // 
            // radioButton1
            // 
            this.radioButton1.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new Point(436, 13);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(80, 16);
            this.radioButton1.TabIndex = 4;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "末尾に追記";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            this.radioButton1.TextChanged += new EventHandler(this.comboBox1_TextChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new Point(522, 13);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(47, 16);
            this.radioButton2.TabIndex = 5;
            this.radioButton2.Text = "置換";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.TextChanged += new EventHandler(this.comboBox1_TextChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.listBox1);
            this.groupBox2.Dock = DockStyle.Fill;
            this.groupBox2.Location = new Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(138, 242);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "定義一覧";
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 12;
            this.listBox1.Location = new Point(8, 17);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new Size(125, 220);
            this.listBox1.TabIndex = 0;
            this.toolTip1.SetToolTip(this.listBox1, resources.GetString("listBox1.ToolTip"));
            this.listBox1.KeyDown += new KeyEventHandler(this.listBox1_KeyDown);
            this.listBox1.KeyUp += new KeyEventHandler(this.listBox1_KeyUp);
            this.listBox1.MouseDown += new MouseEventHandler(this.listBox1_MouseDown);
            this.listBox1.MouseLeave += new EventHandler(this.listBox1_MouseLeave);
            this.listBox1.MouseMove += new MouseEventHandler(this.listBox1_MouseMove);
            this.listBox1.MouseUp += new MouseEventHandler(this.listBox1_MouseUp);
            // 
            // button5
            // 
            this.button5.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.button5.Location = new Point(522, 38);
            this.button5.Name = "button5";
            this.button5.Size = new Size(50, 23);
            this.button5.TabIndex = 9;
            this.button5.Text = "実行";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // button6
            // 
            this.button6.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.button6.Location = new Point(466, 63);
            this.button6.Name = "button6";
            this.button6.Size = new Size(50, 23);
            this.button6.TabIndex = 12;
            this.button6.Text = "開く";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new EventHandler(this.button_Click);
            // 
            // textBox2
            // 
            this.textBox2.AllowDrop = true;
            this.textBox2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.textBox2.Location = new Point(93, 65);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Size(367, 19);
            this.textBox2.TabIndex = 11;
            this.toolTip1.SetToolTip(this.textBox2, "ファイル名の後に、テキストエンコーディングを指定できます。\n(ダブルクォーテーション括り、カンマ区切り)");
            this.textBox2.TextChanged += new EventHandler(this.comboBox1_TextChanged);
            this.textBox2.DragDrop += new DragEventHandler(this.textBox_DragDrop);
            this.textBox2.DragEnter += new DragEventHandler(this.textBox_DragEnter);
            // 
            // button7
            // 
            this.button7.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.button7.Location = new Point(522, 63);
            this.button7.Name = "button7";
            this.button7.Size = new Size(50, 23);
            this.button7.TabIndex = 13;
            this.button7.Text = "実行";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new EventHandler(this.button7_Click);
            // 
            // button3
            // 
            this.button3.Enabled = false;
            this.button3.Location = new Point(313, 10);
            this.button3.Name = "button3";
            this.button3.Size = new Size(50, 23);
            this.button3.TabIndex = 3;
            this.button3.Text = "削除";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // labelA
            // 
            this.labelA.AutoSize = true;
            this.labelA.Location = new Point(14, 43);
            this.labelA.Name = "labelA";
            this.labelA.Size = new Size(73, 12);
            this.labelA.TabIndex = 6;
            this.labelA.Text = "実行ファイル ：";
            // 
            // labelB
            // 
            this.labelB.AutoSize = true;
            this.labelB.Location = new Point(14, 68);
            this.labelB.Name = "labelB";
            this.labelB.Size = new Size(73, 12);
            this.labelB.TabIndex = 10;
            this.labelB.Text = "処理ファイル ：";
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 150;
            this.toolTip1.ReshowDelay = 100;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.splitContainer1.Location = new Point(8, 92);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel1MinSize = 200;
            this.splitContainer1.Panel2.Controls.Add(this.groupBox2);
            this.splitContainer1.Panel2MinSize = 100;
            this.splitContainer1.Size = new Size(568, 242);
            this.splitContainer1.SplitterDistance = 426;
            this.splitContainer1.TabIndex = 16;
            // 
            // RegexForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(584, 341);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.labelB);
            this.Controls.Add(this.labelA);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.Icon = ヤフオク_取引管理アプリ.Properties.Resources.main;
            this.KeyPreview = true;
            this.MinimumSize = new Size(540, 320);
            this.Name = "RegexForm";
            this.Text = "ヤフオク!取引管理アプリ  - 追記・置換";
            this.FormClosing += new FormClosingEventHandler(this.RegexForm_FormClosing);
            this.Load += new EventHandler(this.RegexForm_Load);
            this.Shown += new EventHandler(this.RegexForm_Shown);
            this.SizeChanged += new EventHandler(this.RegexForm_SizeChanged);
            this.KeyUp += new KeyEventHandler(this.listBox1_KeyUp);
            this.groupBox1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

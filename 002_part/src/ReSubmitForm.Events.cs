/*
 * Handles the events of a WinForms form for re-listing an item: previews of re-listing end dates
 * and price cuts, a shipping-method editor, tab-driven window sizing, embedded browsers, and
 * editable preset lists with a shared context menu. Edits to the shipping inputs are compared
 * against the saved ShipItem and tinted, using selectFlag, focusFlag and toolTipFlag to stop
 * handlers that trigger each other from refreshing twice. Long work runs on backgroundWorker1 in
 * modes 0, 1 and 2. Each mode reports progress to the modal exForm and returns its mode as the
 * result, and RunWorkerCompleted acts on that result. GetDiff compares submitted form fields with
 * the hidden inputs of a saved page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
    public partial class ReSubmitForm : Form
    {
        #region - Events -

        /// <summary>
        /// Rebuilds labelReSubmit with one end date per re-listing. The count of re-listings is
        /// exComboBox3.SelectedIndex, so index 0 gives an empty label. The period comes from the
        /// EndTimeItem chosen in exComboBox2.
        /// </summary>
        private void exComboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Without a chosen period there is no duration to add, so the label is left as it
                // was.
                if (exComboBox2.SelectedIndex == -1)
                    return;


                EndTimeItem endTimeItem = (EndTimeItem)exComboBox2.SelectedItem;
                int duration = endTimeItem.GetDuration(startDate);
                int closingDate = endTimeItem.GetClosingDate(startDate);

                labelReSubmit.Text = string.Empty;

                for (int i = 0; i < exComboBox3.SelectedIndex; i++)
                {
                    // Each re-listing adds one full duration to the start, offset by the
                    // closing-date shift; e.g. duration 3, closingDate 3 gives end dates at
                    // start+6, start+9, start+12 for SelectedIndex 3.
                    DateTime endTime = startDate.AddDays(duration * (i + 1) + closingDate);
                    labelReSubmit.Text += string.Format("{0} 回目：{1:MM月dd日(ddd)}　", i + 1, endTime);
                }

                // The price-cut checkbox only makes sense when there is at least one re-listing.
                // exComboBox4 and its label also need that checkbox to be ticked.
                checkBox1.Enabled = exComboBox3.SelectedIndex > 0;
                exComboBox4.Enabled = labelPriceDown.Enabled = exComboBox3.SelectedIndex > 0 && checkBox1.Checked;

                // The price-cut preview depends on the re-listing count, so it is refreshed here
                // as well.
                exComboBox4_SelectedIndexChanged(sender, e);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Previews the price for each re-listing. Every round multiplies the previous price by
        /// (100 - rate)/100 using integer division, which truncates.
        /// </summary>
        private void exComboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The starting price comes from whichever of the two price inputs its radio button
                // selects.
                int price = radioButton1.Checked ? (int)numericUpDown1.Value : (int)numericUpDown2.Value;
                // The rate is a multiple of 5 percent. SelectedIndex 0 gives 5 and index 1 gives
                // 10, and an index of -1 gives 0, which leaves the price unchanged.
                int rate = (exComboBox4.SelectedIndex + 1) * 5;

                labelPriceDown.Text = string.Empty;

                for (int i = 0; i < exComboBox3.SelectedIndex; i++)
                {
                    // Example: price 1000 with rate 10 over two rounds gives 1000*90/100 = 900,
                    // then 900*90/100 = 810.
                    price = price * (100 - rate) / 100;
                    labelPriceDown.Text += string.Format("{0} 回目：{1:#,0}円　", i + 1, price);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Shared TextChanged handler for the preset combo boxes. It selects a list entry when the
        /// typed text matches one exactly, and tints the box pale orange when it doesn't. Any
        /// exception is swallowed.
        /// </summary>
        private void exComboBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = sender as ExComboBox;

                // The common text handler runs first, before the match check.
                textBox_TextChanged(sender, e);

                int index = exComboBox.Items.IndexOf(exComboBox.Text);
                if (index != -1)
                {
                    // Selecting the match raises SelectedIndexChanged, so typing a saved name
                    // behaves like picking it from the list.
                    exComboBox.SelectedIndex = index;
                    toolTip2.Hide(exComboBox);
                }
                else if (exComboBox.BackColor.Equals(SystemColors.Window))
                {
                    // The hint is shown only when the box still has its normal background, that
                    // is, on the first keystroke that leaves the list. It is not shown again on
                    // every later keystroke.
                    toolTip2.Show(toolTipText, exComboBox, 1500);
                }

                exComboBox.BackColor = index == -1 ? paleOrange : SystemColors.Window;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Matches the typed shipping name against each ShipItem.Name and selects the first entry
        /// whose name is equal. If none matches, the selection is left as it is.
        /// </summary>
        private void exComboBox11_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // selectFlag stops re-entry. Selecting an item below raises
                // exComboBox11_SelectedIndexChanged, which sees the flag and skips its own Set*
                // refresh, so the refresh runs once, here.
                if (selectFlag)
                    return;
                selectFlag = true;

                int index = 0;
                foreach (var item in exComboBox11.Items)
                {
                    if (string.Equals(((ShipItem)item).Name, exComboBox11.Text))
                    {
                        // Assigning the same index again is skipped so that no redundant
                        // SelectedIndexChanged is raised.
                        if (index != exComboBox11.SelectedIndex)
                            exComboBox11.SelectedIndex = index;
                        break;
                    }
                    index++;
                }

                textBox_TextChanged(sender, e);

                // The refresh runs only while the user is typing in the box, or when the text was
                // copied in from exComboBox12, which is the case exComboBox12_SelectedIndexChanged
                // produces.
                if (exComboBox11.Focused || string.Equals(exComboBox11.Text, exComboBox12.Text))
                {
                    SetEnabled();
                    SetBackColor();
                    SetLabelColor();
                }

                // Cleared again so that later selections made directly in the list do refresh.
                selectFlag = false;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Copies the chosen ShipItem into the URL, fee, checkbox and regional fee inputs. If
        /// nothing is selected, it clears them. A Value of -1 together with empty Text marks an
        /// input as blank, and SetBackColor treats that as needing input.
        /// </summary>
        private void exComboBox11_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (exComboBox11.SelectedIndex != -1)
                {
                    ShipItem shipItem = (ShipItem)exComboBox11.SelectedItem;

                    // Resetting toolTipFlag lets SetBackColor show the unsaved-changes hint again.
                    toolTipFlag = false;

                    if (!isBeta)
                        textBox5.Text = shipItem.URL;

                    if (radioButton18.Checked)
                        numericUpDown6.Value = shipItem.Price;
                    else
                    {
                        numericUpDown6.Value = -1;
                        numericUpDown6.Text = string.Empty;
                    }

                    // The assignment sits inside the condition. Because && short-circuits,
                    // checkBox18 takes the item's LongFlag only when radioButton18 is checked, and
                    // otherwise keeps its state.
                    if (radioButton18.Checked && (checkBox18.Checked = shipItem.LongFlag))
                    {
                        numericUpDown7.Value = shipItem.Hokkaido;
                        numericUpDown8.Value = shipItem.Okinawa;
                        numericUpDown9.Value = shipItem.Isolated;
                    }
                    else
                    {
                        numericUpDown7.Text = numericUpDown8.Text = numericUpDown9.Text = string.Empty;
                        numericUpDown7.Value = numericUpDown8.Value = numericUpDown9.Value = -1;
                    }
                }
                else
                {
                    checkBox18.Checked = false;

                    numericUpDown6.Text = numericUpDown7.Text = numericUpDown8.Text = numericUpDown9.Text = string.Empty;
                    numericUpDown6.Value = numericUpDown7.Value = numericUpDown8.Value = numericUpDown9.Value = -1;
                }

                // Set after the -1 assignments, so the spinners step by 1 whatever happened above.
                numericUpDown6.Increment = numericUpDown7.Increment = numericUpDown8.Increment = numericUpDown9.Increment = 1;

                // Records shipIndex and moves the caret, which 修正ToolStripMenuItem later relies
                // on.
                exComboBoxA_SelectedIndexChanged(sender, e);

                // While exComboBox11_TextChanged is driving the selection, it does the refresh
                // itself after this handler returns.
                if (!selectFlag)
                {
                    SetEnabled();
                    SetBackColor();
                    SetLabelColor();
                }

            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Takes a name from exComboBox12 into exComboBox11 as free text; index 0 is ignored. The
        /// old selection is cleared first with selectFlag set, so its handler blanks the inputs
        /// without a refresh.
        /// </summary>
        private void exComboBox12_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (exComboBox12.SelectedIndex > 0)
                {
                    selectFlag = true;
                    exComboBox11.SelectedIndex = -1;
                    selectFlag = false;
                    // focusFlag is true while Text is set. The resulting TextChanged refresh then
                    // presets the fee from the name in SetEnabled and tints it in SetBackColor.
                    focusFlag = true;
                    exComboBox11.Text = exComboBox12.Text;
                    focusFlag = false;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void exComboBox13_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // miniPref keeps the chosen index for later use. Only the label colours need
                // updating now.
                miniPref = exComboBox13.SelectedIndex;
                SetLabelColor();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Shared handler that records the last real selection of exComboBox7, 8 or 11 in
        /// bankIndex, payIndex or shipIndex. The context menu uses that index as the slot to
        /// overwrite. A selection of -1 leaves the stored index unchanged.
        /// </summary>
        private void exComboBoxA_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (((ExComboBox)sender).SelectedIndex != -1)
                {
                    if (exComboBox7.Equals(sender))
                        bankIndex = ((ExComboBox)sender).SelectedIndex;
                    if (exComboBox8.Equals(sender))
                        payIndex = ((ExComboBox)sender).SelectedIndex;
                    if (exComboBox11.Equals(sender))
                        shipIndex = ((ExComboBox)sender).SelectedIndex;

                    // Moves the caret to the end of the selected text rather than leaving the
                    // whole text selected.
                    if (!string.IsNullOrEmpty(((ExComboBox)sender).Text))
                        ((ExComboBox)sender).SelectionStart = ((ExComboBox)sender).Text.Length;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void exComboBoxB_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                SetLabelColor();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Tints each shipping input pale yellow when it is enabled and either blank (-1) or
        /// different from the selected ShipItem. exComboBox11 itself turns pale orange when
        /// anything differs, when the name doesn't match or when no item is selected.
        /// </summary>
        private void SetBackColor()
        {
            ShipItem si = exComboBox11.SelectedItem as ShipItem;

            textBox5.BackColor = textBox5.Enabled && si != null && !string.Equals(si.URL, textBox5.Text) ? paleYellow : SystemColors.Window;
            checkBox18.BackColor = checkBox18.Enabled && si != null && si.LongFlag != checkBox18.Checked ? paleYellow : SystemColors.Window;
            // The fee is also flagged when no saved item exists and it is being entered, either
            // through focus or through the preset from focusFlag, which marks it as not yet saved.
            numericUpDown6.BackColor = numericUpDown6.Enabled && (numericUpDown6.Value == -1 || (si == null && (focusFlag || numericUpDown6.Focused)) || (si != null && si.Price != (int)numericUpDown6.Value)) ? paleYellow : SystemColors.Window;
            numericUpDown7.BackColor = numericUpDown7.Enabled && (numericUpDown7.Value == -1 || (si != null && si.Hokkaido != (int)numericUpDown7.Value)) ? paleYellow : SystemColors.Window;
            numericUpDown8.BackColor = numericUpDown8.Enabled && (numericUpDown8.Value == -1 || (si != null && si.Okinawa != (int)numericUpDown8.Value)) ? paleYellow : SystemColors.Window;
            numericUpDown9.BackColor = numericUpDown9.Enabled && (numericUpDown9.Value == -1 || (si != null && si.Isolated != (int)numericUpDown9.Value)) ? paleYellow : SystemColors.Window;

            // This reads the colours just set above, so the tint rules above decide whether the
            // state counts as unsaved.
            bool unsaved = (si == null || !string.Equals(si.Name, exComboBox11.Text))
                || textBox5.BackColor != SystemColors.Window
                || checkBox18.BackColor != SystemColors.Window
                || numericUpDown6.BackColor != SystemColors.Window
                || numericUpDown7.BackColor != SystemColors.Window
                || numericUpDown8.BackColor != SystemColors.Window
                || numericUpDown9.BackColor != SystemColors.Window;

            // The hint is suppressed while toolTipFlag is set; otherwise it appears whenever
            // something is unsaved.
            if (unsaved && !toolTipFlag)
                toolTip2.Show(toolTipText, exComboBox11, 1500);
            else
                toolTip2.Hide(exComboBox11);

            exComboBox11.BackColor = unsaved ? paleOrange : SystemColors.Window;
        }

        /// <summary>
        /// Highlights labels whose combo boxes still need a choice for the shipping name chosen in
        /// exComboBox12. An index of 0 or less counts as unchosen.
        /// </summary>
        private void SetLabelColor()
        {
            // The three listed names require both label7's and label12's fields, and only when
            // radioButton18 is checked.
            bool needsSize = radioButton18.Checked
                && (string.Equals(exComboBox12.Text, "はこBOON")
                    || string.Equals(exComboBox12.Text, "ヤフネコ!パック (宅急便)")
                    || string.Equals(exComboBox12.Text, "ゆうパック (お手軽版)"));

            label7.BackColor = ((exComboBox9.SelectedIndex <= 0) & needsSize) ? paleYellow : SystemColors.Window;
            label12.BackColor = ((exComboBox10.SelectedIndex <= 0) & needsSize) ? paleYellow : SystemColors.Window;

            // label14's field is required for that single name only, whatever the radio button
            // state.
            label14.BackColor = (exComboBox13.SelectedIndex <= 0
                && string.Equals(exComboBox12.Text, "はこBOON mini")) ? paleYellow : SystemColors.Window;
        }

        /// <summary>
        /// Enables the fee inputs according to the shipping name typed in exComboBox11. The seven
        /// names in the fixed list disable manual fee entry. The regional fees also need checkBox18
        /// to be enabled and ticked.
        /// </summary>
        private void SetEnabled()
        {
            string value = exComboBox11.Text;

            bool fixedFee = string.Equals(value, "ヤフネコ!パック (ネコポス)")
                || string.Equals(value, "ヤフネコ!パック (宅急便ｺﾝﾊﾟｸﾄ)")
                || string.Equals(value, "ヤフネコ!パック (宅急便)")
                || string.Equals(value, "ゆうパケット (お手軽版)")
                || string.Equals(value, "ゆうパック (お手軽版)")
                || string.Equals(value, "はこBOON")
                || string.Equals(value, "はこBOON mini");

            // This is evaluated before checkBox18.Enabled is updated on the next line, while the
            // statement after it reads the updated value, so the order of these three statements
            // matters.
            labelNum6.Enabled = labelYen6.Enabled = numericUpDown6.Enabled = radioButton18.Enabled && radioButton18.Checked && !fixedFee;

            checkBox18.Enabled = radioButton18.Enabled && radioButton18.Checked && !fixedFee;

            labelNum7.Enabled = labelYen7.Enabled = numericUpDown7.Enabled
                = labelNum8.Enabled = labelYen8.Enabled = numericUpDown8.Enabled
                = labelNum9.Enabled = labelYen9.Enabled = numericUpDown9.Enabled
                = radioButton18.Enabled && checkBox18.Enabled && checkBox18.Checked;
            // The second panel is shown for one name only and collapsed for every other.
            splitContainer1.Panel2Collapsed = !string.Equals(exComboBox11.Text, "はこBOON mini");

            // A preset fee is filled in only for a name with no saved entry that was copied in
            // with focusFlag set. It is -1 when radioButton18 is off or the name is not in the
            // table.
            if (exComboBox11.SelectedIndex == -1 && focusFlag)
                numericUpDown6.Value = !radioButton18.Checked ? -1 : string.Equals(value, "ヤフネコ!パック (ネコポス)") ? 205
                    : string.Equals(value, "ゆうパケット (お手軽版)") ? 205
                    : string.Equals(value, "レターパックプラス") ? 510
                    : string.Equals(value, "レターパックライト") ? 360
                    : string.Equals(value, "ゆうパケット") ? 250
                    : string.Equals(value, "ゆうメール") ? 180
                    : string.Equals(value, "クリックポスト") ? 164
                    : string.Equals(value, "定形外郵便") ? 120
                    : string.Equals(value, "定形郵便") ? 82 : -1;
        }

        /// <summary>
        /// Sets the window behaviour for the selected tab from its Tag. Tags 2 and 3 can be resized
        /// and maximized. Every other tag is locked at minSize in the normal state.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (tabControl1.SelectedIndex == -1)
                    return;
                // Convert.ToInt32 on a null Tag yields 0, so an untagged tab counts as a
                // fixed-size tab.
                int tag = Convert.ToInt32(tabControl1.SelectedTab.Tag);
                if (tag != 2 && tag != 3)
                {
                    WindowState = FormWindowState.Normal;
                    Size = MaximumSize = minSize;
                    MaximizeBox = false;
                }
                else if (WindowState == FormWindowState.Normal)
                {
                    // Size.Empty removes the size cap, and formSize restores the last size the
                    // user chose on these tabs. When the window is maximized, it is left as it is.
                    MaximumSize = Size.Empty;
                    Size = formSize;
                    MaximizeBox = true;
                }

                if (tag == 3)
                {
                    // The preview is rebuilt each time the tab is opened, so it reflects the
                    // current title and description.
                    webBrowser1.DocumentText = GetExplainHtml();
                    if (webBrowser1.Document != null)
                        webBrowser1.Document.Focus();
                }

                if (tag == 5)
                {
                    // infoFlag starts a fresh fetch in mode 2. DocumentCompleted on webBrowser2
                    // clears it, so revisiting the tab doesn't fetch again.
                    if (infoFlag)
                    {
                        backgroundWorker1.RunWorkerAsync(2);

                        if (exForm == null || exForm.IsDisposed)
                            exForm = new ExForm(exForm_CancelEvent);

                        // The cancel button is disabled for this fetch.
                        exForm.button.Enabled = false;

                        // ShowDialog blocks here until DocumentCompleted or RunWorkerCompleted
                        // closes exForm.
                        if (!exForm.Visible)
                            exForm.ShowDialog(this);
                    }

                    if (webBrowser2.Document != null)
                        webBrowser2.Document.Focus();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Keeps formSize in step with the user's resizing, but only on the resizable tabs and in
        /// the normal state. Maximizing or the fixed-size tabs therefore never overwrite it.
        /// </summary>
        private void ReSubmitForm_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (tabControl1.SelectedIndex == -1)
                    return;
                int tag = Convert.ToInt32(tabControl1.SelectedTab.Tag);
                if ((tag == 2 || tag == 3) && WindowState == FormWindowState.Normal)
                    formSize = Size;
            }
            catch (Exception) { }
        }

        private void webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Cancelling suppresses every new window or popup the embedded browsers try to
                // open.
                e.Cancel = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Maps Ctrl+C and Ctrl+A to the document's Copy and SelectAll commands.
        /// </summary>
        private void webBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                WebBrowser webBrowser = (WebBrowser)sender;
                if (e.Control && e.KeyCode == Keys.C)
                    webBrowser.Document.ExecCommand("Copy", false, null);
                if (e.Control && e.KeyCode == Keys.A)
                    webBrowser.Document.ExecCommand("SelectAll", false, null);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                WebBrowser webBrowser = (WebBrowser)sender;
                // The progress dialog opened for a page load is closed once the page has rendered.
                if (exForm != null && !exForm.IsDisposed && exForm.Visible)
                    exForm.Close();
                // Only the info browser clears infoFlag, which marks the auction information as
                // loaded.
                if (webBrowser2.Equals(sender))
                    infoFlag = false;
                webBrowser.Document.Focus();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Fills the resource template by replacing its body and title marker comments. The
        /// description is converted from textBox2 by GetDescription. The title is inserted as
        /// typed.
        /// </summary>
        private string GetExplainHtml()
        {
            string text = Properties.Resources.explain;
            string description = GetDescription(textBox2.Text);
            return text.Replace("<!--<&body>-->", description).Replace("<!--<&title>-->", textBox1.Text);
        }

        /// <summary>
        /// Runs on the worker thread. e.Argument selects the job and e.Result returns the same
        /// number, which RunWorkerCompleted reads as state. An exception thrown here reaches
        /// RunWorkerCompleted as e.Error.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker backgroundWorker = (System.ComponentModel.BackgroundWorker)sender;
            // Mode 0 parses the stored page and fills the form, mode 1 re-lists the item and mode
            // 2 fetches the auction information.
            int mode = Convert.ToInt32(e.Argument);
            if (mode == 0)
            {
                // A progress value of -1 switches the progress bar to marquee in ProgressChanged,
                // because these steps have no measurable progress.
                backgroundWorker.ReportProgress(-1, "設定中･･･。");

                string html = itemData.Tag as string;
                GetDictionary(html);

                // SetValues touches controls, so it is marshalled to the UI thread with Invoke.
                // The worker waits for it to finish.
                Invoke(new voidDelegate(SetValues));

                e.Result = 0;
            }
            if (mode == 1)
            {
                backgroundWorker.ReportProgress(-1, "準備中･･･。");

                GetValues();

                // The page is built from the values just collected by GetValues, so the order
                // GetValues, Preview, ReSubmit is required.
                string html = Preview();
                System.Threading.Thread.Sleep(100);
                backgroundWorker.ReportProgress(-1, "再出品中･･･。");

                if (ReSubmit(html))
                {
                    e.Result = 1;

                    // Only items whose Type is 1 get their open flag, date, title and price
                    // updated locally after a successful re-listing.
                    if (itemData.Type == 1)
                    {
                        itemData.IsOpened = true;
                        itemData.Date = NtpDateTime.Today;
                        itemData.Title = textBox1.Text;
                        itemData.Price = radioButton1.Checked ? (int)numericUpDown1.Value : (int)numericUpDown2.Value;
                    }

                    infoFlag = true;
                }
                else
                {
                    // Throwing turns the failure into e.Error, so RunWorkerCompleted shows it on
                    // exForm instead of closing.
                    throw new Exception("再出品に失敗しました。");
                }
            }
            // For mode 2, info.DoWork fills info, and info.Table is shown later in webBrowser2.
            if (mode == 2)
            {
                backgroundWorker.ReportProgress(-1, "オークション情報の取得中･･･。");
                info.DoWork(exWebClient, itemData);
                e.Result = 2;
            }
        }

        /// <summary>
        /// Updates exForm from progress reports. A negative value means indeterminate (marquee), -2
        /// also disables the cancel button, and 0 or more sets the bar value.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                exForm.progressBar.Style = e.ProgressPercentage >= 0 ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
                if (e.ProgressPercentage == -2)
                    exForm.button.Enabled = false;
                if (e.ProgressPercentage >= 0)
                    exForm.progressBar.Value = e.ProgressPercentage;
                if (e.UserState != null)
                    exForm.label.Text = "★ " + e.UserState.ToString();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Handles the result on the UI thread. state is the mode number, or 32 after an error,
        /// after cancellation or when there is no result.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            int state = e.Error == null && !e.Cancelled && e.Result != null ? (int)e.Result : 32;

            try
            {
                if (e.Error != null)
                {
                    if (exForm != null && !exForm.IsDisposed)
                        exForm.SetError(e.Error);

                    // When the initial load has not succeeded, the form can't be used. button1
                    // becomes a close button returning Abort, and every other control on tabPage1
                    // is disabled.
                    if (!loadFlag)
                    {
                        button1.Text = "閉じる";
                        button1.DialogResult = DialogResult.Abort;

                        foreach (Control c in tabPage1.Controls)
                            c.Enabled = object.Equals(c, button1);
                    }
                }
                else if (!e.Cancelled)
                {
                    // loadFlag records that the initial load succeeded, so later errors leave the
                    // form usable.
                    if (state == 0)
                        loadFlag = true;

                    if (state == 1)
                    {
                        button1.Text = "閉じる";
                        button1.DialogResult = DialogResult.OK;
                        // The short pause lets the final status stay visible before the form
                        // closes with DialogResult.OK.
                        System.Threading.Thread.Sleep(500);
                        Close();
                    }

                    if (state == 2)
                        webBrowser2.DocumentText = info.Table;

                    // A result of 255 disables button1.
                    if (state == 255)
                        button1.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                // exForm is left open when its button already carries the close label.
                if (exForm != null && !exForm.IsDisposed && exForm.Visible && !exForm.button.Text.Equals("閉じる"))
                    exForm.Close();

                Enabled = true;
                // The shipping controls' enabled states were worked out while the form was disabled
                // (every control then reads Enabled=false), so they are worked out again.
                if (state == 0) { SetEnabled(); SetBackColor(); SetLabelColor(); }
            }
        }

        /// <summary>
        /// Passed to the ExForm constructor as its cancel callback; it asks backgroundWorker1 to
        /// cancel.
        /// </summary>
        private void exForm_CancelEvent(object sender, EventArgs e)
        {
            try
            {
                backgroundWorker1.CancelAsync();
            }
            catch (Exception) { }
        }
        #endregion

        #region - その他のメソッド -

        /// <summary>
        /// Compares the submitted fields with the hidden inputs of the auction form in
        /// resubmit.html, read as Shift-JIS from the startup folder. Result [0] holds submitted
        /// fields that the page lacks or that differ, [1] page fields not submitted, and [2] the
        /// page's values where both have the name but the values differ.
        /// </summary>
        public Dictionary<string, string>[] GetDiff(NameValueCollection data)
        {
            string filePath = Path.Combine(Application.StartupPath, "resubmit.html");
            string html = File.ReadAllText(filePath, System.Text.Encoding.GetEncoding("Shift-JIS"));

            // (?:.|\n) lets the lazy match run across newlines, which . alone does not match. Only
            // the first form with this exact opening tag is used, and a missing form gives an
            // empty string.
            string form = Regex.Match(html, @"<form method=""post"" name=""auction"">(?<form>(?:.|\n)+?)</form>").Groups["form"].Value;
            // Each hidden input must list type, name and value in that order within one line, or
            // it is not matched.
            MatchCollection matches = Regex.Matches(form, @"<input.*?type=""hidden"".*?name=""(?<name>.*?)"".*?value=""(?<value>(?:.|\n)*?)"".*?>");

            Dictionary<string, string> submitted = new Dictionary<string, string>();
            Dictionary<string, string> pageOnly = new Dictionary<string, string>();
            Dictionary<string, string> pageDiff = new Dictionary<string, string>();

            // NameValueCollection yields each key once, and data[name] joins repeated values with
            // commas, so Add here never meets a duplicate key.
            foreach (string name in data)
            {
                string value = data[name];
                submitted.Add(name, value);
            }

            // Example: data a=1, b=2 against page inputs a=1, b=3, c=4 gives [0] {b=2}, [1] {c=4},
            // [2] {b=3}. For repeated page names, the first value is the one kept.
            foreach (Match match in matches)
            {
                string name = match.Groups["name"].Value;
                string value = match.Groups["value"].Value;

                if (submitted.ContainsKey(name))
                {
                    // Equal values are removed, so submitted ends up with only the fields that differ
                    // or that the page lacks.
                    if (string.Equals(value, submitted[name]))
                        submitted.Remove(name);
                    else if (!pageDiff.ContainsKey(name))
                        pageDiff.Add(name, value);
                }
                else if (!pageOnly.ContainsKey(name))
                    pageOnly.Add(name, value);
            }
            return new Dictionary<string, string>[3] { submitted, pageOnly, pageDiff };
        }

        /// <summary>
        /// Whole seconds from unix_epoch to the UTC form of date; fractions of a second are
        /// dropped.
        /// </summary>
        private static long GetUnixTime(DateTime date)
        {
            return (long)(date.ToUniversalTime() - unix_epoch).TotalSeconds;
        }

        private static DateTime GetDateTime(string unix_time)
        {
            int time;
            // An unparsable string leaves time at 0, so the result is unix_epoch itself in local
            // time.
            int.TryParse(unix_time, out time);
            return GetDateTime(time);
        }

        private static DateTime GetDateTime(int val)
        {
            return unix_epoch.AddSeconds(val).ToLocalTime();
        }
        #endregion

        #region - 入力支援 -

        /// <summary>
        /// Prepares the shared list menu for exComboBox7, 8 or 11 (any other source uses
        /// shipIndex). It stores the candidate entry in contextMenuStrip1.Tag and the slot to
        /// overwrite in 修正's Tag, then enables each item.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)sender).SourceControl;
                int selectedIndex = exComboBox.SelectedIndex;
                int modifyIndex = exComboBox7.Equals(exComboBox) ? bankIndex : exComboBox8.Equals(exComboBox) ? payIndex : shipIndex;

                修正ToolStripMenuItem.Tag = modifyIndex;

                // For the shipping box, the candidate is a ShipItem built from the current inputs,
                // including any -1 blanks. The other boxes store plain text.
                object obj = exComboBox11.Equals(exComboBox)
                    ? new ShipItem(exComboBox.Text, textBox5.Text, (int)numericUpDown6.Value, checkBox18.Checked, (int)numericUpDown7.Value, (int)numericUpDown8.Value, (int)numericUpDown9.Value)
                    : (object)exComboBox.Text;

                contextMenuStrip1.Tag = obj;

                追加ToolStripMenuItem.Enabled = !string.IsNullOrEmpty(exComboBox.Text) && !exComboBox.Items.Contains(exComboBox.Text);
                // Overwriting needs a remembered slot that is still in range. It also requires the
                // candidate to differ from the current selection, as decided by Equals.
                修正ToolStripMenuItem.Enabled = !string.IsNullOrEmpty(exComboBox.Text) && modifyIndex != -1 && modifyIndex < exComboBox.Items.Count && (exComboBox.SelectedIndex == -1 || !exComboBox.SelectedItem.Equals(obj));
                削除ToolStripMenuItem.Enabled = !(selectedIndex == -1);
                上へToolStripMenuItem.Enabled = selectedIndex != -1 && selectedIndex > 0;
                下へToolStripMenuItem.Enabled = selectedIndex != -1 && selectedIndex < exComboBox.Items.Count - 1;
                // Cut and copy need a non-empty selection.
                切り取りToolStripMenuItem.Enabled = コピーToolStripMenuItem.Enabled = !string.IsNullOrEmpty(exComboBox.SelectedText);
                貼り付けToolStripMenuItem.Enabled = Clipboard.ContainsText();
            }
            catch (Exception) { }
        }

        private void 追加ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
                object obj = contextMenuStrip1.Tag;

                // CheckItem shows its own message on failure, so this just returns.
                if (!CheckItem(exComboBox, obj, false)) return;

                // Items.Add returns the new index, which is selected straight away.
                exComboBox.SelectedIndex = exComboBox.Items.Add(obj);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Replaces the entry at the slot remembered when the menu opened with the candidate.
        /// CheckItem skips the 10-item limit because the count stays the same.
        /// </summary>
        private void 修正ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripDropDownItem toolStripDropDownItem = (ToolStripDropDownItem)sender;
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)toolStripDropDownItem.Owner).SourceControl;
                object obj = contextMenuStrip1.Tag;

                if (!CheckItem(exComboBox, obj, true)) return;

                int index = Convert.ToInt32(toolStripDropDownItem.Tag);
                // Inserting first shifts the old entry to index+1, which is then removed. Example:
                // [A,B,C] with index 1 becomes [A,X,B,C], then [A,X,C].
                exComboBox.Items.Insert(index, obj);
                exComboBox.Items.RemoveAt(index + 1);
                exComboBox.SelectedIndex = index;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void 削除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
                int selectedIndex = exComboBox.SelectedIndex;

                // The menu enables this only when there is a selection, so selectedIndex is at
                // least 0.
                exComboBox.Items.RemoveAt(selectedIndex);

                // The selection moves to the new last entry when the last one was removed.
                // Example: deleting index 2 of 3 selects index 1, and deleting the only entry
                // gives -1.
                if (selectedIndex >= exComboBox.Items.Count)
                    selectedIndex = exComboBox.Items.Count - 1;

                exComboBox.SelectedIndex = selectedIndex;

                // With the list empty, the text is cleared as well.
                if (exComboBox.Items.Count == 0)
                    exComboBox.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void 上へToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
                int selectedIndex = exComboBox.SelectedIndex;
                object obj = exComboBox.SelectedItem;

                // Enabled only when the selection is above index 0. A second copy is inserted one
                // slot up, then the original, now at selectedIndex+1, is removed. Example: [A,B,C]
                // with 2 selected becomes [A,C,B,C], then [A,C,B].
                exComboBox.Items.Insert(selectedIndex - 1, obj);
                exComboBox.Items.RemoveAt(selectedIndex + 1);
                exComboBox.SelectedIndex = selectedIndex - 1;

            }
            catch (Exception ex)
            {
                ShowError(ex);
            }

        }
        private void 下へToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
                int selectedIndex = exComboBox.SelectedIndex;
                object obj = exComboBox.SelectedItem;

                // The copy goes two slots down, because the original still sits above it. Removing
                // the original then leaves it one slot lower. Example: [A,B,C] with 0 selected
                // becomes [A,B,A,C], then [B,A,C].
                exComboBox.Items.Insert(selectedIndex + 2, obj);
                exComboBox.Items.RemoveAt(selectedIndex);
                exComboBox.SelectedIndex = selectedIndex + 1;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void 切り取りToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;

                string text = exComboBox.Text;
                string selectedText = exComboBox.SelectedText;
                int selectionStart = exComboBox.SelectionStart;
                int selectionLength = exComboBox.SelectionLength;
                // The text is rebuilt without the selected span, then the captured selection goes
                // to the clipboard.
                exComboBox.Text = text.Substring(0, selectionStart) + text.Substring(selectionStart + selectionLength);
                Clipboard.SetText(selectedText);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void コピーToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
                Clipboard.SetText(exComboBox.SelectedText);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void 貼り付けToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ExComboBox exComboBox = (ExComboBox)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
                string s = Clipboard.GetText();
                int selectionStart = exComboBox.SelectionStart;
                // The clipboard text is inserted at the caret. Any selected text is kept, not
                // replaced.
                exComboBox.Text = exComboBox.Text.Insert(selectionStart, s);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Validates a candidate list entry and shows a message for the first failed check. The
        /// checks are length, then ShipItem rules, then duplicates, then the 10-entry limit, which
        /// applies only when adding.
        /// </summary>
        private bool CheckItem(ExComboBox exComboBox, object obj, bool modify)
        {
            string s = obj.ToString();

            int length = GetTextLength(s);
            int maxLength = 15;

            // The limit is 30 units as counted by GetTextLength. The message expresses it as 15
            // full-width characters.
            if (length > maxLength * 2)
            {
                string msg = string.Format("文字数が上限(全角{0:#,0}文字)を超えています。", maxLength).PadRight(Program.MsgPad);
                ShowError(msg, MessageBoxIcon.Exclamation);
                return false;
            }

            if (obj.GetType().Equals(typeof(ShipItem)))
            {
                ShipItem item = (ShipItem)obj;

                if (!CheckShipItem(item))
                    return false;
            }

            // Items.Contains uses Equals, so a ShipItem identical to an existing one counts as
            // already registered.
            if (exComboBox.Items.Contains(obj))
            {
                string msg = string.Format("『{0}』は、既に登録されています。", obj).PadRight(Program.MsgPad);
                ShowError(msg, MessageBoxIcon.Exclamation);
                return false;
            }

            if (exComboBox.Items.Count >= 10 && !modify)
            {
                string msg = string.Format("登録出来る最大数は、10種類迄です。", obj).PadRight(Program.MsgPad);
                ShowError(msg, MessageBoxIcon.Exclamation);
                return false;
            }

            return true;
        }
        #endregion      
    }
}

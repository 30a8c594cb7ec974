/*
 * Validates the shipping method chosen on the resubmit form and handles the right-click menu of
 * the form's embedded web browser. CheckShipItem runs its checks in a fixed order; the first
 * failing rule shows a padded exclamation message through ShowError and returns false, so later
 * rules are not evaluated. The menu handlers each find the right-clicked browser through the
 * menu's SourceControl and run script in its page to read the selection, copy it, select
 * everything, or send it to an external memo program.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
    public partial class ReSubmitForm : Form
    {
        /// <summary>
        /// 出品時に選択した配送項目の精査
        /// </summary>
        /// <param name="item">選択した配送方法</param>
        /// <returns>は精査結果</returns>
        private bool CheckShipItem(ShipItem item)
        {
            //選択した配送方法のJSONファイルにURLを指定しているか
            if (!string.IsNullOrEmpty(item.URL))
            {
                //料金も設定しているか?
                if (item.Price >= 0)
                {
                    // A Price of 0 or more means a flat fee was entered (negative means blank), so
                    // a fee of 0 together with a URL is also rejected.
                    string s1 = "全国一律送料(税込)と料金表ページURLの両方を設定する事はできません。";
                    string s2 = s1.PadRight(Program.MsgPad);
                    ShowError(s2, MessageBoxIcon.Exclamation);
                    return false;
                }
                //URLの形式は正しいか?
                if (!System.Text.RegularExpressions.Regex.Match(item.URL, @"^[h|H][t|T][t|T][p|P](s|S)?://.+?").Success)
                {
                    string s1 = "料金表ページURLの値が不正です。";
                    string s2 = s1.PadRight(Program.MsgPad);
                    ShowError(s2, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            //”はこBOON”は休止中
            if (item.Equals("はこBOON"))
            {
                string s1 = "「はこBOON」休止中の為、登録できません。";
                string s2 = s1.PadRight(Program.MsgPad);
                ShowError(s2, MessageBoxIcon.Exclamation);
                return false;
            }
            //配送方法によって固有の条件を設けている場合はここで検証する
            //”送料かんたん表示”が有効化?
            if (radioButton18.Checked)
            {
                //”送料かんたん表示可能”な場合
                if (item.Equals("ヤフネコ!パック (宅急便)")
                    || item.Equals("ゆうパック (お手軽版)")
                    || item.Equals("はこBOON")
                    )
                {
                    //サイズと重量が適切に選択できているかどうか
                    if (exComboBox9.SelectedIndex <= 0
                        || exComboBox10.SelectedIndex <= 0)
                    {
                        // SelectedIndex <= 0 treats both no selection (-1) and the first entry (0)
                        // as not chosen.
                        string s1 = "「縦、横、高さの合計」及び「重量」を指定して下さい。";
                        string s2 = s1.PadRight(Program.MsgPad);
                        ShowError(s2, MessageBoxIcon.Exclamation);
                        return false;
                    }
                }
            }

            //”はこBOON mini”は店舗を設定する必要がある
            if (item.Equals("はこBOON mini"))
            {
                //店舗が選択できていない場合
                if (exComboBox13.SelectedIndex <= 0)
                {
                    // The same <= 0 rule applies to the shipping store list.
                    string s1 = "「発送元店舗」を指定して下さい。";
                    string s2 = s1.PadRight(Program.MsgPad);
                    ShowError(s2, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            else
            {
                //出品時に価格を設定しないといけない配送方法なのに”全国一律送料”を空欄にしている場合
                if (!item.Equals("ヤフネコ!パック (ネコポス)") //ヤフネコ!パック (ネコポス)
                    && !item.Equals("ゆうパケット (お手軽版)") //ゆうパケット (お手軽版)
                    && !item.Equals("ヤフネコ!パック (宅急便ｺﾝﾊﾟｸﾄ)") //ヤフネコ!パック (宅急便ｺﾝﾊﾟｸﾄ)
                    && !item.Equals("ヤフネコ!パック (宅急便)") //サイズと重量で検証済み
                    && !item.Equals("ゆうパック (お手軽版)") //サイズと重量で検証済み
                    && radioButton18.Enabled //”送料かんたん表示”が選択可能
                    && radioButton18.Checked //”全国一律送料(税込)”は表示している
                    && item.Price < 0  //ページで定義された値を使用する (設定は空欄にした)
                    )
                {
                    // Fires only when every condition holds, e.g. an item with Price -1 while
                    // radioButton18 is both enabled and checked; methods validated by size and
                    // weight above are excluded.
                    string s1 = "出品時に送料を設定する場合、全国一律送料に金額を入力してください。";
                    string s2 = s1.PadRight(Program.MsgPad);
                    ShowError(s2, MessageBoxIcon.Exclamation);
                    return false;
                }
            }

            //離島およびエリアの対応
            if (checkBox18.Enabled //別料金を指定した場合: 送料無料の場合は表示されない
                && item.LongFlag //離島およびエリア指定可能な配送方法?
                && item.Hokkaido < 0 //ページで定義された値を使用
                && item.Okinawa < 0 //ページで定義された値を使用
                && item.Isolated < 0 //ページで定義された値を使用
                )
            {
                // Fails only when all three surcharges are negative; entering any one of them,
                // even 0, passes.
                string s1 = "別料金を設定する場合は、北海道、沖縄、離島の何れかに金額を入力してください。";
                string s2 = s1.PadRight(Program.MsgPad);
                ShowError(s2, MessageBoxIcon.Exclamation);
                return false;
            }

            // Reached only when no earlier rule rejected the item.
            return true;
        }

        /// <summary>
        /// Runs before the menu appears and enables copy and memo only when the page has a
        /// non-empty selection.
        /// </summary>
        private void contextMenuStrip2_Opening(object sender, CancelEventArgs e)
		{
			try
			{
				// 便利メモに送る項目は非表示
				this.便利メモToolStripMenuItem.Visible = this.toolStripSeparator3.Visible = false;
				// A sender that is not a ContextMenuStrip, or a source that is not a WebBrowser,
				// throws here and the menu is cancelled.
				WebBrowser wb = (WebBrowser)((ContextMenuStrip)sender).SourceControl;
				string script = "document.selection.createRange().text";
				// The selection is read by passing the script to the page's eval, which depends on
				// the document.selection API; null or empty text disables both items.
				object selectedText = wb.Document.InvokeScript("eval", new[] { script });
				bool enabled = selectedText != null && !string.IsNullOrEmpty(selectedText.ToString());
				コピーToolStripMenuItem2.Enabled = 便利メモToolStripMenuItem.Enabled = enabled;
			}
			catch
			{
				// Any failure suppresses the menu instead of showing it with stale enabled states.
				e.Cancel = true;
			}
		}

		private void コピーToolStripMenuItem2_Click(object sender, EventArgs e)
		{
			try
			{
				// The clicked item's Owner is the context menu, whose SourceControl is the browser
				// that was right-clicked.
				WebBrowser wb = (WebBrowser)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
				string script = "document.selection.createRange().text";
				object selectedText = wb.Document.InvokeScript("eval", new[] { script });
				Clipboard.SetText(selectedText == null ? string.Empty : selectedText.ToString());
			}
			catch
			{
				// Failures only beep; no message is shown.
				SystemSounds.Hand.Play();
			}
		}

		private void すべて選択ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				WebBrowser wb = (WebBrowser)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
				// Selects the whole page; the script's return value is not used.
				string script = "document.execCommand('SelectAll')";
				wb.Document.InvokeScript("eval", new[] { script });
			}
			catch
			{
				SystemSounds.Hand.Play();
			}
		}

		private void 便利メモToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				WebBrowser wb = (WebBrowser)((ContextMenuStrip)((ToolStripDropDownItem)sender).Owner).SourceControl;
				string script = "document.selection.createRange().text";
				object selectedText = wb.Document.InvokeScript("eval", new[] { script });
				// A relative name, resolved against the current working directory.
				string memoFile = "便利メモ.exe";
				if (!File.Exists(memoFile))
				{
                    string s1 = string.Format("「{0}」が存在しません。", memoFile);
					ShowError(s1, MessageBoxIcon.Asterisk);
					return;
				}
				// The selected text is passed unchanged as the raw argument string.
				Process process = new Process
                {
                    StartInfo =
                    {
                        FileName = memoFile,
                        Arguments = selectedText == null ? string.Empty : selectedText.ToString()
                    }
                };
				// The using block disposes the Process object right after Start; the launched
				// program keeps running.
				using (process) process.Start();
			}
			catch (Exception ex)
			{
				// Errors from reading the selection or starting the program are reported through
				// the exception overload of ShowError.
				ShowError(ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes designer-created components only when called from Dispose, not from a
			// finalizer.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
    }
}

/*
 * Adds the toolbar commands that talk to the auction site: update, save page, receipt and shipping
 * notices, ratings and rating statistics. Each command collects its target items on the UI thread,
 * hands the network work to RunWork, and only after the modal progress dialog closes saves the
 * list and refreshes the affected rows. Batch commands check the worker's cancel flag between
 * items and gather one result line per item for a closing message. ShowHtml turns site HTML into
 * plain text in a read-only text box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// メインウインドウ: オークションサイトとやり取りするコマンド
	/// </summary>
	public partial class MainForm
	{
		partial void InitializeSiteCommands()
		{
			this.toolStrip1.Items.Add(new ToolStripSeparator());
			this.toolStrip1.Items.Add(new ToolStripButton("更新", null, this.buttonUpdate_Click) { ToolTipText = "選択した項目を更新します" });
			this.toolStrip1.Items.Add(new ToolStripButton("すべて更新", null, this.buttonUpdate_Click) { ToolTipText = "このIDのすべての項目を更新します" });
			this.toolStrip1.Items.Add(new ToolStripButton("名前を付けて保存", null, this.buttonSaveAs_Click));
			this.toolStrip1.Items.Add(new ToolStripButton("受け取り連絡", null, this.buttonReceive_Click));
			this.toolStrip1.Items.Add(new ToolStripButton("発送連絡", null, this.buttonShipment_Click));
			this.toolStrip1.Items.Add(new ToolStripButton("評価", null, this.buttonEva_Click));
			this.toolStrip1.Items.Add(new ToolStripButton("評価統計", null, this.buttonEvaStat_Click));
		}

		/// <summary>
		/// 選択した項目(すべて更新ではIDの全項目)を更新する
		/// </summary>
		private void buttonUpdate_Click(object sender, EventArgs e)
		{
			if (Items == null) return;
			// Both update buttons share this handler; the button text decides between the whole
			// list and the selection.
			List<ItemData> targets = ((ToolStripItem)sender).Text.Equals("すべて更新") ? new List<ItemData>(Items) : SelectedItems;
			if (targets.Count == 0) return;
			List<string> errors;
			using (UpdateForm form = new UpdateForm(Items, targets, Client))
			{
				form.ShowDialog(this);
				errors = form.Errors;
			}
			// The list is saved and the rows refreshed however the dialog was closed; errors are
			// then shown together in one message.
			Items.WriteFile();
			foreach (ItemData item in targets) UpdateDataGridView(item);
			if (errors.Count > 0)
				MessageBox.Show(this, string.Join("\n", errors), "更新", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// 項目のWebページを指定したファイルに保存する(保存済みならコピー)
		/// </summary>
		private void buttonSaveAs_Click(object sender, EventArgs e)
		{
			foreach (ItemData item in SelectedItems.Take(1))
				using (SaveFileDialog dialog = new SaveFileDialog() { Filter = "Webページ (*.html)|*.html", FileName = item.FileName + ".html" })
				{
					if (dialog.ShowDialog(this) != DialogResult.OK) return;
					string file = dialog.FileName;
					// When the page was saved before, that copy is used instead of downloading it
					// again.
					bool local = File.Exists(item.FileHtml);
					// PreWork returning false ends the command before any background work starts.
					if (!item.PreWork(this, file, local)) return;
					RunWork("名前を付けて保存", (form, worker) =>
					{
						item.SaveHtml(form, worker, Client, file, local);
						// コピーはキャンセルを確かめないので、ここで途中のファイルを片付ける
						if (local && worker.CancellationPending)
							item.PostWork(form, worker, file, Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file)));
					});
				}
		}

		private void buttonReceive_Click(object sender, EventArgs e)
		{
			// Only items where the user is the bidder receive a receipt notice.
			SendNotice("受け取り連絡", item => item.IsBidder, item => item.SendReceive(Client));
		}

		private void buttonShipment_Click(object sender, EventArgs e)
		{
			// Only type 0 items, the ones counted as sales in the statistics, receive a shipping
			// notice.
			SendNotice("発送連絡", item => item.Type == 0, item => item.SendShipment(Client, item.GetShipmentData()));
		}

		/// <summary>
		/// 選択した項目に連絡を送り、結果(3:完了 1:済み・ボタンなし 0:確認できず)を表示する
		/// </summary>
		private void SendNotice(string name, Func<ItemData, bool> target, Func<ItemData, int> send)
		{
			// Items the filter rejects are skipped without a message; if none remain, nothing
			// runs.
			List<ItemData> items = SelectedItems.Where(target).ToList();
			if (items.Count == 0) return;
			List<string> results = new List<string>();
			RunWork(name, (form, worker) =>
			{
				foreach (ItemData item in items.TakeWhile(item => !worker.CancellationPending))
				{
					worker.ReportProgress(-1, string.Format("({0}) {1}", item.ID, item.Title));
					int flag = send(item);
					// For example, send returning 3 reports sent, 1 reports already done or not
					// sendable, and any other value reports that the result could not be
					// confirmed.
					results.Add(string.Format("({0}) {1} : {2} ({3})", item.ID, item.Title,
						flag == 3 ? "送信しました" : flag == 1 ? "済んでいるか、送信できません" : "確認できませんでした", flag));
				}
			});
			// Rows are refreshed only after the progress dialog has closed, back on the UI thread.
			foreach (ItemData item in items) UpdateDataGridView(item);
			if (results.Count > 0)
				MessageBox.Show(this, string.Join("\n", results), name, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// 選択した項目の評価を取得する
		/// </summary>
		private void buttonEva_Click(object sender, EventArgs e)
		{
			List<ItemData> items = SelectedItems;
			if (Items == null || items.Count == 0) return;
			RunWork("評価", (form, worker) =>
			{
				foreach (ItemData item in items.TakeWhile(item => !worker.CancellationPending))
					item.Eva1 = item.GetEvaData(Client) ?? item.Eva1;
			});
			Items.WriteFile();
			foreach (ItemData item in items) UpdateDataGridView(item);
		}

		/// <summary>
		/// IDの評価ページから評価の集計を表示する
		/// </summary>
		private void buttonEvaStat_Click(object sender, EventArgs e)
		{
			if (Items == null) return;
			string html = null;
			// If the download throws or returns nothing, html stays null or empty and a notice
			// page is shown instead of statistics.
			RunWork("評価統計", (form, worker) => html = Client.DownloadText(Items.User.Url));
			ShowHtml(string.Format("評価統計 - {0}", Items.User.ID), string.IsNullOrEmpty(html) ?
				EvaSearch.EvaStat.GetHtml3("評価のページを取得できませんでした。") : new EvaSearch.EvaStat(html).GetHtml1(1));
		}

		/// <summary>
		/// HTMLをテキストにして表示する(Monoの WebBrowser には描画エンジンがない)
		/// </summary>
		private void ShowHtml(string title, string html)
		{
			// For example, "<tr><td>A</td><td>B</td></tr>" becomes "<tr><td>A\t<td>B\t\r\n" after
			// row and cell ends are replaced, then "A\tB\t\r\n" once the remaining tags are
			// stripped; entities are decoded and the text trimmed afterwards.
			string text = Regex.Replace(Regex.Replace(html, "[\r\n]", string.Empty), @"</(tr|p|title)>|<br\s*/?>", "\r\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(Regex.Replace(text, "</t[hd]>", "\t", RegexOptions.IgnoreCase), "<[^>]*>", string.Empty);
			using (Form form = new Form() { Text = title, ClientSize = new Size(480, 240), StartPosition = FormStartPosition.CenterParent })
			{
				form.Controls.Add(new TextBox() { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, Text = HttpUtility.HtmlDecode(text).Trim() });
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// 進捗ダイアログを表示して、バックグラウンドで処理する(失敗はダイアログに表示)
		/// </summary>
		private void RunWork(string text, Action<Form, BackgroundWorker> work)
		{
			// ShowDialog blocks the caller until the dialog closes, so code after RunWork sees
			// what the work produced. The worker starts on Shown, so the dialog exists before
			// progress arrives. On success the dialog closes itself; on an error it stays open and
			// shows the error. The cancel callback only sets the worker's flag, so the work must
			// poll CancellationPending to stop.
			using (BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true })
			using (ExForm form = new ExForm(delegate { worker.CancelAsync(); }) { Text = text })
			{
				worker.DoWork += delegate { work(form, worker); };
				worker.ProgressChanged += (s, e) => form.label.Text = e.UserState as string;
				worker.RunWorkerCompleted += (s, e) => { if (e.Error == null) form.Close(); else form.SetError(e.Error); };
				form.Shown += delegate { worker.RunWorkerAsync(); };
				form.ShowDialog(this);
			}
		}
	}
}

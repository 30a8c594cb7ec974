/*
 * Downloads and saves each target item in turn on a BackgroundWorker, behind a progress dialog.
 * worker_DoWork walks the targets and reports overall progress as a percentage with the item text,
 * and sub-steps as progress -1. Failures for single items are collected in Errors instead of
 * stopping the run. UpdateItem fetches and saves the page, and for items with a partner it also
 * refreshes the message board, trade navigation and rating, writing files only when not cancelled.
 * When started with just an ID, the form loads the user and item list itself and writes both back
 * when the run finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 更新: 項目のWebページ・説明文・入札履歴・質問・連絡掲示板・取引ナビ・評価を取得して保存する
	/// (自動更新では指定したIDの全項目を更新して閉じる)
	/// </summary>
	public class UpdateForm : Form
	{
		/// <summary>表示中の自動更新を表します。</summary>
		public static Form Instance;

		public ItemList Items;
		public ExWebClient Client;
		/// <summary>取得できなかった項目などの報告</summary>
		public List<string> Errors = new List<string>();

		private List<ItemData> targets;
		private UserInfo user;
		// 支払い・受け取りの一覧は、出品・落札それぞれ取引ナビを更新する最初の項目でだけダウンロードする
		private HashSet<bool> kantanDone = new HashSet<bool>();
		private BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
		private Label label1 = new Label() { Bounds = new Rectangle(12, 12, 460, 20) };
		private Label label2 = new Label() { Bounds = new Rectangle(12, 36, 460, 20) };
		private ProgressBar progressBar1 = new ProgressBar() { Bounds = new Rectangle(12, 62, 460, 20) };
		private Button button1 = new Button() { Bounds = new Rectangle(397, 92, 75, 24), Text = "中止" };

		/// <summary>
		/// 自動更新: 指定したIDの項目を更新し、リストと設定を書き込んで閉じる
		/// </summary>
		public UpdateForm(string id)
			: this(null, null, new ExWebClient())
		{
			// 設定ファイルから読み込み、書き戻すときにパスワードなどを失わないようにする
			user = new UserInfo(id, string.Empty);
			if (File.Exists(user.FileName)) user = new UserInfo(user.FileName);
			Items = new ItemList(user);
			Items.ReadFile();
			// Every item in the list becomes a target.
			targets = new List<ItemData>(Items);
			Text = string.Format("{0}  - 自動更新 ({1})", Program.Title, user.ID);
		}

		/// <summary>
		/// メインウインドウから: 選択した項目を更新する(ShowDialogで表示する)
		/// </summary>
		public UpdateForm(ItemList items, List<ItemData> targets, ExWebClient client)
		{
			Items = items;
			this.targets = targets;
			Client = client;
			Text = string.Format("{0}  - [更新]", Program.Title);
			ClientSize = new Size(484, 128);
			Controls.AddRange(new Control[] { label1, label2, progressBar1, button1 });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Icon = Properties.Resources.main;
			// The one button cancels while the worker runs and closes the form otherwise.
			button1.Click += delegate { if (worker.IsBusy) worker.CancelAsync(); else Close(); };
			worker.DoWork += new DoWorkEventHandler(worker_DoWork);
			worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
			// The worker starts only when the form loads, and Instance is set at that same moment.
			Load += delegate { Instance = this; worker.RunWorkerAsync(); };
		}

		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			for (int i = 0; i < targets.Count && !worker.CancellationPending; i++)
			{
				ItemData item = targets[i];
				// For the third of eight targets (i = 2), this reports 25 percent with "3/8".
				worker.ReportProgress(i * 100 / targets.Count, string.Format("{0:#,0}/{1:#,0}  ({2}) {3}", i + 1, targets.Count, item.ID, item.Title));
				try
				{
					string error = UpdateItem(worker, item, true);
					if (error != null) Errors.Add(string.Format("({0}) {1} : {2}", item.ID, item.Title, error));
				}
				catch (Exception ex)
				{
					Errors.Add(string.Format("({0}) {1} : {2}", item.ID, item.Title, ex.Message));
				}
			}
			e.Cancel = worker.CancellationPending;
		}

		/// <summary>
		/// 1項目を更新する
		/// </summary>
		/// <returns>報告すること(なければnull)</returns>
		public string UpdateItem(BackgroundWorker worker, ItemData item, bool kantan)
		{
			// DownloadText returns an empty string on any failure, which the next line turns into
			// an error message.
			string html = Client.DownloadText(item.UrlPage);
			if (string.IsNullOrEmpty(html)) return "Webページを取得できませんでした。";
			if (html.Contains("指定されたドキュメントは存在しません。")) return "オークションが見つかりません。";
			item.Save(this, worker, Client, html, true, true);
			item.DoWork(html);
			// 落札者なしの項目には、連絡掲示板の相手・取引ナビ・評価がない
			if (worker.CancellationPending || string.IsNullOrEmpty(item.Partner)) return null;
			worker.ReportProgress(-1, "連絡掲示板の取得中･･･。");
			item.Discuss.DoWork(worker, Client);
			worker.ReportProgress(-1, "取引ナビの取得中･･･。");
			// && short-circuits, so the set is touched only when kantan is true. Add returns true
			// only the first time for each IsBidder value.
			item.Navi.DoWork(worker, Client, kantan && kantanDone.Add(item.IsBidder));
			// Cancelling here skips writing the files, so partly fetched data is not saved.
			if (worker.CancellationPending) return null;
			item.Discuss.WriteFile();
			item.Navi.WriteFile();
			// |= keeps flags that were already set by earlier updates.
			item.IsNewNavi |= item.Navi.IsNew;
			item.IsNewDiscuss |= item.Discuss.IsNew;
			item.EvaFlag |= item.Navi.EvaFlag || item.Discuss.EvaFlag;
			worker.ReportProgress(-1, "評価の取得中･･･。");
			// A null result keeps the previous rating.
			item.Eva1 = item.GetEvaData(Client) ?? item.Eva1;
			return null;
		}

		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Negative progress carries only sub-step text for label2; a real percentage also
			// clears label2.
			if (e.ProgressPercentage >= 0)
			{
				progressBar1.Value = e.ProgressPercentage;
				label1.Text = e.UserState as string;
				label2.Text = string.Empty;
			}
			else
				label2.Text = e.UserState as string;
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null) Errors.Add(e.Error.Message);
			// Only the ID constructor sets user, so only the automatic update writes the list and
			// settings here.
			if (user != null)
			{
				Items.WriteFile();
				user.WriteFile(true);
			}
			DialogResult = e.Cancelled ? DialogResult.Cancel : DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			// Instance is cleared only if it still points to this form, so a newer dialog is not
			// lost.
			if (Instance == this) Instance = null;
			if (disposing) worker.Dispose();
			base.Dispose(disposing);
		}
	}
}

/*
 * Adds two toolbar buttons for relisting. The manual path fetches the first selected item's relist
 * page in the background, reports any error, then opens a dialog; on OK it saves the list and
 * refreshes that row. The automatic path drives one dialog-less ReSubmitForm over every selected
 * item and shows one result line per item at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
	public partial class MainForm
	{
		partial void InitializeReSubmitCommands()
		{
			this.toolStrip1.Items.Add(new ToolStripButton("再出品", null, this.buttonReSubmit_Click) { ToolTipText = "選択した項目を再出品します" });
			this.toolStrip1.Items.Add(new ToolStripButton("自動再出品", null, this.buttonAutoReSubmit_Click) { ToolTipText = "選択した項目をダイアログなしで再出品します" });
		}

		/// <summary>
		/// 選択した項目の再出品ページを読み込み(サイトのエラーは表示)、再出品ダイアログを開く
		/// </summary>
		private void buttonReSubmit_Click(object sender, EventArgs e)
		{
			// Only the first selected item is relisted on each click.
			foreach (ItemData item in SelectedItems.Take(1))
			{
				string error = "再出品のページを取得できませんでした。";
				// A successful fetch clears the error unless Tag is empty, in which case the
				// default message stays; a failed fetch reports whatever text the item left in
				// Tag.
				RunWork("再出品", (form, worker) => error = !item.GetReSubmitHtml(Client) ? item.Tag as string
					: string.IsNullOrEmpty(item.Tag as string) ? error : null);
				if (error != null)
				{
					MessageBox.Show(this, string.Format("({0}) {1}\n{2}", item.ID, item.Title, error), "再出品", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				using (ReSubmitForm form = new ReSubmitForm(Client, item))
					if (form.ShowDialog(this) != DialogResult.OK) return;
				Items.WriteFile();
				UpdateDataGridView(item);
				MessageBox.Show(this, string.Format("({0}) {1}\nを再出品しました。", item.ID, item.Title), "再出品", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// 選択した項目をダイアログなしで再出品し、項目ごとの結果(失敗はサイトのエラー)を表示する
		/// </summary>
		private void buttonAutoReSubmit_Click(object sender, EventArgs e)
		{
			List<ItemData> items = SelectedItems;
			if (items.Count == 0) return;
			List<string> results = new List<string>();
			// One dialog-less ReSubmitForm is reused for every item in the batch and disposed
			// after the progress dialog closes.
			using (ReSubmitForm resubmit = new ReSubmitForm(Client, true))
				RunWork("自動再出品", (form, worker) =>
				{
					// Stops before the next item once cancel is requested; items already processed
					// keep their result lines.
					foreach (ItemData item in items.TakeWhile(item => !worker.CancellationPending))
					{
						worker.ReportProgress(-1, string.Format("({0}) {1}", item.ID, item.Title));
						string result;
						// An exception becomes that item's result text, so the batch continues
						// with the next item.
						try { result = resubmit.ReSubmit(form, item) ? "再出品しました" : "再出品できませんでした"; }
						catch (Exception ex) { result = ex.GetBaseException().Message; } // Mono の Invoke は例外を TargetInvocationException で包む
						results.Add(string.Format("({0}) {1} : {2}", item.ID, item.Title, result));
					}
				});
			if (results.Count > 0)
				MessageBox.Show(this, string.Join("\n", results), "自動再出品", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}

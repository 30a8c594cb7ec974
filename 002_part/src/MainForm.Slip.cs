/*
 * Adds a waybill button that opens a modeless SlipForm for the first selected item and refreshes
 * that item's row once the form closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
	public partial class MainForm
	{
		partial void InitializeSlipCommands()
		{
			this.toolStrip1.Items.Add(new ToolStripButton("伝票", null, this.buttonSlip_Click) { ToolTipText = "選択した項目の送り状を入力します" });
		}

		/// <summary>
		/// 選択した項目の送り状入力画面を開く(閉じたら行を更新する)
		/// </summary>
		private void buttonSlip_Click(object sender, EventArgs e)
		{
			foreach (ItemData item in SelectedItems.Take(1))
			{
				SlipForm form = new SlipForm(Items, item);
				// The form is modeless, so the row is refreshed when it closes rather than right
				// after Show.
				form.FormClosed += (s, a) => UpdateDataGridView(item);
				Program.subForm = form;
				form.Show(this);
			}
		}
	}
}

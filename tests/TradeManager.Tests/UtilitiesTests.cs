/*
 * Checks three controls through real WinForms windows: the combo box gets raw window messages sent
 * through reflection, the label's text is read after SetErrorText, and the message box is shown
 * modally and closed from its own Shown handler.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Utilities;
using Xunit;

namespace TradeManager.Tests
{
	[Collection("Utilities")]
	public class UtilitiesTests
	{
		/// <summary>
		/// Calls the protected WndProc with a message built on the control's handle.
		/// </summary>
		static void Send(Control control, int msg, long wParam) =>
			control.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { Message.Create(control.Handle, msg, (IntPtr)wParam, IntPtr.Zero) });

		[Fact]
		public void ComboBoxWheelDownSelectsTheNextItem()
		{
			using (var form = new Form())
			{
				var combo = new ExComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
				combo.Items.AddRange(new object[] { "1日", "2日", "3日" });
				form.Controls.Add(combo);
				form.Show();
				combo.SelectedIndex = 1;
				// Sends WM_MOUSEMOVE before WM_MOUSEWHEEL.
				Send(combo, 0x0200, 0);
				// One notch down, as a 64-bit process gets it: the delta -120 in the low 32 bits only.
				Send(combo, 0x020A, 0xFF880000L);
				// Index 1 moved down one notch gives 2.
				Assert.Equal(2, combo.SelectedIndex);
			}
		}

		[Fact]
		public void ErrorTextDropsTheQuotedPartAndKeepsTheWords()
		{
			var label = new ExLabel { Width = 1000 };
			label.SetErrorText("ファイル 'C:\\data\\a.txt' が見つかりません。 もう一度 保存して下さい。");
			// The quoted path goes, with the spaces on both sides of it.
			Assert.Equal("ファイルが見つかりません。 もう一度 保存して下さい。", label.Text);
		}

		[Fact]
		public void MessageBoxFocusesTheChosenDefaultButton()
		{
			string focused = null;
			var box = new ExMessageBox();
			// Closing here lets ShowDialog return, so the test doesn't block.
			box.Shown += delegate { focused = box.ActiveControl.Text; box.Close(); };
			box.ShowDialog("保存しますか？", "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			// Button2 of OKCancel is the cancel button.
			Assert.Equal("キャンセル", focused);
		}
	}
}

/*
 * Shows a small fixed dialog with a message, a marquee progress bar and one button. The button
 * raises CancelEvent until SetError switches it to closing the form. Instance refers to the dialog
 * from its Load until Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Utilities
{
	/// <summary>
	/// 進捗を表示し、キャンセルできるダイアログ
	/// </summary>
	public class ExForm : Form
	{
		/// <summary>表示中のダイアログを表します。</summary>
		public static Form Instance;

		public Label label = new Label();
		public ProgressBar progressBar = new ProgressBar();
		public Button button = new Button();

		/// <summary>キャンセルボタンが押されたときに発生します。</summary>
		public event EventHandler CancelEvent;

		public ExForm()
		{
			this.label.SetBounds(12, 12, 360, 20);
			this.progressBar.SetBounds(12, 40, 360, 20);
			this.progressBar.Style = ProgressBarStyle.Marquee;
			this.button.SetBounds(297, 72, 75, 24);
			this.button.Text = "キャンセル";
			this.button.Click += new EventHandler(this.button_Click);
			this.ClientSize = new Size(384, 108);
			this.Controls.AddRange(new Control[] { this.label, this.progressBar, this.button });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Load += delegate { Instance = this; };
		}

		public ExForm(EventHandler cancel)
			: this()
		{
			// The given handler is the one run when the button is pressed in cancel mode.
			this.CancelEvent += cancel;
		}

		/// <summary>
		/// エラーを表示し、閉じるボタンに切り替える
		/// </summary>
		public void SetError(Exception ex)
		{
			this.label.Text = "★ " + ex.Message;
			this.label.ForeColor = Color.Crimson;
			// Continuous stops the marquee animation, so the error reads as a finished state.
			this.progressBar.Style = ProgressBarStyle.Continuous;
			this.button.Text = "閉じる";
			// The button is re-enabled so the dialog can still be closed if it had been disabled.
			this.button.Enabled = true;
		}

		private void button_Click(object sender, EventArgs e)
		{
			// The mode is chosen by the button caption, so the text set in SetError must match
			// this comparison.
			if (this.button.Text.Equals("閉じる"))
				this.Close();
			else if (this.CancelEvent != null)
				this.CancelEvent(this, e);
		}

		protected override void Dispose(bool disposing)
		{
			// Instance is cleared only if it still refers to this dialog.
			if (Instance == this) Instance = null;
			base.Dispose(disposing);
		}
	}
}

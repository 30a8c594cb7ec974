/*
 * A Label that keeps the full text in a field but displays a shortened copy ending in "..." until
 * PreferredWidth fits Width. It shortens again on each resize. AutoSize is turned off, and the
 * hiding property always reports false.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Utilities
{
    /// <summary>
    /// Label の概要の説明です。
    /// </summary>
    public class ExLabel : System.Windows.Forms.Label
    {
        #region プロパティ
        /// <summary>
        /// Because of new, only references typed as ExLabel route through SetText; setting Text
        /// through a Label reference skips the shortening.
        /// </summary>
        public new string Text { get { return this.text; } set { SetText(value); } }
		public new bool AutoSize { get { return false;} }
		#endregion
		#region メンバ変数
		private string text = string.Empty;
		#endregion
		#region コンストラクタ
		public ExLabel()
		{
			//最初は自動サイズ調整をなしにしておく
			base.AutoSize = false;
		}
		#endregion
		#region 関数
		/// <summary>
		/// エラーメッセージを省略して表示
		/// 右にあふれた場合起こる表示…
		/// </summary>
		/// <param name="text"></param>
		public void SetErrorText(string text)
		{
			// Removes each single-quoted span along with the whitespace on both sides of it; the
			// dot does not cross line breaks.
			this.text = Regex.Replace(text, @"(?<pre>.*?)\s*(?<msg>'.+?')\s*(?<post>.*?)", "${pre}${post}");
			SetText();
		}
		/// <summary>
		/// 指定したテキストを表示
		/// </summary>
		/// <param name="text"></param>
		public void SetText(string text)
		{
            this.text = text;
            SetText();
        }
		public void SetText()
		{
			//ラベルに指定したテキストを設定
			base.Text = text;
			//指定文字数よりラベルサイズが大きい場合
			for (int i = text.Length - 1; i > 0; i--)
			{
                // Trims one character per pass from text.Length-1 down to 1. If even one character
                // plus "..." is too wide, the first character and "..." remain; empty text skips
                // the loop.
                if (this.PreferredWidth <= Width)
                { break; }
				base.Text = text.Substring(0, i) + "...";
			}
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			// The shortened form depends on Width, so it is rebuilt from the stored full text on
			// every size change.
			SetText();
			base.OnSizeChanged (e);
		}
		#endregion
	}
}

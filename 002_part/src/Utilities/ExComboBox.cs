/*
 * A ComboBox that filters mouse-wheel messages in WndProc. A wheel message is dropped when
 * AlwaysScrollDisabled is set, while the throttle timer runs, or when the pointer is not over the
 * control and NotOnCursorDisabled is set. While the dropdown is open, wheel messages pass through
 * unchanged. Otherwise the delta is clamped to one notch and the timer starts. The mouse and
 * dropdown overrides keep the two flags that WndProc reads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Utilities
{
	/// <summary>
	/// MyComboBox の概要の説明です。
	/// </summary>
	public class ExComboBox : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// Win32 message id for a wheel turn.
		/// </summary>
		private const int WM_MOUSEWHEEL = 0x020A;
		#region プロパティ
		public bool NotOnCursorDisabled
		{
			set	{ this._NotOnCursorDisabled = value; }
			get { return _NotOnCursorDisabled; }
        }
        public bool AlwaysScrollDisabled
        {
            set { this._AlwaysScrollDisabled = value; }
            get { return _AlwaysScrollDisabled; }
        }
        #endregion
        #region フィールド
        //カーソルが上にない場合許可しない
        private bool _NotOnCursorDisabled = true;
        /// <summary>
        /// Throttles wheel input: Enabled acts as a busy flag that WndProc sets and the first Tick
        /// clears.
        /// </summary>
        private Timer _Timer = new Timer();
        /// <summary>ホイールによるリソースの変更は受け付けない</summary>
        private bool _AlwaysScrollDisabled = false;
		/// <summary>
		/// カーソルが上にあるか
		/// </summary>
		private bool _OnCursorFlag; 
		/// <summary>ドロップダウンカーソルが上にあるか</summary>
		private bool _DropDownFlag;
        #endregion
		#region コンストラクタ
		public ExComboBox()
		{
            InitializeComponent();
            _Timer.Interval = 5;
            _Timer.Tick += _Timer_Tick;
		}
        /// <summary>
        /// Runs once per wheel message, reopening the control to the next wheel input.
        /// </summary>
        private void _Timer_Tick(object sender, EventArgs e)
        {
            _Timer.Enabled = false;
        }
        #endregion
        #region コントロールイベント
        protected override void OnMouseMove(MouseEventArgs e)
		{
			_OnCursorFlag = true; 
			base.OnMouseMove (e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			_OnCursorFlag = false;
			base.OnMouseLeave (e);
        }
		/// <summary>
		/// ドロップダウンメニューが開いた時
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDropDown(EventArgs e)
		{
			_DropDownFlag = true;
			base.OnDropDown (e);
		}
		/// <summary>
		/// ドロップダウンメニューが閉じた時
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDropDownClosed(EventArgs e)
		{
			_OnCursorFlag = false;
			_DropDownFlag = false;
			base.OnDropDownClosed (e);
		}
		/// <summary>
		/// A wheel message that fails the checks below never reaches base.WndProc, so the selection
		/// does not change.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch(m.Msg)
			{
				case WM_MOUSEWHEEL:
                    // The dropdown branch is still gated by the timer and AlwaysScrollDisabled,
                    // but does not start the timer itself.
                    if (!_Timer.Enabled && !_AlwaysScrollDisabled)
                    {
                        //ドロップダウン時はデフォルト
                        if (_DropDownFlag)
                        {
                            base.WndProc(ref m);
                        }
                        else if (_OnCursorFlag || !_NotOnCursorDisabled)
                        {
                            _Timer.Enabled = true;
                            // The low word carries the key and button state. The high word carries
                            // the signed wheel delta; a 64-bit process does not sign-extend it.
                            long low = ((long)m.WParam & 0xffff);
                            // Casting to int keeps the low 32 bits, and the arithmetic shift
                            // sign-extends the high word; for example, a delta of -240 gives hi =
                            // -240.
                            long hi = ((int)(long)m.WParam >> 16);
                            // 7864320 is 120 shifted left by 16, so any positive or negative delta
                            // becomes exactly one standard notch; a fast spin moves the selection
                            // one item per message.
                            if (hi > 0) { hi = 7864320; }
                            else if (hi < 0) { hi = -7864320; }
                            m.WParam = (IntPtr)(low | hi);
                            base.WndProc(ref m);
                        }
                    }
                    break;
				default:
					//通常処理
					base.WndProc(ref m);
					break;
			}
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is only disposed when it was assigned, which InitializeComponent here
			// does not do.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}

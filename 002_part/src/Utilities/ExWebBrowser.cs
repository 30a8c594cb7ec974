/*
 * Extends the WinForms WebBrowser so callers can navigate and block until the page has loaded, and
 * so pages cannot open new windows unless this is allowed. NavigateAndWait and Wait poll every 250
 * ms while pumping the message loop with Application.DoEvents, and they return false once Timeout
 * (10 seconds by default) has passed. OnDocumentCompleted sets the flag that NavigateAndWait polls
 * and hooks a click handler on each loaded document. That handler remembers the href of a clicked
 * link that targets another window, and OnNewWindow can hand that URL to an external process after
 * cancelling the window. WndProc turns commands carried in one window message into GoBack,
 * GoForward and similar calls.
 */
using System;
using System.Windows.Forms;

namespace Utilities
{
    /// <summary>拡張ブラウザ コントロールを表します。</summary>
    public class ExWebBrowser : WebBrowser
    {
        /// <summary>
        /// False by default, so every new window a page requests is cancelled unless
        /// NewWindowEnabled is set.
        /// </summary>
        private bool newWindow = false;

        /// <summary>ブラウザコントロールのウィンドウ生成を抑止、許可を取得、設定します。</summary>
        public bool NewWindowEnabled
        {
            get { return newWindow; }
            set { newWindow = value; }
        }

        /// <summary>
        /// Off by default, so a cancelled window launches nothing unless this is set.
        /// </summary>
        private bool newProcess = false;
        /// <summary>ウィンドウ生成を抑止した際の別プロセス動作の有効または無効を取得、設定します。</summary>
        public bool NewProcessEnabled
        {
            get { return newProcess; }
            set { newProcess = value; }
        }

        /// <summary>
        /// OnDocumentCompleted sets this for the control's current URL, and NavigateAndWait resets
        /// and polls it.
        /// </summary>
        private bool doneFlag = false;

        /// <summary>タイムアウト間隔を表します。</summary>
        public TimeSpan Timeout = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Holds the href that Document_Click captured from the last clicked link targeting another
        /// window; it is empty otherwise.
        /// </summary>
        private string newUrl = string.Empty;

        #region コンストラクタ

        /// <summary>ExWebBrowser クラスのインスタンスを生成します。</summary>
        public ExWebBrowser()
        {
            // Script errors in loaded pages are suppressed instead of raising dialogs.
            ScriptErrorsSuppressed = true;
        }
        #endregion

        #region メソッド

        /// <summary>指定した URL の Web ページに移動し、終了まで待機します。</summary>
        public bool NavigateAndWait(Uri url)
        {
            return NavigateAndWait(url.ToString());
        }

        /// <summary>指定した URL の Web ページに移動し、終了まで待機します。</summary>
        public bool NavigateAndWait(string url)
        {
            Navigate(url);
            return NavigateAndWait();
        }

        /// <summary>指定した URL の Web ページに移動し、終了まで待機します。</summary>
        public bool NavigateAndWait()
        {
            // doneFlag is cleared after Navigate has been called, and the loop waits for
            // OnDocumentCompleted to set it. The timeout is checked before each 250 ms sleep, so a
            // 10-second Timeout allows about 40 rounds.
            doneFlag = false;
            var time = DateTime.Now;

            while (doneFlag != true)
            {
                if ((DateTime.Now - time) > Timeout) { return false; }
                System.Threading.Thread.Sleep(250);
                // DoEvents lets the browser's completion events run on this same thread during the
                // wait; without it doneFlag could not change.
                Application.DoEvents();
            }

            return true;
        }

        /// <summary>ブラウザ完了まで待機します。</summary>
        public bool Wait()
        {
            var time = DateTime.Now;
            Application.DoEvents();

            // Unlike NavigateAndWait, this ignores doneFlag and waits until the control is idle,
            // reports Complete and has non-null body HTML.
            while ((IsBusy) || (ReadyState != WebBrowserReadyState.Complete) || (Document.Body.InnerHtml == null))
            {
                if ((DateTime.Now - time) > Timeout) { return false; }
                System.Threading.Thread.Sleep(250);
                Application.DoEvents();
            }

            return true;
        }
        #endregion

        #region オーバライド

        /// <summary>
        /// Navigating イベントを発生させます。
        /// </summary>
        /// <param name="e">
        /// System.Windows.Forms.WebBrowserNavigatingEventArgs。イベント データが格納されます。
        /// </param>
        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            base.OnNavigating(e);
        }

        /// <summary>
        /// Navigated イベントを発生させます。
        /// </summary>
        /// <param name="e">
        /// System.Windows.Forms.WebBrowserNavigatedEventArgs。イベント データが格納されます。
        /// </param>
        protected override void OnNavigated(WebBrowserNavigatedEventArgs e)
        {
            base.OnNavigated(e);
        }

        /// <summary>
        /// DocumentCompleted イベントを発生させます。
        /// </summary>
        /// <param name="e">
        /// System.Windows.Forms.WebBrowserDocumentCompletedEventArgs。イベント データが格納されます。
        /// </param>
        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            if (Document != null)
            {
                // Removing the handler before adding it keeps it from being attached twice when
                // DocumentCompleted fires more than once.
                Document.Click -= Document_Click;
                Document.Click += Document_Click;
            }

            // Only a completion for the control's current Url ends the wait; a completion reported
            // for another URL, such as a frame's, leaves doneFlag false.
            if (e.Url == Url) doneFlag = true;
            // 次のページの読み込みが未完了の場合の誤認を防ぐ

            base.OnDocumentCompleted(e);
        }

        /// <summary>
        /// DocumentTitleChanged イベントを発生させます。
        /// </summary>
        /// <param name="e">
        /// System.EventArgs。イベント データが格納されます。
        /// </param>
        protected override void OnDocumentTitleChanged(EventArgs e)
        {
            base.OnDocumentTitleChanged(e);
        }

        /// <summary>
        /// 基底クラスのメソッドを実行します。
        /// </summary>
        /// <param name="e">
        /// System.Windows.Forms.PreviewKeyDownEventArgs。イベント データが格納されます。
        /// </param>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// NewWindow イベントを発生させます。
        /// </summary>
        /// <param name="e">
        /// System.ComponentModel.CancelEventArgs。イベント データが格納されます。
        /// </param>
        protected override void OnNewWindow(System.ComponentModel.CancelEventArgs e)
        {
            // e.Cancel takes the value of !NewWindowEnabled, and RunProcess gets the URL only when
            // the window was cancelled, NewProcessEnabled is on and a link URL was captured. With
            // both properties false, every new window is cancelled and nothing starts.
            if (((e.Cancel = !NewWindowEnabled) == true) && (NewProcessEnabled) && (!string.IsNullOrEmpty(newUrl)))
                RunProcess(newUrl);
                // ウィンドウ表示を抑止した場合に別プロセスで表示を行う

            base.OnNewWindow(e);
        }
        #endregion

        #region イベントハンドラ

        /// <summary>Document_Click イベントの処理です。</summary>
        private void Document_Click(object sender, HtmlElementEventArgs e)
        {
            if (Document == null) { newUrl = string.Empty; return; }
            // The element under the click is walked up through its parents to the enclosing a
            // element, so clicks on text or images inside a link still find the link.
            var element = Document.GetElementFromPoint(e.ClientMousePosition);

            while ((element != null) && (string.Equals(element.TagName.ToLower(), "a") != true))
                element = element.Parent;

            if (element != null)
            {
                // The target is wrapped in commas and looked up in this list. _self, _parent, _top
                // and an empty target (matching the ",," at the end) keep the page in this window
                // and clear newUrl, while "_blank" becomes ",_blank,", is not found, and keeps the
                // href.
                var exclusion = ",_self,_parent,_top,,";   // 除外判断文字列
                var target = element.GetAttribute("target");
                newUrl = exclusion.Contains("," + target + ",") ? string.Empty : element.GetAttribute("href");
            }
            else newUrl = string.Empty;
        }
        #endregion

        #region プライベート メソッド

        /// <summary>指定した指定した URL によるプロセスを実行します。</summary>
        private void RunProcess(string url)
        {
            try
            {
                Uri uri;
                // Only absolute http or https URLs are launched; anything else returns silently,
                // and any exception is swallowed.
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return;
                if ((uri.Scheme != Uri.UriSchemeHttp) && (uri.Scheme != Uri.UriSchemeHttps)) return;
                var target = uri.AbsoluteUri;

                var path = ヤフオク_取引管理アプリ.Properties.Settings.Default.BrowserPath;
                var process = new System.Diagnostics.Process();
                // If the BrowserPath setting names an existing file, that program is started with
                // the quoted URL as its argument; otherwise the URL itself is given to
                // Process.Start.
                process.StartInfo.FileName = (System.IO.File.Exists(path)) ? path : target;
                process.StartInfo.Arguments = (System.IO.File.Exists(path)) ? "\"" + target + "\"" : string.Empty;
                process.Start();
            }
            catch
            {
            }
        }
        #endregion

        #region オーバライド

        private enum APPCOMMAND : int
        {
            BROWSER_BACKWARD = 1,
            BROWSER_FORWARD = 2,
            BROWSER_REFRESH = 3,
            BROWSER_STOP = 4,
            BROWSER_SEARCH = 5,
            BROWSER_FAVORITES = 6,
            BROWSER_HOME = 7,
        }

        private short GET_APPCOMMAND_LPARAM(IntPtr lParam)
        {
            // Takes the high 16 bits of lParam and clears their top four bits, which leaves the
            // command number; an lParam of 0x00010000 gives 1, BROWSER_BACKWARD.
            return (short)(((long)lParam & 0xFFFF0000) >> 16 & ~0xF000);
        }

        protected override void WndProc(ref Message m)
        {
            // Only messages with code 0x319 are inspected. Their command is matched against
            // APPCOMMAND, and 6 (BROWSER_FAVORITES) or any other value gets no extra action.
            if (m.Msg == 0x319)
            {
                switch (GET_APPCOMMAND_LPARAM(m.LParam))
                {
                    case (int)APPCOMMAND.BROWSER_BACKWARD: GoBack(); break;
                    case (int)APPCOMMAND.BROWSER_FORWARD: GoForward(); break;
                    case (int)APPCOMMAND.BROWSER_REFRESH: Refresh(); break;
                    case (int)APPCOMMAND.BROWSER_STOP: Stop(); break;
                    case (int)APPCOMMAND.BROWSER_SEARCH: GoSearch(); break;
                    case (int)APPCOMMAND.BROWSER_HOME: GoHome(); break;
                }
            }

            // Every message, handled or not, still reaches the base WebBrowser.
            base.WndProc(ref m);
        }
        #endregion
    }
}

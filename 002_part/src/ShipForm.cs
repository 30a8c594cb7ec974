/*
 * Hosts an embedded browser for filling in shipping slips. One toolbar gives back, forward,
 * address, refresh/stop/go, home and bookmark controls, and a second toolbar holds bookmark
 * buttons that persist in user settings. Recipient data from the owning SlipForm is written into
 * the input fields of recognised shipping pages. When ShipConfig is enabled, each completed page
 * is matched by URL and advanced by clicking its buttons, with timer1 and its Tag running the
 * delayed steps up to reading the tracking number. That number is written back to the item's
 * comment, the PDF path is built from ShipConfig placeholders, and a FileSystemWatcher runs a
 * configured program when that PDF appears. A settings screen opened by navigating to about:config
 * is generated from resource HTML and read back into ShipConfig, which is loaded when the form is
 * shown and saved when it closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;

using ヤフオク_取引管理アプリ.Properties;
using Utilities;
using Timer=System.Windows.Forms.Timer;

namespace ヤフオク_取引管理アプリ
{
	///==================================================
	/// <summary>
	/// ShipForm クラス
	/// </summary>
	public class ShipForm : Form
	{
		/// <summary>
		/// The owning slip form, which supplies the slip, item and user data; it stays null when
		/// the parameterless constructor is used, and several handlers check for that.
		/// </summary>
		private SlipForm slipForm;
		private IContainer components;
		private ExWebBrowser webBrowser1;
		private ToolStrip toolStrip1;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;
		private ExToolStripTextBox toolStripTextBox;
		private ToolStripButton toolStripButton3;
		private ToolStripButton toolStripButton5;
		private ToolStrip toolStrip2;
		private ToolStripButton はこBOONToolStripButton;
		private ToolStripButton クリックポストToolStripButton;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem 名前ToolStripMenuItem;
		private ToolStripTextBox toolStripTextBox1;
		private ToolStripMenuItem uRLToolStripMenuItem;
		private ToolStripTextBox toolStripTextBox2;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem 追加ToolStripMenuItem;
		private ToolStripButton toolStripButton4;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private Timer timer1;
		private FileSystemWatcher fileSystemWatcher1;
		private Timer timer2;

		/// <summary>
		/// Releases COM libraries that are no longer in use; it is called while closing, after the
		/// browser has been sent to a blank page.
		/// </summary>
		[DllImport("ole32.dll", EntryPoint = "CoFreeUnusedLibraries")]
		private static extern void CoFreeUnusedLibraries();

		/// <summary>
		/// Item ID recorded by SetClickPostData and put into the file name that ShowPDF copies to
		/// the clipboard.
		/// </summary>
		private string pdfName = string.Empty;
		/// <summary>
		/// Replaced by the deserialized settings in ShipForm_Shown and serialized again in
		/// FormClosing; TestConfig works on a clone, so trial values never reach this instance.
		/// </summary>
		private ShipConfig shipConfig = new ShipConfig();
		/// <summary>
		/// Address last reported by DocumentCompleted, or the about:config address recorded by
		/// Navigating; DocumentCompleted uses it to tell the generated settings page apart from an
		/// ordinary blank page.
		/// </summary>
		private string urlText = string.Empty;
		/// <summary>
		/// Maps full PDF paths to the time until which repeat watcher events for them are ignored;
		/// fileSystemWatcher1_Created adds entries and timer2_Tick expires them.
		/// </summary>
		private Dictionary<string, DateTime> fileDict = new Dictionary<string, DateTime>();

		/// <summary>
		/// Base address of the label site; ClickPostPage compares page URLs against it plus a path,
		/// and OpenPDF and DownloadPDF build addresses from it.
		/// </summary>
		private static string cDomain = "https://clickpost.jp/";

		///==================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ShipForm()
		{
			// Errors during control setup are shown in a message instead of being thrown out of
			// the constructor.
			try {
				InitializeComponent();
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ShipForm(SlipForm form) : this()
		{
			try {
				// The parameterless constructor runs first through the chain, so the controls
				// already exist when the owner is stored.
				this.slipForm = form;
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ShipForm] FormLoad
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShipForm_Load(object sender, EventArgs e)
		{
			try {
				this.CenterToParent();
				//
				//===== ローカルファイルの設定
				string path = Path.Combine(Application.StartupPath, "発送伝票ホーム.html");
				// The home page is written from the resource only when the file is missing, so an
				// existing file on disk is kept and shown as it is.
				if (!File.Exists(path)) {			// ファイルが無い場合は作成
					string html = Resources.ship_slip;
					Encoding enc = Encoding.GetEncoding("Shift-JIS");
					File.WriteAllText(path, html, enc);
				}
				// The home path is kept in the browser's Tag for the home button to navigate back
				// to.
				this.webBrowser1.Tag = path;
				this.webBrowser1.Navigate(path);
				//
				//===== ブックマークの読込み
				if (Settings.Default.Bookmarks!=null) {
					// When saved bookmarks exist, they replace every designer-made button on the
					// second toolbar, the two default ones included; that is why closing saves
					// those defaults too.
					toolStrip2.Items.Clear();
					foreach (string book in Settings.Default.Bookmarks) {
						string[] bk = book.Split(new string[]{"<&name>,<&url>", "<&name>", "<&url>"}, StringSplitOptions.RemoveEmptyEntries);
						string name = bk[0];
						string url = bk[bk.Length - 1];
						AddButton(name, url);
					}
				}
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ShipForm] FormShown
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShipForm_Shown(object sender, EventArgs e)
		{
			try {
				// The loaded settings replace the defaults from the field initializer; RegexList
				// is the static list that OpenConfig shows on the settings page.
				shipConfig = ShipConfig.Deserialize();
				ShipConfig.RegexList = ShipConfig.GetRegexList();
				// Starts the one-second sweep that expires entries in fileDict.
				timer2.Enabled = true;
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ShipForm] FormClosing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShipForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try {
				// The browser is sent to a blank page and pending messages are processed before
				// unused COM libraries are released.
				webBrowser1.Navigate("about:blank");
				Application.DoEvents();
				CoFreeUnusedLibraries();
				//
				//===== ブックマークを保存
				Settings.Default.Bookmarks = new StringCollection();
				foreach (ToolStripItem item in this.toolStrip2.Items) {
					// The exact type comparison skips separators; designer buttons count too, so
					// they are saved along with user-added ones.
					if (item.GetType().Equals(typeof(ToolStripButton))) {
						string name = item.Text;
						string url = item.Tag.ToString();
						string book = string.Format("<&name>{0}<&name>,<&url>{1}<&url>", name, url);
						Settings.Default.Bookmarks.Add(book);
					}
				}
				Settings.Default.Save();
				//
				//===== 設定を保存
				ShipConfig.Serialize(shipConfig);
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ShipForm] Enter
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShipForm_Enter(object sender, EventArgs e)
		{
			try {
				// When this form gains focus, the owning slip form is activated instead, if there
				// is one.
				if (slipForm!=null) {
					slipForm.Activate();
				}
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ShipForm] SizeChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShipForm_SizeChanged(object sender, EventArgs e)
		{
		}
		///==================================================
		/// <summary>
		/// [WebBrowser] 
		/// 　Navigatingイベント発生。ページを移動させたくないとき、Cancelをtrueにする
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			try {
				// Shows the stop symbol while a page loads; DocumentCompleted or a stop click sets
				// it back to the refresh symbol.
				toolStripButton3.Text = "×";
				//
				//===== 設定ページ
				if (e.Url.ToString().StartsWith("about:config")) {
					OpenConfig();
					this.urlText = e.Url.ToString();
					e.Cancel = true;
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [WebBrowser] 
		/// 　ドキュメントのロードが完了した時、DocumentComplatedイベント発生。
		/// 　最も確実に使える
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			try {
				string url = webBrowser1.Url.ToString();
				// The event also fires for frames; only the event whose URL equals the browser's
				// top-level address updates the toolbar and runs the page automation.
				if (string.Equals(e.Url.ToString(), url)) {
					toolStripTextBox.Text = url;
					toolStripButton1.Enabled = webBrowser1.CanGoBack;		// 戻る
					toolStripButton2.Enabled = webBrowser1.CanGoForward;	// 進む
					toolStripButton3.Text = "〇";														// 更新
					//
					//===== URLの「ブックマークボタン」判定処理
					toolStripButton5.Text = GetButton(string.Empty, url)!=null ? "★" : "☆";
					//
					//===== クリックポスト
					ClickPost();
					//
					//===== 設定ページ
					if (url.StartsWith("about:blank") && string.Equals(urlText, "about:config")) {
						toolStripTextBox.Text = urlText;
						LoadConfig();
					}
					else {
						urlText = url;
					}
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [戻る]
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			try {
				webBrowser1.GoBack();
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [進む]
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton2_Click(object sender, EventArgs e)
		{
			try {
				webBrowser1.GoForward();
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [更新]
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton3_Click(object sender, EventArgs e)
		{
			try {
				// The button's symbol is its mode: a circle refreshes, a cross stops loading, and
				// an arrow goes to the text in the address box.
				string button = toolStripButton3.Text;
				if (string.Equals(button, "〇")) {
					webBrowser1.Refresh();
				}
				else if (string.Equals(button, "×")) {
					toolStripButton3.Text = "〇";
					webBrowser1.Stop();
				}
				else if (string.Equals(button, "→")) {
					string url = toolStripTextBox.Text;
					if (!Regex.Match(url, @"^(http(s)?://.+?|www.)", RegexOptions.IgnoreCase).Success) {
						url = "https://www.google.co.jp/search?q=" + HttpUtility.UrlEncode(url);
					}
					webBrowser1.Navigate(url);
				}
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ホーム]
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton4_Click(object sender, EventArgs e)
		{
			try {
				// Goes to the local home page path stored in the browser's Tag during Load.
				string url = webBrowser1.Tag.ToString();
				webBrowser1.Navigate(url);
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ブックマーク]
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton5_Click(object sender, EventArgs e)
		{
			try {
				string name = webBrowser1.DocumentTitle;
				string url = webBrowser1.Url.ToString();
				// The page title and address are copied into the context menu's name and URL boxes
				// as the candidate bookmark.
				toolStripTextBox1.Text = name;
				toolStripTextBox2.Text = url;
				//
				// 設定ページをブックマークにする
				if (urlText.StartsWith("about:config") && GetButton(urlText, urlText)==null) {
					// The assignments inside the call also change name and url to the config
					// address, so the CheckBookmark below finds the new button and adds no second
					// one.
					AddButton(name = urlText, url = urlText);
				}
				//
				// ブックマークボタンの判定
				if (CheckBookmark(name, url)) {
					AddButton(name, url);
				}
				// The star is recomputed from the browser's real address, so after the settings
				// bookmark is added it stays hollow unless some button points at about:blank.
				string urlCurr = webBrowser1.Url.ToString();
				toolStripButton5.Text = GetButton(string.Empty, urlCurr)!=null ? "★" : "☆";
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [TextBox] URL欄：キーを押した時に発生
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			try {
				// Enter acts like a click on the refresh/stop/go button in its current mode; the
				// null arguments are fine because the click handler reads neither.
				if (e.KeyCode==Keys.Return) {
					toolStripButton3_Click(sender, null);
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [TextBox] Key入力時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripTextBox_TextChanged(object sender, EventArgs e)
		{
			try {
				// Any difference from the loaded address switches the button to go mode, and
				// typing the exact address back returns it to refresh. The local urlText shadows
				// the field and leaves it unchanged.
				string urlCurr = webBrowser1.Url.ToString();
				string urlText = toolStripTextBox.Text;
				toolStripButton3.Text = string.Equals(urlCurr, urlText)? "〇" : "→";
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [TextChanged] 更新ボタン
		/// 　更新ボタンの文字が変った時(移動するとき)
		/// 　　ツールチップに「更新」「中止」「移動」を表示する。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton3_TextChanged(object sender, EventArgs e)
		{
			try {
				// Keeps the tooltip in step with the mode symbol, so every place that changes the
				// symbol updates the tooltip too; any other symbol leaves the tooltip as it was.
				string button = toolStripButton3.Text;
				if (string.Equals(button, "〇")) {
					toolStripButton3.ToolTipText = "更新";
				}
				else if (string.Equals(button, "×")) {
					toolStripButton3.ToolTipText = "中止";
				}
				else if (string.Equals(button, "→")) {
					toolStripButton3.ToolTipText = "移動";
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [ContextMenuStrip] Opening
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
		{
			try {
				ContextMenuStrip ctm = sender as ContextMenuStrip;
				// The item under the mouse decides what the menu edits. A separator cancels the
				// menu, empty toolbar space offers the current page for adding, and a button
				// offers that button for editing or deletion.
				Point pt = toolStrip2.PointToClient(Control.MousePosition);
				ToolStripItem item = toolStrip2.GetItemAt(pt);
				if (item!=null && item.GetType().Equals(typeof(ToolStripSeparator))) {
					e.Cancel = true;
					return;
				}
				//
				string name = item==null ? webBrowser1.DocumentTitle : item.Text;
				// A button found here must have a Tag; those made by AddButton and by the designer
				// all do.
				string url = item==null ? webBrowser1.Url.ToString() : item.Tag.ToString();
				toolStripTextBox1.Text = name;
				toolStripTextBox2.Text = url;
				// The menu remembers the targeted button, or null for empty space, for the text
				// box and add/delete handlers.
				ctm.Tag = item;
				// The same menu item either adds or deletes, and 追加ToolStripMenuItem_Click decides
				// which by reading this text.
				追加ToolStripMenuItem.Text = (item==null ? "追加" : "削除");
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [toolStripTextBox] TextChaged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripTextBox1_TextChanged(object sender, EventArgs e)
		{
			try {
				// Reaches the context menu through the owning menu item to get the button stored
				// in its Tag.
				var owner = (sender as ToolStripTextBox).OwnerItem as ToolStripMenuItem;
				var contextMenu = owner.Owner as ContextMenuStrip;
				ToolStripButton button = contextMenu.Tag as ToolStripButton;
				//
				// ブックマークボタンが右クリック中・編集中の時
				if (button!=null && toolStripTextBox1.Focused) {
					button.Text = toolStripTextBox1.Text;
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [toolStripTextBox] TextChaged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripTextBox2_TextChanged(object sender, EventArgs e)
		{
			try {
				var owner = (sender as ToolStripTextBox).OwnerItem as ToolStripMenuItem;
				var contextMenu = owner.Owner as ContextMenuStrip;
				ToolStripButton button = contextMenu.Tag as ToolStripButton;
				//
				// ブックマークボタンが右クリック中・編集中の時
				if (button!=null && toolStripTextBox2.Focused) {
					button.Tag = toolStripTextBox2.Text;
					string urlDlg = button.Tag.ToString();
					string urlCurr = webBrowser1.Url.ToString();
					toolStripButton5.Text = string.Equals(urlDlg, urlCurr)? "★" : "☆";
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [ToolStripMenuItem] DropDownOpening
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
		}
		///==================================================
		/// <summary>
		/// [toolStripMenuItem] 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void 追加ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try {
				var owner = (sender as ToolStripMenuItem).Owner as ContextMenuStrip;
				// The button remembered by the Opening handler; it is null when the menu was
				// opened over empty space.
				ToolStripButton button = owner.Tag as ToolStripButton;
				//
				// ブックマークボタンがクリックされている時
				if (string.Equals(追加ToolStripMenuItem.Text, "削除")) {
					// AddButton puts a separator right after each button, so once the button is
					// removed, the item now at its old index is that separator. For example,
					// deleting B from [A, sep, B, sep] at index 2 leaves three items, and
					// RemoveAt(2) removes B's separator. When nothing follows the button, only the
					// button goes.
					int index = this.toolStrip2.Items.IndexOf(button);
					this.toolStrip2.Items.Remove(button);
					if (this.toolStrip2.Items.Count>index) {
						this.toolStrip2.Items.RemoveAt(index);
					}
				}
				// ブックマークボタンが押されていない時
				else {
					// In add mode, the edited name and URL from the menu boxes are used, under the
					// same checks as the star button.
					string name = toolStripTextBox1.Text;
					string url = toolStripTextBox2.Text;
					if (CheckBookmark(name, url)) {
						AddButton(name, url);
					}
				}
				// Either action can add or remove the current page's bookmark, so the star is
				// recomputed.
				string urlCurr = webBrowser1.Url.ToString();
				toolStripButton5.Text = GetButton(string.Empty, urlCurr)!=null ? "★" : "☆";
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [ToolStripButton] ブックマークボタン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton_Click(object sender, EventArgs e)
		{
			try {
				// Shared by every bookmark button, designer-made or added, each of which carries
				// its URL in Tag.
				string url = (sender as ToolStripButton).Tag.ToString();
				webBrowser1.Navigate(url);
			}
			catch (Exception ex) {
				Program.ShowMessage(this, ex);
			}
		}
		///==================================================
		/// <summary>
		/// [Method] ブックマークボタンがあれば取得
		/// </summary>
		/// <param name="name">ボタンの名前</param>
		/// <param name="url">ボタンのURL</param>
		/// <returns>ボタン</returns>
		private ToolStripButton GetButton(string name, string url)
		{
			// An empty or null name matches any button text, so GetButton(string.Empty, url) finds
			// a button by URL alone. Tags are compared with object Equals, which compares string
			// contents; separators have no Tag and never match. The first match is returned.
			foreach (ToolStripItem item in this.toolStrip2.Items) {
				if (string.IsNullOrEmpty(name) || string.Equals(item.Text, name)) {
					if (Equals(item.Tag, url))
						return item as ToolStripButton;
				}
			}
			return null;
		}
		///==================================================
		/// <summary>
		/// [Method] ブックマークボタンを作成
		/// </summary>
		/// <param name="name">ボタンの名前</param>
		/// <param name="url">ボタンのURL</param>
		private void AddButton(string name, string url)
		{
			// Each button is followed by its own separator, and the delete handler relies on this
			// pairing.
			ToolStripButton button = new ToolStripButton(name);
			button.Click += new EventHandler(toolStripButton_Click);
			button.DisplayStyle = ToolStripItemDisplayStyle.Text;
			button.Tag = url;
			toolStrip2.Items.Add(button);
			ToolStripSeparator sep = new ToolStripSeparator();
			toolStrip2.Items.Add(sep);
		}
		///==================================================
		/// <summary>
		/// [Method] ブックマークボタン判定処理
		/// </summary>
		/// <param name="name">ボタンの名前</param>
		/// <param name="url">ボタンのURL</param>
		/// <returns>ボタンの属性が保存できるならtrue</returns>
		private bool CheckBookmark(string name, string url)
		{
			if (GetButton(name, url)!=null) {
				return false;		// 同じボタンが見つかったら、作成しない
			}
			if (string.IsNullOrEmpty(name)) {
				return false;		// 名前が無い時は、作成しない
			}
			// The scheme check is case-sensitive, so only lower-case http, https and file
			// addresses pass; about:config is rejected here.
			if (!Regex.Match(url, @"^(http(s)?|file)://").Success) {
				return false;		// URLを満たしていない時は保存しない
			}
			//
			return true;
		}
		///==================================================
		/// <summary>
		/// [Method] 送り先情報を入力する
		/// </summary>
		/// <param name="slip">送り先情報</param>
		public bool SetSlipData(SlipData slip)
		{
			try {
				// The filler is chosen by the current page address. Other pages are left untouched
				// and give false, and any exception from filling also gives false.
				string urlCurr = webBrowser1.Url.ToString();
				if (urlCurr.StartsWith("https://www.takuhai.jp/hacoboon/")) {
					return SetHacoBoonData(slip);
				}
				if (urlCurr.StartsWith("https://clickpost.jp/packages/new")) {
					return SetClickPostData(slip);
				}
				
				return false;
			}
			catch {
				return false;
			}
		}
		///==================================================
		/// <summary>
		/// [Method] 送り先情報を入力する(はこBOON)
		/// </summary>
		/// <param name="slip">送り先情報</param>
		public bool SetHacoBoonData(SlipData slip)
		{
			// Fills inputs in the page's first form by their name attribute; names that are absent
			// are simply not filled, and true is returned regardless.
			foreach (HtmlElement item in webBrowser1.Document.Forms[0].GetElementsByTagName("input")) {
				string idName = item.GetAttribute("name");
				if (string.Equals(idName, "DEST_NAME1")) {
					item.SetAttribute("value", slip.Name1);
				}
				if (string.Equals(idName, "DEST_NAME2")) {
					item.SetAttribute("value", slip.Name2);
				}
				if (string.Equals(idName, "DEST_MAIL_NO12")) {
					item.SetAttribute("value", slip.Zip);
				}
				if (string.Equals(idName, "DEST_STATE")) {
					item.SetAttribute("value", slip.Address1);
				}
				if (string.Equals(idName, "DEST_CITY")) {
					item.SetAttribute("value", slip.Address2);
				}
				if (string.Equals(idName, "DEST_BANTI")) {
					item.SetAttribute("value", slip.Address3);
				}
				if (string.Equals(idName, "DEST_BUILD")) {
					item.SetAttribute("value", slip.Address4);
				}
				if (string.Equals(idName, "DEST_TEL1")) {
					item.SetAttribute("value", slip.Tel1);
				}
				if (string.Equals(idName, "DEST_TEL2")) {
					item.SetAttribute("value", slip.Tel2);
				}
				if (string.Equals(idName, "DEST_TEL3")) {
					item.SetAttribute("value", slip.Tel3);
				}
				if (string.Equals(idName, "ITEM")) {
					item.SetAttribute("value", slip.Title);
				}
				if (string.Equals(idName, "PRICE")) {
					item.SetAttribute("value", slip.Price.ToString());
				}
			}
			return true;
		}
		///==================================================
		/// <summary>
		/// [Method] 送り先情報を入力する(クリックポスト)
		/// </summary>
		/// <param name="slip">送り先情報</param>
		public bool SetClickPostData(SlipData slip)
		{
			HtmlElement resource = webBrowser1.Document.Forms[0];
			foreach (HtmlElement item in resource.GetElementsByTagName("input")) {
				string idName = item.GetAttribute("name");
				if (string.Equals(idName, "package[zip]")) {
					item.SetAttribute("value", slip.Zip);
				}
				if (string.Equals(idName, "package[receivername__c]")) {
					item.SetAttribute("value", SlipData.GetWideText(slip.Name));
				}
				if (string.Equals(idName, "package[printtitle__c]")) {
					item.SetAttribute("value", SlipData.GetWideText(slip.Title));
				}
			}
			// The address goes into the form's first textarea with each space turned into a line
			// break, so "A B C" becomes three lines.
			resource.GetElementsByTagName("textArea")[0].SetAttribute("value", SlipData.GetWideText(slip.Address.Replace(" ", "\n")));
			// The item ID is remembered for the file name that ShowPDF builds later.
			pdfName = slip.Item.ID;
			return true;
		}
		///==================================================
		/// <summary>
		/// [Method] 送り先情報を入力する(クリックポスト旧画面)
		/// </summary>
		/// <param name="slip">送り先情報</param>
		public bool SetOldClickPostData(SlipData slip)
		{
			HtmlElement resource = webBrowser1.Document.Forms[0];
			foreach (HtmlElement item in resource.GetElementsByTagName("input")) {
				string idName = item.GetAttribute("name");
				if (string.Equals(idName, "j_id0:j_id1:main_form:j_id39")) {
					item.SetAttribute("value", SlipData.GetWideText(slip.Title));
				}
				if (string.Equals(idName, "j_id0:j_id1:main_form:no_missive")) {
					// Two checkboxes are ticked by setting their checked attribute.
					item.SetAttribute("checked","true");
				}
				if (string.Equals(idName, "j_id0:j_id1:main_form:checked_pack_size")) {
					item.SetAttribute("checked","true");
				}
				if (string.Equals(idName, "j_id0:j_id1:main_form:receiver_zip1")) {
					// Zip parts are zero-padded: Zip1 5 gives "005" and Zip2 42 gives "0042".
					item.SetAttribute("value", slip.Zip1.ToString("D3"));
				}
				if (string.Equals(idName, "j_id0:j_id1:main_form:receiver_zip2")) {
					item.SetAttribute("value", slip.Zip2.ToString("D4"));
				}
				if (string.Equals(idName, "j_id0:j_id1:main_form:receiver_name")) {
					item.SetAttribute("value", SlipData.GetWideText(slip.Name));
				}
				if (string.Equals(idName, "j_id0:j_id1:main_form:receiver_phone")) {
					item.SetAttribute("value", slip.Tel);
				}
			}
			// Unlike the newer form, the address is written without turning spaces into line
			// breaks.
			resource.GetElementsByTagName("textArea")[0].SetAttribute("value", SlipData.GetWideText(slip.Address));
			return true;
		}
		///==================================================
		/// <summary>
		/// [Method] 
		/// </summary>
		/// <param name="url"></param>
		public bool ShowPDF(string url)
		{
			// Looks for the form with id page_link and resubmits it from the browser as a POST in
			// the same frame. The first such form gives true, and a page without one gives false.
			foreach (HtmlElement form in webBrowser1.Document.Forms) {
				if (string.Equals(form.Id, "page_link")) {
					string num = string.Empty;
					string title = string.Empty;
					string name = string.Empty;
					//
					// 送信先URLの取得(相対パスから絶対パスの取得)
					string action = form.GetAttribute("action");
					// A relative form action is resolved against the given page address to get the
					// absolute target.
					Uri uri = new Uri(new Uri(url), action);
					//
					// POSTデータの作成
					string data = string.Empty;
					// Every input except submit buttons is sent as name=value, with the value
					// URL-encoded in UTF-8 and the name sent as it is. Fields x=1 and y="a b" give
					// "x=1&y=a+b" once the trailing ampersand is trimmed.
					foreach (HtmlElement element in form.GetElementsByTagName("input")) {
						string type = element.GetAttribute("type");
						string idName = element.GetAttribute("name");
						string value = HttpUtility.UrlEncode(element.GetAttribute("value"), Encoding.UTF8);
						if (string.Equals(idName, "pkg_no")) {
							// The raw pkg_no value becomes the bracketed number in the file name.
							num = element.GetAttribute("value");
						}
						if (!string.Equals(type, "submit")) {
							data += string.Format("{0}={1}&", idName, value);
						}
					}
					byte[] post = Encoding.UTF8.GetBytes(data.TrimEnd(new char[]{'&'}));
					//
					// ヘッダーの作成
					Dictionary<string, string> head = new Dictionary<string, string>();
					head.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; Touch; rv:11.0) like Gecko");
					head.Add("Content-Type", "application/x-www-form-urlencoded");
					string headers = string.Empty;
					// Headers are joined as "Name: value" lines, each ending in CRLF, the form
					// WebBrowser.Navigate takes for extra headers.
					foreach (KeyValuePair<string, string> keyValuePair in head) {
						headers += string.Format("{0}: {1}\r\n", keyValuePair.Key, keyValuePair.Value);
					}
					//
					// ファイル名の取得
					foreach (HtmlElement element in form.GetElementsByTagName("span")) {
						// Spans with the classes print_title and receiver_name supply the title
						// and recipient parts of the file name; when several match, the last one
						// wins.
						string className = element.GetAttribute("className");
						if (string.Equals(className, "print_title")) {
							title = element.InnerText;
						}
						if (string.Equals(className, "receiver_name")) {
							name = element.InnerText;
						}
					}
					//
					// PDFファイル最終確認
					string dir = Path.Combine(Application.StartupPath, "クリックポスト");
					// The folder under the startup path is created if it is missing, before its
					// path is put together.
					if (!Directory.Exists(dir)) {
						Directory.CreateDirectory(dir);
					}
					// The file name has the form "[number]「title」name(ID).pdf", where ID comes
					// from the last SetClickPostData call. Before that call the ID part is empty.
					string fileName = string.Format("[{0}]「{1}」{2}({3}).pdf", num, title, name, this.pdfName);
					// Clipboard.SetText can throw when the clipboard is busy; that failure is
					// ignored and does not stop the navigation.
					try {
						Clipboard.SetText(Path.Combine(dir, fileName));
					}
					catch {
					}
					// Navigating with post data and headers makes the browser send the form body
					// to the resolved address in its own frame.
					webBrowser1.Navigate(uri.ToString(), "_self", post, headers);
					return true;
				}
			}
			return false;
		}
		///==================================================
		/// <summary>
		/// [Method] 
		/// </summary>
		public bool SavePDF()
		{
			return false;
		}
		///==================================================
		/// <summary>
		/// [Method] ClickPostPage 
		/// </summary>
		private void ClickPost()
		{
			try {
				// Called from DocumentCompleted; errors from the page automation are swallowed, so
				// a missing element does not interrupt browsing.
				if (shipConfig.Enabled) {
					ClickPostPage();
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [timer1] ClickPostStep 
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			try {
				// The timer is switched off before the step runs, so each scheduled step runs
				// once, and the page handlers switch it on again for the next step. The Tag is
				// left as it is and keeps naming the last scheduled step.
				timer1.Enabled = false;
				if (shipConfig.Enabled) {
					ClickPostStep();
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [timer2] 期限切れのファイル登録を削除
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			try {
				// Expired keys are collected first and removed afterwards, because a dictionary
				// cannot be changed while it is being enumerated.
				List<string> keys = new List<string>();
				foreach (string key in this.fileDict.Keys) {
					if (this.fileDict[key] < DateTime.Now) {
						keys.Add(key);
					}
				}
				foreach (string key in keys) {
					this.fileDict.Remove(key);
				}
			}
			catch (Exception) {
			}
		}
		///==================================================
		/// <summary>
		/// [FileSystemWatcher] 送り状PDFが作成されたら、プログラムを実行する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void fileSystemWatcher1_Created(object sender, FileSystemEventArgs e)
		{
			try {
				// The watcher is turned off at the first Created or Changed event for a PDF, so it
				// reacts once each time OpenPDF arms it.
				fileSystemWatcher1.EnableRaisingEvents = false;
				// The program runs only for the exact path that GetFilePath recorded on the slip,
				// and only if that path is not in fileDict from an event within the last ten
				// seconds.
				if (slipForm!=null && slipForm.Slip!=null && string.Equals(e.FullPath, slipForm.Slip.FilePath) && fileDict.ContainsKey(e.FullPath)==false) {
					string file = GetRootedPath(shipConfig.ProgramFile);
					string arg = GetPlaceValue("ProgramArg");
					RunProcess(file, arg);
				}
				//
				// 削除の登録
				DateTime date = DateTime.Now.AddSeconds(10);
				fileDict.Add(e.FullPath, date);
			}
			catch {
			}
		}
		///==================================================
		/// <summary>
		/// [Method] ClickPostPage 
		/// </summary>
		private void ClickPostPage()
		{
			// timer1.Tag holds the step that ClickPostStep runs after the delay. 1 enters the login
			// ID, 2 fills in the recipient form, 3 submits the login, and 4 reads the tracking
			// number. A null Tag counts as 0, which does nothing.
			int index = timer1.Tag==null ? 0 : (int)timer1.Tag;
			string url = webBrowser1.Url.ToString();
			HtmlDocument doc = webBrowser1.Document;
			//
			if (string.Equals(url, cDomain)) {
				foreach (HtmlElement item in doc.GetElementsByTagName("img")) {
					if (string.Equals(item.GetAttribute("className"), "forSP")) {
						item.InvokeMember("click");
						timer1.Interval = shipConfig.IntMilliSec;
						timer1.Tag = 1;
						timer1.Enabled = true;
					}
				}
			}
			// The apply button is clicked only while the last scheduled step is 1. After step 4
			// the Tag stays 4, so returning to this page after a number has been read does not
			// start another application.
			if (string.Equals(url, cDomain+"mypage/index") && index==1) {
				foreach (HtmlElement item in doc.GetElementsByTagName("input")) {
					if (string.Equals(item.GetAttribute("value"), "1件申込")) {
						item.InvokeMember("click");
						timer1.Interval = shipConfig.IntMilliSec;
						timer1.Tag = 2;
						timer1.Enabled = true;
						break;
					}
				}
			}
			// On this confirmation page the create button is clicked at once, with no timer step.
			if (string.Equals(url, cDomain+"packages/show")) {
				foreach (HtmlElement item in doc.GetElementsByTagName("input")) {
					if (string.Equals(item.GetAttribute("name"), "create")) {
						item.InvokeMember("click");
						break;
					}
				}
			}
			// On the login verification page, the password is filled from the slip form's user,
			// and step 3 follows after a fixed 500 ms instead of the configured delay.
			if (url.StartsWith("https://login.yahoo.co.jp/config/login_verify") && slipForm!=null && slipForm.User!=null) {
				HtmlElement element = doc.GetElementById("passwd");
				if (element != null) {
					element.InnerText = slipForm.User.Pass;
				}
				timer1.Interval = 500;
				timer1.Tag = 3;
				timer1.Enabled = true;
			}
			
			// The payment order page here and the confirmation page below are each advanced by one
			// immediate click.
			if (url.StartsWith("https://ca.wallet.yahoo.co.jp/order/form/?")) {
				HtmlElement element = doc.GetElementById("CompleteBtn");
				if (element != null) {
					element.InvokeMember("click");
				}
			}

			if (string.Equals(url, cDomain+"yahoo_wallet/confirm")) {
				foreach (HtmlElement item in doc.GetElementsByTagName("input")) {
					if (string.Equals(item.GetAttribute("name"), "continue")) {
						item.InvokeMember("click");
						break;
					}
				}
			}
			// On a print page, the link form is set to open in the same window, then the agreement
			// box and the PDF button are clicked, so the label loads in this browser.
			if (Regex.Match(url, @"^"+cDomain+@"labels/\d+/print").Success) {
				HtmlElement element = doc.GetElementById("page_link");
				if (element != null) {
					element.SetAttribute("target", "_self");
				}
				element = doc.GetElementById("print_agree");
				if (element != null) {
					element.InvokeMember("click");
				}
				element = doc.GetElementById("print-pdf");
				if (element != null) {
					element.InvokeMember("click");
				}
			}
			// On the PDF page, the link back to the site's my page is clicked and step 4, reading
			// the number, is scheduled.
			if (Regex.Match(url, @"^"+cDomain+@"labels/\d+/pdf").Success) {
				foreach (HtmlElement item in doc.GetElementsByTagName("a")) {
					if (string.Equals(item.GetAttribute("href"), cDomain+"mypage/index")) {
						item.InvokeMember("click");
						timer1.Interval = shipConfig.IntMilliSec;
						timer1.Tag = 4;
						timer1.Enabled = true;
						break;
					}
				}
			}
			if (Regex.Match(url, @"^"+cDomain+@"labels/label/\d+").Success) {
				string num = Regex.Match(url, @"labels/label/(?<num>.+?)$").Groups["num"].Value;
				string name = string.Format("{0}labels/label/{1}", cDomain, num);
			}
		}
		///==================================================
		/// <summary>
		/// [HTMLページのボタン注視] ClickPostStep 
		/// </summary>
		private void ClickPostStep()
		{
			// Runs the step named by timer1.Tag after the delay, on whatever page is showing at
			// that moment.
			int index = timer1.Tag==null ? 0 : (int)timer1.Tag;
			string url = webBrowser1.Url.ToString();
			HtmlDocument doc = webBrowser1.Document;
			//
			if (index==1) {
				// Step 1 fills the login ID from the slip form's user. slipForm and its User must
				// be set; otherwise the exception is absorbed by timer1_Tick.
				HtmlElement element = doc.GetElementById("username");
				if (element != null) {
					element.InnerText = slipForm.User.ID;
				}
				element = doc.GetElementById(".save");			// ログイン情報を保存しておく
				if (element != null) {
					element.InvokeMember("click");
				}
				// Sleeps half a second on the UI thread between the save-login click and the
				// next-button click, and the form does not respond during that time.
				Thread.Sleep(500);
				element = doc.GetElementById("btnNext");		// 次へボタンを押す
				if (element != null) {
					element.InvokeMember("click");
				}
			}
			//
			//===== 送り先情報を入力する
			if (index==2 && slipForm!=null && slipForm.Item!=null) {
				// Step 2 takes a fresh SlipData from the slip form. Each field looked up by id
				// must exist, because a missing one throws and ends the step in timer1_Tick's
				// catch without the confirm click.
				SlipData slip = slipForm.GetSlipClass();
				//
				HtmlElement element = doc.GetElementById("package_zip");
				element.InnerText = slip.Zip;
				element = doc.GetElementById("package_receiver_address");
				// The four address parts go on separate lines joined by CRLF.
				element.InnerText = string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", slip.Address1, slip.Address2, slip.Address3, slip.Address4);
				element = doc.GetElementById("package_receiver_name");
				element.InnerText = slip.Name;
				element = doc.GetElementById("package_print_title");
				// The print title is the ItemName placeholder text, which GetPlaceValue also
				// stores on the slip.
				element.InnerText = GetPlaceValue("ItemName");
				foreach (HtmlElement item in doc.GetElementsByTagName("input")) {
					// Every input named new_confirm is clicked.
					if (string.Equals(item.GetAttribute("name"), "new_confirm")) {
						item.InvokeMember("click");
					}
				}
			}
			//
			//===== ログイン画面の場合
			if (index==3) {
				HtmlElement element = doc.GetElementById("btnSubmit");
				if (element != null) {
					element.InvokeMember("click");
				}
			}
			//
			//===== 送り状番号を取得する
			if (index==4) {
				// Step 4 takes the first cell with class col_package_number, normalises it with
				// GetNumber and opens its label; later cells are ignored.
				foreach (HtmlElement item in doc.GetElementsByTagName("td")) {
					if (string.Equals(item.GetAttribute("className"), "col_package_number")) {
						string num = item.InnerText.Trim();
						num = GetNumber(num);
						OpenPDF(num);
						return;
					}
				}
			}
		}
		///==================================================
		/// <summary>
		/// [Method] PDFファイルを開く
		/// </summary>
		public void OpenPDF(string num)
		{
			// The label page is the site base plus labels/label/ and the number, for example
			// "1234-5678-9012".
			string url = string.Format("{0}labels/label/{1}", cDomain, num);
			webBrowser1.Navigate(url);
			// The number is recorded in the item's comment before the slip gets it.
			WriteNumber(num);
			if (slipForm!=null && slipForm.Slip!=null) {
				// ShipNumber is set before GetFilePath below, so a file name pattern that uses the
				// number gets this one rather than the fixed value GetPlaceValue writes into an
				// empty ShipNumber.
				slipForm.Slip.ShipNumber = num;
			}
			//
			// プログラム実行の為の監視設定を有効にする
			if (shipConfig.Watch) {
				// Arms the watcher on the configured folder, resolving relative paths from the
				// startup folder; fileSystemWatcher1_Created disarms it again after one event.
				fileSystemWatcher1.Path = GetRootedPath(shipConfig.WatchDir);
				fileSystemWatcher1.EnableRaisingEvents = true;
			}
			//
			// クリップボードにファイル名(フルパス)を設定する
			string path = GetFilePath();
			if (shipConfig.Clipboard) {
				if (!string.IsNullOrEmpty(path)) {
					Clipboard.SetText(path);
				}
			}
		}
		///==================================================
		/// <summary>
		/// [Method] PDFファイルをダウンロードする
		/// </summary>
		/// <param name="url"></param>
		/// <param name="num"></param>
		public void DownloadPDF(string url, string num)
		{
			// The target path comes from the file name settings and is also recorded on the slip.
			string path = GetFilePath();
			// The browser's own cookies for the site, HttpOnly ones included, are copied into the
			// client, so the download is made with the browser's session.
			string cookie = ClickClient.GetCookie(cDomain);
			using (ClickClient wc = new ClickClient()) {
				wc.SetCookie(cookie);
				wc.DownloadPdfFile(url, path);
			}
			// After the download, the executable in the ClickPost folder under the startup path is
			// started with the PDF path as its unquoted argument.
			string file = Path.Combine(Path.Combine(Application.StartupPath, "ClickPost"), "クリックポスト封筒印刷アプリ(AGPL).exe");
			RunProcess(file, path);
		}
		///==================================================
		/// <summary>
		/// [Method] ヤフーオークションに発送伝票番号を記入する
		/// </summary>
		/// <param name="num">番号</param>
		public void WriteNumber(string num)
		{
			// slipForm and its Item must be set; an item without a comment gets a new CommentData
			// first.
			ItemData item = slipForm.Item;
			if (item.Comment==null) {
				item.Comment = new CommentData(item);
			}
			string text = item.Comment.MultiText;
			// A missing final line break is added so the tagged number starts its own line; "memo"
			// plus number N becomes "memo\r\n<&=クリックポスト>N<=&>\r\n".
			if (!string.IsNullOrEmpty(text) && !text.EndsWith("\r\n")) {
				text += "\r\n";
			}
			text += string.Format("<&=クリックポスト>{0}<=&>\r\n", num);
			item.Comment.MultiText = text;
			// The comment date is refreshed, and all comments are written out through the slip
			// form's item list.
			item.Comment.Date = DateTime.Now;
			slipForm.Items.WriteComment();
		}
		///==================================================
		/// <summary>
		/// [Method]プログラムの実行
		/// </summary>
		/// <param name="file">実行するプログラム</param>
		/// <param name="arg">引数</param>
		public void RunProcess(string file, string arg)
		{
			// The Process object is disposed after the start call; disposing it does not stop the
			// started program.
			using (Process ps = new Process()) {
				// The path is given unquoted (Process.Start takes spaces as they are), with the settings'
				// Windows separators made this system's (no change on Windows).
				ps.StartInfo.FileName =file.Replace('\\', Path.DirectorySeparatorChar);
				// The argument text becomes the whole command line after the file name, with any
				// quoting inside it kept as given.
				ps.StartInfo.Arguments =$"{arg}";
				ps.Start();
			}
		}
		///==================================================
		/// <summary>
		/// [ShipForm] 設定プレースホルダから、埋め込むテキストを取得
		/// </summary>
		/// <param name="name">プレースホルダー名</param>
		/// <returns>置換された文字列</returns>
		public string GetPlaceValue(string name)
		{
			// Uses the live settings.
			return GetPlaceValue(this.shipConfig, name);
		}
		///==================================================
		/// <summary>
		/// [ShipForm] 設定プレースホルダから、埋め込むテキストを取得
		/// </summary>
		/// <param name="data">設定データ</param>
		/// <param name="name">プレースホルダー名</param>
		/// <returns>置換された文字列</returns>
		public string GetPlaceValue(ShipConfig data, string name)
		{
			// With no slip form or no current slip, the result is empty and nothing is stored.
			if (slipForm==null) {
				return string.Empty;		// 送り状入力画面が無い
			}
			SlipData slip = slipForm.Slip;
			if (slipForm.Slip==null) {
				return string.Empty;		// ヤフオク取引画面に入っていない
			}
			// An empty ShipNumber is given a fixed number so that text using it can be built, and
			// that value stays on the slip afterwards.
			if (string.IsNullOrEmpty(slip.ShipNumber)) {
				slip.ShipNumber = "6280-1234-5678";	// ダミーの送り状番号
			}
			// The text for the named placeholder comes from the given settings and is also saved
			// on the slip under that name.
			string str = data.GetText(slip, name);
			slip.SetValue(name, str);
			return str;
		}
		///==================================================
		/// <summary>
		/// [ShipForm] 送り状PDFのファイルパスを取得
		/// </summary>
		public string GetFilePath()
		{
			// Uses the live settings.
			return GetFilePath(this.shipConfig);
		}
		public string GetFilePath(ShipConfig data)
		{
			// Relative folders are resolved from the startup folder and created when missing.
			string dir = GetRootedPath(data.FileDir);
			if (!Directory.Exists(dir)) {
				Directory.CreateDirectory(dir);
			}
			// The file name is the FileName setting with its placeholders filled, combined with
			// the folder.
			string file = GetPlaceValue(data, "FileName");
			string path = Path.Combine(dir, file);
			// The full path and its parts are stored on the current slip, where
			// fileSystemWatcher1_Created looks for the path.
			if (slipForm!=null && slipForm.Slip!=null) {
				slipForm.Slip.FilePath = path;
				slipForm.Slip.FileDir = dir;
				slipForm.Slip.FileName = file;
			}
			return path;
		}
		///==================================================
		/// <summary>
		/// [Method] 与えられた相対パスの完全パスを作成します
		/// </summary>
		/// <param name="path">パス</param>
		public string GetRootedPath(string path)
		{
			// "PDF" becomes the startup folder joined with "PDF", while a rooted path such as one
			// starting with a drive letter is returned unchanged.
			if (!Path.IsPathRooted(path)) {
				path = Path.Combine(Application.StartupPath, path);
			}
			return path;
		}
		///==================================================
		/// <summary>
		/// [Method] 送り状番号を整形する
		/// </summary>
		/// <param name="num">番号</param>
		/// <returns></returns>
		public string GetNumber(string num)
		{
			// Dashes are removed and the digits are right-padded with zeros to 12, then cut into
			// three groups of four. "1234-5678" gives "1234-5678-0000", and input longer than 12
			// characters keeps only its first 12.
			return string.Format("{0}-{1}-{2}",
					num.Replace("-","").PadRight(12,'0').Substring(0,4),
					num.Replace("-","").PadRight(12,'0').Substring(4,4),
					num.Replace("-","").PadRight(12,'0').Substring(8,4));
		}
		///==================================================
		/// <summary>
		/// [Method] 設定ページを開く
		/// </summary>
		private void OpenConfig()
		{
			// The settings page is the config resource with two markers replaced, loaded through
			// DocumentText, which the browser shows as about:blank.
			string html = Resources.config;
			List<string> part = new List<string>();
			//
			//===== 秒数のプルダウンデータを、作成する
			for (int i=1; i<=50; i++) {
				// Interval choices run from 0.1 to 5.0 seconds in steps of 0.1: i=1 gives "0.1",
				// i=15 gives "1.5" and i=50 gives "5.0".
				string opts = string.Format("<option value=\"{0:f1}\">{0:f1} sec</option>", (float)(i / 10.0));
				part.Add(opts);
			}
			// Options are joined by a line break plus six tabs to match the template's
			// indentation, and the result replaces the template's single 0.1 option.
			string dds = string.Join(string.Format("\r\n{0}", new string('\t', 6)), part.ToArray());
			html = html.Replace(@"<option value=""0.1"">0.1 sec</option>", dds);
			//
			//===== プレースホルダーに置換される文字列のイメージを表示する
			part.Clear();
			// Lists each placeholder's name with its current value; special entries become
			// horizontal rules.
			foreach (RegexClass item in ShipConfig.RegexList) {
				if (item.IsSpecial) {
					part.Add(string.Format("{0}<hr/>", new string('\t', 5)));
				}
				else {
					part.Add(string.Format("{0}<div>", new string('\t', 5)));
					part.Add(string.Format("{0}<span class=\"col-c\">{1}</span>", new string('\t', 6), item.Name));
					part.Add(string.Format("{0}<span class=\"col-d\">： {1}</span>", new string('\t', 6), item.Value));
					part.Add(string.Format("{0}</div>", new string('\t', 5)));
				}
			}
			// Leading tabs are trimmed only from the start of the block, where the replaced label
			// already stands.
			dds = string.Join("\r\n", part.ToArray()).TrimStart(new char[]{'\t'});
			html = html.Replace(@"<label name=""PlaceHolder"" id=""PlaceHolder"">PlaceHolder</label>", dds);
			//
			webBrowser1.DocumentText = html;
		}
		///==================================================
		/// <summary>
		/// [Method] 設定ページと値を取得する
		/// </summary>
		private void LoadConfig()
		{
			// 「実行」ボタンと設定ページのイベント関連付け
			foreach (HtmlElement item in webBrowser1.Document.GetElementsByTagName("input")) {
				// Every submit input gets the same handler, which identifies the clicked control
				// by mouse position; this runs on each completion of the settings page, so every
				// new document's elements get handlers.
				if (string.Equals(item.GetAttribute("type"), "submit")) {
					item.Click += new HtmlElementEventHandler(SubmitElement_Click);
				}
			}
			// 値を設定する
			ResetConfig(this.shipConfig);
		}
		///==================================================
		/// <summary>
		/// [Method] 設定ページに値を設定する
		/// </summary>
		/// <param name="data">ShipConfig</param>
		private void ResetConfig(ShipConfig data)
		{
			HtmlDocument doc = webBrowser1.Document;
			//
			// 値を設定する
			doc.GetElementById("Enabled").SetAttribute("Checked", data.Enabled ? "True" : "");
			foreach (HtmlElement item in doc.GetElementById("Interval").GetElementsByTagName("option")) {
				// The option whose value equals the interval formatted to one decimal is selected
				// and every other option is cleared, so 1.5 selects "1.5"; an interval with no
				// matching option leaves none selected.
				if (string.Equals(item.GetAttribute("Value"), data.Interval.ToString("f1"))) {
					item.SetAttribute("Selected", "True");
				}
				else {
					item.SetAttribute("Selected", "");
				}
			}
			doc.GetElementById("ItemName").SetAttribute("Value", data.ItemName);
			doc.GetElementById("Clipboard").SetAttribute("Checked", data.Clipboard ? "True" : "");
			doc.GetElementById("FileDir").SetAttribute("Value", data.FileDir);
			doc.GetElementById("FileName").SetAttribute("Value", data.FileName);
			doc.GetElementById("Watch").SetAttribute("Checked", data.Watch ? "True" : "");
			doc.GetElementById("WatchDir").SetAttribute("Value", data.WatchDir);
			doc.GetElementById("ProgramFile").SetAttribute("Value", data.ProgramFile);
			doc.GetElementById("ProgramArg").SetAttribute("Value", data.ProgramArg);
			// The three test result areas are cleared.
			doc.GetElementById("ItemResult").InnerText = string.Empty;
			doc.GetElementById("FileResult").InnerText = string.Empty;
			doc.GetElementById("ArgResult").InnerText = string.Empty;
		}
		///==================================================
		/// <summary>
		/// [Method] 設定ページの値を取得する
		/// </summary>
		/// <param name="data">ShipConfig</param>
		private void SaveConfig(ShipConfig data)
		{
			HtmlDocument doc = webBrowser1.Document;
			//
			// 値を取得する
			data.Enabled = string.Equals(doc.GetElementById("Enabled").GetAttribute("Checked") , "True");
			// The last option that reports itself selected sets the interval; if none does,
			// data.Interval keeps its old value.
			foreach (HtmlElement item in doc.GetElementById("Interval").GetElementsByTagName("option")) {
				if (string.Equals(item.GetAttribute("Selected"), "True")) {
					data.Interval = (float)Convert.ToDouble(item.GetAttribute("Value"));
				}
			}
			// Text fields are copied as they are, with no validation.
			data.ItemName = doc.GetElementById("ItemName").GetAttribute("Value");
			data.Clipboard = string.Equals(doc.GetElementById("Clipboard").GetAttribute("Checked") , "True");
			data.FileDir = doc.GetElementById("FileDir").GetAttribute("Value");
			data.FileName = doc.GetElementById("FileName").GetAttribute("Value");
			data.Watch = string.Equals(doc.GetElementById("Watch").GetAttribute("Checked") , "True");
			data.WatchDir = doc.GetElementById("WatchDir").GetAttribute("Value");
			data.ProgramFile = doc.GetElementById("ProgramFile").GetAttribute("Value");
			data.ProgramArg = doc.GetElementById("ProgramArg").GetAttribute("Value");
		}
		///==================================================
		/// <summary>
		/// [Method] 設定パーツのクリックイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SubmitElement_Click(object sender, HtmlElementEventArgs e)
		{
			// All submit inputs share this handler, so the element under the mouse decides the
			// action; nothing happens when no element is found there.
			HtmlElement item = webBrowser1.Document.GetElementFromPoint(e.ClientMousePosition);
			if (item==null) {
				return;
			}
			if (string.Equals(item.Id, "ItemTest")) {
				// 商品情報のテスト
				TestConfig("ItemName", "ItemResult");
			}
			if (string.Equals(item.Id, "FileTest")) {
				// PDFファイル名のテスト
				TestConfig("FileName", "FileResult");
			}
			if (string.Equals(item.Id, "ArgTest")) {
				// プログラム実行のテスト
				TestConfig("ProgramArg", "ArgResult");
			}
			// Save writes the page values into the live settings, which are serialized when the
			// form closes; Reset discards page edits by refilling the page from those settings.
			if (string.Equals(item.Id, "Save")) {
				// 現ページの値を保存する
				SaveConfig(this.shipConfig);
			}
			if (string.Equals(item.Id, "Reset")) {
				// ShipConfigの値を各パーツに設定する
				ResetConfig(this.shipConfig);
			}
		}
		///==================================================
		/// <summary>
		/// [Method] プレースホルダーの置換を実験する。
		/// </summary>
		/// <param name="name">プレースホルダー名</param>
		/// <param name="result">result 表示パーツ名</param>
		private void TestConfig(string name, string result)
		{
			// ShipConfigの複製を作成し、設定ページの値を保存する
			ShipConfig test = shipConfig.Clone();
			// The clone receives the page values, so a test never changes the live settings.
			SaveConfig(test);
			// プレースホルダーの結果を表示パーツに表示する
			GetFilePath(test);
			// GetFilePath(test) above has already stored a path built from the test settings on
			// the current slip and created its folder, so the slip's file fields match the page
			// before the placeholder text is built; GetPlaceValue also stores the result on the
			// slip.
			string value = GetPlaceValue(test, name);
			// When the result element is missing, the page is left as it is.
			HtmlElement element = webBrowser1.Document.GetElementById(result);
			if (element != null) {
				element.InnerText = value;
			}
		}
		///==================================================
		/// <summary>
		/// Disposeメソッド
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which holds the context menu and both timers.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		///==================================================
		/// <summary>
		/// InitializeComponent
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ShipForm));
			this.toolStrip1 = new ToolStrip();
			this.toolStripButton1 = new ToolStripButton();
			this.toolStripButton2 = new ToolStripButton();
			this.toolStripTextBox = new ExToolStripTextBox();
			this.toolStripButton3 = new ToolStripButton();
			this.toolStripButton4 = new ToolStripButton();
			this.toolStripButton5 = new ToolStripButton();
			this.toolStrip2 = new ToolStrip();
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.名前ToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripTextBox1 = new ToolStripTextBox();
			this.uRLToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripTextBox2 = new ToolStripTextBox();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.追加ToolStripMenuItem = new ToolStripMenuItem();
			this.はこBOONToolStripButton = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.クリックポストToolStripButton = new ToolStripButton();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.webBrowser1 = new ExWebBrowser();
			this.timer1 = new Timer(this.components);
			this.fileSystemWatcher1 = new FileSystemWatcher();
			this.timer2 = new Timer(this.components);
			this.toolStrip1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			((ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new ToolStripItem[] {
				this.toolStripButton1,
				this.toolStripButton2,
				this.toolStripTextBox,
				this.toolStripButton3,
				this.toolStripButton4,
				this.toolStripButton5});
			this.toolStrip1.Location = new Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new Size(934, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton1.Image = ((Image)(resources.GetObject("toolStripButton1.Image")));
			this.toolStripButton1.ImageTransparentColor = Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new Size(23, 22);
			this.toolStripButton1.Text = "<";
			this.toolStripButton1.ToolTipText = "戻る";
			this.toolStripButton1.Click += new EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton2.Image = ((Image)(resources.GetObject("toolStripButton2.Image")));
			this.toolStripButton2.ImageTransparentColor = Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new Size(23, 22);
			this.toolStripButton2.Text = ">";
			this.toolStripButton2.ToolTipText = "進む";
			this.toolStripButton2.Click += new EventHandler(this.toolStripButton2_Click);
			// 
			// toolStripTextBox
			// 
			this.toolStripTextBox.Name = "toolStripTextBox";
			this.toolStripTextBox.Overflow = ToolStripItemOverflow.Never;
			this.toolStripTextBox.Size = new Size(776, 25);
			this.toolStripTextBox.KeyDown += new KeyEventHandler(this.toolStripTextBox_KeyDown);
			this.toolStripTextBox.TextChanged += new EventHandler(this.toolStripTextBox_TextChanged);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton3.Image = ((Image)(resources.GetObject("toolStripButton3.Image")));
			this.toolStripButton3.ImageTransparentColor = Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Overflow = ToolStripItemOverflow.Never;
			this.toolStripButton3.Size = new Size(23, 22);
			this.toolStripButton3.Text = "→";
			this.toolStripButton3.ToolTipText = "移動";
			this.toolStripButton3.Click += new EventHandler(this.toolStripButton3_Click);
			this.toolStripButton3.TextChanged += new EventHandler(this.toolStripButton3_TextChanged);
			// 
			// toolStripButton4
			// 
			this.toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton4.Image = ((Image)(resources.GetObject("toolStripButton4.Image")));
			this.toolStripButton4.ImageTransparentColor = Color.Magenta;
			this.toolStripButton4.Name = "toolStripButton4";
			this.toolStripButton4.Size = new Size(23, 22);
			this.toolStripButton4.Text = "□";
			this.toolStripButton4.ToolTipText = "ホーム";
			this.toolStripButton4.Click += new EventHandler(this.toolStripButton4_Click);
			// 
			// toolStripButton5
			// 
			this.toolStripButton5.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton5.Image = ((Image)(resources.GetObject("toolStripButton5.Image")));
			this.toolStripButton5.ImageTransparentColor = Color.Magenta;
			this.toolStripButton5.Name = "toolStripButton5";
			this.toolStripButton5.Size = new Size(23, 22);
			this.toolStripButton5.Text = "☆";
			this.toolStripButton5.ToolTipText = "ブックマーク";
			this.toolStripButton5.Click += new EventHandler(this.toolStripButton5_Click);
			// 
			// toolStrip2
			// 
			this.toolStrip2.ContextMenuStrip = this.contextMenuStrip1;
			this.toolStrip2.Items.AddRange(new ToolStripItem[] {
				this.はこBOONToolStripButton,
				this.toolStripSeparator2,
				this.クリックポストToolStripButton,
				this.toolStripSeparator3});
			this.toolStrip2.Location = new Point(0, 25);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new Size(934, 25);
			this.toolStrip2.TabIndex = 2;
			this.toolStrip2.Text = "toolStrip2";
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
				this.名前ToolStripMenuItem,
				this.uRLToolStripMenuItem,
				this.toolStripSeparator1,
				this.追加ToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new Size(99, 76);
			this.contextMenuStrip1.Opening += new CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// 名前ToolStripMenuItem
			// 
			this.名前ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.toolStripTextBox1});
			this.名前ToolStripMenuItem.Name = "名前ToolStripMenuItem";
			this.名前ToolStripMenuItem.Size = new Size(98, 22);
			this.名前ToolStripMenuItem.Text = "名前";
			this.名前ToolStripMenuItem.DropDownOpening += new EventHandler(this.toolStripMenuItem_DropDownOpening);
			// 
			// toolStripTextBox1
			// 
			this.toolStripTextBox1.Name = "toolStripTextBox1";
			this.toolStripTextBox1.Size = new Size(200, 23);
			this.toolStripTextBox1.TextChanged += new EventHandler(this.toolStripTextBox1_TextChanged);
			// 
			// uRLToolStripMenuItem
			// 
			this.uRLToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.toolStripTextBox2});
			this.uRLToolStripMenuItem.Name = "uRLToolStripMenuItem";
			this.uRLToolStripMenuItem.Size = new Size(98, 22);
			this.uRLToolStripMenuItem.Text = "URL";
			this.uRLToolStripMenuItem.DropDownOpening += new EventHandler(this.toolStripMenuItem_DropDownOpening);
			// 
			// toolStripTextBox2
			// 
			this.toolStripTextBox2.Name = "toolStripTextBox2";
			this.toolStripTextBox2.Size = new Size(500, 23);
			this.toolStripTextBox2.TextChanged += new EventHandler(this.toolStripTextBox2_TextChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(95, 6);
			// 
			// 追加ToolStripMenuItem
			// 
			this.追加ToolStripMenuItem.Name = "追加ToolStripMenuItem";
			this.追加ToolStripMenuItem.Size = new Size(98, 22);
			this.追加ToolStripMenuItem.Text = "削除";
			this.追加ToolStripMenuItem.Click += new EventHandler(this.追加ToolStripMenuItem_Click);
			// 
			// はこBOONToolStripButton
			// 
			this.はこBOONToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.はこBOONToolStripButton.Image = ((Image)(resources.GetObject("はこBOONToolStripButton.Image")));
			this.はこBOONToolStripButton.ImageTransparentColor = Color.Magenta;
			this.はこBOONToolStripButton.Name = "はこBOONToolStripButton";
			this.はこBOONToolStripButton.Size = new Size(63, 22);
			this.はこBOONToolStripButton.Tag = "https://www.takuhai.jp/hacoboon/init";
			this.はこBOONToolStripButton.Text = "はこBOON";
			this.はこBOONToolStripButton.Click += new EventHandler(this.toolStripButton_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 25);
			// 
			// クリックポストToolStripButton
			// 
			this.クリックポストToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.クリックポストToolStripButton.Image = ((Image)(resources.GetObject("クリックポストToolStripButton.Image")));
			this.クリックポストToolStripButton.ImageTransparentColor = Color.Magenta;
			this.クリックポストToolStripButton.Name = "クリックポストToolStripButton";
			this.クリックポストToolStripButton.Size = new Size(72, 22);
			this.クリックポストToolStripButton.Tag = "https://clickpost.jp/";
			this.クリックポストToolStripButton.Text = "クリックポスト";
			this.クリックポストToolStripButton.Click += new EventHandler(this.toolStripButton_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new Size(6, 25);
			// 
			// webBrowser1
			// 
			this.webBrowser1.Dock = DockStyle.Fill;
			this.webBrowser1.Location = new Point(0, 50);
			this.webBrowser1.MinimumSize = new Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.NewProcessEnabled = true;
			this.webBrowser1.NewWindowEnabled = false;
			this.webBrowser1.ScriptErrorsSuppressed = true;
			this.webBrowser1.Size = new Size(934, 531);
			this.webBrowser1.TabIndex = 0;
			this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
			this.webBrowser1.Navigating += new WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
			// 
			// timer1
			// 
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			// 
			// fileSystemWatcher1
			// 
			this.fileSystemWatcher1.EnableRaisingEvents = true;
			this.fileSystemWatcher1.Filter = "*.pdf";
			this.fileSystemWatcher1.SynchronizingObject = this;
			this.fileSystemWatcher1.Changed += new FileSystemEventHandler(this.fileSystemWatcher1_Created);
			this.fileSystemWatcher1.Created += new FileSystemEventHandler(this.fileSystemWatcher1_Created);
			// 
			// timer2
			// 
			this.timer2.Interval = 1000;
			this.timer2.Tick += new EventHandler(this.timer2_Tick);
			// 
			// ShipForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(934, 581);
			this.Controls.Add(this.webBrowser1);
			this.Controls.Add(this.toolStrip2);
			this.Controls.Add(this.toolStrip1);
			this.Icon = Resources.main;
			this.MinimumSize = new Size(600, 400);
			this.Name = "ShipForm";
			this.Text = "ヤフオク!取引管理アプリ  - 発送伝票入力";
			this.FormClosing += new FormClosingEventHandler(this.ShipForm_FormClosing);
			this.Load += new EventHandler(this.ShipForm_Load);
			this.Shown += new EventHandler(this.ShipForm_Shown);
			this.SizeChanged += new EventHandler(this.ShipForm_SizeChanged);
			this.Enter += new EventHandler(this.ShipForm_Enter);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			((ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		///==================================================
		/// <summary>
		/// [ShipForm] クリックポスト用WebClient
		/// </summary>
		public class ClickClient : WebClient
		{
			/// <summary>
			/// Flag passed to InternetGetCookieEx so that HttpOnly cookies, such as a session
			/// cookie, are returned too.
			/// </summary>
			private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;			// HttpOnlyのクッキーも取得

			/// <summary>
			/// The same browser identity string that ShowPDF sends.
			/// </summary>
			const string cAgent = @"Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; Touch; rv:11.0) like Gecko";
			const string cReferer = @"https://clickpost.jp/";

			[DllImport("wininet.dll", EntryPoint = "InternetGetCookieEx", SetLastError = true)]
			static extern bool InternetGetCookieEx(
				string url,
				string cookieName,
				StringBuilder cookieData,
				ref int size,
				int flags,
				IntPtr pReserved);

			///==================================================
			/// <summary>
			/// ブラウザのクッキー取得
			/// </summary>
			/// <param name="url"></param>
			/// <returns></returns>
			public static string GetCookie(string url)
			{
				int datasize = 512;
				StringBuilder cookieData = new StringBuilder(datasize);
				// The first call uses a 512-character buffer. On failure, datasize holds the size
				// the call reported: a negative value gives null, otherwise the call is repeated
				// once with a buffer of that size, and a second failure gives null.
				if (!InternetGetCookieEx(url, null, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
				{
					if (datasize < 0)
						return null;

					cookieData = new StringBuilder(datasize);
					if (!InternetGetCookieEx(url, null, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
						return null;
				}

				// The result is the browser's cookie line for the address, with "name=value" pairs
				// separated by semicolons.
				return cookieData.ToString();
			}

			/// <summary>
			/// Replaced on every SetCookie call; GetWebRequest attaches it to each HTTP request.
			/// </summary>
			CookieContainer cookieContainer = new CookieContainer();
			string cookieString = string.Empty;
			///==================================================
			/// <summary>
			/// リクエストURL作成
			/// </summary>
			/// <param name="address"></param>
			/// <returns></returns>
			protected override WebRequest GetWebRequest(Uri address)
			{
				// Every HTTP request made by this client carries the cookie container and the
				// site's referer.
				WebRequest request = base.GetWebRequest(address);
				if (request is HttpWebRequest)
				{
					((HttpWebRequest)request).CookieContainer = cookieContainer;
					((HttpWebRequest)request).Referer = cReferer;
				}

				return request;
			}
			///==================================================
			/// <summary>
			/// リクエストURLにクッキー埋め込み
			/// </summary>
			/// <param name="cookieStr"></param>
			/// <returns></returns>
			public CookieContainer SetCookie(string cookieStr)
			{
				cookieContainer = new CookieContainer();
				cookieString = cookieStr;
				// Each part is split at its first '=', so "a=1; b=x=y" gives cookies a=1 and
				// b="x=y", and a part with no '=' throws. The cookies are bound to path / of the
				// site's domain and expire in a year, and only _session_id is marked HttpOnly.
				foreach (string item in cookieStr.Split(new char[]{';'})) {
					string[] names = item.Split(new char[]{'='}, 2);
					Cookie cookie = new Cookie(names[0].Trim(), names[1].Trim());
					cookie.Path = @"/";
					cookie.Domain = @"clickpost.jp";
					cookie.HttpOnly = string.Equals(cookie.Name, @"_session_id");
					cookie.Expires = DateTime.Now.AddYears(1);
					cookieContainer.Add(cookie);
				}
				return cookieContainer;
			}
			///==================================================
			/// <summary>
			/// PDF書き出し
			/// </summary>
			/// <param name="url"></param>
			/// <param name="file"></param>
			/// <returns></returns>
			public bool DownloadPdfFile(string url, string file)
			{
				// Adds the browser identity and referer headers, then downloads the URL straight
				// into the file. True is returned once the download ends, and errors propagate as
				// exceptions.
				Headers.Add(@"User-Agent", cAgent);
				Headers.Add(@"Referer", cReferer);
				DownloadFile(url, file);
				return true;
			}
		}
	}
}

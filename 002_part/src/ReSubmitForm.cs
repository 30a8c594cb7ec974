/*
 * Reads an HTML listing form into a field-name-to-value dictionary and shows it in a fixed-size
 * dialog that can be switched to a newer layout. The constructors build the controls, scale the
 * window to match the designed size, and copy cookies from the caller's client into a private one.
 * Load fills tooltips and default combo choices from the item, and Shown disables the form and
 * starts the background worker. GetDictionary fills the shared dict field and sets isBeta; SetBeta
 * prunes size and weight choices and reveals extra panels. Every error path goes through
 * ShowError, which shows nothing in auto mode.
 */
using System;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Utilities;
using System.Runtime.InteropServices;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// ReSubmitForm の概要の説明です。
	/// </summary>
	public partial class ReSubmitForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Uses ANSI marshalling, so for the ASCII agent string passed in the constructor, the
		/// character count given as nLength also equals its byte count.
		/// </summary>
		[DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
		private static extern int UrlMkSetSessionOption(int dwOption, string str, int nLength, int dwReserved);

		/// <summary>
		/// Recomputed from startDate on every read, so it follows later changes to that field; if
		/// startDate is 00:00 on day D, this returns 12:00 on day D+7.
		/// </summary>
		private DateTime endDate { get { return startDate.AddDays(7).AddHours(12); } }

		/// <summary>
		/// Private client whose cookies are copied from the caller's client in every constructor
		/// that takes one.
		/// </summary>
		ExWebClient exWebClient = new ExWebClient();
		ItemData itemData;
		/// <summary>
		/// Its CancelEvent is subscribed in the constructor; Load sets its title and disables its
		/// button.
		/// </summary>
		ExForm exForm = new ExForm();
		AuctionInfo info = new AuctionInfo();
		bool infoFlag = true;
		bool loadFlag;
		/// <summary>
		/// Filled by GetDictionary with form field names as keys; entries stay between calls, and a
		/// later empty value never replaces a stored one.
		/// </summary>
		Dictionary<string, string> dict = new Dictionary<string, string>();
		DateTime startDate = NtpDateTime.Today;
		string _html = string.Empty;
		string _text = string.Empty;
		int tabIndex;
		/// <summary>
		/// These three start at -1, which is below any valid list index.
		/// </summary>
		int bankIndex = -1;
		int payIndex = -1;
		int shipIndex = -1;
		/// <summary>
		/// Set by GetDictionary: true unless the page carries the old-form notice.
		/// </summary>
		bool isBeta = false;
		/// <summary>
		/// Scaled by the same ratio as the window in the constructor, e.g. 890x500 becomes 1335x750
		/// at ratio 1.5.
		/// </summary>
		Size formSize = new Size(890, 500);
		string description = string.Empty;
		int miniPref = -1;
		bool selectFlag;
		bool focusFlag;
		bool toolTipFlag;
		/// <summary>
		/// When true, ShowError shows no message box, so failures pass silently.
		/// </summary>
		bool autoFlag;
		double ratio = 1.0;
		/// <summary>
		/// Holds the design-time minimum until the constructor replaces it with the scaled size.
		/// </summary>
		Size minSize = new Size(620, 395);

		#region コンポーネント デザイナ変数
		private System.Windows.Forms.WebBrowser webBrowser2;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage5;
		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label labelNum1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton1;
		private ExComboBox exComboBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown numericUpDown2;
		private System.Windows.Forms.Label labelNum2;
		private ExComboBox exComboBox3;
		private ExComboBox exComboBox2;
		private System.Windows.Forms.NumericUpDown numericUpDown3;
		private System.Windows.Forms.Label labelNum3;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label labelYen2;
		private System.Windows.Forms.Label labelYen1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label labelDuration;
		private System.Windows.Forms.Label labelReSubmit;
		private System.Windows.Forms.Label labelSDate;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.RadioButton radioButton5;
		private System.Windows.Forms.RadioButton radioButton4;
		private System.Windows.Forms.WebBrowser webBrowser1;
		private System.Windows.Forms.CheckBox checkBox1;
		private ExComboBox exComboBox4;
		private System.Windows.Forms.GroupBox groupBox6;
		private ExComboBox exComboBox5;
		private System.Windows.Forms.Label labelNum5_2;
		private System.Windows.Forms.NumericUpDown numericUpDown5;
		private System.Windows.Forms.Label labelNum5_1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.RadioButton radioButton8;
		private System.Windows.Forms.RadioButton radioButton7;
		private System.Windows.Forms.RadioButton radioButton6;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.CheckBox checkBox8;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.CheckBox checkBox7;
		private System.Windows.Forms.CheckBox checkBox6;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label labelPriceDown;
		private System.Windows.Forms.Label labelYen4;
		private System.Windows.Forms.NumericUpDown numericUpDown4;
		private System.Windows.Forms.Label labelNum4;
		private System.Windows.Forms.CheckBox checkBox10;
		private System.Windows.Forms.CheckBox checkBox9;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.RadioButton radioButton15;
		private System.Windows.Forms.RadioButton radioButton14;
		private System.Windows.Forms.RadioButton radioButton13;
		private System.Windows.Forms.TabPage tabPage6;
		private System.Windows.Forms.GroupBox groupBox9;
		private System.Windows.Forms.RadioButton radioButton11;
		private System.Windows.Forms.RadioButton radioButton12;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.RadioButton radioButton10;
		private System.Windows.Forms.RadioButton radioButton9;
		private System.Windows.Forms.GroupBox groupBox11;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.Label label6;
		private ExComboBox exComboBox6;
		private System.Windows.Forms.GroupBox groupBox12;
		private ExComboBox exComboBox8;
		private System.Windows.Forms.CheckBox checkBox15;
		private System.Windows.Forms.CheckBox checkBox14;
		private System.Windows.Forms.CheckBox checkBox13;
		private ExComboBox exComboBox7;
		private System.Windows.Forms.CheckBox checkBox12;
		private System.Windows.Forms.CheckBox checkBox11;
		private System.Windows.Forms.GroupBox groupBox13;
		private ExComboBox exComboBox10;
		private System.Windows.Forms.Label label12;
		private ExComboBox exComboBox9;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label labelYen6;
		private System.Windows.Forms.NumericUpDown numericUpDown6;
		private System.Windows.Forms.Label labelNum6;
		private System.Windows.Forms.TextBox textBox5;
		private System.Windows.Forms.CheckBox checkBox17;
		private System.Windows.Forms.CheckBox checkBox16;
		private System.Windows.Forms.GroupBox groupBox14;
		private System.Windows.Forms.TextBox textBox6;
		private System.Windows.Forms.RadioButton radioButton17;
		private System.Windows.Forms.RadioButton radioButton16;
		private ExComboBox exComboBox11;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem 追加ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 修正ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 削除ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem 上へToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 下へToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem 切り取りToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem コピーToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 貼り付けToolStripMenuItem;
		private System.Windows.Forms.CheckBox checkBox18;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelYen7;
		private System.Windows.Forms.NumericUpDown numericUpDown7;
		private System.Windows.Forms.Label labelNum7;
		private System.Windows.Forms.Label labelYen9;
		private System.Windows.Forms.NumericUpDown numericUpDown9;
		private System.Windows.Forms.Label labelNum9;
		private System.Windows.Forms.Label labelYen8;
		private System.Windows.Forms.NumericUpDown numericUpDown8;
		private System.Windows.Forms.Label labelNum8;
		private ExComboBox exComboBox12;
		private Panel panel2;
		private ContextMenuStrip contextMenuStrip2;
		private ToolStripMenuItem コピーToolStripMenuItem2;
		private ToolStripMenuItem すべて選択ToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem 便利メモToolStripMenuItem;
		private RadioButton radioButton19;
		private RadioButton radioButton18;
		private Label labelID1;
		private Label labelID2;
		private RadioButton radioButton20;
		private CheckBox checkBox19;
		private Label label13;
		private GroupBox groupBox15;
		private RadioButton radioButton23;
		private RadioButton radioButton22;
		private RadioButton radioButton21;
		private RadioButton radioButton24;
		private SplitContainer splitContainer1;
		private ExComboBox exComboBox13;
		private Label label14;
		private WebBrowser dummyBrowser;
		private ToolTip toolTip2;
		private Button button3;
		private ToolTip toolTip3;
		private RadioButton radioButton25;
		private System.ComponentModel.IContainer components;
		#endregion

		#region コンストラクタ
		public ReSubmitForm()
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				// The larger of the width and height growth after InitializeComponent; e.g. a
				// 930x592 window gives 930/620 = 1.5 and 592/395 ≈ 1.499, so ratio is 1.5.
				ratio = Math.Max((double)Width / (double)minSize.Width, (double)Height / (double)minSize.Height);
				// Setting Size, MinimumSize and MaximumSize to one value fixes the window size;
				// the int casts truncate, so 395 * 1.5 = 592.5 becomes 592.
				Size = MinimumSize = MaximumSize = minSize = new Size((int)(minSize.Width * ratio), (int)(minSize.Height * ratio));
				formSize = new Size((int)(formSize.Width * ratio), (int)(formSize.Height * ratio));
				exForm.CancelEvent += new EventHandler(exForm_CancelEvent);

				// Each label's Tag points at its numeric control so label handlers can reach the
				// control through Tag; labelNum5_1 and labelNum5_2 share numericUpDown5.
				labelNum1.Tag = numericUpDown1;
				labelNum2.Tag = numericUpDown2;
				labelNum3.Tag = numericUpDown3;
				labelNum4.Tag = numericUpDown4;
				labelNum5_1.Tag = numericUpDown5;
				labelNum5_2.Tag = numericUpDown5;
				labelNum6.Tag = numericUpDown6;
				labelNum7.Tag = numericUpDown7;
				labelNum8.Tag = numericUpDown8;
				labelNum9.Tag = numericUpDown9;

				//ブラウザが旧バージョンを使用するのを防ぐ
				//http://msdn.microsoft.com/en-us/library/ee330730.aspx#browser_emulation
				string agent = "Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; Touch; rv:11.0) like Gecko";
				// Passes the agent string and its length to urlmon as a session option; the option
				// number is passed as it stands.
				UrlMkSetSessionOption(268435457, agent, agent.Length, 0);
			}
			catch (Exception ex)
			{
				// Construction errors are shown rather than thrown, so the caller still receives a
				// form instance.
				ShowError(ex);
			}
		}

		/// <summary>
		/// Runs the parameterless constructor first, so sizing and control setup are done before
		/// cookies are copied; autoFlag stays false here, so errors show message boxes.
		/// </summary>
		public ReSubmitForm(ExWebClient client, ItemData data): this()
		{
			try
			{
				exWebClient.SetCookie(client);
				itemData = data;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		public ReSubmitForm(ExWebClient client, bool auto) : this()
		{
			try
			{
				// Stored before SetCookie so that, when auto is true, a failure in SetCookie is
				// already silenced by ShowError.
				autoFlag = auto;
				exWebClient.SetCookie(client);
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		/// <summary>
		/// Chains to the cookie-copying constructor first, which also stores the auto argument,
		/// then stores the item.
		/// </summary>
		public ReSubmitForm(ExWebClient client, ItemData data, bool auto): this(client, auto)
		{
			try
			{
				itemData = data;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}
		#endregion

		/// <summary>
		/// Runs before Shown, so tooltips and default selections are in place before the background
		/// worker starts.
		/// </summary>
		private void ReSubmitForm_Load(object sender, EventArgs e)
		{
			try
			{
				CenterToParent();
				exForm.Text = "ヤフオク!取引管理アプリ";
				exForm.button.Enabled = false;

				// Hides the second pane of the split container, leaving only the first visible.
				splitContainer1.Panel2Collapsed = true;

				// The tooltip says that double-clicking a label clears its value; labelNum3 and
				// labelNum5_2 are not given it.
				string cm = "☆ ラベルをダブルクリックすると、値をクリアする事ができます。";
				toolTip1.SetToolTip(labelNum1, cm);
				toolTip1.SetToolTip(labelNum2, cm);
				toolTip1.SetToolTip(labelNum4, cm);
				toolTip1.SetToolTip(labelNum5_1, cm);
				toolTip1.SetToolTip(labelNum6, cm);
				toolTip1.SetToolTip(labelNum7, cm);
				toolTip1.SetToolTip(labelNum8, cm);
				toolTip1.SetToolTip(labelNum9, cm);
				// Both ID labels show the item's category as their tooltip, and labelID2 shows the
				// item's ID.
				toolTip1.SetToolTip(labelID1, itemData.Category);
				toolTip1.SetToolTip(labelID2, itemData.Category);
				labelID2.Text = itemData.ID;

				// Sets six combo boxes to their first entry; an empty combo throws here, and that
				// error reaches ShowError.
				exComboBox5.SelectedIndex = exComboBox6.SelectedIndex = exComboBox9.SelectedIndex = exComboBox10.SelectedIndex = exComboBox12.SelectedIndex = exComboBox13.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void ReSubmitForm_Shown(object sender, EventArgs e)
		{
			try
			{
				// Disables the whole form so it cannot be edited while the worker runs; the 0
				// reaches the worker's DoWork handler as its argument.
				this.Enabled = false;
				backgroundWorker1.RunWorkerAsync(0);
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		private void ReSubmitForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// When button1 reads "閉じる" ("close"), that button's DialogResult becomes the
				// form's result as it closes.
				if (button1.Text.Equals("閉じる"))
				{
					DialogResult = button1.DialogResult;
				}
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		/// <summary>
		/// Marks the title and removes listed size and weight entries; ObjectCollection.Remove does
		/// nothing for an absent item, so repeated calls do not throw.
		/// </summary>
		private void SetBeta()
		{

			Text += " 【かんたん取引】";
			exComboBox9.Items.Remove("～70cm");
			exComboBox9.Items.Remove("～130cm");
			exComboBox9.Items.Remove("170cm～");

			exComboBox10.Items.Remove("～4kg");
			exComboBox10.Items.Remove("～8kg");
			exComboBox10.Items.Remove("～6kg");
			exComboBox10.Items.Remove("～11kg");
			exComboBox10.Items.Remove("～12kg");
			exComboBox10.Items.Remove("～14kg");
			exComboBox10.Items.Remove("～16kg");
			exComboBox10.Items.Remove("～18kg");
			exComboBox10.Items.Remove("～21kg");
			exComboBox10.Items.Remove("30kg～");

			panel1.Visible = panel1.Enabled = panel2.Visible = panel2.Enabled = true;

			// Disables both group boxes and forces radioButton11, so that choice is fixed while
			// they are locked.
			groupBox9.Enabled = groupBox12.Enabled = false;
			radioButton11.Checked = true;

			checkBox16.Visible = checkBox16.Enabled = textBox5.Visible = textBox5.Enabled = false;

			// Narrows groupBox14 to end 7 pixels before groupBox15; e.g. lefts of 10 and 400 give
			// a width of 383.
			groupBox14.Width = groupBox15.Left - groupBox14.Left - 7;
			groupBox15.Visible = groupBox15.Enabled = true;
			checkBox19.Enabled = label13.Enabled = label24.Enabled = true;

			// Resets this combo to its first entry after the panel holding it is shown.
			exComboBox12.SelectedIndex = 0;
		}

		private void ShowError(Exception ex)
		{
			ShowError(ex.Message);
		}

		private void ShowError(string msg)
		{
			ShowError(msg, MessageBoxIcon.Error);
		}

		/// <summary>
		/// All three overloads end here, so autoFlag alone decides whether any error is displayed.
		/// </summary>
		private void ShowError(string msg, MessageBoxIcon ico)
		{
			if (!autoFlag)
			{
				// Pads the caption to Program.MsgPad characters; a longer title is left unchanged.
				string text = Text.PadRight(Program.MsgPad);
				MessageBox.Show(msg, text, MessageBoxButtons.OK, ico);
			}
		}

		/// <summary>
		/// Pulls the auction form out of the page, collects field values with ten patterns, then
		/// overwrites a few fixed keys and sets isBeta from the whole page.
		/// </summary>
		private void GetDictionary(string html)
		{
			ArrayList list = new ArrayList();
			// If the form is not found, its group value is an empty string, so no pattern below
			// matches and only the fixed keys are set.
			Match match = Regex.Match(html, "<form method=\"post\" id=\"auction\" name=\"auction\" action=\"(?<url>.*?)\">(?<form>(?:.|\n)+?)</form>");
			// Of the four quoted numbers passed to setDefaultTime, only the fourth is captured as
			// the duration.
			Match match2 = Regex.Match(html, @"var FORMTIME = new setDefaultTime\(""\d+"", ""\d+"", ""\d+"", ""(?<duration>\d+)""\);");
			Match match3 = Regex.Match(match.Groups["form"].Value, "<input type=\"hidden\" name=\"Description\" id=\"Description\" value=\"(?<description>(?:.|\n)+?)\"");

			Regex r1, r2, r3, r4, r5, r6, r7, r8, r9, r10;
			// The patterns cover different attribute orders: hidden or text inputs (r1, r2),
			// checked radios or checkboxes (r3, r6, r7, r8), selected options (r4, r5) and hidden
			// inputs keyed by id (r9, r10); without Singleline, "." stops at a newline, so one tag
			// must sit on one line.
			r1 = new Regex("<input.*?type=\"(hidden|text)\".*?name=\"(?<name>.*?)\".*?va[l|L]ue=\"(?<value>.*?)\".*?>");
			r2 = new Regex("<input.*?name=\"(?<name>.*?)\".*?type=\"(hidden|text)\".*?va[l|L]ue=\"(?<value>.*?)\".*?>");
			r3 = new Regex("<input.*?type=\"(radio|checkbox)\".*?name=\"(?<name>.*?)\".*?(value|VALUE)=\"(?<value>.*?)\".*?(checked|CHECKED).*?>");
			// The option group is optional, so a select with no selected option still yields its
			// name with an empty value.
			r4 = new Regex(@"<select.*?name=""(?<name>.*?)"".*?>(?:.|\n)+?(<(option|OPTION).*?(value|VALUE)=""(?<value>.*?)"".*?(selected|SELECTED).*?>(?:.|\n)+?)?</select>");
			r5 = new Regex(@"<select.*?name=""(?<name>.*?)"".*?>(?:.|\n)+?(<(option|OPTION).*?(selected|SELECTED).*?(value|VALUE)=""(?<value>.*?)"".*?>(?:.|\n)+?)?</select>");
			r6 = new Regex("<input.*?name=\"(?<name>.*?)\".*?(value|VALUE)=\"(?<value>.*?)\".*?(checked|CHECKED).*?type=\"(radio|checkbox)\".*?>");
			r7 = new Regex("<input.*?name=\"(?<name>.*?)\".*?(value|VALUE)=\"(?<value>.*?)\".*?type=\"(radio|checkbox)\".*?(checked|CHECKED).*?>");
			r8 = new Regex("<input.*?type=\"(radio|checkbox)\".*?(value|VALUE)=\"(?<value>.*?)\".*?name=\"(?<name>.*?)\".*?(checked|CHECKED).*?>");
			r9 = new Regex(@"<input.*?type=""hidden"".*?id=""(?<name>.*?)"".*?value=""(?<value>.*?)"".*?>");
			r10 = new Regex(@"<input.*?id=""(?<name>.*?)"".*?type=""hidden"".*?value.*?=.*?""(?<value>.*?)"".*?>");

			MatchCollection m1 = r1.Matches(match.Groups["form"].Value);
			MatchCollection m2 = r2.Matches(match.Groups["form"].Value);
			MatchCollection m3 = r3.Matches(match.Groups["form"].Value);
			MatchCollection m4 = r4.Matches(match.Groups["form"].Value);
			MatchCollection m5 = r5.Matches(match.Groups["form"].Value);

			MatchCollection m6 = r6.Matches(match.Groups["form"].Value);
			MatchCollection m7 = r7.Matches(match.Groups["form"].Value);
			MatchCollection m8 = r8.Matches(match.Groups["form"].Value);
			MatchCollection m9 = r9.Matches(match.Groups["form"].Value);
			MatchCollection m10 = r10.Matches(match.Groups["form"].Value);
			// Matches are appended in pattern order; with the rule below, a later non-empty value
			// replaces an earlier one for the same name.
			list.AddRange(m1);
			list.AddRange(m2);
			list.AddRange(m3);
			list.AddRange(m4);
			list.AddRange(m5);
			list.AddRange(m6);
			list.AddRange(m7);
			list.AddRange(m8);
			list.AddRange(m9);
			list.AddRange(m10);

			// Pre-set so these keys exist before the loop; afterwards only a non-empty form value
			// can replace them.
			dict["ClosingDate"] = string.Empty;
			dict["ClosingTime"] = string.Empty;
			dict["Duration"] = string.Empty;
			foreach (Match match4 in list)
			{
				string name = match4.Groups["name"].Value;
				string value = match4.Groups["value"].Value;
				// A name is stored the first time it appears even if empty, and later only with a
				// non-empty value; e.g. r4 giving "" and then r5 giving "5" for one select leaves
				// "5".
				if (!dict.ContainsKey(name) || !string.IsNullOrEmpty(value))
				{
					dict[name] = value;
				}
			}
			// Decodes HTML entities, then turns each bare LF into CRLF while leaving existing CRLF
			// alone: "a\nb\r\nc" becomes "a\r\nb\r\nc".
			string text = Regex.Replace(HttpUtility.HtmlDecode(match3.Groups["description"].Value), "(?<!\r)\n", "\r\n");

			// Always overwritten with the script's value, which is empty when that script line is
			// not found.
			dict["Duration"] = match2.Groups["duration"].Value;
			dict["Description"] = text;
			dict["Description_plain_work"] = string.Empty;
			dict["Description_rte_work"] = string.Empty;
			dict["submitTipsDisp"] = "1";
			// Looks for the old-form notice ("こちらは旧出品フォームです", "this is the old listing form"); any
			// page without it counts as the newer form.
			isBeta = !Regex.Match(html, @"<div class=""ptsBoxWht"">こちらは旧出品フォームです。</div>").Success;
		}
	}
}

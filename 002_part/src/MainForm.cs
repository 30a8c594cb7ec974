/*
 * Main window that lists one account's auction items in a grid. Choosing an account loads its list
 * file, rebuilds the period choices and redraws the grid; the type filter, the period and the
 * regex search are all applied together in ShowItems, which refills the shown list, the statistics
 * label and every row. Toolbar commands in the other partial files act on the selection and call
 * UpdateDataGridView for the rows they change. A remoting server lets a second launch forward
 * commands that RunCommand handles on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// メインウインドウ: IDごとのオークションリストを表示する
	/// </summary>
	public partial class MainForm : Form
	{
		/// <summary>サムネイルを表示するかどうか</summary>
		public static bool ThumbVisible = true;
		/// <summary>サムネイルの幅</summary>
		public static int ThumbWidth = 180;

		/// <summary>
		/// List of the selected account; null until an account has been chosen, and several
		/// commands return early while it is null.
		/// </summary>
		public ItemList Items;
		public ExWebClient Client = new ExWebClient();

		/// <summary>
		/// Compiled search pattern; null means no search filter.
		/// </summary>
		private Regex search;
		private CommentForm commentForm;
		/// <summary>
		/// Items that passed the current filters, in grid order; statistics and CSV output are
		/// built from this list rather than from the full list.
		/// </summary>
		private List<ItemData> shown = new List<ItemData>();

		public MainForm()
		{
			InitializeComponent();
			Text = string.Format("{0}  - Version {1} ({2})", Program.Title, Application.ProductVersion, Program.Compile);
			// The partial command setups append their buttons to toolbar 1 after the designer
			// items, so their order here sets the toolbar order.
			InitializeSiteCommands();
			InitializeReSubmitCommands();
			InitializeSlipCommands();
			StartServer();
			// Loading accounts last selects the first one and triggers the grid to be filled.
			LoadUsers(null);
		}

		/// <summary>
		/// グレップ検索(正規表現)を指定して開く
		/// </summary>
		public MainForm(string word)
			: this()
		{
			Search(word);
		}

		partial void InitializeSiteCommands();
		partial void InitializeReSubmitCommands();
		partial void InitializeSlipCommands();

		/// <summary>
		/// 二重起動されたアプリからの呼び出しを受け付ける
		/// </summary>
		private void StartServer()
		{
			try
			{
				// The channel name is derived from the executable path and the object URI from the
				// user name and build string, so only matching copies reach this window.
				string key = Program.GetUniqueKey(Application.ExecutablePath);
				ChannelServices.RegisterChannel(new IpcServerChannel(string.Format("TMA_{0}", key)), true);
				RemotingServices.Marshal(new IpcRemoteObject(this), string.Format("TMA_{0}.{1}", Environment.UserName, Program.Compile));
			}
			catch (Exception)
			{
				// パス名の取得やチャンネルの登録に失敗したときは、呼び出しを受け付けない
			}
		}

		/// <summary>
		/// コマンドを実行する(Search, Rebuild, Clipboard, Help, Info, その他は最前面へ)
		/// </summary>
		public void RunCommand(string command, string arg)
		{
			// Each command may carry an optional "/" or "-" prefix and is matched without regard
			// to case; an unknown command just restores and activates the window.
			if (Regex.IsMatch(command, "^[/-]?Search$", RegexOptions.IgnoreCase))
				Search(arg);
			else if (Regex.IsMatch(command, "^[/-]?Rebuild$", RegexOptions.IgnoreCase))
			{
				using (RebuildForm form = new RebuildForm(arg)) form.ShowDialog(this);
				LoadUsers(arg);
			}
			else if (Regex.IsMatch(command, "^[/-]?Clipboard$", RegexOptions.IgnoreCase))
			{
				GetClipboardText(arg);
				LoadUsers(arg);
			}
			else if (Regex.IsMatch(command, "^[/-]?(Help|H|h|\\?)$", RegexOptions.IgnoreCase))
				Program.ShowHelp(this);
			else if (Regex.IsMatch(command, "^[/-]?(Info|i|I|License|L)$", RegexOptions.IgnoreCase))
				Program.ShowInfo(this);
			else
			{
				if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
				Activate();
			}
		}

		/// <summary>
		/// クリップボードのリスト形式の行を、指定したIDのリストに追加する
		/// </summary>
		/// <returns>追加した件数</returns>
		public static int GetClipboardText(string user)
		{
			// A throwaway list for the given ID is read from its file, extended with clipboard
			// lines and written back; the current grid is not touched.
			string text = Clipboard.GetText();
			ItemList list = new ItemList(new UserInfo(user, string.Empty));
			list.ReadFile();
			int count = 0;
			foreach (string line in text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				int n = line.Split('\t').Length;
				// Only lines with exactly 17 tab-separated fields or with 21 or more are accepted;
				// a line with 18 fields, for example, is skipped.
				if (n != 17 && n < 21) continue;
				ItemData item = new ItemData(line, user);
				// Items the list already contains are skipped, so pasting the same lines twice
				// adds nothing.
				if (list.Contains(item)) continue;
				item.Navi = new NaviList(item);
				item.Discuss = new DiscussList(item);
				item.Comment = new CommentData(item);
				list.Add(item);
				count++;
			}
			// With nothing added, the file is left unsorted and unwritten.
			if (count == 0) return 0;
			list.Sort();
			list.WriteFile();
			return count;
		}

		/// <summary>
		/// アカウントの一覧を読み込み、指定したIDを選択する
		/// </summary>
		public void LoadUsers(string user)
		{
			ArrayList users = UserInfo.GetUserInfos();
			users.Sort();
			comboBox1.Items.Clear();
			comboBox1.Items.AddRange(users.ToArray());
			if (comboBox1.Items.Count == 0) return;
			// Resetting to -1 first makes the index change raise SelectedIndexChanged even if the
			// same account stays selected; an unknown or null ID falls back to the first account.
			int index = user == null ? -1 : users.IndexOf(new UserInfo(user, string.Empty));
			comboBox1.SelectedIndex = -1;
			comboBox1.SelectedIndex = Math.Max(0, index);
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			UserInfo user = comboBox1.SelectedItem as UserInfo;
			// A null selection, such as the reset to -1, is ignored.
			if (user == null) return;
			Items = new ItemList(user);
			Items.ReadFile();
			LoadDates();
			ShowItems();
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			using (Form form = new Form())
			{
				TextBox id = new TextBox() { Bounds = new Rectangle(120, 12, 160, 20) };
				TextBox pass = new TextBox() { Bounds = new Rectangle(120, 40, 160, 20), UseSystemPasswordChar = true };
				Button ok = new Button() { Text = "OK", Bounds = new Rectangle(124, 72, 75, 24), DialogResult = DialogResult.OK };
				Button cancel = new Button() { Text = "キャンセル", Bounds = new Rectangle(205, 72, 75, 24), DialogResult = DialogResult.Cancel };
				form.Controls.AddRange(new Control[] {
					new Label() { Text = "Yahoo! JAPAN ID", Bounds = new Rectangle(12, 15, 100, 20) }, id,
					new Label() { Text = "パスワード", Bounds = new Rectangle(12, 43, 100, 20) }, pass, ok, cancel });
				form.Text = "IDの追加";
				form.ClientSize = new Size(292, 108);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				if (form.ShowDialog(this) != DialogResult.OK || id.Text.Trim().Length == 0) return;
				new UserInfo(id.Text.Trim(), pass.Text).WriteFile(false);
				LoadUsers(id.Text.Trim());
			}
		}

		/// <summary>
		/// 期間の一覧(すべて、直近120日、日付指定、各月)を作る
		/// </summary>
		private void LoadDates()
		{
			// Period types: 0 all dates, 2 the last 120 days (today minus 119 up to, but not
			// including, tomorrow), 1 a range taken from the two pickers with the end day
			// included, then one entry per month in the list, newest first.
			DateTime today = NtpDateTime.Today;
			comboBox2.Items.Clear();
			comboBox2.Items.Add(new DateItem(DateTime.MinValue, DateTime.MaxValue, 0));
			comboBox2.Items.Add(new DateItem(today.AddDays(-119), today.AddDays(1), 2));
			comboBox2.Items.Add(new DateItem(dateTimePicker1.Value.Date, dateTimePicker2.Value.Date.AddDays(1), 1));
			foreach (DateTime month in Items.Select(item => new DateTime(item.Date.Year, item.Date.Month, 1)).Distinct().OrderByDescending(d => d))
				comboBox2.Items.Add(new DateItem(month));
			comboBox2.SelectedIndex = 0;
		}

		private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			DateItem date = comboBox2.SelectedItem as DateItem;
			// The date pickers can be edited only while the custom range is selected.
			dateTimePicker1.Enabled = dateTimePicker2.Enabled = date != null && date.Type == 1;
			ShowItems();
		}

		private void dateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			DateItem date = comboBox2.SelectedItem as DateItem;
			if (date == null || date.Type != 1) return;
			// The end is stored as the next day because ShowItems uses an exclusive upper bound.
			date.S_Date = dateTimePicker1.Value.Date;
			date.E_Date = dateTimePicker2.Value.Date.AddDays(1);
			ShowItems();
		}

		private void filter_Click(object sender, EventArgs e)
		{
			ShowItems();
		}

		/// <summary>
		/// 種別のフィルタ(ItemData.Filterのビット)
		/// </summary>
		public int Filter
		{
			get
			{
				// Button i sets bit i; with the first and third buttons checked, for example, the
				// result is 1 + 4 = 5.
				int filter = 0;
				for (int i = 0; i < filters.Length; i++)
					if (filters[i].Checked) filter |= 1 << i;
				return filter;
			}
		}

		/// <summary>
		/// 正規表現で各項を検索する(空なら解除)
		/// </summary>
		public bool Search(string word)
		{
			comboBox3.Text = word;
			try
			{
				// An empty or null word clears the search; an invalid pattern keeps the previous
				// search and shows the error in the status label.
				search = string.IsNullOrEmpty(word) ? null : new Regex(word, RegexOptions.IgnoreCase);
			}
			catch (ArgumentException ex)
			{
				label1.Text = string.Format("正規表現が正しくありません。 {0}", ex.Message);
				return false;
			}
			ShowItems();
			return true;
		}

		private void buttonSearch_Click(object sender, EventArgs e)
		{
			Search(comboBox3.Text);
		}

		private void comboBox3_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter) Search(comboBox3.Text);
		}

		/// <summary>
		/// 種別・期間・検索に合う項目を表示し、集計する
		/// </summary>
		public void ShowItems()
		{
			shown.Clear();
			if (Items != null)
			{
				DateItem date = comboBox2.SelectedItem as DateItem;
				int filter = Filter;
				// An item is shown when its filter bits share at least one bit with the checked
				// buttons, its date falls in the period's half-open range unless the period is
				// type 0, and some non-null value matches the search.
				shown.AddRange(Items.Where(item => (item.Filter & filter) != 0 &&
					(date == null || date.Type == 0 || (date.S_Date <= item.Date && item.Date < date.E_Date)) &&
					(search == null || item.GetData().Any(value => value != null && search.IsMatch(value.ToString())))));
			}
			StatsData stats = GetStatsData();
			label1.Text = stats.ToString().TrimEnd();
			toolTip1.SetToolTip(label1, stats.GetTextLine());
			dataGridView1.Rows.Clear();
			foreach (ItemData item in shown)
				SetRow(dataGridView1.Rows[dataGridView1.Rows.Add()], item);
		}

		/// <summary>
		/// 表示中の項目の売上(出品)・購入(落札)を集計する
		/// </summary>
		public StatsData GetStatsData()
		{
			// Without a selected period, statistics are labelled as covering all dates.
			StatsData stats = new StatsData(comboBox2.SelectedItem as DateItem ?? new DateItem(DateTime.MinValue, DateTime.MaxValue, 0));
			foreach (ItemData item in shown)
			{
				// Type 0 items count as sales and type 2 items as purchases; other types are not
				// counted.
				if (item.Type == 0) { stats.SumSale += item.TotalPrice; stats.NumSale++; }
				if (item.Type == 2) { stats.SumBuy += item.TotalPrice; stats.NumBuy++; }
			}
			return stats;
		}

		/// <summary>
		/// 表示中のリストをCSVのテキストにする
		/// </summary>
		public string GetCsvText()
		{
			StringBuilder text = new StringBuilder(ItemData.GetHeader() + "\r\n");
			foreach (ItemData item in shown)
				text.Append(string.Join(",", item.GetData().Select(value => CsvValue(value))) + "\r\n");
			return text.ToString();
		}

		private static string CsvValue(object value)
		{
			string text = value == null ? string.Empty : value is DateTime ? ((DateTime)value).ToString("g") : value.ToString();
			// A value containing a comma, quote or line break is quoted with inner quotes doubled,
			// so a"b becomes "a""b".
			return text.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
		}

		private void buttonCsv_Click(object sender, EventArgs e)
		{
			Clipboard.SetText(GetCsvText());
		}

		private void buttonThumb_Click(object sender, EventArgs e)
		{
			ThumbVisible = buttonThumb.Checked;
			ShowItems();
		}

		/// <summary>
		/// 項目の行を更新する
		/// </summary>
		public void UpdateDataGridView(ItemData item)
		{
			foreach (DataGridViewRow row in dataGridView1.Rows)
				if (ReferenceEquals(row.Cells[columnItem.Index].Value, item))
					SetRow(row, item);
		}

		private void SetRow(DataGridViewRow row, ItemData item)
		{
			row.SetValues(item.GetObjects());
			// With thumbnails shown, rows take a 4:3 height from the thumbnail width: 180 * 3 / 4
			// = 135.
			row.Height = ThumbVisible ? ThumbWidth * 3 / 4 : 24;
			SetCell(row.Cells[columnNavi.Index], item.Navi.Data, item.Navi.Msg);
			SetCell(row.Cells[columnDiscuss.Index], item.Discuss.Data, item.Discuss.Msg);
			row.Cells[columnComment.Index].ToolTipText = item.Comment == null ? string.Empty : item.Comment.GetToolTip();
		}

		private static void SetCell(DataGridViewCell cell, DataClass data, int num)
		{
			cell.Style.ForeColor = data == null ? Color.Black : data.GetColor();
			cell.ToolTipText = data == null ? string.Empty : data.GetToolTip(num);
		}

		/// <summary>
		/// 選択している項目
		/// </summary>
		public List<ItemData> SelectedItems
		{
			get
			{
				// With whole-row selection each row contributes many cells, so Distinct reduces
				// them to one item per row.
				return dataGridView1.SelectedCells.Cast<DataGridViewCell>().Select(cell => (ItemData)dataGridView1.Rows[cell.RowIndex].Cells[columnItem.Index].Value)
					.Distinct().ToList();
			}
		}

		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A double-click on the header row has index -1 and is ignored.
			if (e.RowIndex < 0) return;
			ItemData item = (ItemData)dataGridView1.Rows[e.RowIndex].Cells[columnItem.Index].Value;
			if (e.ColumnIndex == columnNavi.Index)
				new InfoForm(item).ShowDialog(this);
			else
				ShowComment(item);
		}

		/// <summary>
		/// メモを開く(開いていれば項目を切り替える)
		/// </summary>
		public void ShowComment(ItemData item)
		{
			// One note window is reused and only recreated after it has been closed and disposed.
			if (commentForm == null || commentForm.IsDisposed)
				commentForm = new CommentForm(Client);
			Program.subForm = commentForm;
			commentForm.Show(this, item);
		}

		private void buttonComment_Click(object sender, EventArgs e)
		{
			foreach (ItemData item in SelectedItems.Take(1))
				ShowComment(item);
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private ToolStrip toolStrip1;
		private ToolStrip toolStrip2;
		private ToolStripComboBox comboBox1;
		private ToolStripComboBox comboBox2;
		private ToolStripComboBox comboBox3;
		private ToolStripButton buttonThumb;
		/// <summary>
		/// The button order sets the bit order that Filter builds and ItemData.Filter is compared
		/// with.
		/// </summary>
		private ToolStripButton[] filters;
		private DateTimePicker dateTimePicker1;
		private DateTimePicker dateTimePicker2;
		private DataGridView dataGridView1;
		private DataGridViewColumn columnNavi;
		private DataGridViewColumn columnDiscuss;
		private DataGridViewColumn columnComment;
		/// <summary>
		/// Hidden last column that holds the ItemData object of each row.
		/// </summary>
		private DataGridViewColumn columnItem;
		private Label label1;
		private ToolTip toolTip1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The grid has an image column followed by thirteen text columns and one hidden item
		/// column; the indices used for price and date formatting and for the navigation,
		/// discussion, note and item columns depend on that order.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new ToolTip(this.components);
			this.toolStrip1 = new ToolStrip() { LayoutStyle = ToolStripLayoutStyle.Flow };
			this.toolStrip2 = new ToolStrip();
			this.comboBox1 = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, ToolTipText = "Yahoo! JAPAN ID" };
			this.comboBox2 = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, ToolTipText = "期間" };
			this.comboBox3 = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDown, Width = 160, ToolTipText = "正規表現で各項を検索します" };
			this.buttonThumb = new ToolStripButton("サムネイル") { CheckOnClick = true, Checked = ThumbVisible };
			this.dateTimePicker1 = new DateTimePicker() { Width = 110, Format = DateTimePickerFormat.Short, Enabled = false };
			this.dateTimePicker2 = new DateTimePicker() { Width = 110, Format = DateTimePickerFormat.Short, Enabled = false };
			this.filters = new ToolStripButton[] {
				new ToolStripButton("出品(落札者あり)") { CheckOnClick = true, Checked = true },
				new ToolStripButton("出品(落札者なし)") { CheckOnClick = true, Checked = false },
				new ToolStripButton("落札") { CheckOnClick = true, Checked = true } };
			this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
			this.comboBox2.SelectedIndexChanged += new EventHandler(this.comboBox2_SelectedIndexChanged);
			this.comboBox3.KeyDown += new KeyEventHandler(this.comboBox3_KeyDown);
			this.buttonThumb.Click += new EventHandler(this.buttonThumb_Click);
			this.dateTimePicker1.ValueChanged += new EventHandler(this.dateTimePicker_ValueChanged);
			this.dateTimePicker2.ValueChanged += new EventHandler(this.dateTimePicker_ValueChanged);
			foreach (ToolStripButton filter in this.filters)
				filter.Click += new EventHandler(this.filter_Click);
			this.toolStrip1.Items.Add(this.comboBox1);
			this.toolStrip1.Items.Add(new ToolStripButton("ID追加", null, this.buttonAdd_Click));
			this.toolStrip1.Items.Add(new ToolStripSeparator());
			this.toolStrip1.Items.Add(this.comboBox3);
			this.toolStrip1.Items.Add(new ToolStripButton("検索", null, this.buttonSearch_Click));
			this.toolStrip1.Items.Add(new ToolStripSeparator());
			this.toolStrip1.Items.Add(new ToolStripButton("メモ", null, this.buttonComment_Click));
			this.toolStrip1.Items.Add(new ToolStripButton("CSVコピー", null, this.buttonCsv_Click));
			this.toolStrip1.Items.Add(this.buttonThumb);
			this.toolStrip2.Items.AddRange(this.filters);
			this.toolStrip2.Items.Add(new ToolStripSeparator());
			this.toolStrip2.Items.Add(this.comboBox2);
			this.toolStrip2.Items.Add(new ToolStripControlHost(this.dateTimePicker1));
			this.toolStrip2.Items.Add(new ToolStripLabel("～"));
			this.toolStrip2.Items.Add(new ToolStripControlHost(this.dateTimePicker2));
			// 
			// dataGridView1: columns in the order of ItemData.GetObjects()
			// 
			this.dataGridView1 = new DataGridView();
			this.dataGridView1.Dock = DockStyle.Fill;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.Columns.Add(new DataGridViewImageColumn() { HeaderText = "画像", Width = ThumbWidth, ImageLayout = DataGridViewImageCellLayout.Zoom });
			foreach (string header in new string[] { "種別", "オークションID", "タイトル", "価格", "終了日時", "相手", "取引ナビ", "連絡掲示板", "評価自分", "評価相手", "評価不要", "保存", "コメント" })
				this.dataGridView1.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = header });
			this.dataGridView1.Columns.Add(new DataGridViewTextBoxColumn() { Visible = false });
			this.dataGridView1.Columns[4].DefaultCellStyle.Format = "#,0";
			this.dataGridView1.Columns[5].DefaultCellStyle.Format = "g";
			this.dataGridView1.Columns[3].Width = 300;
			this.columnNavi = this.dataGridView1.Columns[7];
			this.columnDiscuss = this.dataGridView1.Columns[8];
			this.columnComment = this.dataGridView1.Columns[13];
			this.columnItem = this.dataGridView1.Columns[14];
			this.dataGridView1.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			this.label1 = new Label() { Dock = DockStyle.Bottom, Height = 36 };
			// 
			// MainForm
			// 
			this.ClientSize = new Size(1200, 700);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.toolStrip2);
			this.Controls.Add(this.toolStrip1);
			this.Icon = global::ヤフオク_取引管理アプリ.Properties.Resources.main;
			this.Name = "MainForm";
			this.StartPosition = FormStartPosition.CenterScreen;
		}

		#endregion
	}
}

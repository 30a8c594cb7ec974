/*
 * Edits one item's shipping slip in a window, keeping the shared SlipData in step with twelve text
 * boxes. The constructor builds the slip from the item's delivery-information navi entry and then
 * fills the boxes through ShowSlip. After that, every edit copies all the boxes back into the same
 * Slip through SetSlip. The loading flag stops the TextChanged events that ShowSlip itself raises
 * from writing half-filled boxes back. The postcode dialog, the append/replace window and the ship
 * form all receive this Slip, and reactivating the window shows a tracking number written into it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 送り状入力画面: 1つのIDの1つの項目の伝票を編集し、郵便番号変換・追記置換・発送伝票入力を開く
	/// </summary>
	public class SlipForm : Form
	{
		/// <summary>発送する項目の伝票(入力欄の内容を保持し、ShipFormが追跡番号やファイルパスを書き込む)</summary>
		public SlipData Slip;
		public UserInfo User;
		public ItemData Item;
		public ItemList Items;

		private ShipForm shipForm;
		private bool loading;

		public SlipForm(ItemList items, ItemData item)
		{
			this.Items = items;
			this.User = items.User;
			this.Item = item;
			// Item must be set before InitializeComponent, which puts Item.ID in the title bar,
			// and ShowSlip must come last because it needs the created boxes.
			this.Slip = GetSlipData(item);
			InitializeComponent();
			ShowSlip();
		}

		/// <summary>
		/// 項目と、取引ナビの「お届け情報」(項目名\t: 値 の行)から伝票を作る
		/// </summary>
		public static SlipData GetSlipData(ItemData item)
		{
			// A null Navi, or no NaviBeta entry with this title, falls back to a slip built from
			// the item alone.
			NaviBeta info = item.Navi == null ? null : item.Navi.OfType<NaviBeta>().FirstOrDefault(data => data.Title == "お届け情報");
			if (info == null) return new SlipData(item);
			// Each line is a name, optional half- or full-width spaces, a tab, ": " and the value,
			// as in "氏名\t: value".
			MatchCollection lines = Regex.Matches(info.Message, "^(?<name>[^\t\r\n]+?)[ 　]*\t: (?<value>[^\r\n]*)", RegexOptions.Multiline);
			// Returns the decoded value of the first line whose name contains the given text, or
			// an empty string if no line does. Because Contains is used, a longer label that
			// includes 住所 also matches.
			Func<string, string> value = name => HttpUtility.HtmlDecode(lines.Cast<Match>().Where(m => m.Groups["name"].Value.Contains(name))
				.Select(m => m.Groups["value"].Value).FirstOrDefault() ?? string.Empty);
			string address = value("住所");
			// An optional 〒, spaces, three digits, an optional hyphen and four digits are taken as
			// the postcode. For "〒123-4567 …", the zip is "〒123-4567" and the rest is trimmed into
			// the address. With no postcode, zip is empty and the whole address is kept.
			string zip = Regex.Match(address, @"^〒?\s*\d{3}-?\d{4}").Value;
			return new SlipData(item, zip, value("氏名"), address.Substring(zip.Length).Trim(), value("電話番号"), value("配送方法"), value("伝票番号"), item.UrlNavi);
		}

		/// <summary>
		/// 現在の入力欄から伝票を作る
		/// </summary>
		public SlipData GetSlipClass()
		{
			SlipData slip = new SlipData(this.Item);
			SetSlip(slip);
			return slip;
		}

		/// <summary>
		/// 入力欄の内容を伝票に設定する
		/// </summary>
		private void SetSlip(SlipData slip)
		{
			slip.Title = this.textTitle.Text;
			// Commas are stripped first; text that still fails to parse leaves Price at 0.
			int.TryParse(this.textPrice.Text.Replace(",", ""), out slip.Price);
			int[] zip = SlipData.GetZipNumber(this.textZip.Text);
			slip.Zip1 = zip[0];
			slip.Zip2 = zip[1];
			slip.Address1 = this.textAddress[0].Text;
			slip.Address2 = this.textAddress[1].Text;
			slip.Address3 = this.textAddress[2].Text;
			slip.Address4 = this.textAddress[3].Text;
			slip.Name1 = this.textName1.Text;
			slip.Name2 = this.textName2.Text;
			string[] tel = SlipData.GetTelText(this.textTel.Text);
			slip.Tel1 = tel[0];
			slip.Tel2 = tel[1];
			slip.Tel3 = tel[2];
			slip.ShipMethod = this.textMethod.Text;
			slip.ShipNumber = this.textNumber.Text;
		}

		/// <summary>
		/// 伝票を入力欄に表示する
		/// </summary>
		private void ShowSlip()
		{
			this.loading = true;
			this.textTitle.Text = this.Slip.Title;
			this.textPrice.Text = this.Slip.Price.ToString();
			this.textZip.Text = this.Slip.Zip;
			this.textAddress[0].Text = this.Slip.Address1;
			this.textAddress[1].Text = this.Slip.Address2;
			this.textAddress[2].Text = this.Slip.Address3;
			this.textAddress[3].Text = this.Slip.Address4;
			this.textName1.Text = this.Slip.Name1;
			this.textName2.Text = this.Slip.Name2;
			this.textTel.Text = this.Slip.Tel;
			this.textMethod.Text = this.Slip.ShipMethod;
			this.textNumber.Text = this.Slip.ShipNumber;
			this.loading = false;
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			// Every box is written into Slip, not only the one that changed.
			if (!this.loading) SetSlip(this.Slip);
		}

		private void SlipForm_Activated(object sender, EventArgs e)
		{
			// 発送伝票入力で書き込まれた追跡番号を表示する
			if (this.textNumber.Text != this.Slip.ShipNumber) this.textNumber.Text = this.Slip.ShipNumber;
		}

		private void buttonZip_Click(object sender, EventArgs e)
		{
			try
			{
				using (ZipForm form = new ZipForm(this.Slip))
				{
					// A cancelled dialog, or one that returns no chosen result, leaves Slip
					// untouched.
					if (form.ShowDialog(this) != DialogResult.OK || form.ExSlip == null) return;
					form.ExSlip.SetData(this.Slip);
					// Redisplaying runs with loading set, so the boxes are filled without writing
					// back into Slip partway through.
					ShowSlip();
				}
			}
			catch (Exception ex)
			{
				Program.ShowMessage(this, ex);
			}
		}

		private void buttonRegex_Click(object sender, EventArgs e)
		{
			try
			{
				new RegexForm(this.Slip).Show(this);
			}
			catch (Exception ex)
			{
				Program.ShowMessage(this, ex);
			}
		}

		private void buttonShip_Click(object sender, EventArgs e)
		{
			try
			{
				// One ShipForm is kept for each slip window and is created again only after the
				// previous one has been closed and disposed.
				if (this.shipForm == null || this.shipForm.IsDisposed)
					this.shipForm = new ShipForm(this);
				this.shipForm.Show();
				this.shipForm.Activate();
			}
			catch (Exception ex)
			{
				Program.ShowMessage(this, ex);
			}
		}

		#region Windows Form Designer generated code

		private TableLayoutPanel table;
		private TextBox textTitle;
		private TextBox textPrice;
		private TextBox textZip;
		private TextBox[] textAddress;
		private TextBox textName1;
		private TextBox textName2;
		private TextBox textTel;
		private TextBox textMethod;
		private TextBox textNumber;

		/// <summary>
		/// The labels and boxes arrays must keep the same length and order, because row i holds
		/// label i and box i.
		/// </summary>
		private void InitializeComponent()
		{
			this.table = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(6) };
			this.textTitle = new TextBox();
			this.textPrice = new TextBox();
			this.textZip = new TextBox();
			this.textAddress = new TextBox[] { new TextBox(), new TextBox(), new TextBox(), new TextBox() };
			this.textName1 = new TextBox();
			this.textName2 = new TextBox();
			this.textTel = new TextBox();
			this.textMethod = new TextBox();
			this.textNumber = new TextBox();
			this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
			this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			string[] labels = { "品名", "価格", "郵便番号", "住所1(都道府県)", "住所2(市区町村)", "住所3(町域・番地)", "住所4(建物)", "氏名(姓)", "氏名(名)", "電話番号", "配送方法", "追跡番号" };
			TextBox[] boxes = { this.textTitle, this.textPrice, this.textZip, this.textAddress[0], this.textAddress[1], this.textAddress[2], this.textAddress[3],
				this.textName1, this.textName2, this.textTel, this.textMethod, this.textNumber };
			for (int i = 0; i < boxes.Length; i++)
			{
				boxes[i].Dock = DockStyle.Fill;
				boxes[i].TextChanged += new EventHandler(this.textBox_TextChanged);
				this.table.Controls.Add(new Label() { Text = labels[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
				this.table.Controls.Add(boxes[i], 1, i);
			}
			FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, Height = 36, Padding = new Padding(6, 3, 6, 3) };
			Button buttonZip = new Button() { Text = "郵便番号変換", AutoSize = true };
			Button buttonRegex = new Button() { Text = "追記・置換", AutoSize = true };
			Button buttonShip = new Button() { Text = "発送伝票入力", AutoSize = true };
			buttonZip.Click += new EventHandler(this.buttonZip_Click);
			buttonRegex.Click += new EventHandler(this.buttonRegex_Click);
			buttonShip.Click += new EventHandler(this.buttonShip_Click);
			buttons.Controls.AddRange(new Control[] { buttonZip, buttonRegex, buttonShip });
			this.Controls.Add(this.table);
			this.Controls.Add(buttons);
			this.ClientSize = new Size(440, 390);
			this.MinimumSize = new Size(360, 420);
			this.Icon = global::ヤフオク_取引管理アプリ.Properties.Resources.main;
			this.Name = "SlipForm";
			this.Text = string.Format("ヤフオク!取引管理アプリ  - 送り状入力 ({0})", this.Item.ID);
			this.StartPosition = FormStartPosition.CenterParent;
			this.Activated += new EventHandler(this.SlipForm_Activated);
		}

		#endregion
	}
}

/*
 * Tests relisting ended auctions against a local auction site: through the main window's 再出品
 * dialog, automatically with and without the window, and through the dialog's info tab and value
 * checks. Each test starts a Site, adds auctions to Site.Data, and then loads the new auction from
 * there. Its ID is the old one plus one, so x200 gives x201. A Driver timer closes message boxes
 * and steps through the modal dialogs; the box texts it collects are what the tests check. The
 * class is in the AuctionSite collection, so its tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Utilities;
using Xunit;
using ヤフオク_取引管理アプリ;

namespace TradeManager.Tests
{
	/// <summary>
	/// Steps the UI thread from a timer, which also ticks inside modal loops (not inside its own handler, so a step
	/// that opens a modal window posts it with BeginInvoke). Each tick closes this thread's message boxes, keeping
	/// their texts (under Mono the dialog shows one on every construction), then runs the step. After 30 s it
	/// closes this thread's forms, so a test fails instead of hanging.
	/// </summary>
	sealed class Driver : IDisposable
	{
		/// <summary>
		/// Box texts in the order the boxes were closed; tests check the last one or the whole
		/// list.
		/// </summary>
		public readonly List<string> Boxes = new List<string>();
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
		readonly Stopwatch watch = Stopwatch.StartNew();

		public Driver(Action step = null)
		{
			timer.Tick += delegate
			{
				List<Form> forms;
				// A form with InvokeRequired belongs to another thread, and WinForms does not
				// allow touching its controls from this one.
				try { forms = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList(); }
				catch (InvalidOperationException) { return; } // another test thread opened or closed a form meanwhile
				foreach (Form box in forms.Where(f => f.GetType().Name == "MessageBoxForm"))
				{
					// The private msgbox_text field holds the text; it is trimmed before being
					// kept.
					Boxes.Add(((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box)).Trim());
					box.Close();
				}
				// After 30 s the step stops running. Closing every form ends any modal loop, so
				// the waiting test moves on and fails on its asserts.
				if (watch.Elapsed.TotalSeconds > 30)
					forms.ForEach(f => f.Close());
				else if (step != null)
					step();
			};
			timer.Start();
		}

		public void Dispose() { timer.Dispose(); }
	}

	[Collection("AuctionSite")]
	public class ReSubmitTests
	{
		/// <summary>
		/// Dates each list line two days in the past.
		/// </summary>
		static readonly string day = DateTime.Now.AddDays(-2).ToString("yyyy/MM/dd HH:mm");

		static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

		/// <summary>An ended auction without a buyer, listed with the fields a relisting page holds (and the extra ones given).</summary>
		static void AddListing(Site site, string id, string seller, params string[] extra)
		{
			// The third argument is the buyer. Empty means the auction ended unsold;
			// RelistingPageErrorIsReported shows that an auction with a buyer is refused.
			site.Add(id, seller, "", a =>
			{
				a.StartPrice = 500;
				a.Description = "<div>一行目</div><div>二行目</div>";
				// Each name=value string becomes a Listing field. The relisting page is built from
				// these, and the tests expect them back in the new auction.
				a.Listing.AddRange(new[] { "Duration=3", "salesmode=auction", "istatus=used", "loc_cd=13", "shipping=buyer", "shipname1=ゆうパック", "shipfee1=520",
					"longdistshipping1=1", "hokkaidoshipping1=1200", "shiptime=after", "shippinginput=now", "shipschedule=2", "retpolicy=0", "submit_description=rte" }.Concat(extra)
					.Select(f => new Stubs.Field { Name = f.Split('=')[0], Value = f.Split('=')[1] }));
			});
		}

		/// <summary>
		/// The tests assert right after this call, so the click's whole flow, modal windows
		/// included, runs inside PerformClick.
		/// </summary>
		static void Click(MainForm main, string text) => Get<ToolStrip>(main, "toolStrip1").Items.Cast<ToolStripItem>().Single(b => b.Text == text).PerformClick();

		static MainForm Main(Account account)
		{
			var main = new MainForm();
			main.LoadUsers(account.User.ID);
			// Every line here has no buyer, and the default filter hides such items; the second
			// filter button is clicked first, or Rows[0] would not exist.
			Get<ToolStripButton[]>(main, "filters")[1].PerformClick();
			main.Controls.OfType<DataGridView>().Single().Rows[0].Selected = true;
			return main;
		}

		/// <summary>Shows the dialog and waits until the page has filled it.</summary>
		static ReSubmitForm Open(ItemData item)
		{
			// The relisting page must be fetched successfully before the dialog is built on it.
			Assert.True(item.GetReSubmitHtml(new ExWebClient()));
			var form = new ReSubmitForm(new ExWebClient(), item);
			form.Show();
			// Pumps messages until the page has loaded and the form is enabled again, for at most
			// 30 s, with a 20 ms sleep between passes.
			for (var watch = Stopwatch.StartNew(); !(Get<bool>(form, "loadFlag") && form.Enabled) && watch.Elapsed.TotalSeconds < 30; Thread.Sleep(20))
				Application.DoEvents();
			Assert.True(Get<bool>(form, "loadFlag"));
			// The flat and remote-area fee boxes are worked out again once the form is enabled.
			Assert.True(Get<Control>(form, "numericUpDown6").Enabled && Get<Control>(form, "checkBox18").Enabled);
			return form;
		}

		[Fact]
		public void RelistFromTheMainWindowPostsThePageFieldsWithTheEdits()
		{
			using (var site = new Site())
			using (var account = new Account("rs_main", Account.Line("x200", "品物 x200", 500, day, "", 1)))
			using (var main = Main(account))
			{
				AddListing(site, "x200", "rs_main", "BidOrBuyPrice=1000", "yupacket=1", "is_jp_yupacket_official_ship=yes");
				bool edited = false;
				// The step runs on every tick. It waits until the dialog is loaded and enabled,
				// edits and submits on the first pass, and closes the dialog once button1 reads
				// 閉じる after the post.
				using (var driver = new Driver(() =>
				{
					var form = Application.OpenForms.OfType<ReSubmitForm>().FirstOrDefault();
					if (form == null || !Get<bool>(form, "loadFlag") || !form.Enabled) return;
					var button = Get<Button>(form, "button1");
					if (!edited)
					{
						edited = true;
						Get<TextBox>(form, "textBox1").Text = "品物 x200 値下げ";
						Get<NumericUpDown>(form, "numericUpDown1").Value = 400;
						Get<NumericUpDown>(form, "numericUpDown4").Value = 800; // a reserve price between the start and buy-now prices
						// The ゆうパケット entry is removed from the shipping list with its menu (opened by Shift+F10's message).
						var ships = Get<ComboBox>(form, "exComboBox11");
						ships.SelectedIndex = ships.Items.IndexOf("ゆうパケット (お手軽版)");
						// WndProc is protected, so the message is delivered by reflection; 削除 then
						// removes the entry selected above.
						typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ships, new object[] { Message.Create(ships.Handle, 0x7B, ships.Handle, (IntPtr)(-1)) });
						Get<ToolStripMenuItem>(form, "削除ToolStripMenuItem").PerformClick();
						Get<ContextMenuStrip>(form, "contextMenuStrip1").Close();
						form.BeginInvoke(new Action(button.PerformClick));
					}
					else if (button.Text == "閉じる")
						form.BeginInvoke(new Action(button.PerformClick));
				}))
				{
					Click(main, "再出品");
					// The result box is the last box: ID and new title, a newline, then the done
					// message.
					Assert.Equal("(x200) 品物 x200 値下げ\nを再出品しました。", driver.Boxes.Last());
				}
				// The new auction x201 is linked back to x200.
				var listed = site.Data.Load("x201");
				Assert.Equal("x200", listed.RelistedFrom);
				Assert.Equal("品物 x200 値下げ", listed.Title);
				Assert.Equal(400, listed.StartPrice);
				var fields = listed.Listing.ToDictionary(f => f.Name, f => f.Value);
				// (Not the remote-area fees: Mono disables the dialog while the progress box is modal, and GetValues drops them when checkBox18 reads disabled.)
				Assert.Equal(new[] { "auction", "used", "13", "buyer", "ゆうパック", "520", "2", "1000", "800" },
					new[] { "salesmode", "istatus", "loc_cd", "shipping", "shipname1", "shipfee1", "shipschedule", "BidOrBuyPrice", "ReservePrice" }.Select(k => fields[k]));
				// Dropped along with the ゆうパケット entry that was removed from the shipping list.
				Assert.False(fields.ContainsKey("is_jp_yupacket_official_ship"));
				// The HTML description passes through the dialog unchanged.
				Assert.Equal("<div>一行目</div><div>二行目</div>", listed.Description);
				// The local list item takes the new title as well.
				Assert.Equal("品物 x200 値下げ", account.Read()[0].Title);
			}
		}

		[Fact]
		public void RelistingPageErrorIsReported()
		{
			using (var site = new Site())
			using (var account = new Account("rs_err", Account.Line("x300", "品物 x300", 500, day, "", 1)))
			using (var main = Main(account))
			using (var driver = new Driver())
			{
				// x300 has buyer1 as its buyer, so the site's refusal is the only box, and no x301
				// is stored.
				site.Add("x300", "rs_err", "buyer1");
				Click(main, "再出品");
				Assert.Equal(new[] { "(x300) 品物 x300\n落札者がいるオークションは再出品できません。" }, driver.Boxes);
				Assert.Null(site.Data.Load("x301"));
			}
		}

		[Fact]
		public void AutomaticRelistPostsThePageWithoutTheDialog()
		{
			using (var site = new Site())
			using (var account = new Account("rs_auto", Account.Line("x400", "品物 x400", 500, day, "", 1), Account.Line("x410", "品物 x410", 500, day, "", 1)))
			using (var driver = new Driver())
			{
				AddListing(site, "x400", "rs_auto");
				site.Add("x410", "rs_auto", "", a => a.RelistedAs = "x411");
				var items = account.Read();
				// The third argument selects the automatic mode, in which no dialog is shown.
				using (var form = new ReSubmitForm(new ExWebClient(), items[0], true))
				{
					// Reading Handle creates the window on this thread, so calls that the worker
					// task marshals to the form can run while DoEvents pumps.
					var handle = form.Handle;
					// ReSubmit runs on a pool thread while this thread pumps for at most 30 s;
					// task.Result then returns the outcome or throws if it failed.
					var task = Task.Run(() => form.ReSubmit(form, items[0]));
					for (var watch = Stopwatch.StartNew(); !task.IsCompleted && watch.Elapsed.TotalSeconds < 30; Thread.Sleep(20))
						Application.DoEvents();
					Assert.True(task.Result);
				}
				var listed = site.Data.Load("x401");
				Assert.Equal("品物 x400", listed.Title);
				Assert.Equal(500, listed.StartPrice);
				// Unlike the dialog relist, the automatic one keeps the remote-area fee of 1200.
				Assert.Equal("1200", listed.Listing.Single(f => f.Name == "hokkaidoshipping1").Value);
				Assert.Equal("ゆうパック", listed.Listing.Single(f => f.Name == "shipname1").Value);
				Assert.Equal("<div>一行目</div><div>二行目</div>", listed.Description);
				// This constructor takes no item. x410 is already relisted as x411, so ReSubmit
				// throws, and Assert.Throws requires exactly Exception, not a subclass.
				using (var form = new ReSubmitForm(new ExWebClient(), true))
					Assert.Equal("このオークションは既に再出品されています。", Assert.Throws<Exception>(() => form.ReSubmit(items[1])).Message);
			}
		}

		[Fact]
		public void AutomaticRelistFromTheMainWindowListsTheSelectedItemsAndReportsTheSitesError()
		{
			// One rule in Shift_JIS: the pattern x710$ with the replacement "x710 値下げ" turns 品物
			// x710 into 品物 x710 値下げ when relisted. The finally block removes the folder before the
			// usings dispose.
			string template = Path.Combine(Application.StartupPath, "Template");
			Directory.CreateDirectory(template);
			File.WriteAllText(Path.Combine(template, "RegexList.csv"), "x710$,x710 値下げ,\r\n", Encoding.GetEncoding("Shift_JIS"));
			using (var site = new Site())
			using (var account = new Account("rs_autom", Account.Line("x700", "品物 x700", 500, day, "", 1), Account.Line("x710", "品物 x710", 500, day, "", 1), Account.Line("x720", "品物 x720", 500, day, "", 1)))
			using (var main = Main(account))
			using (var driver = new Driver())
			try
			{
				AddListing(site, "x700", "rs_autom");
				AddListing(site, "x710", "rs_autom");
				site.Add("x720", "rs_autom", "", a => a.ResubmitError = "この商品は再出品できません。");
				// With all three rows selected, one automatic run handles every item.
				main.Controls.OfType<DataGridView>().Single().SelectAll();
				Click(main, "自動再出品");
				// One box lists one line per item. Sorting makes the check independent of the
				// order they were done in; x720's line carries the site's error text.
				Assert.Equal(new[] { "(x700) 品物 x700 : 再出品しました", "(x710) 品物 x710 : 再出品しました", "(x720) 品物 x720 : この商品は再出品できません。" },
					driver.Boxes.Last().Split('\n').OrderBy(l => l));
				Assert.Equal(new[] { "品物 x700", "品物 x710 値下げ" }, new[] { "x701", "x711" }.Select(id => site.Data.Load(id).Title));
				var fields = site.Data.Load("x701").Listing.ToDictionary(f => f.Name, f => f.Value);
				Assert.Equal(new[] { "auction", "ゆうパック", "520", "1200" }, new[] { "salesmode", "shipname1", "shipfee1", "hokkaidoshipping1" }.Select(k => fields[k]));
				Assert.Equal("<div>一行目</div><div>二行目</div>", site.Data.Load("x711").Description);
				// Nothing is stored for the item the site refused.
				Assert.Null(site.Data.Load("x721"));
			}
			finally { Directory.Delete(template, true); }
		}

		[Fact]
		public void AuctionInfoTabFillsTheTableFromTheItemsPage()
		{
			using (var site = new Site())
			using (var account = new Account("rs_info", Account.Line("x500", "品物 x500", 500, day, "", 1)))
			using (var driver = new Driver())
			{
				AddListing(site, "x500", "rs_info");
				using (var form = Open(account.Read()[0]))
				{
					// Tab 5 is the auction info tab; selecting it fills info.Table from the item's
					// page.
					Get<TabControl>(form, "tabControl1").SelectedIndex = 5;
					var table = Get<AuctionInfo>(form, "info").Table;
					Assert.Contains("品物 x500", table);
					Assert.Contains("<SMALL>x500</SMALL>", table);
					Assert.Contains("rs_info", table);
					Assert.Contains("クリックポスト", table);
					Assert.Contains("全国一律185円", table);
					// No <&タイトル> placeholder may remain in the table.
					Assert.DoesNotContain("<&タイトル>", table);
				}
			}
		}

		[Fact]
		public void AuctionInfoTabKeepsSmallUnsizedImagesOfTheDescription()
		{
			using (var site = new Site())
			using (var account = new Account("rs_imgs", Account.Line("x800", "品物 x800", 500, day, "", 1)))
			using (var driver = new Driver())
			{
				AddListing(site, "x800", "rs_imgs");
				var a = site.Data.Load("x800");
				// Four img tags to the same image that differ only in the n query, so each is a
				// separate string; none gives a size.
				var images = Enumerable.Range(1, 4).Select(i => $"<img src=\"{ヤフオク_取引管理アプリ.Properties.Settings.Default.SiteAddress}image/x800/img1.jpg?n={i}\">").ToList();
				a.Description += string.Concat(images);
				site.Data.Save(a);
				using (var form = Open(account.Read()[0]))
				{
					Get<TabControl>(form, "tabControl1").SelectedIndex = 5;
					var explain = Get<AuctionInfo>(form, "info").Explain;
					// Every tag must still be present in Explain.
					Assert.All(images, image => Assert.Contains(image, explain));
				}
			}
		}

		[Fact]
		public void CheckValuesRefusesAMissingOrLongTitleAndAMissingDescription()
		{
			using (var site = new Site())
			using (var account = new Account("rs_check", Account.Line("x600", "品物 x600", 500, day, "", 1)))
			using (var driver = new Driver())
			{
				AddListing(site, "x600", "rs_check");
				using (var form = Open(account.Read()[0]))
				{
					var title = Get<TextBox>(form, "textBox1");
					var tabs = Get<TabControl>(form, "tabControl1");
					// CheckValues is private. When it returns false it has shown a box, and the
					// driver keeps that box's text.
					Func<bool> check = () => (bool)typeof(ReSubmitForm).GetMethod("CheckValues", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
					Assert.True(check());
					title.Text = "";
					Assert.False(check());
					Assert.Equal("『タイトル』が入力されていません。", driver.Boxes.Last());
					// 66 full-width characters is one over the limit. 65 passes, which is why the
					// next failure is the description's.
					title.Text = new string('あ', 66);
					Assert.False(check());
					Assert.Equal("『タイトル』の文字数が上限(全角65文字)を超えています。", driver.Boxes.Last());
					title.Text = new string('あ', 65);
					Get<TextBox>(form, "textBox2").Text = "";
					// Tab 0 is selected first, so the check can be seen switching to tab 2, where
					// the description box is.
					tabs.SelectedIndex = 0;
					Assert.False(check());
					Assert.Equal("『商品説明』が入力されていません。", driver.Boxes.Last());
					Assert.Equal(2, tabs.SelectedIndex);
				}
			}
		}
	}
}

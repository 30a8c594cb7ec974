/*
 * Runs the app's site jobs against a local AuctionSite: full update, rebuild, page saving, trade
 * navi, notices, payment lists and feedback. Each test creates a Site, which finds a free port,
 * starts the server on a new temp SiteData folder and points SiteAddress at it. The test adds
 * auctions with Site.Add and creates an account from Account lines. It then drives UpdateForm,
 * RebuildForm, ItemData and the navi, and checks what they write to the account files or send back
 * to the site. Item sets Seller and Buyer from the item's type so requests go out as the right
 * party. Disposing the Site stops the server and deletes its folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Stubs;
using Utilities;
using Xunit;
using ヤフオク_取引管理アプリ;

// The tests share the accounts folder beside the test host (StartupPath\TMA(*)), the SiteAddress setting and
// Mono's one WinForms driver, so collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TradeManager.Tests
{
	/// <summary>
	/// The auction-site stand-in on a data folder the test makes; SiteAddress points at it while it runs.
	/// (Mono's settings provider does not read the test assembly's .dll.config, so the setting is set here.)
	/// </summary>
	public sealed class Site : IDisposable
	{
		/// <summary>
		/// A GUID in the folder name gives each Site its own data; Dispose deletes it.
		/// </summary>
		public readonly SiteData Data = new SiteData(Path.Combine(Path.GetTempPath(), "sitejob_" + Guid.NewGuid().ToString("N")));
		readonly AuctionSite site;

		public Site()
		{
			// Port 0 makes the OS pick a free port, which is freed again before AuctionSite binds
			// it.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			site = new AuctionSite(Data.Dir).Start(port);
			// The app builds its request addresses from SiteAddress, so every job in the test
			// reaches the local server.
			ヤフオク_取引管理アプリ.Properties.Settings.Default["SiteAddress"] = site.Address;
			ExWebClient.Wait = 0;
		}

		/// <summary>An auction that ended yesterday, with one image.</summary>
		public Auction Add(string id, string seller, string buyer, Action<Auction> set = null)
		{
			// Times are relative days: End "-1 10:00" is yesterday at ten, the form SiteData.When
			// also reads.
			var a = new Auction { Id = id, Title = "品物 " + id, Seller = seller, Buyer = buyer, Category = "本 > 雑誌", Start = "-5 10:00", End = "-1 10:00",
				Price = 1000, Postage = 185, ShipMethod = "クリックポスト", Description = "<p>説明です。</p>", Images = { "img1.jpg" } };
			// The callback edits the auction before it is saved, so its changes are what the
			// server serves.
			if (set != null) set(a);
			Data.Save(a);
			// A blank 320x240 JPEG gives the image download a real file; the auction folder exists
			// once Save has run.
			using (var image = new Bitmap(320, 240)) image.Save(Path.Combine(Data.AuctionDir(id), "img1.jpg"), ImageFormat.Jpeg);
			return a;
		}

		public void Dispose()
		{
			site.Stop();
			Directory.Delete(Data.Dir, true);
		}
	}

	[Collection("AuctionSite")]
	public class SiteJobTests
	{
		/// <summary>
		/// Yesterday in the account file's date format, so the sample items look recently ended.
		/// </summary>
		static readonly string day = DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd HH:mm");
		/// <summary>
		/// One shared worker that is never cancelled; the jobs use it only for progress reports.
		/// </summary>
		static readonly BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

		/// <summary>
		/// Type 2 marks an item the account bought, so the partner is the seller; for any other
		/// type the account sold it and the partner is the buyer.
		/// </summary>
		static ItemData Item(Account account, int index)
		{
			var item = account.Read()[index];
			item.Seller = item.Type == 2 ? item.Partner : account.User.ID;
			item.Buyer = item.Type == 2 ? account.User.ID : item.Partner;
			return item;
		}

		/// <summary>
		/// A site event of the given kind, dated yesterday at noon.
		/// </summary>
		static Entry Event(string kind) => new Entry { Kind = kind, Date = "-1 12:00" };

		[Fact]
		public void AutoUpdateSavesEverythingWritesTheListAndClosesItself()
		{
			using (var site = new Site())
			using (var account = new Account("sj_auto", Account.Line("s100", "品物 s100", 1000, day, "buyer1", 0), Account.Line("s101", "品物 s101", 500, day, "", 1)))
			{
				site.Add("s100", "sj_auto", "buyer1", a =>
				{
					// 51 bids produce bids02.html but no bids03.html, so a bids page holds between
					// 26 and 50 bids.
					a.Bids.AddRange(Enumerable.Range(0, 51).Select(i => new Entry { From = "b" + i, Price = 100 + i, Date = "-2 10:00" }));
					a.Questions.Add(new Entry { From = "q1", Date = "-3 10:00", Text = "質問", Answer = "回答" });
					a.Board.Add(new Entry { From = "buyer1", Date = "-1 11:00", Text = "よろしくお願いします。" });
					a.Messages.Add(new Entry { From = "buyer1", Date = "-1 12:00", Text = "支払いました。" });
					a.Events.AddRange(new[] { Event("won"), Event("paid") });
					a.Feedbacks.Add(new Entry { From = "sj_auto", To = "buyer1", Date = "-1 13:00", Kind = "非常に良い", Text = "ありがとう" });
				});
				site.Add("s101", "sj_auto", "");
				var list = account.Read();
				list[0].Seller = "sj_auto";
				list[0].Buyer = "buyer1";
				// Seller and Buyer are written to the list so the update treats s100 as sold to
				// buyer1.
				list.WriteFile();
				using (var form = new UpdateForm("sj_auto"))
				{
					// Run returns only when the form closes, which it does by itself after the
					// update; Errors collects any failures.
					Application.Run(form);
					Assert.Empty(form.Errors);
				}
				var item = account.Read()[0];
				Assert.True(File.Exists(item.FileImage));
				Assert.True(File.Exists(Path.Combine(item.DirHtml, "bids02.html")));
				Assert.False(File.Exists(Path.Combine(item.DirHtml, "bids03.html")));
				Assert.True(File.Exists(Path.Combine(item.DirHtml, "qanda01.html")));
				Assert.Contains("説明です。", File.ReadAllText(item.FileText, ExFile.Default));
				// s100, with pages of every kind, gets four save flags; the unsold s101 gets two.
				Assert.Equal("HTND", item.SaveFlagText);
				Assert.Equal("本 > 雑誌", item.Category);
				Assert.Equal(1, item.Discuss.Msg);
				// The navi summary reports the latest event, the payment.
				Assert.Equal("1 件 落札者から支払いがありました。", item.Navi.ToString());
				// The feedback grade ends up as a tab-separated field in the list file.
				Assert.Contains("\t非常に良い\t", File.ReadAllText(new ItemList(account.User).FileName, ExFile.Default));
				Assert.Equal("HT", account.Read()[1].SaveFlagText);
				// The password stored in the user file survives the update rewriting the account.
				Assert.Equal("secret", new UserInfo(account.User.FileName).Pass);
			}
		}

		[Fact]
		public void RebuildReadsBackThePagesTheUpdateSaved()
		{
			using (var site = new Site())
			using (var account = new Account("sj_rebuild", Account.Line("r100", "品物 r100", 1, day, "buyer1", 0), Account.Line("r101", "品物 r101", 1, day, "", 1)))
			{
				// The account lines hold price 1; the expected 1000 and 700, and Oid o100, can
				// only come from the saved site pages.
				site.Add("r100", "sj_rebuild", "buyer1", a => a.Oid = "o100");
				site.Add("r101", "sj_rebuild", "", a => a.Price = 700);
				using (var form = new UpdateForm("sj_rebuild"))
					Application.Run(form);
				// Deleting the list file leaves the saved pages as the only source for the
				// rebuild.
				File.Delete(new ItemList(account.User).FileName);
				// The private DoWork handler is invoked on this thread with the shared worker, so
				// no background run is started.
				using (var form = new RebuildForm("sj_rebuild"))
					typeof(RebuildForm).GetMethod("backgroundWorker1_DoWork", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(form, new object[] { worker, new DoWorkEventArgs(null) });
				// SiteData.When turns "-1 10:00" into the same date text the rebuild writes.
				var end = SiteData.When("-1 10:00");
				// r101 has no buyer and no order id, hence the two trailing spaces.
				Assert.Equal(new[] { $"r100 品物 r100 1000 {end} buyer1 o100", $"r101 品物 r101 700 {end}  " },
					account.Read().OrderBy(i => i.ID).Select(i => $"{i.ID} {i.Title} {i.Price} {i.Date} {i.Partner} {i.Oid}"));
			}
		}

		[Fact]
		public void UpdateFromTheMainWindowReportsAnAuctionTheSiteNoLongerHas()
		{
			using (var site = new Site())
			using (var account = new Account("sj_gone", Account.Line("g100", "品物 g100", 1000, day, "buyer1", 0)))
			using (var form = new UpdateForm(account.Read(), null, new ExWebClient()))
			{
				var item = form.Items[0];
				// Before the auction exists the update returns the not-found message and leaves
				// SaveFlag at 0; once it is added, the same item updates and returns null.
				Assert.Equal("オークションが見つかりません。", form.UpdateItem(worker, item, true));
				Assert.Equal(0, item.SaveFlag);
				site.Add("g100", "sj_gone", "buyer1");
				Assert.Null(form.UpdateItem(worker, item, true));
				Assert.Equal("HTN", item.SaveFlagText);
			}
		}

		[Fact]
		public void SavePageAsDownloadsOrCopiesTheSavedPage()
		{
			using (var site = new Site())
			using (var account = new Account("sj_saveas", Account.Line("p100", "品物 p100", 1000, day, "buyer1", 0)))
			using (var form = new Form())
			{
				site.Add("p100", "sj_saveas", "buyer1");
				var item = Item(account, 0);
				var file = Path.Combine(account.User.Dir, "copy1.html");
				// With a client and false, the page is downloaded; its images go into a folder
				// named after the file and are linked as ./copy1/...
				item.SaveHtml(form, worker, new ExWebClient(), file, false);
				Assert.Contains("./copy1/img01.jpg", File.ReadAllText(file, ExFile.Default));
				Assert.True(File.Exists(Path.Combine(account.User.Dir, "copy1", "bids01.html")));

				// Save stores the page in the account first, so SaveHtml with a null client and
				// true copies that stored page rather than downloading it.
				item.Save(form, worker, new ExWebClient(), new ExWebClient().DownloadText(item.UrlPage), true, false);
				file = Path.Combine(account.User.Dir, "copy2.html");
				item.SaveHtml(form, worker, null, file, true);
				Assert.Contains("./copy2/img01.jpg", File.ReadAllText(file, ExFile.Default));
				Assert.True(File.Exists(Path.Combine(account.User.Dir, "copy2", "img01.jpg")));
			}
		}

		[Fact]
		public void SavedPageLinksTheImagesWhenTheUrlOrTheTitleHoldsRegexCharacters()
		{
			using (var site = new Site())
			using (var account = new Account("sj_saveq", Account.Line("p200", "品物 p200 (訳あり", 1000, day, "buyer1", 0)))
			using (var form = new Form())
			{
				// The title holds "(" and the image URLs hold "?", so image links must match even
				// when the text is not treated as a pattern.
				site.Add("p200", "sj_saveq", "buyer1", a =>
				{
					a.Title = "品物 p200 (訳あり";
					a.Images[0] = "img1.jpg?v=2";
					// An image inside the description is saved as ex01.jpg, apart from the
					// listing's img01.jpg.
					a.Description = "<img src=\"https://auctions.c.yimg.jp/images.auctions.yahoo.co.jp/image/p200/img1.jpg?v=3\" />";
				});
				var file = Path.Combine(account.User.Dir, "copy1.html");
				Item(account, 0).SaveHtml(form, worker, new ExWebClient(), file, false);
				var html = File.ReadAllText(file, ExFile.Default);
				Assert.Contains("<img src=\"./copy1/img01.jpg\" alt=\"品物 p200 (訳あり_画像1\" />", html);
				Assert.Contains("<img src=\"./copy1/ex01.jpg\" />", html);
				Assert.True(File.Exists(Path.Combine(account.User.Dir, "copy1", "img01.jpg")));
				Assert.True(File.Exists(Path.Combine(account.User.Dir, "copy1", "ex01.jpg")));
			}
		}

		[Fact]
		public void CanceledSaveDeletesThePartFolderWhenAsked()
		{
			using (var site = new Site())
			using (var account = new Account("sj_cancel", Account.Line("p300", "品物 p300", 1000, day, "buyer1", 0)))
			using (var form = new Form())
			using (var timer = new Timer { Interval = 200 })
			{
				site.Add("p300", "sj_cancel", "buyer1");
				var canceled = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
				// Cancellation is requested before the save starts, so SaveHtml meets it at once
				// and asks whether to delete the partial folder.
				canceled.CancelAsync();
				// Answers Yes (delete at once) to the question the cancel brings up; Mono's box names its buttons in English.
				timer.Tick += delegate
				{
					// ToList copies the open forms first, because clicking a button closes a box
					// and would change the collection being enumerated.
					foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
						box.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick();
				};
				timer.Start();
				var file = Path.Combine(account.User.Dir, "copy1.html");
				Item(account, 0).SaveHtml(form, canceled, new ExWebClient(), file, false);
				Assert.False(Directory.Exists(Path.Combine(account.User.Dir, "copy1")));
			}
		}

		[Fact]
		public void NaviLayoutIsChosenByThePageAndSurvivesAReload()
		{
			using (var site = new Site())
			using (var account = new Account("sj_navi", Account.Line("n100", "品物 n100", 1000, day, "buyer1", 0), Account.Line("n101", "品物 n101", 1000, day, "buyer2", 0)))
			{
				site.Add("n100", "sj_navi", "buyer1", a =>
				{
					a.Events.AddRange(new[] { Event("won"), Event("paid"), Event("shipped") });
					a.Messages.Add(new Entry { From = "buyer1", Date = "-1 12:00", Text = "届きました。" });
				});
				site.Add("n101", "sj_navi", "buyer2", a =>
				{
					// n101 is served in the old navi layout, with a seller message of Kind "4".
					a.OldLayout = true;
					a.Messages.Add(new Entry { From = "sj_navi", Date = "-1 12:00", Text = "発送しました。A&B", Kind = "4" });
				});
				foreach (var item in new[] { Item(account, 0), Item(account, 1) })
				{
					// DoWork fetches the navi and WriteFile stores it, so the list read below
					// loads it from disk.
					item.Navi.DoWork(worker, new ExWebClient(), true);
					item.Navi.WriteFile();
				}
				var list = account.Read();
				var beta = Assert.IsType<NaviBeta>(list[0].Navi.Data);
				Assert.True(list[0].Navi.IsBeta);
				// The newer layout parses to NaviBeta, and the three events given give Cnt 3.
				Assert.Equal(3, beta.Cnt);
				Assert.True(list[0].DoneShipment);
				Assert.False(list[0].DoneReceive);
				Assert.Equal(1, list[0].Navi.Msg);
				Assert.False(list[1].Navi.IsBeta);
				Assert.Equal("商品を発送しました", Assert.IsType<NaviData>(list[1].Navi.Data).Title);
				// Escaped once, like the newer layout's messages
				Assert.Equal("発送しました。A&amp;B", list[1].Navi.Data.Message);
			}
		}

		/// <summary>Counts the navi requests; the site answers its error page until the buyer appears on the second one.</summary>
		class CountingClient : ExWebClient
		{
			public int Count;
			public Action Second;
			protected override WebRequest GetWebRequest(Uri address)
			{
				// On the second request for the page, Second runs before the request is built, so
				// a change it makes is what that request sees.
				if (address.AbsolutePath.EndsWith("/top") && ++Count == 2 && Second != null) Second();
				return base.GetWebRequest(address);
			}
		}

		[Fact]
		public void NaviRetriesTheSitesErrorPage()
		{
			using (var site = new Site())
			using (var account = new Account("sj_retry", Account.Line("r100", "品物 r100", 1000, day, "buyer1", 0)))
			{
				// The auction has no buyer, so the site answers the navi with its error page.
				var a = site.Add("r100", "sj_retry", "", x => x.Events.Add(Event("won")));
				var item = Item(account, 0);
				var client = new CountingClient();
				item.Navi.DoWork(worker, client, true);
				// Four requests in all, after which the navi stays empty.
				Assert.Equal(4, client.Count);
				Assert.Empty(item.Navi);

				// The buyer is added just before the second request, so the retry succeeds and the
				// count stops at 2.
				client = new CountingClient() { Second = () => { a.Buyer = "buyer1"; site.Data.Save(a); } };
				item.Navi.DoWork(worker, client, true);
				Assert.Equal(2, client.Count);
				Assert.Equal("落札がありました。", ((NaviBeta)item.Navi.Data).Status);
			}
		}

		[Fact]
		public void StoreOrderFormIsSavedAsHtml()
		{
			using (var site = new Site())
			using (var account = new Account("sj_store", Account.Line("o100", "品物 o100", 800, day, "store1", 2 | 2048)))
			{
				// A store auction sold by store1 to the account, already paid and carrying an
				// order id.
				site.Add("o100", "store1", "sj_store", a => { a.Store = true; a.Events.Add(Event("paid")); a.Oid = "o-1"; });
				var item = Item(account, 0);
				item.Navi.DoWork(worker, new ExWebClient(), true);
				item.Navi.WriteFile();
				Assert.True(((StoreData)item.Navi.Data).IsConfirmed);
				// A store navi is saved as HTML, and a second file FileNavi2 is written beside it.
				Assert.EndsWith(".html", item.FileNavi);
				Assert.True(File.Exists(item.FileNavi));
				Assert.True(File.Exists(item.FileNavi2));
			}
		}

		[Fact]
		public void ReceiveNoticeIsRecordedAndTheNaviShowsIt()
		{
			using (var site = new Site())
			using (var account = new Account("sj_recv", Account.Line("c100", "品物 c100", 1000, day, "seller1", 2)))
			{
				site.Add("c100", "seller1", "sj_recv", a => a.Events.AddRange(new[] { Event("won"), Event("shipped") }));
				var item = Item(account, 0);
				// The first call sends the notice and returns 3; once the receipt is recorded, a
				// second call returns 1.
				Assert.Equal(3, item.SendReceive(new ExWebClient()));
				Assert.NotNull(site.Data.Load("c100").Event("received"));
				Assert.True(account.Read()[0].DoneReceive);
				Assert.Equal(1, item.SendReceive(new ExWebClient()));
			}
		}

		[Fact]
		public void ShipmentNoticeSendsTheNumberFromTheCommentTag()
		{
			using (var site = new Site())
			using (var account = new Account("sj_ship", Account.Line("h100", "品物 h100", 1000, day, "buyer1", 0)))
			{
				site.Add("h100", "sj_ship", "buyer1", a => a.Events.AddRange(new[] { Event("won"), Event("paid") }));
				var item = Item(account, 0);
				// Two comment tags <&=service>number<=&>; the クリックポスト tag supplies the number, and
				// its business is 日本郵便.
				item.Comment = new CommentData(item, "メモ <&=クリックポスト>123456789012<=&> <&=ゆうパック>999<=&>");
				var ship = item.GetShipmentData();
				Assert.Equal("123456789012", ship.Number);
				Assert.Equal("日本郵便", ship.Business);
				// Same pattern as the receive notice: 3 when the notice is sent, 1 when shipment
				// is already done.
				Assert.Equal(3, item.SendShipment(new ExWebClient(), ship));
				var shipped = site.Data.Load("h100").Event("shipped");
				Assert.Equal("123456789012", shipped.Text);
				Assert.Equal(ship.GetURL(), shipped.Url);
				Assert.True(item.DoneShipment);
				Assert.Equal(1, item.SendShipment(new ExWebClient(), ship));
			}
		}

		[Fact]
		public void PaymentAndReceiptListsFillTheItemsAndTheNaviSummary()
		{
			using (var site = new Site())
			using (var account = new Account("sj_paym", Account.Line("m100", "品物 m100", 1000, day, "seller1", 2), Account.Line("m101", "品物 m101", 700, day, "buyer1", 0)))
			{
				site.Add("m100", "seller1", "sj_paym", a => a.Events.AddRange(new[] { Event("won"), Event("paid") }));
				site.Add("m101", "sj_paym", "buyer1", a => a.Events.Add(Event("won")));
				var list = account.Read();
				// The payment list is fetched for the bought item and the receipt list for the
				// sold one, and each attaches its row to that item.
				list.GetPaymList(new ExWebClient(), list[0]);
				list.GetRecvList(new ExWebClient(), list[1]);
				Assert.Equal("支払い済み", list[0].Paym.Status);
				// 1185 is the price 1000 plus the postage 185 that Site.Add sets.
				Assert.Equal(1185, list[0].Paym.Price);
				Assert.Same(list[1], list[1].Recv.Item);
				Assert.Equal("入金待ち", list[1].Recv.Status);
				list[0].Navi.DoWork(worker, new ExWebClient(), true);
				Assert.Contains("支払い状況", list[0].Navi.GetToolTip());
			}
		}

		[Fact]
		public void UpdateAllFetchesTheReceiptListAtTheFirstItemWithABuyer()
		{
			using (var site = new Site())
			using (var account = new Account("sj_all", Account.Line("u100", "品物 u100", 500, day, "", 1), Account.Line("u101", "品物 u101", 700, day, "buyer1", 0)))
			using (var form = new MainForm())
			{
				site.Add("u100", "sj_all", "");
				site.Add("u101", "sj_all", "buyer1", a => a.Events.Add(Event("won")));
				// Program.form is a private static; it is set to this window only for the click
				// and cleared afterwards so no other test sees it.
				var main = typeof(Program).GetField("form", BindingFlags.NonPublic | BindingFlags.Static);
				main.SetValue(null, form);
				form.LoadUsers("sj_all");
				// The sender is a button captioned すべて更新, the caption of the update-all button.
				typeof(MainForm).GetMethod("buttonUpdate_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new ToolStripButton("すべて更新"), EventArgs.Empty });
				main.SetValue(null, null);
				// u100 has no buyer, so the receipt list must be fetched at u101, the first item
				// that has one.
				Assert.Equal("入金待ち", form.Items[1].Recv?.Status);
			}
		}

		[Fact]
		public void SlipIsFilledFromTheItemAndTheTradeNavisDelivery()
		{
			using (var site = new Site())
			using (var account = new Account("sj_slip", Account.Line("d100", "品物 d100", 1000, day, "buyer1", 0)))
			{
				site.Add("d100", "sj_slip", "buyer1", a =>
				{
					a.Events.Add(Event("won"));
					a.ShipName = "山田 花子"; a.ShipZip = "100-0001"; a.ShipAddress = "東京都 千代田区 見本町1-1"; a.ShipTel = "03-1234-5678";
				});
				var item = Item(account, 0);
				// The delivery name, zip, address and phone come from the navi, which is written
				// to disk so GetSlipData finds them on the reread item.
				item.Navi.DoWork(worker, new ExWebClient(), true);
				item.Navi.WriteFile();
				var list = account.Read();
				SlipData slip = SlipForm.GetSlipData(list[0]);
				// The name is split at the space and the zip at the dash, giving 100 and 1.
				Assert.Equal(new object[] { "品物 d100", 1000, "山田", "花子", 100, 1 }, new object[] { slip.Title, slip.Price, slip.Name1, slip.Name2, slip.Zip1, slip.Zip2 });
				// The address splits at its spaces into three parts and the phone at its dashes
				// into three.
				Assert.Equal(new[] { "東京都", "千代田区", "見本町1-1", "03", "1234", "5678" }, new[] { slip.Address1, slip.Address2, slip.Address3, slip.Tel1, slip.Tel2, slip.Tel3 });
				Assert.StartsWith("クリックポスト", slip.ShipMethod);
				// An item with no navi gives an empty name, not null.
				Assert.Equal(string.Empty, SlipForm.GetSlipData(new ItemData(0) { Title = "x" }).Name1);
			}
		}

		[Fact]
		public void FeedbackAndRatingCountsByGrade()
		{
			using (var site = new Site())
			using (var account = new Account("sj_eva", Account.Line("e100", "品物 e100", 1000, day, "buyer1", 0)))
			{
				site.Add("e100", "sj_eva", "buyer1", a => a.Feedbacks.AddRange(new[] {
					new Entry { From = "sj_eva", To = "buyer1", Date = "-1 13:00", Kind = "良い", Text = "どうも" },
					new Entry { From = "buyer1", To = "sj_eva", Date = "-1 14:00", Kind = "非常に良い" } }));
				// Two more auctions the account bought, rated 悪い and どちらでもない, supply the other
				// grades.
				site.Add("e101", "seller2", "sj_eva", a => a.Feedbacks.Add(new Entry { From = "seller2", To = "sj_eva", Date = "-1 14:00", Kind = "悪い" }));
				site.Add("e102", "seller3", "sj_eva", a => a.Feedbacks.Add(new Entry { From = "seller3", To = "sj_eva", Date = "-1 14:00", Kind = "どちらでもない" }));
				// GetEvaData returns the feedback the account left on e100: grade 良い with comment
				// どうも.
				var eva = Item(account, 0).GetEvaData(new ExWebClient());
				Assert.Equal("良い", eva.Eva);
				Assert.Equal("どうも", eva.Comment);

				// EvaStat is built from the text of the user's page as served by the local site.
				var stat = new EvaSearch.EvaStat(new ExWebClient().DownloadText(account.User.Url));
				Assert.Equal(new[] { 1, -1 }, new[] { stat.Count[0, 2, 0], stat.Count[1, 2, 0] });
				Assert.Equal(new[] { 1, 1, 1 }, new[] { stat.Count[0, 3, 0], stat.Count[0, 3, 2], stat.Count[0, 3, 4] });
				Assert.Equal(new[] { 1, 1, 1 }, new[] { stat.Good1, stat.Nor1, stat.Bad1 });
				Assert.Equal(new[] { 50.0, 100.0, 0.0 }, new[] { stat.Rate, stat.Rate1, stat.Rate2 });
				Assert.DoesNotContain("[[", stat.GetHtml1(1));
			}
		}
	}
}

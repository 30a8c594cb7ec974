/*
 * Tests for the trade manager: account files, the main window's filters, totals and CSV, the memo
 * and info popups, rebuilding the list from saved pages, and the site's date formats. Account
 * makes a fresh account folder beside the program and writes a list file from tab-separated lines;
 * most tests then load it into a MainForm with LoadUsers and check grid rows, the status label and
 * totals. Private controls and handlers are reached by reflection. While waiting for threads or
 * cross-thread calls, the tests pump messages with Application.DoEvents. All the tests are in the
 * MainWindow collection, so xUnit runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Utilities;
using Xunit;
using ヤフオク_取引管理アプリ;

namespace TradeManager.Tests
{
	/// <summary>
	/// An account folder TMA(id) beside the program, removed after the test.
	/// </summary>
	public sealed class Account : IDisposable
	{
		/// <summary>
		/// Dir is the folder the constructor clears and Dispose deletes.
		/// </summary>
		public readonly UserInfo User;

		public Account(string id, params string[] lines)
		{
			User = new UserInfo(id, "secret");
			// A folder left by an earlier run is removed, so the test starts with only the files
			// written here.
			if (Directory.Exists(User.Dir)) Directory.Delete(User.Dir, true);
			// Writes the account with password "secret", which UserConfigRoundTripsAndIsFound
			// reads back.
			User.WriteFile(false);
			// Every line, the last included, ends with CRLF; with no lines, no list file is
			// written.
			if (lines.Length > 0)
				ExFile.WriteAllText(new ItemList(User).FileName, string.Join("", lines.Select(l => l + "\r\n")));
		}

		public ItemList Read()
		{
			// A new ItemList read from disk, so a test sees what was saved rather than the
			// window's copy in memory.
			var list = new ItemList(User);
			list.ReadFile();
			return list;
		}

		public void Dispose()
		{
			Directory.Delete(User.Dir, true);
		}

		/// <summary>
		/// One line in the list-file layout (21 columns) that ItemData(string, string) parses.
		/// </summary>
		public static string Line(string id, string title, int price, string date, string partner, int type)
		{
			// 21 fields joined by 20 tabs: 出, id, title, price, 1, date, partner, fixed fillers
			// with the category カテゴリ, and last the type as 0x with six hex digits, so type 2 gives
			// 0x000002.
			return $"出\t{id}\t{title}\t{price}\t1\t{date}\t{partner}\t1\t1\t\t\t\t\t0\t\tカテゴリ\t\t\t\t\t0x{type:X6}";
		}
	}

	[Collection("MainWindow")]
	public class MainWindowTests
	{
		/// <summary>
		/// a100 has buyer buyer1 and type 0, a101 has partner seller2 and type 2, and a102 has no
		/// partner and type 1; the counts and totals below rely on these.
		/// </summary>
		static readonly string[] lines = {
			Account.Line("a100", "赤い傘", 1200, "2024/01/09 10:00", "buyer1", 0),
			Account.Line("a101", "青い靴", 800, "2024/02/01 12:00", "seller2", 2),
			Account.Line("a102", "赤い帽子", 500, "2024/02/03 09:30", "", 1) };

		/// <summary>
		/// Single throws unless the window's top-level controls hold exactly one Label; the same
		/// holds for the DataGridView below.
		/// </summary>
		static Label Status(MainForm form) => form.Controls.OfType<Label>().Single();

		static int Rows(MainForm form) => form.Controls.OfType<DataGridView>().Single().Rows.Count;

		[Fact]
		public void ListFileRoundTripKeepsFieldsAndComments()
		{
			using (var account = new Account("tm_list", lines))
			{
				var list = account.Read();
				// Only the first item gets a memo, so the round trip checks a stored comment and
				// an empty one.
				list[0].Comment = new CommentData(list[0], "メモ");
				// The list and the comments are written by separate calls; the Comment checks
				// below need both.
				list.WriteFile();
				list.WriteComment();
				var again = account.Read();
				Assert.Equal(new[] { "a100", "a101", "a102" }, again.Select(i => i.ID));
				Assert.Equal(1200, again[0].Price);
				// 2024/02/01 12:00 reads back as this DateTime, and 0x000002 as type 2.
				Assert.Equal(new DateTime(2024, 2, 1, 12, 0, 0), again[1].Date);
				Assert.Equal(2, again[1].Type);
				Assert.Equal("メモ", again[0].Comment.MultiText);
				Assert.True(again[1].Comment.IsEmpty);
			}
		}

		[Fact]
		public void UserConfigRoundTripsAndIsFound()
		{
			using (var account = new Account("tm_user"))
			{
				// GetUserInfos can return other accounts as well, so this one is picked by ID.
				var found = UserInfo.GetUserInfos().Cast<UserInfo>().Single(u => u.ID == "tm_user");
				Assert.Equal("secret", found.Pass);
			}
		}

		[Fact]
		public void MainWindowShowsTheAccountsItems()
		{
			using (var account = new Account("tm_main", lines))
			using (var form = new MainForm())
			{
				form.LoadUsers("tm_main");
				// Program title, any text, two spaces, then a version of seven digits and dots,
				// optionally followed by (Debug) or (Release).
				Assert.Matches("^" + Program.Title + ".*?  - Version [0-9.]{7} (\\((Debug|Release)\\))?$", form.Text);
				Assert.Equal(3, form.Items.Count);
				// The default filter hides items without a buyer.
				Assert.Equal(2, Rows(form));
			}
		}

		[Fact]
		public void SearchFiltersTotalsAndCsv()
		{
			using (var account = new Account("tm_search", lines))
			using (var form = new MainForm())
			{
				form.LoadUsers("tm_search");
				// 赤い matches a100 and a102, but a102 has no buyer and stays hidden, so one row is
				// left; the totals come from a100 only: sales 1200, no purchases.
				Assert.True(form.Search("赤い"));
				Assert.Equal(1, Rows(form));
				StatsData stats = form.GetStatsData();
				Assert.Equal(1200, stats.SumSale);
				Assert.Equal(0, stats.NumBuy);
				// The CSV has the header line and then only the rows that are shown; a101 is
				// filtered out.
				string csv = form.GetCsvText();
				Assert.StartsWith(ItemData.GetHeader() + "\r\n", csv);
				Assert.Contains("a100,赤い傘", csv);
				Assert.DoesNotContain("a101", csv);

				// An unclosed parenthesis is not a valid regular expression, so Search returns
				// false and puts the error in the status label.
				Assert.False(form.Search("(赤"));
				Assert.StartsWith("正規表現が正しくありません。", Status(form).Text);

				// With no search, both items with a buyer show again, and a101 (type 2) counts as
				// one purchase of 800.
				Assert.True(form.Search(""));
				Assert.Equal(2, Rows(form));
				Assert.Equal(1, form.GetStatsData().NumBuy);
				Assert.Equal(800, form.GetStatsData().SumBuy);

				// comboBox2 is private. Choosing the period 2024年02月 leaves only a101
				// (2024/02/01), so no sale is counted.
				var period = (ToolStripComboBox)typeof(MainForm).GetField("comboBox2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				period.SelectedItem = period.Items.Cast<DateItem>().Single(d => d.ToString() == "2024年02月");
				Assert.Equal(1, Rows(form));
				Assert.Equal(0, form.GetStatsData().NumSale);
			}
		}

		[Fact]
		public void ClipboardLinesAreMergedIntoTheList()
		{
			using (var account = new Account("tm_clip", lines[0]))
			{
				// a100 is already in the list and a101 is new; a line that is not a list line and
				// a line of 20 empty columns are also given. The return value 1 shows that only
				// a101 was merged.
				Clipboard.SetText(lines[0] + "\r\n" + lines[1] + "\r\nnot a list line\r\n" + new string('\t', 19) + "\r\n");
				Assert.Equal(1, MainForm.GetClipboardText("tm_clip"));
				// The merged item comes before the existing one in the saved list.
				Assert.Equal(new[] { "a101", "a100" }, account.Read().Select(i => i.ID));

				Clipboard.Clear();
				// With an empty clipboard nothing is merged, and 0 is returned.
				Assert.Equal(0, MainForm.GetClipboardText("tm_clip"));
			}
		}

		[Fact]
		public void RemoteInvokeRunsTheCommandOnTheWindowsThread()
		{
			using (var account = new Account("tm_ipc", lines))
			using (var form = new MainForm())
			{
				form.Show();
				form.LoadUsers("tm_ipc");
				// Text is the argument that /Search runs with; 青い matches only a101.
				var remote = new IpcRemoteObject(form) { Text = "青い" };
				// Invoke runs on a pool thread. This thread owns the form, so it pumps messages
				// until the call completes; Wait then rethrows any failure.
				Task call = Task.Run(() => remote.Invoke("/Search"));
				while (!call.IsCompleted) Application.DoEvents();
				call.Wait();
				Assert.Equal(1, Rows(form));
			}
		}

		/// <summary>
		/// If no field has that name, GetField returns null and the call throws.
		/// </summary>
		static T Field<T>(object obj, string name) =>
			(T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);

		[Fact]
		public void MemoIsSavedFromCommentFormAndTheRowRefreshed()
		{
			using (var account = new Account("tm_memo", lines))
			using (var form = new MainForm())
			{
				form.Show();
				form.LoadUsers("tm_memo");
				ItemData item = form.Items[0];
				// A 320 x 240 JPEG named img01.jpg in the item's html folder; the comment form
				// must load it as its single image.
				Directory.CreateDirectory(item.DirHtml);
				using (var image = new Bitmap(320, 240))
				using (var file = File.Create(item.DirHtml + "\\img01.jpg")) image.Save(file, ImageFormat.Jpeg);
				form.ShowComment(item);
				var comment = Field<CommentForm>(form, "commentForm");
				// The images load on imageThread; messages are pumped until that thread ends, so
				// the image list can be checked.
				for (var thread = Field<Thread>(comment, "imageThread"); thread.IsAlive; ) Application.DoEvents();
				Assert.Single(Field<List<Image>>(comment, "images"));
				Field<TextBox>(comment, "textBox1").Text = "届いた";
				// button3_Click saves the note. Afterwards the list file and grid cell 13 must
				// both reflect it.
				typeof(CommentForm).GetMethod("button3_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(comment, new object[] { null, EventArgs.Empty });
				Assert.Equal("届いた", account.Read()[0].Comment.MultiText);
				var grid = form.Controls.OfType<DataGridView>().Single();
				// Assert.Same: the row holds the item's own Comment object.
				Assert.Same(item.Comment, grid.Rows[0].Cells[13].Value);
				// Escape on the saved, unchanged note keeps it
				typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(comment, new object[] { Keys.Escape });
				Assert.Equal("届いた", account.Read()[0].Comment.MultiText);
				// A second ShowComment reuses the open form and gives it the other item's title.
				form.ShowComment(form.Items[1]);
				Assert.Same(comment, Field<CommentForm>(form, "commentForm"));
				Assert.Equal(form.Items[1].Title, comment.Text);
				comment.Close();
			}
		}

		[Fact]
		public void NaviPopupShowsTheNaviToolTip()
		{
			using (var account = new Account("tm_info", lines))
			using (var form = new MainForm())
			{
				form.Show();
				form.LoadUsers("tm_info");
				// DoEvents lets the form's Shown handler run before richTextBox1 is read.
				using (var info = new InfoForm(form.Items[0]))
				{
					info.Show(form);
					Application.DoEvents();
					var box = Field<RichTextBox>(info, "richTextBox1");
					// Shown has made the first line bold; painting it needs that font alive
					using (var bitmap = new Bitmap(box.Width, box.Height)) box.DrawToBitmap(bitmap, box.ClientRectangle);
					// The box shows exactly the tooltip text of the first item's Navi.
					Assert.Equal(form.Items[0].Navi.GetToolTip(), box.Text);
				}
			}
		}

		/// <summary>Saves one won item's page in the account and runs RebuildForm's work on it.</summary>
		static ItemList Rebuild(Account account, string page)
		{
			// ItemData(0) with the account's ID supplies DirType, the folder the rebuild reads
			// saved pages from.
			var item = new ItemData(0) { User = account.User.ID };
			Directory.CreateDirectory(item.DirType);
			// The file name's (b200) prefix and the page's hslice id both carry an item ID; the
			// page is written in ExFile.Default encoding.
			File.WriteAllText(Path.Combine(item.DirType, "(b200)page.html"), page, ExFile.Default);
			using (var form = new RebuildForm(account.User.ID))
			{
				// The private handler runs directly on this thread, so the test waits for it
				// without the form's own worker; the fresh worker allows progress reports and
				// cancellation.
				var worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
				typeof(RebuildForm).GetMethod("backgroundWorker1_DoWork", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(form, new object[] { worker, new DoWorkEventArgs(null) });
			}
			return account.Read();
		}

		[Fact]
		public void RebuildMakesTheListFromSavedPagesAndKeepsABackup()
		{
			using (var account = new Account("tm_rebuild", lines[0]))
			{
				// The page holds the ID in the hslice div, the title in auction:Title, and the end
				// time with a line break between date and time. The rebuilt list replaces a100,
				// and the old list is kept as オークションリスト(01).txt.
				var list = Rebuild(account, "<div class=\"hslice\" id=\"b200\">\n<h1 property=\"auction:Title\">時計</h1>\n" +
					"<td property=\"auction:EndTime\">2024年3月5日(火)\n21時30分</td>\n");
				Assert.Equal("b200", list.Single().ID);
				Assert.Equal("時計", list[0].Title);
				Assert.Equal(new DateTime(2024, 3, 5, 21, 30, 0), list[0].Date);
				Assert.True(File.Exists(Path.Combine(account.User.Dir, "オークションリスト(01).txt")));
			}
		}

		[Fact]
		public void RebuildPutsAnEndWithoutYearAfterItsStart()
		{
			using (var account = new Account("tm_rebuild2"))
			{
				// Start 12月28日 and end 1月4日, neither with a year; the partner table gives buyer1
				// from "buyer1 / 評価".
				var list = Rebuild(account, "<div class=\"hslice\" id=\"b201\">\n<h1 property=\"auction:Title\">時計</h1>\n" +
					"<td property=\"auction:StartTime\">12月28日(土)\n10時00分</td>\n<td property=\"auction:EndTime\">1月4日(土)\n21時30分</td>\n" +
					"<div class=\"Partner\">\n<td class=\"PartnerTable__data\">buyer1 / 評価</td>\n<td class=\"PartnerTable__data\">1</td>\n" +
					"<td class=\"PartnerTable__data\">1,000 円</td>\n<!-- /.ServiceInfo -->\n");
				// Without navi or board dates, the start is the last 12/28 before now
				var start = new DateTime(DateTime.Now.Year, 12, 28, 10, 0, 0);
				if (start > DateTime.Now) start = start.AddYears(-1);
				Assert.Equal("buyer1", list.Single().Partner);
				// The end has to follow the start, so it falls in the next year: a start of
				// 2024-12-28 gives an end of 2025-01-04.
				Assert.Equal(new DateTime(start.Year + 1, 1, 4, 21, 30, 0), list[0].Date);
			}
		}

		/// <summary>
		/// Kanji dates, with or without a weekday in full-width brackets, and slash dates; the
		/// seconds are zero in every case.
		/// </summary>
		[Theory]
		[InlineData("2020年1月9日 10時00分", 2020, 1, 9, 10, 0)]
		[InlineData("2021年12月31日（金） 23時59分", 2021, 12, 31, 23, 59)]
		[InlineData("2020/01/10 10:00", 2020, 1, 10, 10, 0)]
		public void NtpDateTimeParsesTheSitesDates(string text, int y, int M, int d, int H, int m)
		{
			Assert.True(NtpDateTime.TryParseEx(text, out DateTime date));
			Assert.Equal(new DateTime(y, M, d, H, m, 0), date);
		}

		[Fact]
		public void NtpDateTimeFillsAMissingYear()
		{
			// With the reference 2020-12-30, 1月8日 is placed in 2021, the first such date after the
			// reference.
			Assert.True(NtpDateTime.TryParseEx("1月8日 22時00分", new DateTime(2020, 12, 30), out DateTime end));
			Assert.Equal(new DateTime(2021, 1, 8, 22, 0, 0), end);
			// With no reference, the year is picked around NtpDateTime.Now: later than one year
			// ago and no more than a day ahead.
			Assert.True(NtpDateTime.TryParseEx("1月8日 22時00分", out DateTime past));
			Assert.True(past <= NtpDateTime.Now.AddDays(1) && past > NtpDateTime.Now.AddYears(-1));
			Assert.False(NtpDateTime.TryParseEx("", out _));
		}
	}
}

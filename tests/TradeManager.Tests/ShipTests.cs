/*
 * Exercises the shipping screens by reaching into their private fields and methods. ZipForm loads
 * postal-code CSV files from its own static paths and looks up addresses and codes. RegexForm
 * expands a template from a SlipData and appends it to a file or replaces text in one. ShipForm
 * stores a tracking number and builds the label path and program arguments, and the envelope
 * program crops a generated label. Shared state (ZipForm's cached text1/text2, the ZipAddress
 * setting, files under StartupPath) is reset by the tests themselves, and the Ship collection runs
 * them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;
using ヤフオク_取引管理アプリ;

namespace TradeManager.Tests
{
	/// <summary>
	/// The slip and what it opens: postal lookup, append/replace into a file, the tracking number, the label and the envelope program.
	/// </summary>
	[Collection("Ship")]
	public class ShipTests
	{
		/// <summary>
		/// The same encoding is handed to the forms' Append and Replace and used to read the files
		/// back, so the expected strings compare character for character.
		/// </summary>
		static readonly Encoding sjis = Encoding.GetEncoding("Shift-JIS");
		/// <summary>
		/// Covers static and instance, private and public members, so one lookup finds any field or
		/// handler the tests touch.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>
		/// Pass null for obj to read a static field; GetField returns null for an unknown name, so
		/// a misspelt name shows up as a NullReferenceException.
		/// </summary>
		static object Field(Type type, object obj, string name) => type.GetField(name, Any).GetValue(obj);
		/// <summary>
		/// Looks the method up on the runtime type, so private event handlers such as button7_Click
		/// are reachable; an overloaded name would throw AmbiguousMatchException.
		/// </summary>
		static object Call(object obj, string name, params object[] args) => obj.GetType().GetMethod(name, Any).Invoke(obj, args);
		/// <summary>
		/// Sets the private control's Text directly, as typing into it would, without raising any
		/// other event.
		/// </summary>
		static void SetText(Form form, string box, string text) => ((Control)Field(form.GetType(), form, box)).Text = text;

		/// <summary>
		/// The title is long enough that ShipForm's ItemName truncates it, which the label-path
		/// test relies on.
		/// </summary>
		static ItemData Item() => new ItemData(Account.Line("a100", "赤い傘と青い靴のセット", 1200, "2024/01/09 10:00", "buyer1", 0), "tm_ship");

		static string TempFile(string text)
		{
			// A random name in the temp folder keeps runs from reusing a path; each caller deletes
			// its file.
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			File.WriteAllText(path, text, sjis);
			return path;
		}

		[Fact]
		public void ZipForm_FindsAddressFromCodeAndCodeFromAddress()
		{
			// ken_all: 8 quoted fields; jigyosyo: 9 (an office)
			string file1 = (string)Field(typeof(ZipForm), null, "file1"), file2 = (string)Field(typeof(ZipForm), null, "file2");
			// zip_dir, file1 and file2 are read from ZipForm, so the CSVs are written exactly
			// where LoadFile looks.
			string dir = (string)Field(typeof(ZipForm), null, "zip_dir");
			// "ken_all\ken_all.csv": a folder, or one file name where Mono keeps the backslash
			Directory.CreateDirectory(Path.Combine(dir, "ken_all"));
			Directory.CreateDirectory(Path.Combine(dir, "jigyosyo"));
			// Three ken_all rows: one Tokyo code 1000001 and two Kyoto rows that differ only by
			// town, so a lookup by address must choose 6000002 over 6000001.
			File.WriteAllText(file1,
				"13101,\"100  \",\"1000001\",\"ﾄｳｷｮｳﾄ\",\"ﾁﾖﾀﾞｸ\",\"ﾐﾎﾝﾁｮｳ\",\"東京都\",\"千代田区\",\"見本町\",0,0,0,0,0,0\r\n" +
				"26106,\"600  \",\"6000001\",\"ｷｮｳﾄﾌ\",\"ｷｮｳﾄｼｼﾓｷﾞｮｳｸ\",\"ﾐﾎﾝﾁｮｳ\",\"京都府\",\"京都市下京区\",\"見本町\",0,0,0,0,0,0\r\n" +
				"26106,\"600  \",\"6000002\",\"ｷｮｳﾄﾌ\",\"ｷｮｳﾄｼｼﾓｷﾞｮｳｸ\",\"ﾀﾒｼﾁｮｳ\",\"京都府\",\"京都市下京区\",\"試町\",0,0,0,0,0,0\r\n", sjis);
			// One office row; its postal code 1008799 is the eighth field, not the third as in
			// ken_all.
			File.WriteAllText(file2, "13101,\"ﾐﾎﾝｼｮｳｼﾞ\",\"見本商事\",\"東京都\",\"千代田区\",\"見本町\",\"１－１\",\"1008799\",\"100  \",\"銀座\",0,0,0\r\n", sjis);
			// Clearing the cached static texts makes LoadFile read the files just written instead
			// of text left from another run.
			typeof(ZipForm).GetField("text1", Any).SetValue(null, string.Empty);
			typeof(ZipForm).GetField("text2", Any).SetValue(null, string.Empty);

			// Zip 100-0001 matches the Tokyo row while the address matches only the 試町 row, so the
			// two lookups test opposite directions.
			SlipData slip = new SlipData(Item()) { Zip1 = 100, Zip2 = 1, Address1 = "京都府", Address2 = "京都市下京区", Address3 = "試町１－２" };
			using (ZipForm form = new ZipForm(slip))
			{
				// LoadFile fills the static text1 and text2 that GetAddress and GetZipCode search.
				Call(form, "LoadFile");
				string text1 = (string)Field(typeof(ZipForm), null, "text1"), text2 = (string)Field(typeof(ZipForm), null, "text2");
				ExSlipData byCode = ((List<ExSlipData>)Call(form, "GetAddress", text1)).Single();
				Assert.Equal(new[] { "東京都", "千代田区", "見本町" }, new[] { byCode.Address1, byCode.Address2, byCode.Address3 });
				// Matching on the slip's address fields gives 600-0002, not the 見本町 row's
				// 600-0001.
				ExSlipData byAddress = ((List<ExSlipData>)Call(form, "GetZipCode", text1)).Single();
				Assert.Equal("600-0002", byAddress.Zip);
				// Changing the slip to 100-8799 makes the office row the one GetAddress finds.
				slip.Zip2 = 8799;
				ExSlipData office = ((List<ExSlipData>)Call(form, "GetAddress", text2)).Single();
				Assert.True(office.IsOffice);
				Assert.Equal("見本商事", office.Name1);
				// SetData copies the found zip into the slip but keeps Address3 with the house
				// number 「１－２」 that followed the town.
				byAddress.SetData(slip);
				Assert.Equal("600-0002", slip.Zip);
				Assert.Equal("試町１－２", slip.Address3);
			}
			// Reset again so later loads do not see these sample rows.
			typeof(ZipForm).GetField("text1", Any).SetValue(null, string.Empty);
			typeof(ZipForm).GetField("text2", Any).SetValue(null, string.Empty);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void ZipForm_FailedDownloadIsReportedAndCanBeTriedAgain()
		{
			// The stand-in has no postal-code lists to serve, so the download of ken_all.zip fails
			string dir = (string)Field(typeof(ZipForm), null, "zip_dir"), data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// Port 0 lets the OS choose a free port; the listener is stopped so AuctionSite can
			// bind the same one.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			var site = new Stubs.AuctionSite(data).Start(port);
			// ZipForm downloads from the ZipAddress setting, so pointing it at the local site
			// makes the request fail with 404.
			ヤフオク_取引管理アプリ.Properties.Settings.Default["ZipAddress"] = site.Address;
			try
			{
				using (var driver = new Driver())
				using (ZipForm form = new ZipForm(new SlipData(Item())))
				{
					Button button = (Button)Field(typeof(ZipForm), form, "button1");
					form.Show();
					// The button is disabled while the form loads; messages are pumped for up to
					// 10 seconds until it becomes enabled.
					for (var watch = Stopwatch.StartNew(); !button.Enabled && watch.Elapsed.TotalSeconds < 10; System.Threading.Thread.Sleep(20))
						Application.DoEvents();
					// No ken_all.csv yet, so only the office list is asked about (the driver's close answers no)
					button.PerformClick();
					// The click disables the button for the download run, so it is already off
					// when PerformClick returns.
					Assert.False(button.Enabled);
					// Up to 20 seconds for the failed download to finish and enable the button
					// again.
					for (var watch = Stopwatch.StartNew(); !button.Enabled && watch.Elapsed.TotalSeconds < 20; System.Threading.Thread.Sleep(20))
						Application.DoEvents();
					Assert.True(button.Enabled);
					// The caption goes back to its download text, so the user can press it again.
					Assert.Equal("ダウンロード", button.Text);
					// Driver records each message box text; the last one carries the HTTP 404.
					Assert.Contains("404", driver.Boxes.Last());
				}
			}
			finally
			{
				// Runs even when an assertion throws, since other tests read ZipAddress and
				// zip_dir.
				site.Stop();
				ヤフオク_取引管理アプリ.Properties.Settings.Default["ZipAddress"] = string.Empty;
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
				if (Directory.Exists(data))
					Directory.Delete(data, true);
			}
		}

		[Fact]
		public void RegexForm_PreviewsAppendsAndReplaces()
		{
			RegexClass.GetRegexList(true);
			SlipData slip = new SlipData(Item()) { Name1 = "山田", Name2 = "花子", Zip1 = 100, Zip2 = 1 };
			string file = TempFile("X=1\r\n"), other = TempFile("NAME=old\r\nX=1\r\n");
			using (RegexForm form = new RegexForm(slip))
			{
				// Name joins Name1 and Name2 with a space, [W] turns Zip into full-width digits
				// and a full-width dash, and Title[0,2] keeps two characters; the preview leaves
				// <CRLF> as written.
				SetText(form, "richTextBox2", "<%Name%>,<%[W]Zip%>,<%ID%>,<%Title[0,2]%><CRLF>\n");
				Assert.Equal("山田 花子,１００－０００１,a100,赤い<CRLF>\n", form.Preview());
				// In the appended text the <CRLF> and the newline after it become one CRLF, added
				// after the file's existing line.
				form.Append(file, sjis);
				Assert.Equal("X=1\r\n山田 花子,１００－０００１,a100,赤い\r\n", File.ReadAllText(file, sjis));

				SetText(form, "richTextBox1", "NAME=[^<]*");
				SetText(form, "richTextBox2", "NAME=<%Name1%>");
				// Only the NAME value changes; the X=1 line is kept, as the expected text shows.
				form.Replace(other, sjis);
				Assert.Equal("NAME=山田\r\nX=1\r\n", File.ReadAllText(other, sjis));

				// The run button refuses replace mode without a pattern and leaves the file as it is
				form.Show();
				SetText(form, "textBox2", other);
				((RadioButton)Field(typeof(RegexForm), form, "radioButton2")).Checked = true;
				// radioButton2 selects replace mode, and an empty pattern is the case
				// button7_Click must refuse.
				SetText(form, "richTextBox1", string.Empty);
				using (var driver = new Driver())
				{
					// The handler is invoked directly; Driver captures the message box instead of
					// waiting for a click.
					Call(form, "button7_Click", form, EventArgs.Empty);
					Assert.Equal(new[] { "置換元が指定されていません。" }, driver.Boxes);
				}
				// The file still holds the earlier replacement, so nothing was written.
				Assert.Equal("NAME=山田\r\nX=1\r\n", File.ReadAllText(other, sjis));
			}
			File.Delete(file);
			File.Delete(other);
		}

		[Fact]
		public void WriteNumber_IsReadByTheShipmentNotice()
		{
			using (var account = new Account("tm_ship", Account.Line("a100", "赤い傘", 1200, "2024/01/09 10:00", "buyer1", 0)))
			{
				ItemList items = account.Read();
				// The account is read again after WriteNumber, so the check goes through the
				// stored item rather than the one in memory.
				using (SlipForm slip = new SlipForm(items, items[0]))
				using (ShipForm ship = new ShipForm(slip))
					ship.WriteNumber("1234-5678-9012");
				ShipmentData data = account.Read()[0].GetShipmentData();
				// The number comes back under the クリックポスト service through GetShipmentData.
				Assert.Equal("クリックポスト", data.Service);
				Assert.Equal("1234-5678-9012", data.Number);
			}
		}

		[Fact]
		public void ShipConfig_BuildsTheLabelPathAndTheProgramArguments()
		{
			// An in-memory list with the one sample item; nothing is read from disk.
			ItemList items = new ItemList(new Utilities.UserInfo("tm_ship", string.Empty)) { Item() };
			using (SlipForm slip = new SlipForm(items, items[0]))
			using (ShipForm ship = new ShipForm(slip))
			{
				ShipConfig.GetRegexList();
				slip.Slip.ShipNumber = "1234-5678-9012";
				// ItemName is the title cut to eight characters: 赤い傘と青い靴のセット becomes 赤い傘と青い靴の.
				Assert.Equal("赤い傘と青い靴の", ship.GetPlaceValue("ItemName"));
				// The file name is ItemName, a dash and ShipNumber under StartupPath\ClickPost,
				// and GetFilePath also stores it in Slip.FilePath.
				string path = ship.GetFilePath();
				Assert.Equal(Path.Combine(Application.StartupPath, "ClickPost", "赤い傘と青い靴の-1234-5678-9012.pdf"), path);
				Assert.Equal(path, slip.Slip.FilePath);
				// ProgramArg quotes the path and appends /open.
				Assert.Equal($"\"{path}\" /open", ship.GetPlaceValue("ProgramArg"));
			}
		}

		[Fact]
		public void EnvelopeProgram_CropsTheLabelWithShipConfigsArguments()
		{
			ItemList items = new ItemList(new Utilities.UserInfo("tm_ship", string.Empty)) { Item() };
			using (SlipForm slip = new SlipForm(items, items[0]))
			using (ShipForm ship = new ShipForm(slip))
			{
				ShipConfig.GetRegexList();
				// A different number from the other label test, so the two label files never share
				// a name.
				slip.Slip.ShipNumber = "2345-6789-0123";
				string path = ship.GetFilePath();
				// A one-page A4 PDF written with iTextSharp gives the program a page to crop.
				using (FileStream stream = File.Create(path))
				{
					Document document = new Document(PageSize.A4);
					PdfWriter.GetInstance(document, stream);
					document.Open();
					document.Add(new Paragraph("label"));
					document.Close();
				}
				// ProgramFile as a Windows path to the envelope program beside the tests (StartupPath is the test host's folder)
				string home = Path.GetDirectoryName(new Uri(typeof(ShipForm).Assembly.CodeBase).LocalPath);
				((ShipConfig)Field(typeof(ShipForm), ship, "shipConfig")).ProgramFile = home + @"\ClickPost\クリックポスト封筒印刷アプリ(AGPL).exe";
				// The watcher sees the label saved at Slip.FilePath and runs it
				Call(ship, "fileSystemWatcher1_Created", ship, new FileSystemEventArgs(WatcherChangeTypes.Created, Path.GetDirectoryName(path), Path.GetFileName(path)));
				// The program writes its result beside the label as <name>_out.pdf.
				string output = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "_out.pdf");
				Rectangle box = null;
				// The program runs separately, so the output is polled up to 300 times, 200 ms
				// apart (about a minute); opening fails while the file is missing or still being
				// written.
				for (int i = 0; box == null && i < 300; i++)
					try { box = new PdfReader(output).GetCropBox(1); } catch (Exception) { System.Threading.Thread.Sleep(200); }
				// A crop box under half of A4 in each direction shows the label was cut out of the
				// page.
				Assert.True(box.Width < PageSize.A4.Width / 2 && box.Height < PageSize.A4.Height / 2);
				File.Delete(path);
				File.Delete(output);
			}
		}
	}
}

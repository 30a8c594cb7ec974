/*
 * Tests for an app that crops each PDF page to a margin-trimmed area and writes the result to a
 * path built from a placeholder pattern, reached through Form1.DoWork, a simulated file drop and
 * Program.Main. Each test instance gets its own temporary folder for its PDFs. Dispose removes
 * that folder and the settings file, so the next test starts with no stored settings. Tests that
 * reach message boxes close them from a WinForms timer, whose ticks still run inside modal loops.
 */
using System;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;
using クリックポスト封筒印刷アプリ_AGPL_;

namespace Envelope.Tests;

// One class, so the tests that use the settings file beside the executable do not run in parallel.
public class EnvelopeTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets a new folder; Dispose deletes it
	/// with everything written into it, including the out subfolder.
	/// </summary>
	private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

	/// <summary>
	/// With this pattern, dir/label.pdf gives dir/out/label-c.pdf, the path the tests then open.
	/// The object is static and shared, so no test may change it.
	/// </summary>
	private static readonly SettingClass Margins = new SettingClass { Top = 10m, Left = 20m, Right = 5m, Bottom = 8m, Pattern = Path.Combine("<%InputDir%>", "out", "<%InputName%>-c.pdf") };

	public void Dispose()
	{
		Directory.Delete(this.dir, true);
		// Deleting the settings file keeps one test's stored settings from reaching the next one,
		// such as the check of defaults in Settings_RoundTrip.
		File.Delete(SettingClass.FileName);
	}

	private string MakePdf()
	{
		// A one-page A4 PDF with one paragraph; its fixed name is why the output is label-c.pdf.
		string path = Path.Combine(this.dir, "label.pdf");
		using (FileStream stream = File.Create(path))
		{
			Document document = new Document(PageSize.A4);
			PdfWriter.GetInstance(document, stream);
			document.Open();
			document.Add(new Paragraph("label"));
			document.Close();
		}
		return path;
	}

	// The kept area is the upper-left quarter of the page after the top and left trims, less the right and bottom margins.
	private static void AssertCropped(string path, SettingClass s)
	{
		// Worked with Margins on iTextSharp's 595 x 842 pt A4: 10 mm is about 28.35 pt, so top ≈
		// 813.65, left ≈ 56.69, right ≈ (595 + 56.69) / 2 - 14.17 ≈ 311.68, bottom ≈ 813.65 / 2 +
		// 22.68 ≈ 429.5. The last argument compares to 2 decimal places.
		Rectangle box = new PdfReader(path).GetCropBox(1);
		float mm(decimal v) => iTextSharp.text.Utilities.MillimetersToPoints((float)v);
		float top = PageSize.A4.Height - mm(s.Top);
		Assert.Equal(mm(s.Left), box.Left, 2);
		Assert.Equal(top, box.Top, 2);
		Assert.Equal((PageSize.A4.Width + mm(s.Left)) / 2 - mm(s.Right), box.Right, 2);
		Assert.Equal(top / 2 + mm(s.Bottom), box.Bottom, 2);
	}

	[Fact]
	public void DoWork_CropsEachPageByTheMargins()
	{
		using (Form1 form = new Form1 { Settings = Margins })
		{
			// DoWork takes the input path and returns the path it wrote.
			string output = form.DoWork(this.MakePdf());
			Assert.Equal(Path.Combine(this.dir, "out", "label-c.pdf"), output);
			AssertCropped(output, Margins);
		}
	}

	[Fact]
	public void Drop_ABrokenPdfIsSkipped_AndTheOthersAreWrittenAndReported()
	{
		// The Form1 below gets no Settings, so it reads them from this file.
		Margins.Serialize();
		string broken = Path.Combine(this.dir, "broken.pdf");
		File.WriteAllText(broken, "not a pdf");
		int boxes = 0;
		using (Form1 form = new Form1())
		using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
		{
			// Closes each box (the question answers no), counting them
			timer.Tick += delegate
			{
				foreach (System.Windows.Forms.Form box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f != form).ToList())
				{
					boxes++;
					box.Close();
				}
			};
			// Started before the drop, so its ticks can close the boxes that the drop opens inside
			// modal loops.
			timer.Start();
			form.Show();
			// The broken file comes before the good one, so the test shows that one failure does
			// not stop the rest of the drop.
			System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.FileDrop, new[] { broken, this.MakePdf() });
			// label1_DragDrop is private, so it is called by reflection with a null sender and
			// both paths as a FileDrop.
			typeof(Form1).GetMethod("label1_DragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(form, new object[] { null, new System.Windows.Forms.DragEventArgs(data, 0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy) });
			// Pumps messages while the form reads disabled, for at most 20 seconds, so the timer
			// and the drop's work keep running; after the limit the assert fails instead of
			// hanging.
			for (DateTime end = DateTime.Now.AddSeconds(20); !form.Enabled && DateTime.Now < end; )
			{
				System.Windows.Forms.Application.DoEvents();
			}
			Assert.True(form.Enabled);
		}
		AssertCropped(Path.Combine(this.dir, "out", "label-c.pdf"), Margins);
		// Not all were written, the output was written, open it?
		Assert.Equal(3, boxes);
	}

	[Fact]
	public void GetFileName_ReplacesBothPlaceholders_AndUsesTheAppFolderForAMissingDir()
	{
		// The pattern spells the placeholder inputdir in lowercase and uses forward slashes;
		// dir/a.pdf gives dir/a_x.pdf, so the placeholder matches regardless of case.
		using (Form1 form = new Form1 { Settings = new SettingClass { Pattern = "<%inputdir%>/<%InputName%>_x.pdf" } })
		{
			Assert.Equal(this.dir + "/a_x.pdf", form.GetFileName(Path.Combine(this.dir, "a.pdf")));
			Assert.Equal(System.Windows.Forms.Application.StartupPath + "/b_x.pdf", form.GetFileName(Path.Combine(this.dir, "none", "b.pdf")));
		}
	}

	[Fact]
	public void Settings_RoundTrip_AndDefaultsWithoutFile()
	{
		// The previous test's Dispose deleted any settings file, so Deserialize has nothing to
		// read here.
		Assert.Equal(SettingClass.Default, SettingClass.Deserialize());
		SettingClass settings = new SettingClass { Top = 1.2m, Pattern = "p", Program = "v", TopMost = true, Save = true };
		settings.Serialize();
		Assert.Equal(settings, SettingClass.Deserialize());
		Assert.NotEqual(SettingClass.Default, settings);
	}

	[Fact]
	public void CommandLine_CropsThePdfWithTheStoredSettings()
	{
		Margins.Serialize();
		// Main gets only the input path, so the margins and the pattern come from the file written
		// above.
		Program.Main(new[] { this.MakePdf() });
		AssertCropped(Path.Combine(this.dir, "out", "label-c.pdf"), Margins);
	}

	[Fact]
	public void CommandLine_ShowsTheErrorForAPdfThatCannotBeRead()
	{
		string title = null;
		using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
		{
			// The timer ticks inside the error box's modal loop and closes it
			timer.Tick += delegate
			{
				foreach (System.Windows.Forms.Form box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
				{
					title = box.Text;
					box.Close();
				}
			};
			timer.Start();
			// none.pdf does not exist. Main shows its error in a modal box, and the timer closes
			// it after keeping its title.
			Program.Main(new[] { Path.Combine(this.dir, "none.pdf"), "/open" });
		}
		Assert.Equal("クリックポスト封筒印刷アプリ(AGPL)", title);
	}
}

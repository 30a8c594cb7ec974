/*
 * A single window crops the dropped PDF files down to their upper-left quarter, trimmed further by
 * four millimetre margins, and writes each result as a new PDF. Settings are loaded when the form
 * loads, bound to the numeric fields and the text box through bindingSource1, and written back on
 * closing only while the Save flag is on. A drop filters the paths for PDFs, disables the form and
 * hands the list to backgroundWorker1. The worker runs DoWork per file (GetFileName, then
 * CropPDF), and the completion handler re-enables the form, reports results and can open each
 * output through RunProcess.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using クリックポスト封筒印刷アプリ_AGPL_.Properties;

namespace クリックポスト封筒印刷アプリ_AGPL_;

public class Form1 : Form
{
	/// <summary>
	/// If building the controls throws, the error is shown in a message box and the constructor
	/// still returns, so no exception escapes.
	/// </summary>
	public Form1()
	{
		try
		{
			this.InitializeComponent();
		}
		catch (Exception ex)
		{
			this.ShowError(ex);
		}
	}

	private void Form1_Load(object sender, EventArgs e)
	{
		try
		{
			this.CenterToScreen();
			// Replaces the default-constructed Settings, and rebinding bindingSource1 makes the
			// bound controls show the loaded values.
			this.Settings = SettingClass.Deserialize();
			this.bindingSource1.DataSource = this.Settings;
		}
		catch (Exception ex)
		{
			this.ShowError(ex);
		}
	}

	private void Form1_Shown(object sender, EventArgs e)
	{
		try
		{
			// SetToolTip1 also copies Settings.TopMost onto the form, so the loaded setting takes
			// effect here.
			this.SetToolTip1(this.pictureBox1);
			this.SetToolTip2(this.pictureBox2);
		}
		catch (Exception ex)
		{
			this.ShowError(ex);
		}
	}

	private void Form1_FormClosing(object sender, FormClosingEventArgs e)
	{
		try
		{
			// When Save is off, nothing is written, and any existing file is left as
			// pictureBox2_Click left it.
			if (this.Settings.Save)
			{
				this.Settings.Serialize();
			}
		}
		catch (Exception ex)
		{
			this.ShowError(ex);
		}
	}

	private void pictureBox_Paint(object sender, PaintEventArgs e)
	{
		try
		{
			PictureBox pictureBox = sender as PictureBox;
			// The image depends on which box is painting, and the first two follow the current
			// flags; any box other than 1, 2 or 3 gets the Viewer image. Paint errors are
			// swallowed so a failed draw never raises a dialog.
			Image image = this.pictureBox1.Equals(pictureBox) ? (this.Settings.TopMost ? Resources.TopOn : Resources.TopOff) : (this.pictureBox2.Equals(pictureBox) ? (this.Settings.Save ? Resources.SaveOn : Resources.SaveOff) : (this.pictureBox3.Equals(pictureBox) ? Resources.Help : Resources.Viewer));
			// Nearest-neighbour scaling keeps small icons from blurring when they are stretched to
			// the box size.
			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			e.Graphics.DrawImage(image, 0, 0, pictureBox.Width, pictureBox.Height);
		}
		catch (Exception ex)
		{
		}
	}

	private void SetToolTip1(PictureBox pictureBox)
	{
		// The assignment inside the condition applies the TopMost setting to the form and picks
		// the tooltip text in one step.
		this.toolTip1.SetToolTip(pictureBox, (this.TopMost = this.Settings.TopMost) ? "最前面に表示します。" : "最前面に表示しません。");
	}

	private void SetToolTip2(PictureBox pictureBox)
	{
		this.toolTip1.SetToolTip(pictureBox, this.Settings.Save ? "設定を保存します。" : "設定を保存しません。");
	}

	private void pictureBox1_Click(object sender, EventArgs e)
	{
		try
		{
			PictureBox pictureBox = sender as PictureBox;
			this.Settings.TopMost = !this.Settings.TopMost;
			this.SetToolTip1(pictureBox);
			pictureBox.Invalidate();
		}
		catch (Exception ex)
		{
			this.ShowError(ex);
		}
	}

	private void pictureBox2_Click(object sender, EventArgs e)
	{
		try
		{
			PictureBox pictureBox = sender as PictureBox;
			this.Settings.Save = !this.Settings.Save;
			this.SetToolTip2(pictureBox);
			pictureBox.Invalidate();
			
			// Turning Save off offers two separate choices: deleting the settings file already on
			// disk, and resetting values that differ from SettingClass.Default by its Equals.
			if (!this.Settings.Save)
			{
				if (File.Exists(SettingClass.FileName) && System.Windows.Forms.MessageBox.Show(this, "既に保存している設定ファイルがあります。\n削除しますか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					File.Delete(SettingClass.FileName);
				}
				if (!this.Settings.Equals(SettingClass.Default) && System.Windows.Forms.MessageBox.Show(this, "値を規定値(デフォルト)に戻しますか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// A fresh SettingClass is rebound so every bound control shows the defaults,
					// and the tooltips are refreshed because SetToolTip1 reapplies TopMost.
					this.bindingSource1.DataSource = (this.Settings = new SettingClass());
					this.SetToolTip1(this.pictureBox1);
					this.SetToolTip2(this.pictureBox2);
				}
				this.pictureBox1.Invalidate();
				this.pictureBox2.Invalidate();
			}
		}
		catch (Exception ex)
		{
			this.ShowError(ex);
		}
	}

	private void pictureBox3_Click(object sender, EventArgs e)
	{
		try
		{
			using (Form2 form = new Form2())
			{
				form.ShowDialog(this);
			}
		}
		catch (Exception ex)
		{
			this.ShowError(ex);
		}
	}

	private void pictureBox4_Click(object sender, EventArgs e)
	{
	    try
	    {
	        string program  = this.Settings.Program;
	        string dir      = string.IsNullOrEmpty(program) ? string.Empty : Path.GetDirectoryName(program);
	        string fileName = string.IsNullOrEmpty(program) ? string.Empty : Path.GetFileName(program);
		
	        // The dialog opens in the folder of the current program when that folder exists,
	        // otherwise in the 32-bit Program Files folder.
	        this.openFileDialog1.InitialDirectory = Directory.Exists(dir) ? dir : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
	        this.openFileDialog1.FileName         = fileName;
		
	        if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
	        {
	            this.Settings.Program = this.openFileDialog1.FileName;
	        }
	    }
	    catch (Exception ex)
	    {
	        this.ShowError(ex);
	    }
	}

	private void label1_DragEnter(object sender, DragEventArgs e)
	{
		try
		{
			e.Effect = (e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None);
		}
		catch (Exception ex)
		{
		}
	}

	private void label1_DragDrop(object sender, DragEventArgs e)
	{
	    try
	    {
	        string[] paths = (string[])e.Data.GetData((DataFormats.FileDrop), false);
		
	        List<string> files = new List<string>();
		
	        foreach (string path in paths)
	        {
	            if (string.Equals(Path.GetExtension(path), ".pdf", StringComparison.CurrentCultureIgnoreCase))
	            {
	                files.Add(path);
	            }
	        }
		
	        // The form is disabled only when at least one PDF was dropped, which blocks further
	        // input while the worker runs. RunWorkerCompleted enables it again. If no PDF was
	        // dropped, nothing starts and the form stays enabled.
	        if (!(this.Enabled = (files.Count <= 0)))
	        {
	            this.backgroundWorker1.RunWorkerAsync(files);
	        }
	    }
	    catch (Exception ex)
	    {
	        this.ShowError(ex);
	    }
	}

	private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
	{
	    List<string> files = e.Argument as List<string>;
	    List<string> results = new List<string>();
	    
	    for (int i = 0; i < files.Count; i++)
	    {
	        // The percentage is reported before the file is processed. With 3 files, i = 0, 1, 2
	        // gives 33, 66 and 100.
	        int percent = Math.Max(0, Math.Min(100, ((i + 1) * 100) / files.Count));
	        if (this.Visible)
	        {
	            this.backgroundWorker1.ReportProgress(percent);
	        }
	        
	        string filename;
	        // A file that can't be cropped counts as not written; the rest still run.
	        try { filename = this.DoWork(files[i]); }
	        catch { filename = null; }
	        // An output counts only if it exists on disk afterwards, so RunWorkerCompleted can
	        // compare the input and output counts.
	        if (filename != null && File.Exists(filename))
	        {
	            results.Add(filename);
	        }
	    }
	    
	    // Both lists go back together so the completion handler can detect files that produced no
	    // output.
	    e.Result = new object[] { files, results };
	}

	private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
	{
	    try
	    {
	        this.progressBar1.Value = Math.Max(this.progressBar1.Minimum, Math.Min(this.progressBar1.Maximum, e.ProgressPercentage));
	    }
	    catch { /* ignore */ }
	}

	private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
	    try
	    {
	        this.progressBar1.Value = 0;
	        // The form is re-enabled before any error is rethrown, so it stays usable after a
	        // failed run.
	        this.Enabled = true;
	        
	        if (e.Error != null)
	        {
	            throw e.Error;
	        }
	        if (e.Result == null)
	        {
	            throw new Exception();
	        }
	        
	        object[] results = (object[])e.Result;
	        List<string> files = (List<string>)results[0];
	        List<string> outputs = (List<string>)results[1];
	        
	        // A count mismatch means at least one input produced no output.
	        if (files.Count > 0 && files.Count != outputs.Count)
	        {
	            System.Windows.Forms.MessageBox.Show(this,
	                "正しく出力されなかったファイルがあります。\n\n入力ファイル及び「出力ファイル」の設定を見直して下さい。\n",
	                this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	        }
	        
	        if (outputs.Count > 0)
	        {
	            System.Windows.Forms.MessageBox.Show(this,
	                "指定のフォルダ(既定:入力ファイルと同じ)にPDFファイルを出力しました。\n\n「Adobe Acrobat Reader DC」などのPDFビューアで表示し、封筒に印刷して下さい。\n",
	                this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	            
	            if (System.Windows.Forms.MessageBox.Show(this,
	                    $"出力ファイルを{(string.IsNullOrEmpty(this.Settings.Program) ? "既定" : "指定")}のプログラムで開きますか？",
	                    this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
	            {
	                foreach (string path in outputs)
	                {
	                    this.RunProcess(path);
	                }
	            }
	        }
	    }
	    catch (Exception ex)
	    {
	        this.ShowError(ex);
	    }
	}

	/// <summary>
	/// Runs on the worker thread. It builds the output path, creates the missing output folder,
	/// then crops. Any exception is rethrown to the caller, which treats that file as not written.
	/// </summary>
	public string DoWork(string inputFile)
	{
        try
        {
            // 出力PDFパスを決定
            string outputFile = GetFileName(inputFile);

            // 出力先フォルダが無ければ作る
            string dir = Path.GetDirectoryName(outputFile);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // トリミング → PDF
            CropPDF(inputFile, outputFile);

            return outputFile;
        }
        catch (Exception ex)
        {
            throw ex;
        }
	}

	public void RunProcess(string path)
	{
		try
		{
			if (File.Exists(path))
			{
				// Quotes are stripped and re-added so that both the program path and the file path
				// are quoted exactly once.
				this.RunProcess(string.Format("\"{0}\"", this.Settings.Program.Trim(new char[] { '"' })), string.Format("\"{0}\"", path.Trim(new char[] { '"' })));
			}
		}
		catch
		{
		}
	}

	public void RunProcess(string file, string arg)
	{
		try
		{
			string program = file?.Trim('"');
			using (Process process = new Process())
			{
				// When the program path does not name an existing file, the output file itself is
				// started with no arguments.
				process.StartInfo.FileName = (File.Exists(program) ? (program) : (arg));
				process.StartInfo.Arguments = (File.Exists(program) ? (arg) : (string.Empty));
				process.Start();
			}
		}
		catch
		{
		}
	}

    /// <summary>
    /// PdfStamper writes the changed page dictionaries to outputPath when the using blocks close.
    /// Only the crop box of each page and two viewer preferences change.
    /// </summary>
    public void CropPDF(string inputPath, string outputPath)
    {
        using (PdfReader reader = new PdfReader(inputPath))
        using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
        using (PdfStamper stamper = new PdfStamper(reader, fs))
        {
            // 各ページの左上の領域を残すようにトリミング
            for (int page = 1; page <= reader.NumberOfPages; page++)
            {
                iTextSharp.text.Rectangle cropBox = reader.GetCropBox(page);
                // The order matters because Width and Height are read after the earlier edits. For
                // an A4 crop box 0,0,595,842 with all margins 0: Right = 595 − 297.5 = 297.5 and
                // Bottom = 0 + 421 = 421, leaving the upper-left quarter. A 10 mm margin is about
                // 28.35 pt.
                cropBox.Top    -= iTextSharp.text.Utilities.MillimetersToPoints((float)this.Settings.Top);
                cropBox.Left   += iTextSharp.text.Utilities.MillimetersToPoints((float)this.Settings.Left);
                cropBox.Right  -= iTextSharp.text.Utilities.MillimetersToPoints((float)this.Settings.Right) + cropBox.Width / 2f;
                cropBox.Bottom += iTextSharp.text.Utilities.MillimetersToPoints((float)this.Settings.Bottom) + cropBox.Height / 2f;
                reader.GetPageN(page).Put(PdfName.Cropbox, new PdfRectangle(cropBox));
            }

            // 印刷時は1部・拡大縮小なし
            stamper.AddViewerPreference(PdfName.Numcopies, new PdfNumber(1));
            stamper.AddViewerPreference(PdfName.Printscaling, PdfName.None);
        }
    }

	/// <summary>
	/// Placeholders match case-insensitively. Input C:\a\b.pdf with the pattern
	/// &lt;%InputDir%&gt;\out\&lt;%InputName%&gt;.pdf gives C:\a\out\b.pdf. If the input's
	/// directory does not exist, the application's startup folder takes its place.
	/// </summary>
	public string GetFileName(string inputFile)
	{
		string dir = Path.GetDirectoryName(inputFile);
		string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(inputFile);
		string pattern = this.Settings.Pattern;
		if (!Directory.Exists(dir))
		{
			dir = Application.StartupPath;
		}
		return Regex.Replace(Regex.Replace(pattern, "<%InputDir%>", dir, RegexOptions.IgnoreCase), "<%InputName%>", fileNameWithoutExtension, RegexOptions.IgnoreCase);
	}

	/// <summary>
	/// A failure to show the message box is swallowed, so error reporting never throws.
	/// </summary>
	internal void ShowError(Exception ex)
	{
		try
		{
			System.Windows.Forms.MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		catch
		{
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Wires the drop label, the four margin fields (0.1 mm steps by 0.2, bound to Top, Left, Right
	/// and Bottom), the pattern text box and the icon buttons to their handlers. It also fixes the
	/// window at 300×200.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		
		System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
		
		this.label1 = new Label();
		this.label2 = new Label();
		this.progressBar1 = new ProgressBar();
		this.backgroundWorker1 = new BackgroundWorker();
		this.toolTip1 = new ToolTip(this.components);
		this.numericUpDown4 = new NumericUpDown();
		this.numericUpDown3 = new NumericUpDown();
		this.numericUpDown2 = new NumericUpDown();
		this.numericUpDown1 = new NumericUpDown();
		this.pictureBox4 = new PictureBox();
		this.pictureBox3 = new PictureBox();
		this.pictureBox2 = new PictureBox();
		this.pictureBox1 = new PictureBox();
		this.textBox1 = new TextBox();
		this.openFileDialog1 = new OpenFileDialog();
		this.bindingSource1 = new BindingSource(this.components);
		((ISupportInitialize)this.numericUpDown4).BeginInit();
		((ISupportInitialize)this.numericUpDown3).BeginInit();
		((ISupportInitialize)this.numericUpDown2).BeginInit();
		((ISupportInitialize)this.numericUpDown1).BeginInit();
		((ISupportInitialize)this.pictureBox4).BeginInit();
		((ISupportInitialize)this.pictureBox3).BeginInit();
		((ISupportInitialize)this.pictureBox2).BeginInit();
		((ISupportInitialize)this.pictureBox1).BeginInit();
		((ISupportInitialize)this.bindingSource1).BeginInit();
		base.SuspendLayout();
		this.label1.AllowDrop = true;
		this.label1.AutoSize = true;
		this.label1.BorderStyle = BorderStyle.FixedSingle;
		this.label1.Location = new Point(86, 45);
		this.label1.Name = "label1";
		this.label1.Size = new Size(113, 50);
		this.label1.TabIndex = 2;
		this.label1.Text = "\r\n　ここにPDFファイルを　\r\n　ドロップして下さい。　\r\n　";
		this.label1.DragDrop += new DragEventHandler(this.label1_DragDrop);
		this.label1.DragEnter += new DragEventHandler(this.label1_DragEnter);
		this.label2.AutoSize = true;
		this.label2.Location = new Point(12, 132);
		this.label2.Name = "label2";
		this.label2.Size = new Size(73, 12);
		this.label2.TabIndex = 5;
		this.label2.Text = "出力ファイル ：";
		this.toolTip1.SetToolTip(this.label2, "出力ファイルでは、次の「プレースホルダ」が使用できます。\r\n・<%InputDir%>：入力ファイルのディレクトリ\r\n・<%InputName%>：入力ファイルのファイル名(拡張子を含まず)\r\n");
		this.progressBar1.Location = new Point(-2, 155);
		this.progressBar1.Name = "progressBar1";
		this.progressBar1.Size = new Size(286, 3);
		this.progressBar1.TabIndex = 7;
		this.backgroundWorker1.WorkerReportsProgress = true;
		this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
		this.backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
		this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
		this.numericUpDown4.DataBindings.Add(new Binding("Value", this.bindingSource1, "Bottom", true, DataSourceUpdateMode.OnPropertyChanged));
		this.numericUpDown4.DecimalPlaces = 1;
		this.numericUpDown4.Increment = new decimal(new int[] { 2, 0, 0, 65536 });
		this.numericUpDown4.Location = new Point(118, 98);
		this.numericUpDown4.Name = "numericUpDown4";
		this.numericUpDown4.Size = new Size(52, 19);
		this.numericUpDown4.TabIndex = 4;
		this.numericUpDown4.TextAlign = HorizontalAlignment.Center;
		this.toolTip1.SetToolTip(this.numericUpDown4, "下側のトリミング量を設定します。");
		this.numericUpDown3.DataBindings.Add(new Binding("Value", this.bindingSource1, "Right", true, DataSourceUpdateMode.OnPropertyChanged));
		this.numericUpDown3.DecimalPlaces = 1;
		this.numericUpDown3.Increment = new decimal(new int[] { 2, 0, 0, 65536 });
		this.numericUpDown3.Location = new Point(205, 61);
		this.numericUpDown3.Name = "numericUpDown3";
		this.numericUpDown3.Size = new Size(52, 19);
		this.numericUpDown3.TabIndex = 3;
		this.numericUpDown3.TextAlign = HorizontalAlignment.Center;
		this.toolTip1.SetToolTip(this.numericUpDown3, "右側のトリミング量を設定します。");
		this.numericUpDown2.DataBindings.Add(new Binding("Value", this.bindingSource1, "Left", true, DataSourceUpdateMode.OnPropertyChanged));
		this.numericUpDown2.DecimalPlaces = 1;
		this.numericUpDown2.Increment = new decimal(new int[] { 2, 0, 0, 65536 });
		this.numericUpDown2.Location = new Point(28, 61);
		this.numericUpDown2.Name = "numericUpDown2";
		this.numericUpDown2.Size = new Size(52, 19);
		this.numericUpDown2.TabIndex = 1;
		this.numericUpDown2.TextAlign = HorizontalAlignment.Center;
		this.toolTip1.SetToolTip(this.numericUpDown2, "左側のトリミング量を設定します。");
		this.numericUpDown1.DataBindings.Add(new Binding("Value", this.bindingSource1, "Top", true, DataSourceUpdateMode.OnPropertyChanged));
		this.numericUpDown1.DecimalPlaces = 1;
		this.numericUpDown1.Increment = new decimal(new int[] { 2, 0, 0, 65536 });
		this.numericUpDown1.Location = new Point(118, 23);
		this.numericUpDown1.Name = "numericUpDown1";
		this.numericUpDown1.Size = new Size(52, 19);
		this.numericUpDown1.TabIndex = 0;
		this.numericUpDown1.TextAlign = HorizontalAlignment.Center;
		this.toolTip1.SetToolTip(this.numericUpDown1, "上側のトリミング量を設定します。");
		this.pictureBox4.Location = new Point(226, 12);
		this.pictureBox4.Name = "pictureBox4";
		this.pictureBox4.Size = new Size(20, 20);
		this.pictureBox4.SizeMode = PictureBoxSizeMode.Zoom;
		this.pictureBox4.TabIndex = 18;
		this.pictureBox4.TabStop = false;
		this.toolTip1.SetToolTip(this.pictureBox4, "PDFを表示するプログラムを指定します。");
		this.pictureBox4.Click += new EventHandler(this.pictureBox4_Click);
		this.pictureBox4.Paint += new PaintEventHandler(this.pictureBox_Paint);
		this.pictureBox3.Location = new Point(252, 12);
		this.pictureBox3.Name = "pictureBox3";
		this.pictureBox3.Size = new Size(20, 20);
		this.pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
		this.pictureBox3.TabIndex = 17;
		this.pictureBox3.TabStop = false;
		this.toolTip1.SetToolTip(this.pictureBox3, "ヘルプを表示します。");
		this.pictureBox3.Click += new EventHandler(this.pictureBox3_Click);
		this.pictureBox3.Paint += new PaintEventHandler(this.pictureBox_Paint);
		this.pictureBox2.Location = new Point(38, 12);
		this.pictureBox2.Name = "pictureBox2";
		this.pictureBox2.Size = new Size(20, 20);
		this.pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
		this.pictureBox2.TabIndex = 16;
		this.pictureBox2.TabStop = false;
		this.toolTip1.SetToolTip(this.pictureBox2, "設定を保存しません。");
		this.pictureBox2.Click += new EventHandler(this.pictureBox2_Click);
		this.pictureBox2.Paint += new PaintEventHandler(this.pictureBox_Paint);
		this.pictureBox1.Location = new Point(12, 12);
		this.pictureBox1.Name = "pictureBox1";
		this.pictureBox1.Size = new Size(20, 20);
		this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
		this.pictureBox1.TabIndex = 15;
		this.pictureBox1.TabStop = false;
		this.toolTip1.SetToolTip(this.pictureBox1, "最前面に表示しませ");
		this.pictureBox1.Click += new EventHandler(this.pictureBox1_Click);
		this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox_Paint);
		this.textBox1.DataBindings.Add(new Binding("Text", this.bindingSource1, "Pattern", true, DataSourceUpdateMode.OnPropertyChanged));
		this.textBox1.Location = new Point(87, 129);
		this.textBox1.Name = "textBox1";
		this.textBox1.Size = new Size(185, 19);
		this.textBox1.TabIndex = 6;
		this.openFileDialog1.FileName = "openFileDialog1";
		this.openFileDialog1.Filter = "Program(*.exe)|*.exe|All(*.*)|*.*";
		this.bindingSource1.DataSource = typeof(SettingClass);
		base.AutoScaleDimensions = new SizeF(6f, 12f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(284, 161);
		base.Controls.Add(this.pictureBox4);
		base.Controls.Add(this.pictureBox3);
		base.Controls.Add(this.pictureBox2);
		base.Controls.Add(this.pictureBox1);
		base.Controls.Add(this.progressBar1);
		base.Controls.Add(this.label2);
		base.Controls.Add(this.textBox1);
		base.Controls.Add(this.label1);
		base.Controls.Add(this.numericUpDown4);
		base.Controls.Add(this.numericUpDown3);
		base.Controls.Add(this.numericUpDown2);
		base.Controls.Add(this.numericUpDown1);
		base.Icon = (Icon)resources.GetObject("$this.Icon");
		base.MaximizeBox = false;
		base.MaximumSize = new Size(300, 200);
		base.MinimizeBox = false;
		base.MinimumSize = new Size(300, 200);
		base.Name = "Form1";
		base.SizeGripStyle = SizeGripStyle.Hide;
		this.Text = "クリックポスト封筒印刷アプリ(AGPL)";
		base.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
		base.Load += new EventHandler(this.Form1_Load);
		base.Shown += new EventHandler(this.Form1_Shown);
		((ISupportInitialize)this.numericUpDown4).EndInit();
		((ISupportInitialize)this.numericUpDown3).EndInit();
		((ISupportInitialize)this.numericUpDown2).EndInit();
		((ISupportInitialize)this.numericUpDown1).EndInit();
		((ISupportInitialize)this.pictureBox4).EndInit();
		((ISupportInitialize)this.pictureBox3).EndInit();
		((ISupportInitialize)this.pictureBox2).EndInit();
		((ISupportInitialize)this.pictureBox1).EndInit();
		((ISupportInitialize)this.bindingSource1).EndInit();
		base.ResumeLayout(false);
		base.PerformLayout();
	}
	
	/// <summary>
	/// Starts as a default instance so it is never null before Form1_Load replaces it.
	/// </summary>
	public SettingClass Settings { get; set; } = new SettingClass();

	private IContainer components;
	
	private NumericUpDown numericUpDown4;

	private NumericUpDown numericUpDown3;

	private NumericUpDown numericUpDown2;

	private NumericUpDown numericUpDown1;

	private Label label1;

	private TextBox textBox1;

	private Label label2;

	private ProgressBar progressBar1;

	/// <summary>
	/// Reports progress, and its handlers are the only place the form is re-enabled after a drop.
	/// </summary>
	private BackgroundWorker backgroundWorker1;

	private PictureBox pictureBox1;

	private ToolTip toolTip1;

	private PictureBox pictureBox2;

	private PictureBox pictureBox3;

	private BindingSource bindingSource1;

	private PictureBox pictureBox4;

	private OpenFileDialog openFileDialog1;
}

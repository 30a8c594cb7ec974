/*
 * A non-modal window for editing the comment of one item, shown beside a viewer for that item's
 * images. Show(owner, data) binds the item, loads its comment into the text box and starts a
 * worker thread. That thread immediately uses Invoke, so LoadImage(object) runs on the UI thread
 * and can fill the picture list and controls directly. textBox1_TextChanged compares the box with
 * the stored comment and sets the Save button and the delete/revert button from the result. The
 * window size, position and splitter distance are kept in static fields, so each new instance
 * reopens with the last layout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Utilities;
using System.Threading;

namespace ヤフオク_取引管理アプリ
{
	public class CommentForm : Form
	{
		private MainForm mainForm;

		private const string tooltip = "※ コメントを保存する事が出来ます。";

		private Thread imageThread;

		private ExWebClient exWebClient = new ExWebClient();
		
		private ItemData item;

		private List<Image> images = new List<Image>();

		private int index;

		private bool loadFlag;

		private bool editFlag;

		/// <summary>
		/// When no item is bound yet, this returns a new CommentData on every call, so anything
		/// written to it before Show is lost.
		/// </summary>
		private  CommentData comment
		{
			get { return (item != null) ? item.Comment : new CommentData(); }
		}

		/// <summary>
		/// The cookies of the caller's client are applied to this form's own client through
		/// SetCookie, and page and image downloads go through that client.
		/// </summary>
		public CommentForm(ExWebClient client)
		{
			try
			{
				exWebClient.SetCookie(client);
				InitializeComponent();
			}
			catch (Exception) { }
		}

		private void CommentForm_Load(object sender, EventArgs e)
		{
			try
			{
				textBox1.Select();
				CenterToParent();
			}
			catch (Exception) { }
		}
		
		/// <summary>
		/// Static, so the value outlives this instance and is shared by every CommentForm.
		/// </summary>
		private static Size formSize = new Size(520, 270);

		private void CommentForm_Shown(object sender, EventArgs e)
		{
			try
			{
				Rectangle sc = Screen.PrimaryScreen.WorkingArea;
				// The size is clamped between MinimumSize and the working area. With a 1366-wide
				// screen, a saved width of 2000 becomes 1366, and a saved width of 300 becomes
				// 425.
				this.Width = Math.Max(this.MinimumSize.Width, Math.Min(sc.Width, formSize.Width));
				this.Height = Math.Max(this.MinimumSize.Height, Math.Min(sc.Height, formSize.Height));
				// Point.Empty means the window was never moved, so the position set by
				// CenterToParent in Load is kept.
				if (formLoc != Point.Empty)
				{
					this.Left = Math.Max(0, Math.Min(sc.Width - this.Width, formLoc.X));
					this.Top = Math.Max(0, Math.Min(sc.Height - this.Height, formLoc.Y));
				}
				{
					// The splitter is clamped so both panels keep their minimum width. With a
					// width of 504, the default splitter width of 4 and Panel2MinSize of 100, the
					// upper limit is 400, so the default of 260 stays.
					splitContainer1.SplitterDistance = Math.Max(splitContainer1.Panel1MinSize,
						Math.Min(splitContainer1.Width - splitContainer1.SplitterWidth - splitContainer1.Panel2MinSize,
						splitDist));
				}
				// This is set last, so the Location, Size and splitter events raised while the
				// layout is restored above don't overwrite the saved statics.
				loadFlag = true;
			}
			catch (Exception) { }
		}
		
		private void CommentForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// Save is enabled only while the box holds unsaved text that differs from the
				// stored comment, so the prompt appears only then.
				if (button3.Enabled &&
					MessageBox.Show(Program.ActiveForm, "編集を破棄しても宜しいですか？　　　", Program.Title + "  - コメントフォーム",
					MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
				{
					e.Cancel = true;
				}
			}
			catch (Exception) { }
		}
		
		private void CommentForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			try
			{
				Properties.Settings.Default.Save();
				// The worker is aborted before the images are disposed, so no late result is
				// swapped in afterwards.
				if (imageThread != null) imageThread.Abort();
				images.ForEach(i => i.Dispose());
			}
			catch (Exception) { }
		}
		
		private void CommentForm_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// KeyPreview is on, so these Ctrl shortcuts reach the form even while the text box
				// has focus. Each one checks that its button is enabled before calling the
				// handler.
				if (e.Control)
				{
					if (e.KeyCode == Keys.Left && button1.Enabled) button1_Click(null, null);
					if (e.KeyCode == Keys.Right && button2.Enabled) button2_Click(null, null);
					if (e.KeyCode == Keys.S && button3.Enabled) button3_Click(null, null);
					if (e.KeyCode == Keys.D || e.KeyCode == Keys.B) { if (button4.Enabled) button4_Click(null, null); }
					if (e.KeyCode == Keys.A) { textBox1.SelectAll(); e.SuppressKeyPress = true; }
					if (e.KeyCode == Keys.Space) checkBox1.Checked = !checkBox1.Checked;
					if (e.KeyCode == Keys.Q) Close();
				}
			}
			catch (Exception) { }
		}

		private void CommentForm_LocationChanged(object sender, EventArgs e)
		{
			try
			{
				// Only the Normal state is recorded, so maximized or minimized bounds are never
				// restored.
				if (loadFlag && WindowState == FormWindowState.Normal) formLoc = this.Location;
			}
			catch (Exception) { }
		}
		
		private void CommentForm_SizeChanged(object sender, EventArgs e)
		{
			try
			{
				if (loadFlag && WindowState == FormWindowState.Normal) formSize = this.Size;
			}
			catch (Exception) { }
		}
		
		private static Point formLoc = Point.Empty;

		private static int splitDist = 260;
		
		private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
		{
			try
			{
				if (loadFlag) splitDist = splitContainer1.SplitterDistance;
			}
			catch (Exception) { }
		}

		public void Show(IWin32Window owner, ItemData data)
		{
			try
			{
				this.mainForm = owner as MainForm;
				// Showing the same item again skips the reload. For a new item, the loading
				// picture is set and painted with DoEvents before the form appears.
				if (data != item)
				{
					pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
					pictureBox1.Image = Properties.Resources.loading;
					Application.DoEvents();
				}
				base.Show(owner);
				Application.DoEvents();
				if (data != item)
				{
					item = data;
					this.Text = item.Title;
					LoadComment();
					Application.DoEvents();
					// The new thread is passed to itself, so LoadImage(object) can tell whether it
					// is still the current imageThread when its results arrive.
					if (imageThread != null) imageThread.Abort();
					imageThread = new Thread(new ParameterizedThreadStart(Thread_DoWork));
					imageThread.Start(imageThread);
				}
				if (this.textBox1 != null && !this.textBox1.Focused) this.textBox1.Focus();
			}
			catch (Exception) { }
		}

		private void button1_Click(object sender, EventArgs e)
		{
			try
			{
				// LoadImage checks the bounds, and the buttons are enabled only while a neighbour
				// exists, so the index normally stays in range.
				this.index--;
				LoadImage(this.index);
			}
			catch (Exception) { }
		}
		
		private void button2_Click(object sender, EventArgs e)
		{
			try
			{
				this.index++;
				LoadImage(this.index);
			}
			catch (Exception) { }
		}

		private void button3_Click(object sender, EventArgs e)
		{
			try
			{
				// The comment property returns item.Comment, so these assignments change the bound
				// item directly. The TextChanged call afterwards sees equal text, turns Save off
				// and switches button4 to delete.
				comment.MultiText = textBox1.Text;
				comment.Date = DateTime.Now;
				toolTip1.SetToolTip(this.textBox1, comment.Date.ToString("g"));
				textBox1_TextChanged(sender, e);
				if (this.mainForm != null)
				{
					this.mainForm.UpdateDataGridView(this.item);
					this.mainForm.Items.WriteComment();
				}
			}
			catch (Exception ex) { Program.ShowMessage(this, ex); }
		}
		
		private void button4_Click(object sender, EventArgs e)
		{
			try
			{
				// The caption decides the action. When it contains "戻す", the box is reverted to
				// the stored text. Otherwise the stored comment is deleted, and DateTime.MinValue
				// marks it as having no date.
				if (button4.Text.Contains("戻す"))
				{
					textBox1.Text = comment.MultiText;
				}
				else
				{
					// The box is cleared before the stored text is, so the TextChanged raised by
					// that assignment still compares against the old comment. That is why the
					// handler is called again below.
					comment.MultiText = textBox1.Text = string.Empty;
					comment.Date = DateTime.MinValue;
					editFlag = true;
					mainForm.Items.WriteComment();
				}
				toolTip1.SetToolTip(this.textBox1, tooltip);
				textBox1_TextChanged(sender, e);
				if (this.mainForm != null) this.mainForm.UpdateDataGridView(this.item);
			}
			catch (Exception ex) { Program.ShowMessage(this, ex); }
		}
		
		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Stored text may use LF-only line breaks. They are turned into CRLF to match the
				// multiline TextBox, or an unchanged comment would never compare equal.
				string orgText = Regex.Replace(comment.MultiText, "\r?\n", "\r\n");
				button3.Enabled = !string.IsNullOrEmpty(textBox1.Text) && !string.Equals(textBox1.Text, orgText);
				// Both branches of the left side hold whenever the texts are equal, so the caption
				// is "削除" exactly when the box matches the stored text. For example, with "abc"
				// stored, "abd" in the box gives "元に戻す".
				button4.Text = (string.IsNullOrEmpty(textBox1.Text) || !string.IsNullOrEmpty(orgText))
					&& string.Equals(textBox1.Text, orgText) ? "削除(&D)" : "元に戻す(&B)";
				// Escape only reverts edits; it never deletes the stored note.
				this.CancelButton = button4.Text.Contains("戻す") ? button4 : null;
				// The button is disabled only when both the box and the stored comment are empty.
				button4.Enabled = !string.IsNullOrEmpty(textBox1.Text) || !string.IsNullOrEmpty(orgText);
			}
			catch (Exception) { }
		}

		private void LoadComment()
		{
			textBox1.Text = Regex.Replace(comment.MultiText, "\r?\n", "\r\n");
			textBox1_TextChanged(null, null);
			// The caret is placed at the end. The tooltip shows the save time, or the hint text
			// when the date is MinValue.
			textBox1.SelectionStart = textBox1.Text.Length;
			toolTip1.SetToolTip(this.textBox1, (comment.Date == DateTime.MinValue) ? tooltip : comment.Date.ToString("g"));
		}
		
		private void LoadImage(int index)
		{
			// An empty list or an index out of range shows the placeholder image. The tooltip
			// still uses this.index, for example "1 / 3" for the first of three images.
			if (this.images.Count > 0 && index >= 0 && index < this.images.Count)
			{
				pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
				pictureBox1.Image = images[index];
			}
			else
			{
				pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
				pictureBox1.Image = Properties.Resources.image;
			}
			toolTip1.SetToolTip(this.pictureBox1, string.Format("{0:#,0} / {1:#,0}", this.index + 1, this.images.Count));
			button1.Enabled = this.images.Count > 1 && index > 0;
			button2.Enabled = this.images.Count > 1 && index < this.images.Count - 1;
		}

		private void LoadImage(object sender)
		{
			try
			{
				Thread thread = sender as Thread;
				string dir = item.DirHtml;
				// The source is chosen in this order: an existing saved folder, then nothing when
				// checkBox1 is checked, otherwise a download of the item's page.
				List<Image> list = (Directory.Exists(dir)) ? GetImages(dir)
					: (checkBox1.Checked) ? new List<Image>() : GetImages(thread);
				// Only the current thread's list replaces images and disposes the old ones. A list
				// from a superseded thread is disposed instead.
				if (imageThread == thread) { images.ForEach(i => i.Dispose()); images = list; }
				else list.ForEach(i => i.Dispose());
				return;
			}
			catch (Exception) { images = new List<Image>(); return; }
			finally
			{
				// This runs on both the success and the exception paths, so the viewer always
				// restarts at the first image.
				this.index = 0;
				this.LoadImage(this.index);
			}
		}

		private void Thread_DoWork(object sender)
		{
			try
			{
				if (InvokeRequired)
				{
					// The call re-enters on the UI thread, where InvokeRequired is false, so the
					// else branch does the loading. It is skipped once the form is disposed.
					if (!this.IsDisposed) this.Invoke(new ThreadDelegate(Thread_DoWork), sender);
				}
				else
				{
					LoadImage(sender);
				}
			}
			catch (Exception) { }
		}

		private delegate void ThreadDelegate(object sender);

		private List<Image> GetImages(Thread thread)
		{
			List<Image> list = new List<Image>();
			// The IsAlive checks between the steps return whatever has been collected so far once
			// the thread has ended.
			if (thread != null && !thread.IsAlive) return list;
			string text = exWebClient.DownloadText(item.UrlPage);
			if (thread != null && !thread.IsAlive) return list;
			MatchCollection matches;
			// The section between the markers is taken first, then the img sources inside it. A
			// missing section gives an empty Value and no matches, so each of the four patterns
			// adds images only when its part of the page is present.
			matches = Regex.Matches(Regex.Match(text, "<!--\nIMAGEINFO\n-->((?:.|\n)+?)<!--\n/IMAGEINFO\n-->").Value,
				"<img src=\"(?<img>.*?)\"", RegexOptions.IgnoreCase);
			list.AddRange(GetImages(thread, matches));
			if (thread != null && !thread.IsAlive) return list;
			matches = Regex.Matches(Regex.Match(text, "<div id=\"acMdUsrPrv\".*?>((?:.|\n)+?)<div class=\"untFoot\">").Value,
				"<img.*?src=\"?(?<img>.*?)[\"\\s>]", RegexOptions.IgnoreCase);
			list.AddRange(GetImages(thread, matches));
			if (thread != null && !thread.IsAlive) return list;
			matches = Regex.Matches(Regex.Match(text, "<li class=\"ProductImage__image\">((?:.|\n)+?)</div><!-- /.ProductImage -->").Value,
				"<img src=\"(?<img>.*?)\"", RegexOptions.IgnoreCase);
			list.AddRange(GetImages(thread, matches));
			if (thread != null && !thread.IsAlive) return list;
			matches = Regex.Matches(Regex.Match(text, "<div class=\"ProductExplanation__commentBody\">((?:.|\n)+?)</div><!-- /adoc -->").Value,
				"<img.*?src=\"?(?<img>.*?)[\"\\s>]", RegexOptions.IgnoreCase);
			list.AddRange(GetImages(thread, matches));
			return list;
		}
		
		private List<Image> GetImages(Thread thread, MatchCollection matches)
		{
			List<Image> list = new List<Image>();
			foreach (Match match in matches)
			{
				Image image = exWebClient.GetImage(match.Groups["img"].Value);
				// Both sides must be at least 200 pixels. A 150×300 image is left out.
				if (image != null && image.Width >= 200 && image.Height >= 200) list.Add(image);
				if (thread != null && !thread.IsAlive) return list;
			}
			return list;
		}

		private List<Image> GetImages(string dir)
		{
			List<Image> list = new List<Image>();
			// Only files whose names start with "img" are loaded, in the order GetFiles returns
			// them.
			foreach (string name in Directory.GetFiles(dir, "img*"))
			{
				list.Add(ExImage.FromFile(name));
			}
			return list;
		}

		/// <summary>
		/// checkBox1 is bound to Settings.Default.Thumbnail with OnPropertyChanged, and FormClosed
		/// saves the settings, so the choice persists.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pictureBox1 = new PictureBox();
			this.textBox1 = new TextBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Location = new System.Drawing.Point(13, 10);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(240, 180);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// textBox1
			// 
			this.textBox1.AcceptsReturn = true;
			this.textBox1.AcceptsTab = true;
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(5, 10);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(221, 180);
			this.textBox1.TabIndex = 0;
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.pictureBox1);
			this.splitContainer1.Panel1MinSize = 100;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.textBox1);
			this.splitContainer1.Panel2MinSize = 100;
			this.splitContainer1.Size = new System.Drawing.Size(504, 202);
			this.splitContainer1.SplitterDistance = 260;
			this.splitContainer1.TabIndex = 6;
			this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
			// 
			// button2
			// 
			this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button2.Location = new System.Drawing.Point(50, 200);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(32, 23);
			this.button2.TabIndex = 4;
			this.button2.Text = ">";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button1.Location = new System.Drawing.Point(12, 200);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(32, 23);
			this.button1.TabIndex = 3;
			this.button1.Text = "<";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button4
			// 
			this.button4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button4.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button4.Enabled = false;
			this.button4.Location = new System.Drawing.Point(417, 200);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(75, 23);
			this.button4.TabIndex = 2;
			this.button4.Text = "削除(&D)";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button3
			// 
			this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button3.Enabled = false;
			this.button3.Location = new System.Drawing.Point(336, 200);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(75, 23);
			this.button3.TabIndex = 1;
			this.button3.Text = "保存(&S)";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBox1.AutoSize = true;
			this.checkBox1.Checked = global::ヤフオク_取引管理アプリ.Properties.Settings.Default.Thumbnail;
			this.checkBox1.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::ヤフオク_取引管理アプリ.Properties.Settings.Default, "Thumbnail", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.checkBox1.Location = new System.Drawing.Point(88, 204);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(148, 16);
			this.checkBox1.TabIndex = 5;
			this.checkBox1.Text = "保存済み以外表示しない";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// CommentForm
			// 
			this.AcceptButton = this.button3;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.button4;
			this.ClientSize = new System.Drawing.Size(504, 231);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.splitContainer1);
			this.Icon = global::ヤフオク_取引管理アプリ.Properties.Resources.main;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(425, 200);
			this.Name = "CommentForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommentForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CommentForm_FormClosed);
			this.Load += new System.EventHandler(this.CommentForm_Load);
			this.Shown += new System.EventHandler(this.CommentForm_Shown);
			this.LocationChanged += new System.EventHandler(this.CommentForm_LocationChanged);
			this.SizeChanged += new System.EventHandler(this.CommentForm_SizeChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CommentForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region 変数

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.ToolTip toolTip1;

		#endregion

	}
}

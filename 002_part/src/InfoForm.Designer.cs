using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
  public class InfoForm : Form
  {
    private MainForm mainForm;
    private ItemData item;
    private IContainer components;
    private RichTextBox richTextBox1;

    public InfoForm(ItemData data)
    {
      try
      {
        this.InitializeComponent();
        this.item = data;
      }
      catch (Exception ex)
      {
      }
    }

    private void InfoForm_Load(object sender, EventArgs e)
    {
      try
      {
        this.richTextBox1.BackColor = Color.White;
        this.richTextBox1.Text = this.item.Navi.GetToolTip();
        int length = this.richTextBox1.Text.Split('\n').Length;
        this.Height = this.richTextBox1.Height = length < 4 ? 100 : (length < 20 ? 320 : 450);
        this.CenterToParent();
      }
      catch (Exception ex)
      {
      }
    }

    private void InfoForm_Shown(object sender, EventArgs e)
    {
      try
      {
        int lineEnd = this.richTextBox1.Text.IndexOf('\n');
        if (lineEnd <= 0)
          return;
        this.richTextBox1.Select(0, 0);
        this.richTextBox1.SelectionLength = lineEnd;
        this.richTextBox1.SelectionFont = new Font(this.richTextBox1.Font, FontStyle.Bold);
        this.richTextBox1.Select(0, 0);
      }
      catch (Exception ex)
      {
      }
    }

    private void InfoForm_Deactivate(object sender, EventArgs e)
    {
      try
      {
        this.Close();
      }
      catch (Exception ex)
      {
      }
    }

    public DialogResult ShowDialog(MainForm form)
    {
      this.mainForm = form;
      return this.ShowDialog((IWin32Window) form);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.richTextBox1 = new RichTextBox();
      this.SuspendLayout();
      this.richTextBox1.BackColor = SystemColors.ButtonFace;
      this.richTextBox1.BorderStyle = BorderStyle.None;
      this.richTextBox1.Location = new Point(10, 10);
      this.richTextBox1.Name = "richTextBox1";
      this.richTextBox1.ReadOnly = true;
      this.richTextBox1.Size = new Size(520, 400);
      this.richTextBox1.TabIndex = 0;
      this.richTextBox1.Text = "";
      this.richTextBox1.WordWrap = false;
      this.AutoScaleDimensions = new SizeF(6f, 12f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.ClientSize = new Size(520, 400);
      this.Controls.Add(this.richTextBox1);
      this.FormBorderStyle = FormBorderStyle.None;
      this.Name = nameof (InfoForm);
      this.Text = nameof (InfoForm);
      this.Deactivate += new EventHandler(this.InfoForm_Deactivate);
      this.Load += new EventHandler(this.InfoForm_Load);
      this.Shown += new EventHandler(this.InfoForm_Shown);
      this.ResumeLayout(false);
    }
  }
}

/*
 * Builds a fixed help dialog from one auto-sized label of usage text and an OK button placed 12
 * pixels under the label's bottom edge. The form grows or shrinks to fit its controls, and the
 * right and bottom padding mirror the 12-pixel left and top offsets.
 */
using System.Drawing;
using System.Windows.Forms;

namespace クリックポスト封筒印刷アプリ_AGPL_;

public class Form2 : Form
{
	public Form2()
	{
		Label label = new Label { AutoSize = true, Location = new Point(12, 12) };
		label.Text = "使い方\r\n"
			+ "・PDFファイルを「ここにPDFファイルをドロップして下さい。」の枠にドロップすると、\r\n"
			+ "　各ページをトリミングしたPDFファイルを出力します。PDF以外のファイルは無視します。\r\n"
			+ "・上下左右の数値は、トリミング量(mm)です。上と左を削った後、\r\n"
			+ "　左上の1/4を残し、そこから右と下を削ります。\r\n"
			+ "・「出力ファイル」に出力先を指定します。次のプレースホルダが使用できます。\r\n"
			+ "　<%InputDir%>：入力ファイルのディレクトリ\r\n"
			+ "　<%InputName%>：入力ファイルのファイル名(拡張子を含まず)\r\n"
			+ "・アイコン(左上)：最前面に表示する/しない、終了時に設定を保存する/しない\r\n"
			+ "・アイコン(右上)：出力ファイルを開くプログラムの指定(未指定なら既定のプログラム)、\r\n"
			+ "　このヘルプ\r\n";
		Button button = new Button { DialogResult = DialogResult.OK, Text = "OK" };
		this.Controls.Add(label);
		button.Location = new Point(12, label.Bottom + 12);
		this.Controls.Add(button);
		// One button is both the accept and the cancel button, so Enter and Esc each close the
		// dialog with OK.
		this.AcceptButton = this.CancelButton = button;
		this.AutoSize = true;
		this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.Padding = new Padding(0, 0, 12, 12);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = this.MinimizeBox = this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = "ヘルプ";
	}
}

using System;
using System.Windows.Forms;

namespace クリックポスト封筒印刷アプリ_AGPL_;

internal static class Program
{
	// With a PDF path the file is cropped with the stored settings and no window is shown;
	// "/open" then opens the output, as the trade manager asks: "<pdf path>" /open
	[STAThread]
	internal static void Main(string[] args)
	{
		Application.EnableVisualStyles();
		if (args.Length == 0)
		{
			Application.Run(new Form1());
			return;
		}
		using (Form1 form = new Form1 { Settings = SettingClass.Deserialize() })
		try
		{
			string output = form.DoWork(args[0]);
			if (Array.IndexOf(args, "/open") > 0)
			{
				form.RunProcess(output);
			}
		}
		catch (Exception ex)
		{
			form.ShowError(ex);
		}
	}
}

/*
 * Starts the application by reading command-line switches. It forwards them over IPC when another
 * instance with the versioned title is found; otherwise it picks the form to run: the update form
 * guarded by a per-ID named mutex, a search or rebuild form, or the main form. The mutex taken in
 * CheckMutex stays in a static field until Application.Run returns and ReleaseMutex frees it. Help
 * and license text go to the parent cmd console when possible, or to a message box otherwise. The
 * remaining helpers handle padded message boxes, debug-only logging and recovery from an
 * unreadable user configuration file.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Utilities;
using CC = System.Configuration.ConfigurationUserLevel;

namespace ヤフオク_取引管理アプリ
{
	internal static class Program
	{
		static bool isDebug = false;

		public static int MsgPad = Environment.OSVersion.Version.Major >= 6 ? 40 : 40;
		/// <summary>
		/// Configを取得する
		/// </summary>
		public static string Compile
		{
			// Part of the IPC object name built in RemoteObjectInvoke.
			get { return IsDebug ? "Debug" : "Release"; }
		}

		/// <summary>
		/// Debugかどうかを取得する
		/// </summary>
		public static bool IsDebug
		{
			get { return isDebug; }
		}

		/// <summary>
		/// Titleを取得する
		/// </summary>
		public static string Title
		{
			get { return "ヤフオク!取引管理アプリ"; }
		}

		public static MainForm MainForm
		{
			get { return form as MainForm; }
		}

		public static Form ActiveForm
		{
			// Precedence is the ExForm instance, then the UpdateForm instance, then a visible sub
			// form, and finally the form passed to Application.Run.
			get
			{
				if (ExForm.Instance == null)
				{
					if (UpdateForm.Instance == null)
					{
						if (SubForm == null)
							return form;
						else
							return subForm;
					}
					return UpdateForm.Instance;
				}
				return ExForm.Instance;
			}
		}

		public static Form SubForm
		{
			get
			{
				// Returns null for a disposed or hidden sub form, so ActiveForm falls back to the
				// main form.
				if (subForm == null || subForm.IsDisposed || !subForm.Visible) return null;
				return subForm;
			}
		}

		public static Form subForm = null;

		/// <summary>
		/// Assigned in Main just before Application.Run, so MainForm is null until then, and also
		/// null whenever an update or rebuild form is running.
		/// </summary>
		private static Form form = null;

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			try
			{
				// コマンドライン引数の処理
				if ((args != null) && (args.Length > 0))
				{
					// 自動更新以外は、既に起動しているアプリへ引数を渡す
					if (!Regex.Match(args[0], "^[/-]?Update$", RegexOptions.IgnoreCase).Success &&
						HasAlreadyLaunched() &&
						RemoteObjectInvoke(args)) return 1;

					// A switch given without its ID or search word only shows help.
					if (Regex.Match(args[0], "^[/-]?(Update|Search|Rebuild)$", RegexOptions.IgnoreCase).Success &&
						args.Length == 1)
					{
						ShowHelp(null);
						return 0;
					}
					else if (Regex.Match(args[0], "^[/-]?(Help|H|h|\\?)$", RegexOptions.IgnoreCase).Success)
					{
						ShowHelp(null);
						return 0;
					}
					else if (Regex.Match(args[0], "^[/-]?(Info|i|I|License|L)$", RegexOptions.IgnoreCase).Success)
					{
						ShowInfo(null);
						return 0;
					}
				}
				// /Clipboard [Yahoo!JAPAN ID] が呼び出された場合、クリップボードからデータを取得
				if ((args != null) && (args.Length > 1) &&
					Regex.Match(args[0], "^[/-]?Clipboard$", RegexOptions.IgnoreCase).Success)
				{
					// Handles the request and exits with 1 without starting a message loop.
					MainForm.GetClipboardText(args[1]);
					return 1;
				}

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.ThreadException += Application_ThreadException;
				// ThrowException keeps UI-thread exceptions away from Application.ThreadException,
				// so they reach CurrentDomain_UnhandledException, which shows them and ends the
				// process.
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
				if ((args != null) && (args.Length >= 2))
				{
					if (Regex.Match(args[0], "^[/-]?Update$", RegexOptions.IgnoreCase).Success)
					{
						// A second update for the same ID from the same folder stops here with
						// exit code 1.
						if (!CheckMutex(args[1])) return 1;
						form = new UpdateForm(args[1]);
					}
					else if (Regex.Match(args[0], "^[/-]?Search$", RegexOptions.IgnoreCase).Success)
						form = new MainForm(args[1]);
					else if (Regex.Match(args[0], "^[/-]?Rebuild$", RegexOptions.IgnoreCase).Success)
						form = new RebuildForm(args[1]);
				}
				// Unrecognised switches, or none at all, fall back to the plain main form.
				if (form == null) form = new MainForm();
				Application.Run(form);
				// Runs only after a normal return from Application.Run; for update runs this frees
				// the mutex.
				ReleaseMutex();
			}
			catch (Exception ex)
			{
				ShowMessage(null, ex);
				// The comparison is exact, so only this message text leads to the offer to delete
				// the configuration file.
				if (String.Equals(ex.Message, "構成システムを初期化できませんでした。"))
					ResetConfig();
				// Exit codes are 0 after a normal run or help, 1 after forwarding, clipboard
				// handling or a held mutex, and -1 after a startup error.
				return -1;
			}
			return 0;
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				ShowMessage(null, e.ExceptionObject as Exception);
				// The finally block calls Environment.Exit(1) in every case, so the process ends
				// with code 1.
				throw (Exception)e.ExceptionObject;
			}
			finally
			{
				Environment.Exit(1);
			}
		}
		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			try
			{
				ShowMessage(null, e.Exception);
			}
			finally
			{
				Application.Exit();
			}
		}
		private static bool ResetConfig()
		{
			string caption = Title + "  - 構成ファイル";
			try
			{
				string path = string.Empty;
				try
				{
					path = System.Configuration.ConfigurationManager.OpenExeConfiguration(CC.PerUserRoamingAndLocal).FilePath;
				}
				catch (Exception ex)
				{
					// The exception message carries the file path in a "(path line N)" part, which
					// the regex extracts; no match leaves path empty and nothing is deleted.
					path = Regex.Match(ex.Message, "\\((?<path>.+?) line .+?\\)").Groups["path"].Value;
				}
				// The file is deleted only if it exists and only after the user answers Yes.
				if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path) &&
					(MessageBox.Show(
						"「構成ファイル」を削除する事で、アプリが正常起動できる可能性があります。\n\n" +
						"・「構成ファイル」を削除しますか？\n",
						caption,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning) == DialogResult.Yes))
				{
					System.IO.File.Delete(path);
					MessageBox.Show(
						"「構成ファイル」を削除しました。アプリを再起動して下さい。",
						caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return true;
				}
			}
			catch (Exception ex)
			{
				ShowMessage(null, ex);
			}
			return false;
		}

		/// <summary>
		/// 多重起動の確認
		/// </summary>
		static bool HasAlreadyLaunched()
		{
			// 自身のプロセス名を取得
			string name = Process.GetCurrentProcess().ProcessName;
			// 自身のタイトル名を照合
			Regex regex = new Regex("^" + Title + ".*?  - Version [0-9.]{7} (\\((Debug|Release)\\))?$");
			// When this runs from Main no window exists yet, so the current process has an empty
			// title and only other instances can match; the version part needs exactly seven
			// digits or dots, such as 1.2.3.4.
			foreach (Process p in Process.GetProcessesByName(name))
			{
				// 相手のタイトル名を取得
				if (regex.Match(p.MainWindowTitle).Success) return true;
			}
			return false;
		}

		static Mutex mutex = null;
		private static bool CheckMutex(string id)
		{
			// The startup-folder key scopes the lock per installation, and lower-casing the ID
			// makes IDs case-insensitive; for example, "Abc" gives TMA_{key}_abc.
			string key = GetUniqueKey(Application.StartupPath);
			string unique = string.Format("TMA_{0}_{1}", key, id.ToLowerInvariant());
			mutex = new Mutex(false, unique);
			// A zero timeout tests without blocking, and false means another process holds the
			// mutex for this ID.
			if (!mutex.WaitOne(0, false))
			{
				ShowMessage(null,
					"「ヤフオク!取引管理アプリ」の「自動更新」コマンドでは、\n" +
					"同一の『Yahoo!JAPAN ID』を対象とする多重起動はできません。",
					MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		/// <summary>
		/// CheckMutex で WaitOneして、
		/// Closeしていなかったデータを修復する
		/// </summary>
		static bool ReleaseMutex()
		{
			if (mutex != null)
			{
				// Main both takes and frees the mutex on the same thread, which releasing
				// requires.
				mutex.ReleaseMutex();
				mutex.Close();
				return true;
			}
			return false;
		}

		/// <summary>
		/// 既に起動しているアプリケーションのウインドウを、最前面へ持ってくるためのメソッド
		/// </summary>
		/// <param name="args">コマンドライン引数</param>
		static bool RemoteObjectInvoke(string[] args)
		{
			// Any failure, such as nothing listening at the URI, returns false so Main goes on to
			// start a new instance.
			try
			{
				// IPCチャンネルを登録する
				System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(
					new System.Runtime.Remoting.Channels.Ipc.IpcClientChannel(), true);
				// チャンネル名はプロセスごとに重複しないように取得する
				string key = GetUniqueKey(Application.ExecutablePath);
				string name = string.Format("TMA_{0}.{1}", Environment.UserName, Compile);
				// IPCで接続するIPCRemoteObjectを取得する
				string newUri = string.Format("ipc://TMA_{0}/{1}", key, name);
				IpcRemoteObject remote = Activator.GetObject(typeof(IpcRemoteObject), newUri) as IpcRemoteObject;
				// 呼び出し
				string arg = (args == null || args.Length == 0) ? "Focus" : args[0];
				// The second argument is placed in Text before Invoke is called with the command.
				if ((args != null) && (args.Length > 1)) remote.Text = args[1];
				remote.Invoke(arg);
				return true;
			}
			catch   // パス名に使用できない文字が含まれている場合は失敗する事がある
			{
				return false;
			}
		}

		public static string GetUniqueKey(string path)
		{
			// Example: C:\APP\TMA.EXE becomes CAPPTMA.EXE, and only the last 200 characters of a
			// long path are kept.
			string shortpath = Regex.Replace(GetShortPath(path), @"[:\\]", "");
			if (shortpath.Length > 200) shortpath = shortpath.Substring(shortpath.Length - 200);	// MUTEX 文字列の最大長が 260
			return shortpath;
		}

		// 指定したパスを短いパス形式に取得する
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		static extern uint GetShortPathName(
			[MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath,
			[MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath,
			uint cchBuffer);
		// プロセスにコンソールがアタッチされているかを取得する
		[DllImport("kernel32.dll")]
		static extern bool AttachConsole(uint dwProcessId);
		// プロセスに新しくコンソールを割り当てる
		[DllImport("Kernel32.dll")]
		static extern bool AllocConsole();
		//コンソールの解放
		[DllImport("Kernel32.dll")]
		static extern bool FreeConsole();

		public static string GetShortPath(string path)
		{
			StringBuilder shortPath = new StringBuilder(1024);
			// A zero return means failure, after which every failing path shares the key
			// "ShortPath".
			if (GetShortPathName(path, shortPath, (uint)shortPath.Capacity) != 0)
				return shortPath.ToString();
			else
				return "ShortPath";
		}

		public static bool ShowInfo(System.Windows.Forms.Form form)
		{
			string text = string.Format(
				"「{0}」  - Version {1} ({2})\n{3}\n{4}\n",
				Application.ProductName, Application.ProductVersion, Compile, " - Yahoo! Auction Trade Management Application - ", "---------------------------------------------------------------------------");
			string body = " ・このアプリの著作権は、作者である 'fenroria' が保有しています。\n\n";
			body += " ・このアプリを使用したことによって生じたすべての障害・損害・\n";
			body += "  不具合等に関して、作者は一切の責任を負いません。\n";
			// With no owner form the text goes to the parent cmd console if possible; otherwise a
			// message box shows it.
			if ((form != null) || !AttachText("\n\n" + text + body))
			{
				string caption;
				caption = string.Format(
					"{0}  - {1}", Application.ProductName, "著作権および免責事項");
				MessageBox.Show(form, (text + "\n" + body).PadRight(20),
					caption,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return true;
		}

		public static bool ShowHelp(System.Windows.Forms.Form form)
		{
			string text = string.Format(
				"「{0}」  - Version {1} ({2})\n{3}\n{4}\n",
				Application.ProductName, Application.ProductVersion, Compile, " - Yahoo! Auction Trade Management Application - ", "---------------------------------------------------------------------------");
			string body = " /Update [Yahoo!JAPAN ID]  \t: 自動更新\n" +
				" (メインフォームで設定した項目のデータを取得・保存します。)\n\n" + 
				" /Search [Word]            \t: グレップ検索\n" +
				" (指定した単語を正規表現を用いて各項から検索します。)\n\n" +
				" /Rebuild [Yahoo!JAPAN ID] \t: リストの再構築\n" +
				" (データ損失があった場合、保存ファイルから再構築を行います。)\n";
			if ((form != null) || !AttachText("\n\n" + text + body))
			{
				string caption;
				caption = string.Format(
					"{0}  - {1}", Application.ProductName, "ヘルプ");
				MessageBox.Show(form, (text + "\n" + body).PadRight(20),
					caption,
					MessageBoxButtons.OK, MessageBoxIcon.Question);
			}
			return true;
		}

		public static bool AttachText(string text)
		{
			try
			{
				// 親プロセス取得
				// http://msdn.microsoft.com/ja-jp/library/system.diagnostics.performancecounter_members.aspx
				string myProcName = Process.GetCurrentProcess().ProcessName;
				// This process's instance of the Creating Process Id counter yields the parent
				// process ID.
				PerformanceCounter parentCounter = new PerformanceCounter("Process", "Creating Process Id", myProcName);
				// 親プロセス名を取得
				Process parent = Process.GetProcessById((int)parentCounter.RawValue);
				if (Regex.Match(parent.ProcessName, "^Cmd$", RegexOptions.IgnoreCase).Success)
				{
					// 0xffffffff asks to attach to the parent's console, and FreeConsole detaches
					// right after writing.
					AttachConsole(0xffffffff);
					Console.WriteLine(text);
					FreeConsole();
					return true;
				}
				// Any other parent, or any exception, returns false so the caller shows a message
				// box instead.
				return false;
			}
			catch { return false;}
		}

		public static void AppendLog(Exception e)
		{
			try
			{
				// Logs only in debug mode, and logging errors are swallowed so reporting never
				// throws.
				if (IsDebug) new ExException(e).Append();
			}
			catch (Exception) { }
		}

		public static void ShowMessage(Form form, Exception ex)
		{
			AppendLog(ex);
			ShowMessage(form, ex.Message);
		}

		public static void ShowMessage(Form form, string msg)
		{
			ShowMessage(form, msg, MessageBoxIcon.Error);
		}

		public static void ShowMessage(Form form, string msg, MessageBoxIcon icon)
		{
			try
			{
				// Pads the text with ideographic spaces to at least 20 characters and uses the
				// application title as caption when there is no form; display failures are
				// ignored.
				MessageBox.Show(
					form,
					msg.PadRight(20, '　'),
					form == null ? Title : form.Text,
					MessageBoxButtons.OK,
					icon);
			}
			catch (Exception) { }
		}

		public static DialogResult ShowDialog(Form form, string msg, MessageBoxIcon icon)
		{
			try
			{
				// The Yes/No shortcut; DialogResult.None means the box could not be shown.
				return ShowDialog(form, msg, MessageBoxButtons.YesNo, icon);
			}
			catch (Exception) { return DialogResult.None; }
		}

		public static DialogResult ShowDialog(Form form, string msg, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			try
			{
				return MessageBox.Show(
					form,
					msg.PadRight(20, '　'),
					form == null ? Title : form.Text,
					buttons,
					icon);
			}
			catch (Exception) { return DialogResult.None; }
		}
	}
}

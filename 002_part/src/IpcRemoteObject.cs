/*
 * Lets a second instance pass a command and its argument to the running main window, which then
 * runs it on its own UI thread.
 */
using System;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 二重起動されたアプリから、起動中のメインウインドウへコマンドを渡すリモートオブジェクト
	/// </summary>
	public class IpcRemoteObject : MarshalByRefObject
	{
		private MainForm form;

		/// <summary>コマンドの引数</summary>
		public string Text { get; set; }

		public IpcRemoteObject(MainForm form)
		{
			this.form = form;
		}

		/// <summary>
		/// コマンドをメインウインドウのスレッドで実行する
		/// </summary>
		public void Invoke(string command)
		{
			string arg = Text;
			form.Invoke(new Action(() => form.RunCommand(command, arg)));
		}

		public override object InitializeLifetimeService()
		{
			// A null lease gives the remote object an unlimited lifetime.
			return null;
		}
	}
}

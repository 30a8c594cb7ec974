using System;
using System.Windows.Forms;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 自動更新: 指定したIDの項目を更新して閉じる
	/// </summary>
	public class UpdateForm : Form
	{
		/// <summary>表示中の自動更新を表します。</summary>
		public static Form Instance;

		public ItemList Items;

		public UpdateForm(string user)
		{
			Items = new ItemList(new UserInfo(user, string.Empty));
			Items.ReadFile();
			Text = string.Format("{0}  - 自動更新 ({1})", Program.Title, user);
			Instance = this;
		}

		protected override void Dispose(bool disposing)
		{
			if (Instance == this) Instance = null;
			base.Dispose(disposing);
		}
	}
}

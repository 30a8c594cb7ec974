/*
 * Plain record for one rating; ToString yields the rating text, so list controls display it
 * directly.
 */
using System;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 評価のデータ
	/// </summary>
	public class EvaData
	{
		public string ID;
		public string Title;
		public string Partner;
		public string Eva;
		public string Comment;
		public string Type;
		public DateTime Date1;
		public DateTime Date2;

		public override string ToString()
		{
			return Eva;
		}
	}
}

/*
 * Holds a shipment notice and builds a postal tracking search address with Number as its query
 * value, or returns an empty string when there is no number.
 */
namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 発送連絡のデータ(配送方法・追跡番号)
	/// </summary>
	public class ShipmentData
	{
		public string Service;
		public string Number;
		public string Business;
		public string URL;

		/// <summary>
		/// 追跡番号の照会先URLを取得する
		/// </summary>
		public string GetURL()
		{
			if (string.IsNullOrEmpty(Number)) return string.Empty;
			return $"https://trackings.post.japanpost.jp/services/srv/search/direct?reqCodeNo1={Number}";
		}
	}
}

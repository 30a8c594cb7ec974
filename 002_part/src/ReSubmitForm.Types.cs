/*
 * Holds the delegates, colours, lookup tables and small list-item classes used by a partial form's
 * drop-down lists. EndDayItem, EndTimeItem and ShipItem wrap the values shown in combo boxes. Each
 * overrides Equals so that a list can be searched with another item or with a plain value: a
 * DateTime, an hour as an int, or a name string. Each GetHashCode uses the same key as the looser
 * comparison, so items that compare equal also hash alike.
 */
using System;
using System.Drawing;

namespace ヤフオク_取引管理アプリ
{
	public partial class ReSubmitForm
	{
		delegate void voidDelegate();
		delegate bool itemDelegate(ItemData data);

		static readonly DateTime unix_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		Color paleYellow = Color.FromArgb(255, 255, 192);
		Color paleOrange = Color.FromArgb(255, 224, 192);
		string toolTipText = "右クリックメニューの「追加」または「修正」で登録して下さい。";
		// 新出品フォームのサイズ一覧(exComboBox9)の各項目の cm 値。旧フォームでも同じ添字で読まれるため、
		// 旧フォームの一覧(11項目)の長さまで 0 で埋める。
		int[] sizes = { 0, 60, 80, 100, 120, 140, 160, 170, 0, 0, 0 };
		// 旧出品フォームの重量一覧(exComboBox10)の各項目の itemweight 値(上限 kg、31 は 30kg 超)。
		int[] weights = { 0, 2, 4, 5, 6, 8, 10, 11, 12, 14, 15, 16, 18, 20, 21, 25, 30, 31 };

		/// <summary>終了日の候補。日付の比較は日単位で行う。</summary>
		class EndDayItem
		{
			public DateTime Date { get; private set; }

			public EndDayItem(DateTime date)
			{
				Date = date;
			}

			public override bool Equals(object obj)
			{
				if (obj is EndDayItem)
					obj = ((EndDayItem)obj).Date;
				// An EndDayItem argument is unwrapped to its Date first. So an item for 3 May
				// 09:00 equals one for 3 May 23:00, and it also equals any DateTime on 3 May.
				return obj is DateTime && ((DateTime)obj).Date == Date.Date;
			}

			public override int GetHashCode()
			{
				return Date.Date.GetHashCode();
			}

			public override string ToString()
			{
				return string.Format("{0:MM月dd日(ddd)}", Date);
			}
		}

		/// <summary>終了時刻の候補。時(0～23)の int とも比較できる。</summary>
		class EndTimeItem
		{
			public DateTime Date { get; private set; }
			public int Value { get { return Date.Hour; } }

			public EndTimeItem(DateTime date)
			{
				Date = date;
			}

			/// <summary>開始日から終了日までの日数(日付の差)。</summary>
			public int GetClosingDate(DateTime start)
			{
				// Only the dates are subtracted, so a start at 1 May 22:00 and an end at 3 May
				// 01:00 give 2.
				return (Date.Date - start.Date).Days;
			}

			/// <summary>出品期間の日数。当日終了でも 1 日とする。</summary>
			public int GetDuration(DateTime start)
			{
				// An end on the start day gives 0 from GetClosingDate, which is raised to 1 here.
				return Math.Max(1, GetClosingDate(start));
			}

			public override bool Equals(object obj)
			{
				if (obj is EndTimeItem)
					return ((EndTimeItem)obj).Date == Date;
				// An int is compared with the hour only, so 21 matches any item whose time falls
				// in the 21 o'clock hour.
				return obj is int && (int)obj == Value;
			}

			public override int GetHashCode()
			{
				return Value;
			}

			public override string ToString()
			{
				// A Value of 23 is shown as "23時～24時".
				return string.Format("{0}時～{1}時", Value, Value + 1);
			}
		}

		/// <summary>配送方法。文字列とは名前で、ShipItem とは全項目で比較する。</summary>
		class ShipItem
		{
			public string Name { get; private set; }
			public string URL { get; private set; }
			public int Price { get; private set; }
			public bool LongFlag { get; private set; }
			public int Hokkaido { get; private set; }
			public int Okinawa { get; private set; }
			public int Isolated { get; private set; }

			public ShipItem(string name, int price) : this(name, string.Empty, price) { }

			/// <summary>
			/// Without regional prices, the three area fields are set to -1 and LongFlag is false.
			/// </summary>
			public ShipItem(string name, string url, int price) : this(name, url, price, false, -1, -1, -1) { }

			public ShipItem(string name, string url, int price, bool longFlag, int hokkaido, int okinawa, int isolated)
			{
				Name = name;
				URL = url;
				Price = price;
				LongFlag = longFlag;
				Hokkaido = hokkaido;
				Okinawa = okinawa;
				Isolated = isolated;
			}

			/// <summary>離島・一部地域の別料金を設定する(別料金あり)。</summary>
			public void SetPrice(int hokkaido, int okinawa, int isolated)
			{
				// Setting regional prices always turns LongFlag on.
				LongFlag = true;
				Hokkaido = hokkaido;
				Okinawa = okinawa;
				Isolated = isolated;
			}

			public override bool Equals(object obj)
			{
				if (obj is string)
					return string.Equals(Name, (string)obj);
				ShipItem item = obj as ShipItem;
				// Two items with the same name but different prices are unequal here, yet both
				// equal that name as a string.
				return item != null && Name == item.Name && URL == item.URL && Price == item.Price && LongFlag == item.LongFlag
					&& Hokkaido == item.Hokkaido && Okinawa == item.Okinawa && Isolated == item.Isolated;
			}

			public override int GetHashCode()
			{
				return Name == null ? 0 : Name.GetHashCode();
			}

			public override string ToString()
			{
				return Name;
			}
		}
	}
}

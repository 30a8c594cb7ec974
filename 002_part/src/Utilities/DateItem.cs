/*
 * Holds either a date range or a special choice in a list, with Type selecting which label it
 * shows. Type -1 means a plain month entry. E_Date is an exclusive end that defaults to one month
 * after S_Date. Equality and hashing treat only month entries with no explicit end as comparable,
 * matching them by start date.
 */
using System;

namespace Utilities
{
	/// <summary>
	/// 日付範囲の項目
	/// </summary>
	public class DateItem
	{
        /// <summary>
        /// Stores e_date as given, so passing DateTime.MinValue still makes E_Date fall back to one
        /// month after s_date.
        /// </summary>
        public DateItem(DateTime s_date, DateTime e_date, int type)
        {
            this.S_Date = s_date;
            this.e_Date = e_date;
            this.Type = type;
        }
        /// <summary>
        /// Truncates to the 1st of the month and leaves e_Date unset with Type -1: the 15th of a
        /// month becomes S_Date on the 1st, with E_Date on the 1st of the next month.
        /// </summary>
        public DateItem(DateTime date)
        {
            this.S_Date = new DateTime(date.Year, date.Month, 1);
        }
        #region 変数
        /// <summary>
        /// 開始日
        /// </summary>
        public DateTime S_Date;
        /// <summary>
        /// MinValueの場合1ケ月後の日付
        /// </summary>
        public DateTime E_Date
        {
            get
            {
                if (!e_Date.Equals(DateTime.MinValue))
                {
                    return e_Date;
                } else
                {
                    // Exclusive end: the first day after the range, not its last day.
                    return S_Date.AddMonths(1);
                }
            }
            set
            {
                e_Date = value;
            }
        }
        /// <summary>
        /// 終了日
        /// </summary>
        public DateTime e_Date = DateTime.MinValue;
        public int Type = -1;
        public object Tag = null;
        #endregion
        #region コントロールイベント処理
        public string GetToolTip()
        {
            // Subtracts one day because E_Date is exclusive, so a month entry shows its first and
            // last day.
            String tooltip = String.Format("{0:d} ～ {1:d}", this.S_Date, this.E_Date.AddDays(-1));
            if (this.Type != -1)
            {
                // Type 0 and 1 get their own labels; any other value except -1 is labelled as the
                // 120-day choice.
                tooltip = String.Format("{0} ({1})", tooltip, (this.Type == 0) ? "すべて" : (this.Type == 1) ? "日付指定" : "直近120日");
            }
            return tooltip;
        }
        public override string ToString()
        {
            // Type -1 and any value outside 0 to 2 fall to the year/month format.
            switch (this.Type)
            {
                default:
                    return String.Format("{0:yyyy年MM月}", this.S_Date);
                case 0:
                    return "すべて";
                case 1:
                    return "日付指定";
                case 2:
                    return "直近120日";
            }
        }
        /// <summary>
        /// 指定されたオブジェクトが、現在のオブジェクトと等しいかどうかを判断します。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Checks the raw e_Date field, not the E_Date property, so any entry with an explicit
            // end date is never equal to anything. Otherwise two DateItems are equal when their
            // S_Date values match.
            if (this.S_Date.Equals(DateTime.MinValue))
            {
                return false;
            }
            else if (!this.e_Date.Equals(DateTime.MinValue))
            {
                return false;
            }
            else if (obj != null && obj.GetType().Equals(typeof(DateItem)))
            {
                DateItem d = (DateItem)obj;
                if (d.S_Date.Equals(DateTime.MinValue))
                {
                    return false;
                }
                else if (!d.e_Date.Equals(DateTime.MinValue))
                {
                    return false;
                }
                return this.S_Date.Equals(d.S_Date);
            }
            // Reached for null or any type other than exactly DateItem, subclasses included; this
            // falls back to reference equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// 特定の型のハッシュ関数として機能します。
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Hashes S_Date alone, which equal items share, so the hash stays consistent with
            // Equals.
            return this.S_Date.GetHashCode();
        }
        #endregion
    }
}

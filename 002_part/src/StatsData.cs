/*
 * Holds one date's auction totals: amount and count as seller, amount and count as buyer, with
 * combined figures computed on each read. The fields are public, start at zero and can be changed
 * after construction; two methods render the same figures as text.
 */
using Utilities;

namespace ヤフオク_取引管理アプリ
{
    public class StatsData
    {
        #region プロパティ Property

        /// <summary>日付のアイテム</summary>
        public DateItem DateItem;
        /// <summary>出品者の落札額</summary>
        public int SumSale = 0;
        /// <summary>落札者の落札額</summary>
        public int SumBuy = 0;
        /// <summary>出品者としての落札件数</summary>
        public int NumSale = 0;
        /// <summary>落札者としての落札件数</summary>
        public int NumBuy = 0;
        /// <summary>総落札額</summary>
        public int Sum => SumSale + SumBuy;
        /// <summary>総落札件数</summary>
        public int Num => NumSale + NumBuy;

        #endregion

        #region コンストラクタ Constructor

        /// <summary>
        /// Only the date item is set here; all four totals stay zero.
        /// </summary>
        public StatsData(DateItem date) => this.DateItem = date;

        #endregion


        /// <summary>
        /// Pads each currency amount to 12 characters and each count to 7 so that rows line up in
        /// columns. The "c" format uses the current culture's currency format.
        /// </summary>
        public string GetTextLine() =>
            DateItem.GetToolTip() + "\r\n" +
            "[出]\t" + SumSale.ToString("c").PadLeft(12) + "\t" + NumSale.ToString("#,0").PadLeft(7) + new string(' ', 2) + "\t" +
            "[落]\t" + SumBuy.ToString("c").PadLeft(12) + "\t" + NumBuy.ToString("#,0").PadLeft(7) + new string(' ', 2) + "\t" +
            "[計]\t" + Sum.ToString("c").PadLeft(12) + "\t" + Num.ToString("#,0").PadLeft(7) + "\r\n";

        /// <summary>
        /// Shows the same figures as GetTextLine without padding, with each count in parentheses.
        /// </summary>
        public override string ToString() =>
            $"{DateItem.GetToolTip()}\r\n" +
            $"[出] {SumSale:c} ({NumSale:#,0})   " +
            $"[落] {SumBuy:c} ({NumBuy:#,0})   " +
            $"[計] {Sum:c} ({Num:#,0})\r\n";
    }
}

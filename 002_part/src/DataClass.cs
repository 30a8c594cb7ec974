using System;
using System.Drawing;
using System.Globalization;

namespace ヤフオク_取引管理アプリ
{
	/// <summary>
	/// 取引ナビ・掲示板・ストアのデータの基本クラス
	/// </summary>
	public abstract class DataClass
	{
		public DataList OwnerList;
		public int Type;
		public DateTime Date;
		public string Message = string.Empty;

		public StringComparison IgnoreCase = StringComparison.CurrentCultureIgnoreCase;
		public NumberStyles HexStyle = NumberStyles.HexNumber;

		/// <summary>
		/// Bit 0 of Type marks the bidder side.
		/// </summary>
		public bool IsBidder
		{
			get { return (Type & 0x01) != 0; }
			set { if (value) Type |= 0x01; else Type &= ~0x01; }
		}

		/// <summary>
		/// Bit 4 of Type marks an entry from the partner.
		/// </summary>
		public bool IsPartner
		{
			get { return (Type & 0x10) != 0; }
			set { if (value) Type |= 0x10; else Type &= ~0x10; }
		}

		public bool IsExpired
		{
			get { return OwnerList != null && OwnerList.IsExpired; }
		}

		public virtual Color GetColor()
		{
			return Color.Black;
		}

		public virtual string GetToolTip(int num)
		{
			return Message;
		}
	}
}

/*
 * An ArrayList that sets OwnerList to itself on each DataClass element added through its Add,
 * AddRange or Insert. Other objects are stored unchanged.
 */
using System;
using System.Collections;

namespace ヤフオク_取引管理アプリ
{
	public class DataList : ArrayList
	{
		public ItemData Item;
		public int Type;
		public bool IsNew;
		public bool EvaFlag;

		public StringComparison IgnoreCase = StringComparison.CurrentCultureIgnoreCase;

		public bool IsExpired
		{
			get { return Item.IsExpired; }
		}

		public string Name = string.Empty;

		/// <summary>
		/// These methods hide the ArrayList members and don't override them, so calls made through
		/// an ArrayList or IList reference skip setting OwnerList.
		/// </summary>
		public void Add(object obj)
		{
			DataClass data = obj as DataClass;
			if (data != null) data.OwnerList = this;
			base.Add(obj);
		}

		public void AddRange(ICollection collection)
		{
			foreach (object obj in collection)
			{
				DataClass data = obj as DataClass;
				if (data != null) data.OwnerList = this;
				base.Add(obj);
			}
		}

		public void Insert(int index, object obj)
		{
			DataClass data = obj as DataClass;
			if (data != null) data.OwnerList = this;
			base.Insert(index, obj);
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(this.Name)) return this.Name;
			return base.ToString();
		}

		internal delegate void postWorkDelegate(System.Windows.Forms.Form form, string file);
	}
}

/*
 * Holds one saved conversion entry and saves or loads a list of such entries as XML in Shift-JIS.
 * Entries sort by Index, then replace entries before append ones, then by DstText. IsChanged
 * compares the editable fields with another copy, while EditFlag and ExeFlag are runtime markers
 * left out of the XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;

namespace ヤフオク_取引管理アプリ
{
	public class RegexData : IComparable
	{
		public int Index;
		public string Name;
		public string ExePath;
		public string FilePath;
		public string SrcText;
		public string DstText;
		public bool IsAppend = true;
		public bool IsReplace
		{
			// IsReplace is only a view of IsAppend, so the two always hold opposite values.
			get { return !IsAppend; }
			set { this.IsAppend = !value; }
		}
		[XmlIgnore]
		public bool EditFlag;
		[XmlIgnore]
		public bool ExeFlag;
		[XmlIgnore]
		static Encoding enc = Encoding.GetEncoding("Shift-JIS");

		public RegexData()
		{
			// XmlSerializer uses this parameterless constructor; every string starts empty rather
			// than null.
			this.Name = this.ExePath = this.FilePath = string.Empty;
			this.SrcText = this.DstText = string.Empty;
		}
		public int CompareTo(object obj)
		{
			RegexData re = obj as RegexData;
			if (re == null)
				return -1;
			int result = this.Index.CompareTo(re.Index);
			if (result != 0)
				return result;
			// false sorts before true, so with equal Index a replace entry comes before an append
			// entry.
			result = this.IsAppend.CompareTo(re.IsAppend);
			if (result != 0)
				return result;
			result = string.Compare(this.DstText, re.DstText);
			return result;
		}
		public bool IsChanged(RegexData data)
		{
			// A null copy counts as changed; Index and the two runtime flags are not compared.
			if (data == null)
				return true;

			return !
			(
				(this.IsAppend == data.IsAppend) &&
				(string.Equals(this.Name, data.Name)) &&
				(string.Equals(this.ExePath, data.ExePath)) &&
				(string.Equals(this.FilePath, data.FilePath)) &&
				(string.Equals(this.SrcText, data.SrcText)) &&
				(string.Equals(this.DstText, data.DstText))
			);
		}

		public override bool Equals(object obj)
		{
			RegexData rd = obj as RegexData;
			if (rd == null)
				return base.Equals(obj);
			return string.Equals(this.Name, rd.Name);
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override string ToString()
		{
			return this.Name;
		}
		//
		// Serializing(直列化)
		public static void Serialize(string file, List<RegexData> list)
		{
			XmlSerializer xs =
				new XmlSerializer(typeof(List<RegexData>));
			// The file is overwritten, not appended to, and written with the same encoding that
			// Deserialize reads.
			using (StreamWriter sw = new StreamWriter(file, false, enc))
			{
				xs.Serialize(sw, list);
			}
		}
		// Deserializing (逆直列化)
		public static List<RegexData> Deserialize(string path)
		{
			XmlSerializer xs =
				new XmlSerializer(typeof(List<RegexData>));
			using (StreamReader sr = new StreamReader(path, enc))
			{
				return (List<RegexData>)xs.Deserialize(sr);
			}
		}
	}
}

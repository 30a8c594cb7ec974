/*
 * Holds one note about a trade, keyed by an ID and a partner name, with multi-line text and the
 * time it was written. Lists of these notes are saved to and loaded from XML files in Shift-JIS.
 * Two notes are equal when the IDs match exactly and the partner names match ignoring case. The
 * hash uses only the ID, so equal notes always share a hash.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ヤフオク_取引管理アプリ.Properties;

namespace ヤフオク_取引管理アプリ
{
  public class CommentData
  {
    [XmlIgnore]
    private static Encoding enc = Encoding.GetEncoding("Shift-JIS");
    public string ID;
    public string Partner;
    /// <summary>
    /// Each line break and the whitespace around it becomes one space, so "a  \r\n  b" reads "a b"
    /// in single-line displays.
    /// </summary>
    public string SingleText => Regex.Replace(this.MultiText, "\\s*\r?\n\\s*", " ");

    public bool IsEmpty => string.IsNullOrEmpty(this.MultiText);

    /// <summary>
    /// Stays MinValue for notes built without text; only the text-taking constructor stamps the
    /// current time.
    /// </summary>
    public DateTime Date = DateTime.MinValue;
    public string MultiText = string.Empty;

    public CommentData()
    {
      this.ID = this.Partner = string.Empty;
    }

    public CommentData(ItemData data)
    {
      this.ID = data.ID;
      this.Partner = data.Partner;
    }

    public CommentData(ItemData data, string comment)
      : this(data)
    {
      this.MultiText = comment;
      this.Date = DateTime.Now;
    }

    public string GetToolTip()
    {
      return this.IsEmpty ? string.Empty : string.Format("【コメント】\n{0}\n({1:g})", this.MultiText, this.Date);
    }

    /// <summary>
    /// Objects of any other type fall back to reference equality.
    /// </summary>
    public override bool Equals(object obj)
    {
      return !(obj is CommentData commentData) ? base.Equals(obj) : string.Equals(this.ID, commentData.ID) && string.Equals(this.Partner, commentData.Partner, StringComparison.CurrentCultureIgnoreCase);
    }

    public override int GetHashCode()
    {
      return this.ID == null ? 0 : this.ID.GetHashCode();
    }

    public override string ToString()
    {
      return this.IsEmpty ? string.Empty : string.Format("{0} ({1:g})", this.SingleText, this.Date);
    }

    /// <summary>
    /// The file is overwritten rather than appended, so the list passed in replaces everything
    /// saved before.
    /// </summary>
    public static void Serialize(string file, List<CommentData> list)
    {
      XmlSerializer xmlSerializer = new XmlSerializer(typeof (List<CommentData>));
      using (StreamWriter streamWriter = new StreamWriter(file, false, CommentData.enc))
      {
        xmlSerializer.Serialize(streamWriter, list);
      }
    }

    public static List<CommentData> Deserialize(string path)
    {
      XmlSerializer xmlSerializer = new XmlSerializer(typeof (List<CommentData>));
      using (StreamReader streamReader = new StreamReader(path, CommentData.enc))
        return (List<CommentData>) xmlSerializer.Deserialize(streamReader);
    }
  }
}

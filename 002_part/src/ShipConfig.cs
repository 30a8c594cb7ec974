/*
 * Holds the user's shipping-label settings and turns their template strings into final text for
 * one slip. Values persist as a Shift-JIS XML file in a folder under the application's startup
 * directory, and defaults are used when that file cannot be read. Members can be read and written
 * by name through reflection, with incoming values coerced to each member's type. GetRegexList
 * fills the shared static RegexList that GetText walks, so it must run before any GetText call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace ヤフオク_取引管理アプリ
{
    public class ShipConfig
    {
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Computed from Enabled and excluded from XML, so only Enabled is stored.
        /// </summary>
        [XmlIgnore]
        public bool Disabled { get { return !Enabled; } }

        public float Interval { get; set; } = 2.5f;

        /// <summary>
        /// Seconds to milliseconds with truncation, e.g. 2.5 becomes 2500.
        /// </summary>
        [XmlIgnore]
        public int IntMilliSec { get { return (int)(Interval * 1000); } }

        public string ItemName { get; set; } = "<%Title[0,8]%>";
        public bool Clipboard { get; set; } = true;
        public string FileDir { get; set; } = "ClickPost";
        public string FileName { get; set; } = "<%ItemName%>-<%ShipNumber%>.pdf";

        public bool Watch { get; set; } = true;
        public string WatchDir { get; set; } = "ClickPost";

        public string ProgramFile { get; set; } = @"ClickPost\クリックポスト封筒印刷アプリ(AGPL).exe";
        public string ProgramArg { get; set; } = @"""<%FilePath%>"" /open";

        /// <summary>
        /// Shallow copy; every instance member is a value type or an immutable string, so editing
        /// the copy leaves the original unchanged.
        /// </summary>
        public ShipConfig Clone()
        {
            return this.MemberwiseClone() as ShipConfig;
        }

        [XmlIgnore]
        public static List<RegexClass> RegexList = null;

        /// <summary>
        /// Takes the non-special base list and appends four placeholders tied to this class's own
        /// settings, then stores the result in the static field as well as returning it.
        /// </summary>
        public static List<RegexClass> GetRegexList()
        {
            RegexList = RegexClass.GetRegexList(false);
            RegexList.Add(new RegexClass("内容品", "ItemName"));
            RegexList.Add(new RegexClass("ファイルパス", "FilePath"));
            RegexList.Add(new RegexClass("ディレクトリ", "FileDir"));
            RegexList.Add(new RegexClass("ファイル名", "FileName"));
            return RegexList;
        }

        /// <summary>
        /// Reads the named setting as a template, then applies each non-special pattern in list
        /// order, each seeing the previous pattern's output.
        /// </summary>
        public string GetText(SlipData slip, string name)
        {
            var value = this.GetValue(name);
            string strText = value == null ? string.Empty : value.ToString();

            foreach (var data in RegexList)
            {
                if (data.IsSpecial) continue;
                strText = data.GetReplaceText(slip, strText);
            }
            return strText;
        }

        /// <summary>
        /// A field is tried before a property. A null field value falls through to the property
        /// lookup, and null is returned only when neither gives a value.
        /// </summary>
        public object GetValue(string name)
        {
            var type = this.GetType();
            var flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
            var field = type.GetField(name, flags);
            if (field != null)
            {
                var v = field.GetValue(this);
                if (v != null) return v;
            }

            var prop = type.GetProperty(name, flags);
            if (prop != null)
            {
                var v = prop.GetValue(this);
                if (v != null) return v;
            }
            return null;
        }

        /// <summary>
        /// When both a field and a property share the name, both are written. Computed read-only
        /// members such as Disabled are skipped by the CanWrite check.
        /// </summary>
        public void SetValue(string name, object value)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
            var type = this.GetType();

            var field = type.GetField(name, flags);
            if (field != null)
            {
                field.SetValue(this, this.GetObject(field.FieldType, value));
            }

            var prop = type.GetProperty(name, flags);
            if (prop != null && prop.CanWrite)
            {
                prop.SetValue(this, this.GetObject(prop.PropertyType, value));
            }
        }

        /// <summary>
        /// Converts value to the target type, using a zero-like default for null or empty input.
        /// For example, "" for bool gives false and "1.5" for float gives 1.5f. Types not listed
        /// become their string form.
        /// </summary>
        public object GetObject(System.Type type, object value)
        {
            try
            {
                bool isNullOrEmpty = (value == null || string.IsNullOrEmpty(value.ToString()));

                if (Equals(type, typeof(bool)))
                    return !isNullOrEmpty && Convert.ToBoolean(value);

                if (Equals(type, typeof(DateTime)))
                    return isNullOrEmpty ? DateTime.MinValue : Convert.ToDateTime(value);

                if (Equals(type, typeof(Int16)))
                    return isNullOrEmpty ? 0 : Convert.ToInt16(value);

                if (Equals(type, typeof(Int32)))
                    return isNullOrEmpty ? 0 : Convert.ToInt32(value);

                if (Equals(type, typeof(Int64)))
                    return isNullOrEmpty ? 0 : Convert.ToInt64(value);

                if (Equals(type, typeof(UInt16)))
                    return isNullOrEmpty ? 0 : Convert.ToUInt16(value);

                if (Equals(type, typeof(UInt32)))
                    return isNullOrEmpty ? 0 : Convert.ToUInt32(value);

                if (Equals(type, typeof(UInt64)))
                    return isNullOrEmpty ? 0 : Convert.ToUInt64(value);

                if (Equals(type, typeof(float)))
                    return isNullOrEmpty ? 0f : (float)Convert.ToDouble(value);

                if (Equals(type, typeof(double)))
                    return isNullOrEmpty ? 0 : Convert.ToDouble(value);

                return value.ToString();
            }
            catch
            {
                // If conversion throws, the input is handed back unconverted.
                return value;
            }
        }

        //シリアル化して保存
        public static void Serialize(ShipConfig data)
        {
            Serialize(GetFileName(), data);
        }

        //逆シリアル化
        public static ShipConfig Deserialize()
        {
            // Any read or parse failure, including a missing file, yields a fresh default
            // instance.
            try
            { return Deserialize(GetFileName()); }
            catch { return new ShipConfig(); }
        }

        //シリアル化して保存
        public static void Serialize(string file, ShipConfig data)
        {
            var serializer = new XmlSerializer(typeof(ShipConfig));
            // Passing false overwrites any existing file rather than appending to it.
            using (var sw = new StreamWriter(file, false, enc))
            {
                serializer.Serialize(sw, data);
            }
        }

        //逆シリアル化
        public static ShipConfig Deserialize(string path)
        {
            var serializer = new XmlSerializer(typeof(ShipConfig));
            using (var sr = new StreamReader(path, enc))
            {
                return (ShipConfig)serializer.Deserialize(sr);
            }
        }

        //設定ファイルパス取得
        public static string GetFileName()
        {
            // Creates the folder on first use, so later writes to the returned path have a
            // directory to land in.
            var dir = Path.Combine(System.Windows.Forms.Application.StartupPath, "ClickPost");
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            return Path.Combine(dir, "config.xml");
        }

        /// <summary>
        /// Shared by Serialize and Deserialize, so files are written and read with the same
        /// encoding.
        /// </summary>
        [XmlIgnore]
        static Encoding enc = Encoding.GetEncoding("Shift-JIS");
    }
}

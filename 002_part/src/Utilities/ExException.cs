/*
 * Copies exceptions into plain objects, with message, source, stack trace, help link, Data as
 * strings and the inner-exception chain, that XmlSerializer can write. The copies sit in a static
 * list that is stored as Shift-JIS XML beside the executable. Append loads an existing file only
 * while the list is empty, adds the entry, then rewrites the whole file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;

namespace Utilities
{
	#region 拡張例外クラス
	/// <summary>
	/// 拡張例外クラス管理用
	/// </summary>
	public class ExException
	{
		#region プロパティ
		/// <summary>
		/// Shared by all instances; Deserialize replaces this list with the one loaded from the
		/// file.
		/// </summary>
		public static List<ExException> Exceptions = new List<ExException>();

		public ExException InnerException { get; set; }
		public DateTime TimeStamp { get; set; } = DateTime.MinValue;
		public string Message { get; set; } = string.Empty;
		public string Source { get; set; } = string.Empty;
		public string StackTrace { get; set; } = string.Empty;
		public string HelpLink { get; set; } = string.Empty;
		public System.Collections.DictionaryEntry[] Data { get; set; } = new System.Collections.DictionaryEntry[0];
        #endregion
        #region コンストラクタ
        /// <summary>
        /// The parameterless constructor lets XmlSerializer build instances; TimeStamp stays
        /// MinValue.
        /// </summary>
        public ExException()
		{
            StackTrace = HelpLink = Source = Message = string.Empty;
		}
		/// <summary>
		/// ex must not be null. Each InnerException becomes a nested ExException, so the copied
		/// chain is as deep as the original one.
		/// </summary>
		public ExException(Exception ex)
		{
			TimeStamp = DateTime.Now;
			Message = ex.Message;
			Source = ex.Source;
			StackTrace = ex.StackTrace;
			HelpLink = ex.HelpLink;
			// Keys go through ToString; Convert.ToString turns a null value into an empty string.
			if (ex.Data != null)
			{
				List<System.Collections.DictionaryEntry> data = new List<System.Collections.DictionaryEntry>();
				foreach (System.Collections.DictionaryEntry entry in ex.Data)
				{
					// Stored as text, since XmlSerializer writes only the types it knows.
					data.Add(new System.Collections.DictionaryEntry(entry.Key.ToString(), Convert.ToString(entry.Value)));
				}
				this.Data = data.ToArray();
			}
			if (ex.InnerException != null)
			{
				this.InnerException = new ExException(ex.InnerException);
			}
		}
		#endregion
		#region 関数
		/// <summary>
		/// 追加
		/// </summary>
		public void Append()
		{
            // Reads the file only when the list is empty, so entries from earlier runs are kept.
            // Once the list has entries it is not reloaded, and the in-memory list overwrites the
            // file.
            if (File.Exists(ExException.filePath))
            {
                if(ExException.Exceptions == null || ExException.Exceptions.Count == 0) 
                {
                    ExException.Deserialize();
                }
            }

			ExException.Exceptions.Add(this);
			// Rewrites the full list on every call, so each write grows with the number of
			// entries. A load error escapes before the Add.
			ExException.Serialize();
		}
		#endregion
		#region ファイル入出力
		/// <summary>
		/// Serializeメソッド
		/// System.Collections.Generic.List&lt;ExException&gt;インスタンスをXMLドキュメントとしてシリアル化してファイルに書き込みます。
		/// </summary>
		public static void Serialize()
		{
			// append=false, so the file is replaced with the current list each time.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ExException>));
			// Textファイルへ出力する
			using (StreamWriter streamWriter = new StreamWriter(filePath, false, ExException.enc))
			{
				xmlSerializer.Serialize(streamWriter, ExException.Exceptions);
			}
		}

		/// <summary>
		/// Deserializeメソッド。
		/// ファイルからSystem.Collections.Generic.List&lt;ExException&gt;型のインスタンスを
		/// XMLドキュメントからデシリアライズします。
		/// デシリアライズ中に何らかのエラーが発生した場合、<br />
		/// InvalidOperationException通知されます。
		/// </summary>
		public static void  Deserialize()
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ExException>));
			// Textファイルを開く
			using(StreamReader streamReader = new StreamReader(filePath, ExException.enc))
			{
				// XMLドキュメントを逆シリアライズする
				ExException.Exceptions = xmlSerializer.Deserialize(streamReader) as List<ExException>;
			}
		}
		#endregion
		#region メンバ、静的メンバ変数
		/// <summary>
		/// Same folder and base name as the executable, with the extension changed to .xml.
		/// </summary>
		private static string filePath = Path.ChangeExtension(Application.ExecutablePath, "xml");
		/// <summary>
		/// Reading and writing share this encoding, so the file round-trips.
		/// </summary>
		private static System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift-JIS");
		#endregion
	}
	#endregion
}

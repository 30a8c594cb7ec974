/*
 * Keeps per-account settings for a Windows Forms app, each account in its own TMA(id) folder under
 * the startup path, and holds text entries with an optional tag. UserInfo loads and saves a
 * seventeen-line config.txt whose values are read by position, with the password and fields B
 * through YLS passed through CipherClass in both directions. GetUserInfos scans those folders to
 * build the account list, which CompareTo orders by most recent save. WordItem parses and writes
 * entries marked with <&tag>, <&sep> and <&eor>.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Utilities
{
	public class UserInfo : IComparable
	{
		public string ID;
		public string Pass;
		public string B;
		public string F;
		public string Y;
		public string T;
		public string SSL;
		public string _n;
		public string XB;
		public string XC;
		public string YLF;
		public string YLS;
		public StringComparison IgnoreCase = StringComparison.CurrentCultureIgnoreCase;

		public string Url
		{
			get { return string.Format("https://auctions.yahoo.co.jp/jp/show/rating?userID={0}", ID); }
		}

		public string Dir
		{
			get { return string.Format(@"{0}\TMA({1})", Application.StartupPath, ID); }
		}

		public string FileName
		{
			get { return string.Format(@"{0}\config.txt", Dir, ID); }
			set
			{
				// The lazy match takes the text inside the first "TMA(...)", so
				// "...\TMA(alice)\config.txt" sets ID to "alice", while a value with no match
				// becomes the whole ID. Only ID is kept, so the getter always rebuilds the path
				// under the startup folder.
				Match m = Regex.Match(value, @"TMA\((?<id>.*?)\)");
				this.ID = m.Success ? m.Groups["id"].Value : value;
			}
		}

		public bool DoneEva
		{
			get { return (Flag & 1) != 0; }
			set
			{
				if (value)
					Flag |= 1;
				else
					Flag &= ~1;
			}
		}

		public string Rating = string.Empty;
		public int AutoUpdate = 1749;
		public int Flag;
		public DateTime LastDate = DateTime.MinValue;
		public DateTime LoginDate = DateTime.MinValue;

		public UserInfo(string id, string pass)
		{
			this.ID = id.Trim();
			this.Pass = pass.Trim();
			B = F = Y = T = SSL = _n = XB = XC = YLF = YLS = string.Empty;
		}

		public UserInfo(string file)
		{
			// FileName must be set before ReadFile, because ReadFile locates the file through the
			// getter built from ID.
			this.FileName = file;
			this.ReadFile();
		}

		private string GetStringValue(string line)
		{
			// "Rating; 4;x" yields "4", and a line with no ';' yields an empty string.
			string[] values = line.Split(new char[] { ';' });
			if (values.Length > 1)
				return values[1].Trim();
			return string.Empty;
		}

		public bool ClearCookies()
		{
			B = F = Y = T = SSL = _n = XB = XC = YLF = YLS = string.Empty;
			return true;
		}

		public bool CheckCookies(string pass)
		{
			// A changed password or a login older than span clears fields B through YLS and stores
			// the new password. The method returns true only when both checks pass.
			if (!string.Equals(this.Pass, pass) || (DateTime.Now - LoginDate) > span)
			{
				B = F = Y = T = SSL = _n = XB = XC = YLF = YLS = string.Empty;
				this.Pass = pass;
				return false;
			}
			return true;
		}

		public void ReadFile()
		{
			if (!File.Exists(FileName))
				return;

			// Values are taken by line index, not by label, so their order must match WriteFile. A
			// failed TryParse leaves 0 or DateTime.MinValue.
			string[] lines = ExFile.ReadAllLines(FileName);
			if (lines.Length > 0)
				this.ID = GetStringValue(lines[0]);
			if (lines.Length > 1)
				this.Pass = CipherClass.Decrypt(GetStringValue(lines[1]));
			if (lines.Length > 2)
				this.Rating = GetStringValue(lines[2]);
			if (lines.Length > 3)
				int.TryParse(GetStringValue(lines[3]), out AutoUpdate);
			if (lines.Length > 4)
				int.TryParse(GetStringValue(lines[4]), out Flag);
			if (lines.Length > 5)
				DateTime.TryParse(GetStringValue(lines[5]), out LastDate);
			if (lines.Length > 6)
				DateTime.TryParse(GetStringValue(lines[6]), out LoginDate);
			if (lines.Length > 7)
				B = CipherClass.Decrypt(GetStringValue(lines[7]));
			if (lines.Length > 8)
				F = CipherClass.Decrypt(GetStringValue(lines[8]));
			if (lines.Length > 9)
				Y = CipherClass.Decrypt(GetStringValue(lines[9]));
			if (lines.Length > 10)
				T = CipherClass.Decrypt(GetStringValue(lines[10]));
			if (lines.Length > 11)
				SSL = CipherClass.Decrypt(GetStringValue(lines[11]));
			if (lines.Length > 12)
				_n = CipherClass.Decrypt(GetStringValue(lines[12]));
			if (lines.Length > 13)
				XB = CipherClass.Decrypt(GetStringValue(lines[13]));
			if (lines.Length > 14)
				XC = CipherClass.Decrypt(GetStringValue(lines[14]));
			if (lines.Length > 15)
				YLF = CipherClass.Decrypt(GetStringValue(lines[15]));
			if (lines.Length > 16)
				YLS = CipherClass.Decrypt(GetStringValue(lines[16]));
		}

		public void WriteFile(bool auto)
		{
			if (!Directory.Exists(Dir))
				Directory.CreateDirectory(Dir);

			// A manual save stamps LastDate from NtpDateTime.Now, while an auto save keeps the old
			// value.
			if (!auto)
				this.LastDate = NtpDateTime.Now;

			// Dates use the "G" format of the current culture, which ReadFile's DateTime.TryParse
			// reads back.
			string content = string.Format(
					"ID; {0}\r\nPassword; {1}\r\nRating; {2}\r\nAutoUpdate; {3}\r\nFlag; {4}\r\n" +
					"LastSaved; {5:G}\r\nLogin; {6:G}\r\nB; {7}\r\nF; {8}\r\nY; {9}\r\n" +
					"T; {10}\r\nSSL; {11}\r\n_n; {12}\r\nXB; {13}\r\nXC; {14}\r\n" +
					"YLF; {15}\r\nYLS; {16}\r\n",
					ID, 
					CipherClass.Encrypt(Pass), 
					Rating, 
					AutoUpdate,
					Flag,
					LastDate, 
					LoginDate,
					CipherClass.Encrypt(B), 
					CipherClass.Encrypt(F), 
					CipherClass.Encrypt(Y),
					CipherClass.Encrypt(T), 
					CipherClass.Encrypt(SSL), 
					CipherClass.Encrypt(_n), 
					CipherClass.Encrypt(XB), 
					CipherClass.Encrypt(XC),
					CipherClass.Encrypt(YLF), 
					CipherClass.Encrypt(YLS)
					);
			ExFile.WriteAllText(FileName, content);
		}

		public override string ToString()
		{
			return ID;
		}

		/// <summary>同じタイプの二つのインスタンスを比較します。</summary>
		/// <param name="obj">比較対象のオブジェクト。</param>
		public int CompareTo(object obj)
		{
			// 最終更新の降順でソートする
			int result = 1;
			// The check matches the exact type only. For null or any other type the method returns
			// -1, so this instance sorts first. Negating the comparison puts a newer LastDate
			// first.
			if (obj != null && obj.GetType().Equals(typeof(UserInfo)))
			{
				result = DateTime.Compare(this.LastDate, ((UserInfo) obj).LastDate);
			}
			return -result;
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			// Any other object is compared through ToString, so the string "ALICE" equals a user
			// whose ID is "alice".
			if (obj.GetType().Equals(typeof(UserInfo)))
				return string.Equals(this.ID, ((UserInfo) obj).ID, this.IgnoreCase);
			else
				return string.Equals(this.ID, obj.ToString(), this.IgnoreCase);
		}

		public override int GetHashCode()
		{
			// Uses the same case-insensitive rule as Equals, so equal IDs hash alike. A null ID
			// hashes as an empty string.
			return StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.ID ?? string.Empty);
		}

		private static TimeSpan span = new TimeSpan(3650, 0, 0, 0);

		public static ArrayList GetUserInfos()
		{
			ArrayList result = new ArrayList();

			// Only top-level TMA(*) folders are searched, and any exception while loading a file
			// silently drops that account.
			foreach(string dir in Directory.GetDirectories(Application.StartupPath, "TMA(*)", System.IO.SearchOption.TopDirectoryOnly))
				foreach(string file in Directory.GetFiles(dir, "config.txt"))
				{
					try {
						result.Add(new UserInfo(file));
					}catch(Exception){}
				}
			return result;
		}
	}

	public class WordItem
	{
		public bool IsSeparator;
		/// <summary>
		/// This default text ends with &lt;&amp;sep&gt;, and WordItem(true) uses it to make a
		/// separator.
		/// </summary>
		public string Text = "―――――――――――――――<&sep>";
		public object Tag = string.Empty;

		public WordItem() {}

		public WordItem(bool separator)
		{
			this.IsSeparator = separator;
		}

		public WordItem(string text)
		{
			// RemoveEmptyEntries means "abc<&tag>" gives a single part, so Tag stays an empty
			// string.
			string[] parts = text.Split(new string[] {"<&tag>"}, System.StringSplitOptions.RemoveEmptyEntries);
			this.Text = parts[0];
			if (parts.Length > 1)
				this.Tag = parts[1];
			// Text that is empty or consists only of "<&tag>" leaves parts empty, so parts[0] throws.
			this.IsSeparator = text.EndsWith("<&sep>");
		}

		public WordItem(string text, object tag)
		{
			this.Text = text;
			this.Tag = tag;
			this.IsSeparator = text.EndsWith("<&sep>");
		}

		public string GetText()
		{
			// Separators are written without the <&tag> marker.
			if (IsSeparator)
				return string.Format("{0}{1}<&eor>\r\n", Text, Tag);

			return string.Format("{0}<&tag>{1}<&eor>\r\n", Text, Tag);
		}

		public override string ToString()
		{
			if (IsSeparator)
				return Text.Substring(0, Text.Length - 6);

			if (Text.Length <= 15)
				return Text;
			else
				return Text.Substring(0, 15) + "…";
		}

		public override bool Equals(object obj)
		{
			// True only when obj is a string equal to Text, so another WordItem never matches.
			return object.Equals(this.Text, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}

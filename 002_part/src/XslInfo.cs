/*
 * Describes an XSL file by a four-part version number read from its text, and orders these
 * descriptions by that version. The file constructor reads the file as Shift-JIS and takes the
 * version from an xsl:comment element. GetObjects returns the flag, file name, version text,
 * directory and the object itself as one array.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.XPath;
using Utilities;

namespace ヤフオク_取引管理アプリ
{
	public class XslInfo : IComparable
	{
		public bool Flag = false;

		public int Ver1 = 0;
		public int Ver2 = 0;
		public int Ver3 = 0;
		public int Ver4 = 0;

		public string Dir { get { return Path.GetDirectoryName(File); } }
		public string Name { get { return Path.GetFileName(File); } }

		public string File = string.Empty;
		public string Ver = string.Empty;

		public XslInfo(int ver1, int ver2, int ver3, int ver4)
		{
			this.Ver1 = ver1;
			this.Ver2 = ver2;
			this.Ver3 = ver3;
			this.Ver4 = ver4;
		}
		public XslInfo(string file)
		{
			this.File = file;
			try
			{
				GetVersion();
			}
			catch
			{
				// Any exception while reading or matching leaves the version at 0.0.0.0.
				this.Ver1 = this.Ver2 = this.Ver3 = this.Ver4 = 0;
			}
		}

		private void GetVersion()
		{
			Encoding shift_JIS = System.Text.Encoding.GetEncoding("Shift-JIS");

			string pageHTML = ExFile.ReadAllText(File, shift_JIS);
			// Without Singleline, '.' does not cross line breaks, so the comment must sit on one
			// line. With no match, Ver becomes empty and TryParse sets each part to 0.
			Match m = Regex.Match(pageHTML, @"\<xsl\:comment\>.*?(?<ver>Version (?<ver1>\d+)\.(?<ver2>\d+)\.(?<ver3>\d+)\.(?<ver4>\d+)).*?\</xsl\:comment\>");
			Ver = m.Groups["ver"].Value;
			int.TryParse(m.Groups["ver1"].Value, out Ver1);
			int.TryParse(m.Groups["ver2"].Value, out Ver2);
			int.TryParse(m.Groups["ver3"].Value, out Ver3);
			int.TryParse(m.Groups["ver4"].Value, out Ver4);
		}

		public object[] GetObjects()
		{
			return new object[] { Flag, Name, Ver, Dir, this };
		}

		public override string ToString()
		{
			return string.Format("Version {0}.{1}.{2}.{3}", Ver1, Ver2, Ver3, Ver4);
		}

		public int CompareTo(object obj)
		{
			XslInfo x = obj as XslInfo;
			if (x == null)
			{
				return -1;
			}

			if (this.Ver1 != x.Ver1)
			{
				return this.Ver1 - x.Ver1;
			}
			else if (this.Ver2 != x.Ver2)
			{
				return this.Ver2 - x.Ver2;
			}
			else if (this.Ver3 != x.Ver3)
			{
				return this.Ver3 - x.Ver3;
			}
			else if (this.Ver4 != x.Ver4)
			{
				return this.Ver4 - x.Ver4;
			}
			else
			{
				return 0;
			}
		}
	}
}

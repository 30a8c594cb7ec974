/*
 * Reads and writes text files with sharing flags, so reads work while another process has the file
 * open for writing, and other processes can still read during writes. The overloads without an
 * encoding use Shift-JIS.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Utilities
{
	/// <summary>
	/// 他のプロセスが開いているファイルも読み書きできるファイル操作クラス
	/// </summary>
	public static class ExFile
	{
		/// <summary>
		/// エンコードを指定しないときのエンコード(Shift-JIS)
		/// </summary>
		public static readonly Encoding Default = Encoding.GetEncoding("Shift-JIS");

		public static string ReadAllText(string path)
		{
			return ReadAllText(path, Default);
		}

		public static string ReadAllText(string path, Encoding encoding)
		{
			// FileShare.ReadWrite lets the file open even when another handle is writing to it.
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var reader = new StreamReader(stream, encoding))
				return reader.ReadToEnd();
		}

		public static string[] ReadAllLines(string path)
		{
			// "a\r\nb\r\n" becomes ["a","b"], because trailing newlines are trimmed before the
			// split; an empty file gives one empty string.
			return ReadAllText(path).Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
		}

		public static void WriteAllText(string path, string contents)
		{
			WriteAllText(path, contents, Default);
		}

		public static void WriteAllText(string path, string contents, Encoding encoding)
		{
			// FileMode.Create truncates an existing file before writing.
			using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
			using (var writer = new StreamWriter(stream, encoding))
				writer.Write(contents);
		}

		public static void AppendAllLines(string path, IEnumerable<string> contents, Encoding encoding)
		{
			// FileMode.Append creates the file if it is missing, and WriteLine ends each line with
			// the platform newline.
			using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read))
			using (var writer = new StreamWriter(stream, encoding))
				foreach (string line in contents)
					writer.WriteLine(line);
		}
	}
}

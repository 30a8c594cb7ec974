/*
 * Holds the four trim margins, the output-path pattern, the viewer program and two window flags,
 * and stores them as XML beside the executable. Deserialize falls back to defaults when no file
 * exists, and Serialize replaces the whole file. Equality compares all eight values together, so a
 * loaded copy can be checked against the current one.
 */
using System.IO;
using System.Xml.Serialization;

namespace クリックポスト封筒印刷アプリ_AGPL_;

public class SettingClass
{
	// Beside the executable, named after it, so it does not clash with other files in the same folder.
	public static string FileName => Path.ChangeExtension(typeof(SettingClass).Assembly.Location, ".xml");

	/// <summary>
	/// Each access creates a new instance, so one caller changing it cannot alter another caller's
	/// defaults.
	/// </summary>
	public static SettingClass Default => new SettingClass();

	public decimal Top { get; set; } = 10m;

	public decimal Left { get; set; } = 10m;

	public decimal Right { get; set; } = 5m;

	public decimal Bottom { get; set; } = 5m;

	public string Pattern { get; set; } = Path.Combine("<%InputDir%>", "<%InputName%>_out.pdf");

	public string Program { get; set; } = string.Empty;

	public bool TopMost { get; set; }

	public bool Save { get; set; }

	public static SettingClass Deserialize()
	{
		if (!File.Exists(FileName))
		{
			return new SettingClass();
		}
		using (FileStream stream = File.OpenRead(FileName))
		{
			// Malformed XML makes the serializer throw, and the exception reaches the caller.
			return (SettingClass)new XmlSerializer(typeof(SettingClass)).Deserialize(stream);
		}
	}

	public void Serialize()
	{
		using (FileStream stream = File.Create(FileName))
		{
			new XmlSerializer(typeof(SettingClass)).Serialize(stream, this);
		}
	}

	/// <summary>
	/// A new setting must also be added to this tuple, or Equals and GetHashCode ignore it.
	/// </summary>
	private (decimal, decimal, decimal, decimal, string, string, bool, bool) Values => (this.Top, this.Left, this.Right, this.Bottom, this.Pattern, this.Program, this.TopMost, this.Save);

	public override bool Equals(object obj) => obj is SettingClass other && this.Values.Equals(other.Values);

	public override int GetHashCode() => this.Values.GetHashCode();
}

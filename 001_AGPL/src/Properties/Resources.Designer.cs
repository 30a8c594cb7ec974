using System.Drawing;
using System.Resources;

namespace クリックポスト封筒印刷アプリ_AGPL_.Properties;

internal static class Resources
{
	private static ResourceManager resourceManager;

	internal static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("クリックポスト封筒印刷アプリ_AGPL_.Properties.Resources", typeof(Resources).Assembly);

	internal static Bitmap TopOn => (Bitmap)ResourceManager.GetObject("TopOn");

	internal static Bitmap TopOff => (Bitmap)ResourceManager.GetObject("TopOff");

	internal static Bitmap SaveOn => (Bitmap)ResourceManager.GetObject("SaveOn");

	internal static Bitmap SaveOff => (Bitmap)ResourceManager.GetObject("SaveOff");

	internal static Bitmap Help => (Bitmap)ResourceManager.GetObject("Help");

	internal static Bitmap Viewer => (Bitmap)ResourceManager.GetObject("Viewer");
}

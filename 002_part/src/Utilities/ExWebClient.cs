/*
 * Acts as a WebClient that attaches one cookie container to every HTTP request and returns an
 * empty string or null instead of throwing on failure. When the SiteAddress setting is filled,
 * requests for the auction site's hosts are sent to that base address instead. The original Host
 * header is kept, so the server still sees the requested name.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading;

namespace Utilities
{
	/// <summary>
	/// クッキーを保持するWebClient
	/// </summary>
	public class ExWebClient : WebClient
	{
		/// <summary>
		/// 再試行までの待ち時間(ミリ秒)
		/// </summary>
		public static int Wait = 3000;

		CookieContainer cookieContainer = new CookieContainer();

		public ExWebClient()
		{
			this.Encoding = Encoding.UTF8;
		}

		/// <summary>
		/// 指定した時間待機する
		/// </summary>
		/// <param name="millisecondsTimeout"></param>
		public static void Sleep(int millisecondsTimeout)
		{
			Thread.Sleep(millisecondsTimeout);
		}

		/// <summary>
		/// 他のクライアントのクッキーを引き継ぐ
		/// </summary>
		/// <param name="client"></param>
		public void SetCookie(ExWebClient client)
		{
			// Both clients then share the same container object, so cookies set through either one
			// are seen by the other.
			this.cookieContainer = client.cookieContainer;
		}

		/// <summary>
		/// ページをダウンロードして改行をLFにした文字列を返す(失敗時は空文字)
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public string DownloadText(string url)
		{
			try
			{
				// CRLF is replaced first and lone CR second, so "a\r\nb\rc" becomes "a\nb\nc".
				return this.DownloadString(url).Replace("\r\n", "\n").Replace('\r', '\n');
			}
			catch (Exception)
			{
				// Any failure, including a malformed address, yields an empty string, and callers
				// test for that.
				return string.Empty;
			}
		}

		/// <summary>
		/// 画像をダウンロードする(失敗時はnull)
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public Image GetImage(string url)
		{
			try
			{
				return ExImage.FromBytes(this.DownloadData(url));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// リクエスト作成(設定SiteAddressがあればサイトのホストへの要求をそこへ向ける)
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		protected override WebRequest GetWebRequest(Uri address)
		{
			string site = ヤフオク_取引管理アプリ.Properties.Settings.Default.SiteAddress;
			string host = address.Host;
			// Hosts are matched by suffix, so subdomains are included too. SiteAddress must be an
			// absolute address, or the Uri constructor below throws.
			bool redirect = !string.IsNullOrEmpty(site) && (host.EndsWith("yahoo.co.jp") || host.EndsWith("yimg.jp"));
			if (redirect)
				address = new Uri(new Uri(site), address.PathAndQuery);
			WebRequest request = base.GetWebRequest(address);
			if (request is HttpWebRequest)
			{
				((HttpWebRequest)request).CookieContainer = this.cookieContainer;
				if (redirect)
					((HttpWebRequest)request).Host = host;
			}
			return request;
		}
	}
}

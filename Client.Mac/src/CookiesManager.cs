using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Sets the web views' cookies aside so a page starts without a prior session, and puts them back after.
	/// </summary>
	public static class CookiesManager
	{
		/// <summary>
		/// Removes every stored cookie and returns them.
		/// </summary>
		public static NSHttpCookie[] SuppressCookies()
		{
			var storage = NSHttpCookieStorage.SharedStorage;
			var cookies = storage.Cookies ?? Array.Empty<NSHttpCookie>();
			foreach (var cookie in cookies)
			{
				storage.DeleteCookie(cookie);
			}

			return cookies;
		}

		/// <summary>
		/// Stores the cookies set aside again.
		/// </summary>
		public static void RestoreCookies(NSHttpCookie[] cookies)
		{
			foreach (var cookie in cookies ?? Array.Empty<NSHttpCookie>())
			{
				NSHttpCookieStorage.SharedStorage.SetCookie(cookie);
			}
		}
	}
}

using Foundation;

namespace WebKit
{
	/// <summary>
	/// Loading an address in a web view, and telling whether a frame belongs to a page.
	/// </summary>
	public static class WebViewExtensions
	{
		public static void Navigate(this WebView webView, string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			webView.MainFrame.LoadRequest(new NSUrlRequest(new NSUrl(url)));
		}

		/// <summary>
		/// The loaded page's source text (the main frame's data), empty before a page has loaded.
		/// </summary>
		public static string GetDocumentText(this WebView webView)
		{
			return webView.MainFrame?.DataSource?.Data?.ToString() ?? string.Empty;
		}

		/// <summary>
		/// Clears the page.
		/// </summary>
		public static void NavigateToEmpty(this WebView webView)
		{
			webView.MainFrame.LoadHtmlString(string.Empty, null);
		}

		public static void Navigate(this WKWebView webView, string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			webView.LoadRequest(new NSUrlRequest(new NSUrl(url)));
		}

		/// <summary>
		/// True when frame is this frame or one of the frames nested in it.
		/// </summary>
		public static bool IsSameWebFrameOrChild(this WebFrame webFrame, WebFrame frame)
		{
			for (var current = frame; current != null; current = current.ParentFrame)
			{
				if (current == webFrame)
				{
					return true;
				}
			}

			return false;
		}
	}
}

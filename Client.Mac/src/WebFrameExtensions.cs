using System.Collections.Generic;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Reading and driving a loaded page's elements.
	/// </summary>
	public static class WebFrameExtensions
	{
		/// <summary>
		/// The frame's document elements of that kind, in document order.
		/// </summary>
		public static IEnumerable<T> GetAllElements<T>(this WebFrame frame) where T : DomElement
		{
			var nodes = frame?.DomDocument?.GetElementsByTagName("*");
			for (var i = 0; i < (nodes?.Count ?? 0); i++)
			{
				if (nodes[i] is T element)
				{
					yield return element;
				}
			}
		}

		/// <summary>
		/// Clicks the element with its web view focused, as a user would.
		/// </summary>
		public static void Click(this DomHtmlElement element, WebView webView)
		{
			webView?.Window?.MakeFirstResponder(webView);
			element?.Click();
		}
	}
}

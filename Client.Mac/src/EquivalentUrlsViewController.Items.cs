using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public partial class EquivalentUrlsViewController
	{
		EquivalentUrlItem[] items;
		bool editable = true;

		/// <summary>
		/// Edits an entry's equivalent addresses, one per line. The browser-extension flag is how the
		/// callers' entries read it; this sheet edits the addresses alone, so it doesn't change them.
		/// </summary>
		public EquivalentUrlsViewController (EquivalentUrlItem[] items, bool enableWebBrowserExtension)
			: this (string.Join ("\n", (items ?? Array.Empty<EquivalentUrlItem> ()).Select (i => i.Url)))
		{
			this.items = items ?? Array.Empty<EquivalentUrlItem> ();
		}

		[Export ("editable")]
		public bool Editable {
			get { return editable; }
			set {
				this.WillChangeValue ("editable");
				editable = value;
				this.DidChangeValue ("editable");
			}
		}

		/// <summary>
		/// The addresses as typed, one item per non-empty line; an address that was already in the list
		/// keeps its compare type.
		/// </summary>
		public EquivalentUrlItem[] Items {
			get {
				return Urls.Split (new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries)
					.Select (url => url.Trim ())
					.Where (url => url.Length > 0)
					.Select (url => items?.FirstOrDefault (i => i.Url == url) ?? new EquivalentUrlItem { Url = url })
					.ToArray ();
			}
		}
	}
}

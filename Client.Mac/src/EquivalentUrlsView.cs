/*
 * Registered view for the equivalent URLs page, constructible from a native handle or when decoded
 * from a nib.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register (nameof(EquivalentUrlsView))]
	public class EquivalentUrlsView : BaseView
	{
		public EquivalentUrlsView (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public EquivalentUrlsView (NSCoder coder) : base (coder) {}
	}
}

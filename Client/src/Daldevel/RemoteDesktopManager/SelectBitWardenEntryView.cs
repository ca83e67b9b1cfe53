/*
 * Nib-backed view for picking a Bitwarden entry; it adds only the native-handle and decoding
 * constructors.
 */
using AppKit;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.MacGui.Connection;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectBitWardenEntryView")]
	public partial class SelectBitWardenEntryView : Client.BaseView
	{
		public SelectBitWardenEntryView (IntPtr handle) : base (handle)
		{
			
		}

		[Export ("initWithCoder:")]
		public SelectBitWardenEntryView (NSCoder coder) : base (coder)
		{
			
		}
	}
}

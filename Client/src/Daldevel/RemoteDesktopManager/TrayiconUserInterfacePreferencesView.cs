/*
 * Registers an empty BaseView subclass that the tray icon preferences controller casts its view
 * to, forwarding only the native-handle and nib-decoding constructors.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TrayiconUserInterfacePreferencesView")]
	public class TrayiconUserInterfacePreferencesView : BaseView
	{
		public TrayiconUserInterfacePreferencesView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TrayiconUserInterfacePreferencesView (NSCoder coder) : base (coder)
		{
		}
	}
}

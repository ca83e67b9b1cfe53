/*
 * A view class registered with the Objective-C runtime under its own name; both constructors only
 * pass through to the base view, one for native handles and one for nib decoding.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FavoritesUserInterfacePreferencesView")]
	public class FavoritesUserInterfacePreferencesView : BaseView
	{
		public FavoritesUserInterfacePreferencesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FavoritesUserInterfacePreferencesView(NSCoder coder) : base(coder)
		{
		}
	}
}

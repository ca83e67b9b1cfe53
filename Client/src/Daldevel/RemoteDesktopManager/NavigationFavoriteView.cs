/*
 * Backing view class registered as NavigationFavoriteView; its constructors only forward to
 * BaseView, and it holds no outlets.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("NavigationFavoriteView")]
	public class NavigationFavoriteView : BaseView
	{
		public NavigationFavoriteView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public NavigationFavoriteView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}

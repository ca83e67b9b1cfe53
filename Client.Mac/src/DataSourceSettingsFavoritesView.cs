/*
 * Registered view for the favorites data source settings page, constructible from a native handle
 * or when decoded from a nib.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register (nameof(DataSourceSettingsFavoritesView))]
	public class DataSourceSettingsFavoritesView : BaseView
	{
		public DataSourceSettingsFavoritesView (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public DataSourceSettingsFavoritesView (NSCoder coder) : base (coder) {}
	}
}

/*
 * Bare view class behind the data source connection settings screen; it only forwards the native
 * handle and decoder constructors to BaseView.
 */
using System;

using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class DataSourceConnectionSettingsView : BaseView
	{
		public DataSourceConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceConnectionSettingsView (NSCoder coder) : base (coder)
		{
		}
	}
}

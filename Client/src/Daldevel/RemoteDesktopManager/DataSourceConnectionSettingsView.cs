/*
 * Registers an empty BaseView subclass with the Objective-C runtime; it only forwards the
 * native-handle and nib-decoding constructors to the base view.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceConnectionSettingsView")]
	public class DataSourceConnectionSettingsView : BaseView
	{
		public DataSourceConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceConnectionSettingsView (NSCoder coder) : base (coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}

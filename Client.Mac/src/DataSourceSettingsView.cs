/*
 * Declares the nib-backed view class DataSourceSettingsView, which
 * DataSourceSettingsViewController casts its View to; it adds only the handle and coder
 * constructors.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DataSourceSettingsView")]
	public class DataSourceSettingsView : BaseView
	{
		#region Constructors

        public DataSourceSettingsView (IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public DataSourceSettingsView(NSCoder coder) : base(coder) { }


		#endregion
	}
}

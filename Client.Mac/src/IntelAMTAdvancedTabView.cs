/*
 * Native view class for the advanced Intel AMT tab, registered under its class name so a nib can
 * create it by handle or decoder.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTAdvancedTabView")]
	public class IntelAMTAdvancedTabView : BaseView
	{
		public IntelAMTAdvancedTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public IntelAMTAdvancedTabView (NSCoder coder) : base (coder)
		{
		}
	}
}

/*
 * Cocoa view for SFTP proxy settings. DefaultNibName gives the nib that its controller loads.
 */
using System;

using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{	
	[Register("SFTPProxySettingsTabView")]
	public class SFTPProxySettingsTabView : BaseView
	{
		public const string DefaultNibName = "SFTPProxySettingsTabView";

		public SFTPProxySettingsTabView (IntPtr handle) : base (handle)
		{
			
		}

		[Export("initWithCoder:")]
		public SFTPProxySettingsTabView (NSCoder coder) : base (coder)
		{

		}
	}
}

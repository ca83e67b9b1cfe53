/*
 * Native view for the Intel AMT settings tab, registered under its class name so a nib can create
 * it by handle or decoder.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTSettingsTabView")]
	public class IntelAMTSettingsTabView : BaseView
	{
        public IntelAMTSettingsTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public IntelAMTSettingsTabView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}

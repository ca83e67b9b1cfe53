/*
 * Native view class for the iDRAC web settings layout, made from a nib through its coder or handle
 * constructor.
 */
using System;

using AppKit;
using Foundation;
using ObjCRuntime;

using Client;

using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("IDracWebConnectionSettingsView")]
	public class IDracWebConnectionSettingsView : BaseView
	{
        [Export("initWithCoder:")]
        public IDracWebConnectionSettingsView(NSCoder coder) : base(coder)        {        }

        public IDracWebConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// It has no outlets, so there is nothing to release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}

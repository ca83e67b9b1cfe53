/*
 * Native view class for the iLO web settings layout, made from a nib through its coder or handle
 * constructor.
 */
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ILOWebConnectionSettingsView")]
	public class ILOWebConnectionSettingsView : BaseView
	{
        [Export("initWithCoder:")]
        public ILOWebConnectionSettingsView(NSCoder coder) : base(coder)        {        }

        public ILOWebConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

        /// <summary>
        /// With no outlets declared, this release step is empty.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
	}
}

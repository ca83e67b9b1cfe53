/*
 * Cocoa view class that holds the alarm data entry settings layout; its only code is the two
 * native constructors that the nib machinery needs.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Queue;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AlarmDataEntrySettingsView")]
    public class AlarmDataEntrySettingsView : Client.BaseView
    {
        /// <summary>
        /// Called with the handle of a native object that already exists.
        /// </summary>
        public AlarmDataEntrySettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public AlarmDataEntrySettingsView(NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }


    }
}

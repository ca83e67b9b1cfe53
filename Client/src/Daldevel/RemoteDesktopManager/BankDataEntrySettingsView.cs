/*
 * Cocoa view class for the bank data entry settings layout, exposing only the native constructors
 * used when it is created from a nib.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Queue;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BankDataEntrySettingsView")]
    public class BankDataEntrySettingsView : Client.BaseView
    {
        public BankDataEntrySettingsView (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Used when the view is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public BankDataEntrySettingsView(NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }

    }
}

/*
 * Cocoa view class backing the credit card data entry settings layout, consisting only of the
 * constructors needed for native and nib creation.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Queue;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CreditCardDataEntrySettingsView")]
    public class CreditCardDataEntrySettingsView : Client.BaseView
    {
        public CreditCardDataEntrySettingsView (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Invoked through initWithCoder when the view is loaded from a nib archive.
        /// </summary>
        [Export("initWithCoder:")]
        public CreditCardDataEntrySettingsView(NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}

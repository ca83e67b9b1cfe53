/*
 * Registers this subclass of Client.BaseView with the Objective-C runtime under its class name, so
 * a nib can create it through the handle or coder constructor; it adds no behaviour of its own.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register(nameof(WifiDataEntrySettingsView))]
    public class WifiDataEntrySettingsView : Client.BaseView
    {
        #region Constructors

        public WifiDataEntrySettingsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public WifiDataEntrySettingsView(NSCoder coder) : base(coder)
        {
            
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}

/*
 * Declares the connection settings view class, registered under its runtime name so a nib can
 * create it from a native handle or a coder; it adds no behavior.
 */
using Foundation;
using AppKit;
using System;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaykConnectionSettingsView")]
    public class WaykConnectionSettingsView : Client.BaseView
    {
        public WaykConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WaykConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}

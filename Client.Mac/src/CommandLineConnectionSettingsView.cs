/*
 * Managed view class registered with the Objective-C runtime under its own name so a nib can
 * create it; both constructors only forward to BaseView, one wrapping an existing native handle
 * and one decoding from an archive.
 */
using System;

using Foundation;
using AppKit;

using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;

using Daldevel.RemoteDesktopManager.Utilities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CommandLineConnectionSettingsView")]
    public class CommandLineConnectionSettingsView : BaseView
    {
        public CommandLineConnectionSettingsView(IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public CommandLineConnectionSettingsView(NSCoder coder) : base (coder)
        {
        }

        private void Cleanup()
        {
        }
    }
}

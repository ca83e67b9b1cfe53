/*
 * Declares a registered native view class for Windows Explorer connection settings, created from a
 * native handle or decoded from an archive.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;

    [Foundation.Register("WindowsExplorerConnectionSettingsView")]
    public class WindowsExplorerConnectionSettingsView : Client.BaseView
    {
        public WindowsExplorerConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public WindowsExplorerConnectionSettingsView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
}

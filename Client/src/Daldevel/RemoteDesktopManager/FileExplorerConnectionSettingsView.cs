/*
 * Native AppKit view registered under its class name, with the handle and NSCoder constructors
 * needed to create it from native code or a nib.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("FileExplorerConnectionSettingsView")]
    public class FileExplorerConnectionSettingsView : Client.BaseView
    {
        public FileExplorerConnectionSettingsView (IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public FileExplorerConnectionSettingsView (NSCoder coder) : base (coder)
        {
        }
    }
}

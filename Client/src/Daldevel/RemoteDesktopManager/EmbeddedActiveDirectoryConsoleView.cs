/*
 * A native view class registered with the Objective-C runtime under its class name; both
 * constructors, used by the runtime and by nib loading, only forward to the base view.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedActiveDirectoryConsoleView")]
    public class EmbeddedActiveDirectoryConsoleView : Client.BaseView
    {
        public EmbeddedActiveDirectoryConsoleView (IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public EmbeddedActiveDirectoryConsoleView (NSCoder coder) : base(coder)
        {
        }
    }
}

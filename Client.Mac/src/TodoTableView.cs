/*
 * Registers a plain Client.BaseView subclass for nib loading; it defines only the two runtime
 * constructors.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public partial class TodoTableView : Client.BaseView
    {
        public TodoTableView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TodoTableView(NSCoder coder) : base(coder)
        {
        }
    }
}

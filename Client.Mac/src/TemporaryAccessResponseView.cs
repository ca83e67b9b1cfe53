/*
 * Registers this view with the Objective-C runtime and provides the handle and coder constructors
 * used when it is loaded from a nib.
 */
using System;
using AppKit;
using Foundation;
using Client.Controls.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TemporaryAccessResponseView")]
    public partial class TemporaryAccessResponseView : Client.BaseView
    {
        public TemporaryAccessResponseView(nint handle) : base(handle)
        {
        }
        [Export ("initWithCoder:")]
        public TemporaryAccessResponseView(NSCoder coder) : base(coder)
        {
        }
    }
}

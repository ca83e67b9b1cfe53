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
    [Register("TemporaryAccessRequestView")]
    public partial class TemporaryAccessRequestView : Client.BaseView
    {
        public TemporaryAccessRequestView(nint handle) : base(handle)
        {
        }
        [Export ("initWithCoder:")]
        public TemporaryAccessRequestView(NSCoder coder) : base(coder)
        {
        }
    }
}

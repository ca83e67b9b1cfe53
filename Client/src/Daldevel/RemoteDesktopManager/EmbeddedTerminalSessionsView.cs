/*
 * Registers the view class under its own name with the Objective-C runtime and gives it only the
 * handle and coder constructors a nib needs to create it.
 */
using AppKit;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedTerminalSessionsView")]
    public class EmbeddedTerminalSessionsView : BaseView
    {
        #region Constructors

        public EmbeddedTerminalSessionsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedTerminalSessionsView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}

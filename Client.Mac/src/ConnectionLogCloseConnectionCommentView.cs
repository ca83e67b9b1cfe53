/*
 * Registers a native view class with two constructors, one from a native handle and one from a
 * coder, that only hand off to BaseView.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogCloseConnectionCommentView")]
    public class ConnectionLogCloseConnectionCommentView : BaseView
    {
        public ConnectionLogCloseConnectionCommentView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public ConnectionLogCloseConnectionCommentView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}

/*
 * Registers a native view class with two pass-through constructors, one from a native handle and
 * one from a coder, and an empty outlet-release method.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Core.Graphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogOpenConnectionCommentView")]
    public class ConnectionLogOpenConnectionCommentView : BaseView
    {
        public ConnectionLogOpenConnectionCommentView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public ConnectionLogOpenConnectionCommentView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}

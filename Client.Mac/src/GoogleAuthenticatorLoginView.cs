/*
 * Registers a view under the Objective-C name GoogleAuthenticatorLoginView so a nib can create it;
 * it only forwards the handle and coder constructors to BaseView.
 */
using System;

using CoreGraphics;

using AppKit;
using Foundation;
using Core.Graphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("GoogleAuthenticatorLoginView")]
    public class GoogleAuthenticatorLoginView : BaseView
    {
        public GoogleAuthenticatorLoginView(IntPtr handle) : base(handle) {}

        [Export("initWithCoder:")]
        public GoogleAuthenticatorLoginView(NSCoder coder) : base(coder) {}

        private void ReleaseDesignerOutlets() { }
    }
}

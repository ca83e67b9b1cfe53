/*
 * Registers a view class under a fixed runtime name, with constructors for creation from a native
 * handle or from an archived interface file.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("LoginUsernamePasswordView")]
    public class LoginUsernamePasswordView : BaseView
    {
        public LoginUsernamePasswordView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public LoginUsernamePasswordView (NSCoder coder) : base (coder)
        {
        }
    }
}

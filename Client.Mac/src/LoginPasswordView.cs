/*
 * Registers a BaseView subclass for the Objective-C runtime, inheriting all behaviour from
 * BaseView.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LoginPasswordView")]
    public class LoginPasswordView : BaseView
    {
        /// <summary>
        /// Used when the runtime hands over an existing native object's handle.
        /// </summary>
        public LoginPasswordView(nint handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public LoginPasswordView(NSCoder coder) : base(coder)
        {

        }
    }
}

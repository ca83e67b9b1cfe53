/*
 * Declares an AppKit view registered with the Objective-C runtime as RegistrationOptionView,
 * constructible from a native handle or from a nib through initWithCoder.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RegistrationOptionView")]
    public class RegistrationOptionView : BaseView
    {
        public RegistrationOptionView(nint handle) : base(handle) { }

        [Export("initWithCoder:")]
        public RegistrationOptionView(NSCoder coder) : base(coder) { }

        void OptBtnClick()
        {
        }
    }
}

/*
 * Declares the native view class for the LastPass credential settings panel, with the handle and
 * initWithCoder: constructors the Objective-C runtime needs to wrap or unarchive it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using System.Windows.Forms;
using Client;
namespace Daldevel.RemoteDesktopManager
{
    [Register("LastPassCredentialSettingsView")]
    public class LastPassCredentialSettingsView : BaseView
    {
        public LastPassCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LastPassCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}

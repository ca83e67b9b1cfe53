/*
 * Native view class registered under this name for its nib; it adds nothing to BaseView, and both
 * constructors only forward the native handle or coder.
 */
using System;
namespace Daldevel.RemoteDesktopManager
{
    using Daldevel.RemoteDesktopManager.Managers;
    using Foundation;
    using AppKit;
    using Client;
using Daldevel.RemoteDesktopManager.Data.Models;
    using Daldevel.RemoteDesktopManager.Properties;
using Core.Forms;
    using Core;
    using Newtonsoft.Json;

    [Register ("TwoFactorConfigurationView")]
    public class TwoFactorConfigurationView : BaseView
    {
        public TwoFactorConfigurationView (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public TwoFactorConfigurationView(NSCoder coder) : base(coder)
        {
        }
    }
}

/*
 * Registers the wizard's root view class under its Objective-C name so the nib can create it; it
 * adds nothing to BaseView beyond the two constructors the runtime calls when loading.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    #region Wizard

    [Register("SmsAuthenticatorConfigurationView")]
    public class SmsAuthenticatorConfigurationView : BaseView
    {
        #region Constructors

        public SmsAuthenticatorConfigurationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SmsAuthenticatorConfigurationView(NSCoder coder) : base(coder)
        {
        }

        #endregion Constructors
    }

    #endregion Wizard
}

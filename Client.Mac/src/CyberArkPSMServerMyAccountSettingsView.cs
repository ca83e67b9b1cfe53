/*
 * Registers a BaseView subclass under a native class name so the runtime and nib loading can
 * create it; its constructors only forward to BaseView.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkPSMServerMyAccountSettingsView")]
    public class CyberArkPSMServerMyAccountSettingsView : BaseView
    {
        #region Constructors
        public CyberArkPSMServerMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkPSMServerMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}

/*
 * Native-backed view class for the CyberArk PSM settings editor, registered under its own name so
 * nib loading can create it; it adds no behavior beyond its base.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Client.Enums;
using static Client.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkPSMConnectionSettingsView")]
    public class CyberArkPSMConnectionSettingsView : BaseView
    {
        public CyberArkPSMConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkPSMConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}

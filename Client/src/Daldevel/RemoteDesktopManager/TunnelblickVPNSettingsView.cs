/*
 * A Cocoa view registered as TunnelblickVPNSettingsView that adds only the two constructors used
 * when it is created from a native handle or unarchived from a nib.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Newtonsoft.Json;
using Client;
namespace Daldevel.RemoteDesktopManager
{
    [Register("TunnelblickVPNSettingsView")]
    public partial class TunnelblickVPNSettingsView : BaseView
    {
        public TunnelblickVPNSettingsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public TunnelblickVPNSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}

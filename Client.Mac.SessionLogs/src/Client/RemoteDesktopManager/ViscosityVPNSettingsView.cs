/*
 * Registers the Viscosity VPN settings view with the Objective-C runtime as a BaseView subclass
 * with no behavior of its own. Its constructors only pass through to the base, for creation from a
 * native handle or from an archive.
 */
using System;
using System.Xml.Serialization;

using Foundation;
using AppKit;
using ObjCRuntime;

using RemoteDesktopManager.AddOn;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.RemoteDesktopManager
{
    [Register("ViscosityVPNSettingsView")]
    public class ViscosityVPNSettingsView : BaseView
    {
        public ViscosityVPNSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ViscosityVPNSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}

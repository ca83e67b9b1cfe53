/*
 * Registers a view class for the VMware VMRC connection settings under a fixed runtime name, with
 * constructors for creation from a handle or from an archive.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using System.Security;
using Client;

using RDMNativeHelper = Daldevel.RemoteDesktopManager.Win32.Mac.NativeHelper;
using Kernel = Daldevel.RemoteDesktopManager.Business.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("VMwareVmrcConnectionSettingsView")]
    public class VMwareVmrcConnectionSettingsView : BaseView
    {
        public VMwareVmrcConnectionSettingsView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public VMwareVmrcConnectionSettingsView (NSCoder coder) : base (coder)
        {
        }
    }
}

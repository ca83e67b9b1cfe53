/*
 * Declares the nib-backed view for VMware console connection settings. It adds nothing beyond the
 * two constructors the runtime uses to create it from a handle or a nib.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VMwareConsoleConnectionSettingsView")]
    public class VMwareConsoleConnectionSettingsView : BaseView
    {
        public VMwareConsoleConnectionSettingsView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public VMwareConsoleConnectionSettingsView(NSCoder coder) : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}

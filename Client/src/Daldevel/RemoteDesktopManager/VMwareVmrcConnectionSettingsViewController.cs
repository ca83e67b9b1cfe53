/*
 * Edits the VMware VMRC settings of a connection and is linked to its connection type descriptor
 * by an attribute. After the nib loads it binds the admin password field and watches the display
 * mode and the console type, so that each change to either one runs OnConsoleSettingsChanged. That
 * handler picks the tab page that matches the console and sets DisplayDropDown. On OK, the code
 * checks that a host and a VM identity are present, then empties whichever VM field the selected
 * console type does not use.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using System.Security;
using Client;

using RDMNativeHelper = Daldevel.RemoteDesktopManager.Win32.Mac.NativeHelper;
using Kernel = Daldevel.RemoteDesktopManager.Business.Kernel;
using MobileCoreServices;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VMwareVmrcConnectionSettingsViewController"), EditorForTypeDescriptor(typeof(VMwareVmrcConnectionTypeDescriptor))]
    public class VMwareVmrcConnectionSettingsViewController : BaseSettingsViewController
    {
        private bool _displayDropDown;

        /// <summary>
        /// Raises Will/DidChangeValue so observers of the "displayDropDown" key see each change.
        /// </summary>
        [Export ("displayDropDown")]
        private bool DisplayDropDown {
            get { return _displayDropDown; }
            set {
				WillChangeValue("displayDropDown");
                _displayDropDown = value;
				DidChangeValue("displayDropDown");
            }
        }

        /// <summary>
        /// The numeric values are tab indexes passed straight to SelectAt, so their order must
        /// match the tabs in tvConsoleSettings.
        /// </summary>
        public enum ConsoleTab {
            Unsupported = 0,
            VMName = 1,
            VMId = 2,
        }

        public VMwareVmrcConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public VMwareVmrcConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public VMwareVmrcConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "VMwareVmrcConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }
        public new VMwareVmrcConnectionSettingsView View { get { return (VMwareVmrcConnectionSettingsView)base.View; } }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private NSTabView tvConsoleSettings { get; set; }

        public override void AwakeFromNib() {
            base.AwakeFromNib();
			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;

			// Binds the field to the nested key path of the admin password, so edits go straight
			// into the connection model.
			this.pvPassword.TextField.Bind(new NSString("value"), this, "ConnectionModel.Connection.VMRC.AdminPassword", ObjectHelper.NSDictionaryEmpty);

            // Both observations share one handler, because the displayed tab depends on the
            // display mode and on the console type together.
            ObservingHandler.StartObserving(this, "ConnectionModel.Connection.DisplayMode", NSKeyValueObservingOptions.New, OnConsoleSettingsChanged);

			ObservingHandler.StartObserving(this, "ConnectionModel.Connection.VMRC.VMWareConsole", NSKeyValueObservingOptions.New, OnConsoleSettingsChanged);

            // Sets the tab for the values the connection already has; the handler ignores its
            // arguments, so nulls are accepted.
            OnConsoleSettingsChanged(null, null, null);
        }

        public override bool OnBeforeOKClick()
        {
            // A hostname is needed unless the host repository is used, and a VM id or name is
            // needed unless the user is prompted for the name. For example, hostname "esx1" with
            // no id, no name and no prompt is rejected.
            if ((string.IsNullOrEmpty(ConnectionModel.VMRC.Hostname) && !this.ConnectionModel.UseHostRepository) || (string.IsNullOrEmpty(ConnectionModel.VMRC.VMid) && string.IsNullOrEmpty(ConnectionModel.VMRC.VMName) && !ConnectionModel.VMRC.PromptForVMName))
            {
                UIManager.ShowWarningMessage(Properties.MsgResources.ServerNameAndVMNameVMIdIsRequired);
                return false;
            }

            // Only outside embedded mode, the field the console does not use is emptied:
            // Workstation keeps VMName and ESXiOrVcenter keeps VMid. Embedded mode keeps both.
            if (ConnectionModel.Connection.VMRC.VMWareConsole == VMWareConsoleType.Workstation && !ConnectionModel.OpenEmbedded)
            {
                ConnectionModel.VMRC.VMid = string.Empty;
            }
            else if (ConnectionModel.Connection.VMRC.VMWareConsole == VMWareConsoleType.ESXiOrVcenter && !ConnectionModel.OpenEmbedded)
            {
                ConnectionModel.VMRC.VMName = string.Empty;
            }

            return base.OnBeforeOKClick();
        }

        private void OnConsoleSettingsChanged(string keyPath, NSObject obj, NSDictionary change)
        {
            // Both embedded display modes force the VM id tab and set DisplayDropDown to false
            // whatever the console type is.
            if (this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.EmbeddedWindow || this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.EmbeddedTab)
            {
                SetConsoleTab(ConsoleTab.VMId);
                this.DisplayDropDown = false;
                return;
            }

            this.DisplayDropDown = true;

            // Any console type other than the two named ones selects tab 0, the Unsupported page.
            switch (ConnectionModel.Connection.VMRC.VMWareConsole) {
                case VMWareConsoleType.Workstation:
                    SetConsoleTab(ConsoleTab.VMName);
                    break;
                case VMWareConsoleType.ESXiOrVcenter:
                    SetConsoleTab(ConsoleTab.VMId);
                    break;
                default:
                    SetConsoleTab(ConsoleTab.Unsupported);
                    break;
            }
        }

        private void SetConsoleTab(ConsoleTab tab)
        {
            // The cast turns the enum into the tab index, for example ConsoleTab.VMId becomes
            // index 2.
            tvConsoleSettings.SelectAt((int)tab);
        }

        /// <summary>
        /// Disposes each outlet that is set and clears its reference; both checks make a second
        /// call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tvConsoleSettings != null)
            {
                tvConsoleSettings.Dispose();
                tvConsoleSettings = null;
            }
        }
    }
}

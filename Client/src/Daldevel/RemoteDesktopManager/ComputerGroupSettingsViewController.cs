/*
 * Edits the settings of computer, server, device, printer and workstation groups. It binds a
 * password field and a password quality view to ConnectionModel.GroupDetails and lets the user
 * pick a host for the group. OnBeforeOKClick uses the group type to decide whether the base checks
 * run at all.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using CoreGraphics;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(GroupComputerConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupServerConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupDeviceConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupPrinterConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupWorkstationConnectionTypeDescriptor))]
    [Register("ComputerGroupSettingsViewController")]
    public partial class ComputerGroupSettingsViewController : BaseGroupSettingsViewController
    {
        /// <summary>
        /// Group types that go through the base checks on OK; any other type is accepted at once.
        /// It adds the five computer-style types to the list used by GroupSettingsViewController.
        /// </summary>
        static readonly GroupConnectionType[] PasswordGroupSettingTypes = { GroupConnectionType.Folder, GroupConnectionType.Company, GroupConnectionType.Site, GroupConnectionType.Customer, GroupConnectionType.Identity, GroupConnectionType.Software, GroupConnectionType.ActiveDirectory, GroupConnectionType.Computer, GroupConnectionType.Server, GroupConnectionType.Device, GroupConnectionType.Printer, GroupConnectionType.Workstation };

        public ComputerGroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public ComputerGroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public ComputerGroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "ComputerGroupSettingsView", NSBundle.MainBundle)
        {
        }

        public new ComputerGroupSettingsView View => (ComputerGroupSettingsView) base.View;

        public override void AwakeFromNib()
        {
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            // Continuous updating writes GroupDetails.Password on every keystroke, not only when
            // editing ends, so the quality view bound to the same key refreshes as the user types.
            this.pvPassword.TextField.Bind("value".ToNSString(), this.ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.TextField.Bind("parsedValue".ToNSString(), this, "ParsedPassword", null);
            this.pqvPasswordQuality.Bind("Password".ToNSString(), this.ConnectionModel.GroupDetails, "Password", null);
            this.pvPassword.Bind("Connection".ToNSString(), this.ConnectionModel, "Connection", null);

            base.AwakeFromNib();
        }

        public override bool OnBeforeOKClick()
        {
            // Example: a Database group is not in the list, so this returns true without the base
            // checks; for a Server group, base.OnBeforeOKClick decides.
            if (!PasswordGroupSettingTypes.Contains(this.ConnectionModel.GroupDetails.GroupType))
                return true;            
            return base.OnBeforeOKClick();
        }

        [Action("butSelectComputerClick:")]
        void ButSelectComputerClick(NSObject sender)
        {
            // A null result leaves the current Host value unchanged.
            var host = Kernel.UIService.SelectHost(null);
            if(host != null)
                ConnectionModel.GroupDetails.Host = host;
        }
    }
}

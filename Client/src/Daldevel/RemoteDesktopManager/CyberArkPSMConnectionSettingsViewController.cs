/*
 * Checks the CyberArk PSM connection settings before the editor dialog accepts OK. The controller
 * keeps no state of its own: OnBeforeOKClick runs the base checks, then IsCyberArkConnectionValid,
 * and accepts only when both pass. It never changes the model.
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
    [Register("CyberArkPSMConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor))]
    public class CyberArkPSMConnectionSettingsViewController : BaseSettingsViewController
    {
        public CyberArkPSMConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkPSMConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public CyberArkPSMConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, AppKitConstants.NibName, NSBundle.MainBundle)
        {
        }

        public new CyberArkPSMConnectionSettingsView View => (CyberArkPSMConnectionSettingsView)base.View;

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!IsCyberArkConnectionValid())
                return false;

            return true;
        }

        /// <summary>
        /// Checks stop at the first missing value, show a warning naming it and return false, in
        /// this order: license level, host, privileged account, linked jump connection, component.
        /// </summary>
        private bool IsCyberArkConnectionValid()
        {
            if (!RegistrationManager.IsSiteOrBetter(RegistrationManager.Serial))
            {
                UIManager.ShowWarningMessage(MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
                return false;
            }

            // Host may stay empty only when UseHostRepository is set.
            if (string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.Host) && !this.ConnectionModel.UseHostRepository)
            {
                UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.PrivilegedAccount))
            {
                UIManager.ShowWarningMessage(MsgResources.ThePrivilegedAccountIsRequired);
                return false;
            }

            // The jump connection is compared only against null; its own settings are not
            // inspected here.
            if (this.ConnectionModel.CyberArkPSM.CyberArkJumpConnection == null)
            {
                UIManager.ShowWarningMessage(MsgResources.TheGatewayIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.Component))
            {
                UIManager.ShowWarningMessage(MsgResources.TheComponentIsRequired);
                return false;
            }

            return true;
        }

        [Action("ShowHelp:")]
        private void OnShowHelp(NSObject sender)
        {
            // Starts the user guide target with the CyberArk help link passed as the argument
            // string.
            System.Diagnostics.Process.Start(AppTools.UserGuideUrl, AppConfigurations.LinkForCyberArkHelpPage);
        }

        private void __UIBinding()
        {
        }
    }
}

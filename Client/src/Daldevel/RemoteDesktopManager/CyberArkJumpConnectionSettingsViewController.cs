/*
 * Edits the CyberArk jump connection settings of an entry. AwakeFromNib picks the credential mode
 * and fills a multiline component text from the model, the user edits through Cocoa bindings, and
 * OnBeforeOKClick validates the input and writes it back. The chosen mode lives in _mode and
 * changes only through SetMode, so key-value observers see each change. Both the validation and
 * the write-back read _mode. Components is one newline-separated string in the UI and is split
 * back into the model's component array on OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using AppKitConstants = Client.AppkitConstants;
using static Client.Enums;
using static Client.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkJumpConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(CyberArkJumpConnectionTypeDescriptor))]
    public class CyberArkJumpConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Cached NSArray of the credential-mode enum values, built on the first read of
        /// AvailableModes and reused afterwards.
        /// </summary>
        private NSArray _availableModes;
        private string _components;
        /// <summary>
        /// Current credential mode; it decides which fields validation requires and which fields
        /// OnBeforeOKClick blanks.
        /// </summary>
        private CyberArkAuthenticationCredentialMode _mode;
        [Outlet] private RDMPasswordView passwordView { get; set; }

        public CyberArkJumpConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkJumpConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public CyberArkJumpConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, AppKitConstants.NibName, NSBundle.MainBundle)
        {
        }

        public new CyberArkJumpConnectionSettingsView View => (CyberArkJumpConnectionSettingsView)base.View;

        [Export("availableModes")]
        private NSArray AvailableModes => _availableModes ?? (_availableModes = UIHelper.GetEnumValues<CyberArkAuthenticationCredentialMode>());

        [Export("components")]
        private string Components
        {
            get { return _components; }
            set
            {
                // The assignment is wrapped in KVO notifications so the bound text view refreshes
                // when code changes the value, as each += in AwakeFromNib does.
                WillChangeValue(AppKitConstants.Components);
                _components = value;
                DidChangeValue(AppKitConstants.Components);
            }
        }

        [Export("mode")]
        private EnumValueModel Mode
        {
            set
            {
                // A null model or an integer not defined in the enum falls back to AAM, so _mode
                // always holds a defined value.
                if (value == null || !Enum.IsDefined(typeof(CyberArkAuthenticationCredentialMode), value.Value))
                    SetMode(CyberArkAuthenticationCredentialMode.AAM);
                else
                    SetMode((CyberArkAuthenticationCredentialMode)value.Value);
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.passwordView.ShowToggleButton = true;
            this.passwordView.ShowOptionButton = true;
            // Continuous updating pushes each keystroke into the model instead of waiting for
            // editing to end.
            this.passwordView.TextField.Bind(AppKitConstants.Value, this, ConnectionModelPassword, new NSDictionary(AppKitConstants.ContinuouslyUpdatesValue, true));
            // Hidden is bound through the negate transformer, so the password view shows only
            // while the bound value is true.
            this.passwordView.Bind(AppKitConstants.Hidden, this, ConnectionModelPasswordView, new NSDictionary(AppKitConstants.NSValueTransformerNameBindingOption, AppKitConstants.NSNegateBooleanTransformerName));

            // Any stored credential data (the account-settings flag, username, domain or password)
            // selects username mode; only a fully blank credential set starts in AAM mode.
            if (this.ConnectionModel.CyberArkPSM.UseMyAccountSettings || !string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.Username) ||
                !string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.Domain) || !string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.Password))
            {
                SetMode(CyberArkAuthenticationCredentialMode.Username);
            }
            else
            {
                SetMode(CyberArkAuthenticationCredentialMode.AAM);
            }

            // Each stored component becomes one line ending in a newline, e.g. ["A", "B"] gives
            // "A\nB\n" where the platform newline is \n; string concatenation treats a null
            // Components as empty.
            if (!ArrayUtils.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.CyberArkPSMConnection.ComponentList))
            {
                foreach (var component in this.ConnectionModel.CyberArkPSM.CyberArkPSMConnection.ComponentList)
                {
                    this.Components += component + Environment.NewLine;
                }
            }
            else
            {
                // With no stored components, the text starts with one line holding the default
                // component name.
                this.Components +=PasswordManagementResources.SessionViewerPam_Psm_Component_Name + Environment.NewLine;
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Base checks and this dialog's validation both run before any model write below, so a
            // refused OK blanks nothing.
            if (!base.OnBeforeOKClick())
                return false;

            if (!IsCyberArkConnectionValid())
                return false;

            // Fields of the mode not chosen are blanked: AAM drops the account-settings flag,
            // username, domain and password, and username mode drops the AAM connection ID.
            if (this._mode == CyberArkAuthenticationCredentialMode.AAM)
            {
                this.ConnectionModel.CyberArkPSM.UseMyAccountSettings = false;
                this.ConnectionModel.CyberArkPSM.Username = string.Empty;
                this.ConnectionModel.CyberArkPSM.Domain = string.Empty;
                this.ConnectionModel.CyberArkPSM.Password = string.Empty;
            }
            else
            {
                this.ConnectionModel.CyberArkPSM.CyberArkAAMConnectionID = string.Empty;
            }

            // Splits on the platform newline and drops blank or whitespace-only lines without
            // trimming the rest, e.g. "A\n\n B\n" gives ["A", " B"]; a null Components yields an
            // empty array.
            this.ConnectionModel.CyberArkPSM
                .CyberArkPSMConnection.ComponentList = (this.Components
                ?.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                .Where(c => !string.IsNullOrWhiteSpace(c)).ToArray()) ?? new string[0];

            return true;
        }

        /// <summary>
        /// Checks stop at the first failure, which shows its own message and returns false, in this
        /// order: license level, server (not needed when the host repository is used), mode
        /// credentials, template name, components.
        /// </summary>
        private bool IsCyberArkConnectionValid()
        {
            if (!RegistrationManager.IsSiteOrBetter(RegistrationManager.Serial))
            {
                UIManager.ShowWarningMessage(MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.CyberArkServer) && !this.ConnectionModel.UseHostRepository)
            {
                UIManager.ShowWarningMessage(MsgResources.TheCyberArkServerIsRequired);
                return false;
            }

            // AAM mode needs a linked AAM connection; username mode needs a username and password
            // unless the account settings are used. Domain is not checked.
            if (this._mode == CyberArkAuthenticationCredentialMode.AAM)
            {
                if (this.ConnectionModel.CyberArkPSM.CyberArkAAMConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);

                    return false;
                }
            }
            else if (this._mode == CyberArkAuthenticationCredentialMode.Username)
            {
                if (!this.ConnectionModel.CyberArkPSM.UseMyAccountSettings)
                {
                    if (string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.Username))
                    {
                        UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);

                        return false;
                    }

                    if (string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.Password))
                    {
                        UIManager.ShowWarningMessage(MsgResources.ThePasswordIsRequired);

                        return false;
                    }
                }
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.CyberArkPSM.TemplateName))
            {
                UIManager.ShowWarningMessage(MsgResources.TheTemplateIsRequired);

                return false;
            }

            // Whitespace-only text counts as no components, matching the blank-line filter applied
            // on OK.
            if (string.IsNullOrWhiteSpace(this.Components))
            {
                UIManager.ShowWarningMessage(MsgResources.AtLeastOneComponentMustBeEntered);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Every mode change goes through here so observers of the mode key are notified around the
        /// write.
        /// </summary>
        private void SetMode(CyberArkAuthenticationCredentialMode value)
        {
            WillChangeValue(AppKitConstants.Mode);
            this._mode = value;
            DidChangeValue(AppKitConstants.Mode);
        }

        [Action("BrowseTemplate:")]
        private void OnTemplateBrowse(NSObject sender)
        {
            // Offers only non-local templates of the RDP-configured connection type.
            var ret = Kernel.UIService.ShowSelectTemplate(Kernel.TemplateService.Templates
                .Where(t => !t.LocalTemplate && t.ConnectionType == ConnectionType.RDPConfigured).ToArray(), false, false,
                false);

            // Cancelling the picker leaves TemplateID unchanged.
            if (ret.Result != DialogResult.OK)
                return;

            ConnectionModel.CyberArkPSM.TemplateID = ret.TemplateId;
        }

        [Action("ShowHelp:")]
        private void OnShowHelp(NSObject sender)
        {
            System.Diagnostics.Process.Start(AppTools.UserGuideUrl, AppConfigurations.LinkForCyberArkHelpPage);
        }

        /// <summary>
        /// Disposes the password view outlet and clears the reference; a later call finds null and
        /// does nothing.
        /// </summary>
        private void __UIBinding()
        {
            if (this.passwordView != null)
            {
                this.passwordView.Dispose();
                this.passwordView = null;
            }
        }

        /// <summary>
        /// True when the given enum value model holds the same integer as the current mode.
        /// </summary>
        private bool IsMode(EnumValueModel mode)
        {
            return mode.Value == (int)this._mode;
        }
    }
}

/*
 * Drives a dialog that collects an Azure MFA mode, phone number, country code and extension
 * through Cocoa bindings. Each bound property raises key-value change notifications around its
 * write so bound controls refresh. Setting the phone, country code or configure-later flag
 * recomputes CanSave, which AwakeFromNib binds to the host's OK button. Choosing a mode maps the
 * chosen EnumValueModel back to the enum and shows the extension field only for ServiceComponent.
 * The configure-later checkbox is built in code, handed to the host through
 * AdditionalDialogControls, and hidden unless the constructor allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AzureMFAConfigurationViewController")]
    public class AzureMFAConfigurationViewController : BaseViewController
    {
        public AzureMFAConfigurationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AzureMFAConfigurationViewController(NSCoder coder) : base(coder)
        {
        }

        public AzureMFAConfigurationViewController(bool canConfigureLater = false) : base("AzureMFAConfigurationViewController", NSBundle.MainBundle)
        {
            // Field initializers run before this body, so the checkbox already exists here; with
            // the default false it stays hidden, though the CanConfigureLater property itself is
            // left unchanged.
            _chkCanConfigureLater.Hidden = !canConfigureLater;
        }

        #region Controls

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        /// <summary>
        /// Created in code rather than loaded from the nib; its switch style, title and binding to
        /// canConfigureLater are set in AwakeFromNib.
        /// </summary>
        private readonly NSButton _chkCanConfigureLater = new NSButton();

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _chkCanConfigureLater };

        #endregion

        #region Read-Only Properties

        public new AzureMFAConfigurationView View => (AzureMFAConfigurationView)base.View;

        /// <summary>
        /// Holds the enum's zero value until the selection setter first runs.
        /// </summary>
        public AzureMFAMode AzureMFAMode => _azureMFAMode;
        private AzureMFAMode _azureMFAMode;

        #endregion

        #region Bindings Collections

        [Export("availableAzureMFAModes")]
        NSArray AvailableAzureMFAModes => _availableAzureMFAModes ?? (_availableAzureMFAModes = UIHelper.GetEnumValues<AzureMFAMode>());
        private NSArray _availableAzureMFAModes;

        #endregion

        #region Bindings Selection

        /// <summary>
        /// Binding for azure mfa mode enum combo
        /// </summary>
        [Export("azureMFAMode")]
        EnumValueModel SelectedAzureMFAMode
        {
            get
            {
                // Compares each entry's integer Value with the current mode and returns null when
                // none matches, which leaves the bound combo empty.
                return AvailableAzureMFAModes.ToManagedArray<EnumValueModel>().FirstOrDefault(a => a.Value == (int)_azureMFAMode);
            }
            set
            {
                WillChangeValue("azureMFAMode");

                // A null selection or an integer outside the enum falls back to
                // PrivilegedAuthentication, so the stored mode is always a defined value.
                if (value != null && Enum.IsDefined(typeof(AzureMFAMode), value.Value))
                {
                    _azureMFAMode = (AzureMFAMode)value.Value;
                }
                else
                {
                    _azureMFAMode = Daldevel.RemoteDesktopManager.AzureMFAMode.PrivilegedAuthentication;
                }

                // Updated between the will/did notifications so observers of the mode also see the
                // extension field appear, only for ServiceComponent.
                ExtensionVisible = _azureMFAMode == AzureMFAMode.ServiceComponent;

                DidChangeValue("azureMFAMode");
            }
        }

        /// <summary>
        /// Is the Save button enabled
        /// </summary>
        [Export("canSave")]
        private bool CanSave
        {
            get
            {
                return _canSave;
            }
            set
            {
                WillChangeValue("canSave");
                _canSave = value;
                DidChangeValue("canSave");
            }
        }
        private bool _canSave;

        /// <summary>
        /// Country Code for the SMS or phone call
        /// </summary>
        [Export("countryCode")]
        public string CountryCode
        {
            get
            {
                return _countryCode;
            }
            set
            {
                WillChangeValue("countryCode");
                _countryCode = value;

                // Save is allowed when configuring later, otherwise only with both fields filled:
                // Phone "" and CountryCode "1" gives false, Phone "5550100" and CountryCode "1"
                // gives true.
                CanSave = CanConfigureLater || (!String.IsNullOrEmpty(Phone) && !String.IsNullOrEmpty(CountryCode));

                DidChangeValue("countryCode");
            }
        }
        /// <summary>
        /// Starts as "1", so by default only a phone number is still needed before saving.
        /// </summary>
        private string _countryCode = "1";


        /// <summary>
        /// Extension number for a phone call
        /// </summary>
        [Export("extension")]
        public string Extension
        {
            get
            {
                return _extension;
            }
            set
            {
                WillChangeValue("extension");
                _extension = value;
                DidChangeValue("extension");
            }
        }
        private string _extension = String.Empty;

        /// <summary>
        /// Extension field should be visible
        /// </summary>
        [Export("extensionVisible")]
        public bool ExtensionVisible
        {
            get
            {
                return _extensionVisible;
            }
            set
            {
                WillChangeValue("extensionVisible");
                _extensionVisible = value;
                DidChangeValue("extensionVisible");
            }
        }
        private bool _extensionVisible = false;

        /// <summary>
        /// Can configure the account later
        /// </summary>
        [Export("canConfigureLater")]
        public bool CanConfigureLater
        {
            get
            {
                return _canConfigureLater;
            }
            // Written by the checkbox binding through the exported key rather than by outside
            // callers.
            private set
            {
                WillChangeValue("canConfigureLater");
                _canConfigureLater = value;

                // Turning the flag off re-applies the phone and country code rule, which can
                // disable Save again.
                CanSave = _canConfigureLater || (!String.IsNullOrEmpty(Phone) && !String.IsNullOrEmpty(CountryCode));

                DidChangeValue("canConfigureLater");
            }
        }
        private bool _canConfigureLater = false;

        /// <summary>
        /// Phone number to configure MFA
        /// </summary>
        [Export("phone")]
        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                WillChangeValue("phone");
                _phone = value;

                // CanSave starts false and changes only in these setters, so the OK button stays
                // disabled until one of them runs.
                CanSave = CanConfigureLater || (!String.IsNullOrEmpty(Phone) && !String.IsNullOrEmpty(CountryCode));

                DidChangeValue("phone");
            }
        }
        private string _phone = String.Empty;

        #endregion

        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Image = ImageResources.DashboardAzureMFALarge;
            hvHeaderView.ImageBackgroundVisible = true;
            hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmAzureMFAConfiguration_WizardTitle;
            DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butSave;
            // The OK button's enabled state follows canSave from here on, rather than being set
            // directly.
            DialogHost.OKButton.Bind("enabled".ToNSString(), this, "canSave", ObjectHelper.NSDictionaryEmpty);

            _chkCanConfigureLater.SetButtonType(NSButtonType.Switch);
            _chkCanConfigureLater.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblConfigureLaterByUser;

            // Two-way binding: ticking the box calls the private CanConfigureLater setter, which
            // recomputes CanSave.
            _chkCanConfigureLater.Bind("value", this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);
        }

        #endregion
    }
}

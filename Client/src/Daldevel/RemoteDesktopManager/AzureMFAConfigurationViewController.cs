/*
 * Backs the Azure MFA configuration dialog: the nib's controls bind through key-value coding to
 * the exported properties, and every setter wraps its change in WillChangeValue/DidChangeValue so
 * bound controls refresh. The phone, country code and configure-later setters each recompute
 * canSave, and AwakeFromNib binds canSave to the dialog's OK button, which it retitles Save. The
 * chosen mode arrives through the write-only azureMFAMode binding, is read back by callers through
 * AzureMFAMode, and decides whether the extension field is shown. The configure-later checkbox is
 * built in code, made visible only when the constructor allows it, and handed to the dialog
 * through AdditionalDialogControls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.DependencyInjection;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Messaging;
using Daldevel.RemoteDesktopManager.Messaging;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AzureMFAConfigurationViewController")]
    public class AzureMFAConfigurationViewController : BaseViewController
    {
        #region Variables

        [Outlet] HeaderView hvHeaderView;

        private NSArray _availableAzureMFAModes;
        /// <summary>
        /// Holds default(AzureMFAMode) until the azureMFAMode binding first writes it.
        /// </summary>
        private AzureMFAMode _azureMFAMode;
        private bool _canConfigureLater;
        private bool _canSave;
        /// <summary>
        /// Starts as "1", so only the phone is needed before Save is enabled.
        /// </summary>
        private string _countryCode = "1";        
        private string _extension = string.Empty;

        private bool _extensionVisible;
        private string _phone = string.Empty;

        private readonly NSButton _canConfigureLaterButton = new NSButton();
        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public AzureMFAConfigurationViewController(IntPtr handle) : base(handle)
        {

        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public AzureMFAConfigurationViewController(NSCoder coder) : base(coder)
        {

        }

        // Call to load from the XIB/NIB file
        public AzureMFAConfigurationViewController(bool canConfigureLater = false) : base("AzureMFAConfigurationView", NSBundle.MainBundle)
        {
            // The flag only decides whether the checkbox is visible; its checked state is tied to
            // canConfigureLater by the binding set up in AwakeFromNib.
            _canConfigureLaterButton.Hidden = !canConfigureLater;
        }
        #endregion

        #region Properties

        /// <summary>
        /// A new array is returned on each read, but it always holds the same checkbox instance, so
        /// the type, title and binding set in AwakeFromNib carry over.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { _canConfigureLaterButton };

        public AzureMFAMode AzureMFAMode => _azureMFAMode;

        [Export("canConfigureLater")]
        public bool CanConfigureLater
        {
            get { return _canConfigureLater; }
            // Private in C#, yet the checkbox's value binding writes it through the exported key;
            // while it is true, Save stays enabled whatever the phone and country code hold.
            private set
            {
                WillChangeValue("canConfigureLater");
                _canConfigureLater = value;
                // Save rule: configure-later checked, or both phone and country code non-empty.
                // With the default country code "1" and an empty phone CanSave is false; entering
                // "123" as phone makes it true; clearing the country code makes it false again
                // unless configure-later is checked.
                CanSave = _canConfigureLater || (!string.IsNullOrEmpty(Phone) && !string.IsNullOrEmpty(CountryCode));
                DidChangeValue("canConfigureLater");
            }
        }

        [Export("countryCode")]
        public string CountryCode
        {
            get { return this._countryCode; }
            set
            {
                WillChangeValue("countryCode");
                this._countryCode = value;
                // Same rule as the other setters; the canSave notifications nest inside this
                // property's own pair.
                CanSave = _canConfigureLater || (!string.IsNullOrEmpty(Phone) && !string.IsNullOrEmpty(CountryCode));
                DidChangeValue("countryCode");
            }
        }
        [Export("extension")]
        public string Extension
        {
            get { return _extension; }
            set
            {
                // The extension plays no part in the Save rule, so changing it leaves CanSave
                // untouched.
                WillChangeValue("extension");
                _extension = value;
                DidChangeValue("extension");
            }
        }
        [Export("extensionVisible")]
        public bool ExtensionVisible
        {
            get { return _extensionVisible; }
            set
            {
                WillChangeValue("extensionVisible");
                _extensionVisible = value;
                DidChangeValue("extensionVisible");

            }
        }
        [Export("phone")]
        public string Phone
        {
            get { return this._phone; }
            set
            {
                WillChangeValue("phone");
                this._phone = value;
                CanSave = _canConfigureLater || (!string.IsNullOrEmpty(Phone) && !string.IsNullOrEmpty(CountryCode));
                DidChangeValue("phone");
            }
        }
        public AzureMFAConfigurationView View => (AzureMFAConfigurationView)base.View;
       
        #endregion

        #region Properties Bindings

        [Export("availableAzureMFAModes")]
        NSArray AvailableAzureMFAModes
        {
            get
            {
                // Built on first read and cached, so the bound list gets the same array for the
                // controller's lifetime.
                if (_availableAzureMFAModes == null)
                {
                    _availableAzureMFAModes = UIHelper.GetEnumValues<AzureMFAMode>(null);
                }
                return _availableAzureMFAModes;
            }
        }

        /// <summary>
        /// Setter only: the binding pushes the selection in here, and code reads the result through
        /// AzureMFAMode.
        /// </summary>
        [Export("azureMFAMode")]
        EnumValueModel azureMFAMode
        {
            set
            {
                WillChangeValue("azureMFAMode");

                // A null selection, or a Value that is not a defined AzureMFAMode member, falls
                // back to Text, so after any write _azureMFAMode holds a defined member.
                if (value == null || !Enum.IsDefined(typeof(AzureMFAMode), value.Value))
                {
                    _azureMFAMode = AzureMFAMode.Text;
                }
                else
                {
                    _azureMFAMode = (AzureMFAMode)value.Value;
                }
                // Only OneWayVoiceOffice shows the extension field; switching to any other mode
                // hides it but keeps the entered extension text.
                this.ExtensionVisible = _azureMFAMode == AzureMFAMode.OneWayVoiceOffice;
                DidChangeValue("azureMFAMode");
            }
        }

        [Export("canSave")]
        bool CanSave
        {
            get
            {
                return this._canSave;
            }
            set
            {
                WillChangeValue("canSave");
                _canSave = value;
                DidChangeValue("canSave");
            }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.DashboardAzureMFALarge;
            hvHeaderView.ImageBackgroundVisible = true;
            hvHeaderView.Title = UIResources.FrmAzureMFAConfiguration_WizardTitle;

            DialogHost.OKButton.Title = UIResources.butSave;
            // Binding enabled to canSave makes the Save button follow the rule recomputed in the
            // phone, country code and configure-later setters.
            DialogHost.OKButton.Bind("enabled", this, "canSave", ObjectHelper.NSDictionaryEmpty);

            // The checkbox is not in the nib, so its switch style, title and two-way value binding
            // are set here once the nib has woken.
            _canConfigureLaterButton.SetButtonType(NSButtonType.Switch);
            _canConfigureLaterButton.Title = UIResources.lblConfigureLaterByUser;
            _canConfigureLaterButton.Bind("value", this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);
        }

        /// <summary>
        /// Compares the entry's integer Value with the current mode cast to int.
        /// </summary>
        bool IsSelected(EnumValueModel enumValue)
        {
            return enumValue.Value == (int)_azureMFAMode;
        }
    }
}

/*
 * Edits the password server sign-in values (organization ID, user name, password, private vault
 * key and list mode), taken either from the user's own settings or from a given connection. The
 * constructor loads these values, and the bindings set up in AwakeFromNib then keep the password
 * fields in step with the exported properties through key-value observing. Every setter rechecks
 * whether OK may be enabled, so the button follows each edit. When a connection is given and does
 * not use the user's own settings, all controls are disabled. OK writes values back only in the
 * user-settings case, and Credential builds a credential object from the current state.
 */
#region Imports

using System;
using System.Linq;
using AppKit;
using Foundation;
using Core.Graphics;
using Core.Structs;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Client.ViewControllers;
using Client.Models;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.CredentialResolverTypeDescriptors.Resolvers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AuthAnvilPasswordServerMyAccountSettingsViewController")]
	public class AuthAnvilPasswordServerMyAccountSettingsViewController : BaseViewController
	{
        /// <summary>
        /// Null means values are read from and saved to the user settings. Otherwise the
        /// connection's UseMyAccountSettings flag picks the source and decides whether editing is
        /// allowed.
        /// </summary>
        private readonly CredentialsConnection _Connection;

		public AuthAnvilPasswordServerMyAccountSettingsViewController (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AuthAnvilPasswordServerMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

        /// <summary>
        /// Loads values at once, before any view exists, so the setters must cope with a null
        /// DialogHost. The handle and coder constructors leave _Connection null and behave as the
        /// user-settings case.
        /// </summary>
        public AuthAnvilPasswordServerMyAccountSettingsViewController (CredentialsConnection connection = null) : base("AuthAnvilPasswordServerMyAccountSettingsViewController", NSBundle.MainBundle)
        {
            this._Connection = connection;

            this.LoadDataInControls();
        }

        [Outlet]
        HeaderView hvHeaderView { get; set; }
        [Outlet]
        RDMPasswordView pvPassword{ get; set; }
        [Outlet]
        RDMPasswordView pvPrivateVaultKey { get; set; }

        /// <summary>
        /// Disposes and nulls each outlet. Because of the null checks, a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }

            if (this.pvPrivateVaultKey != null)
            {
                this.pvPrivateVaultKey.Dispose();
                this.pvPrivateVaultKey = null;
            }

            if (this.hvHeaderView != null)
            {
                this.hvHeaderView.Dispose();
                this.hvHeaderView = null;
            }
        }

        /// <summary>
        /// Built once from the enum values and then cached. The Mode getter searches this list.
        /// </summary>
        [Export("availableModes")]
        NSArray AvailableModes
        {
            get
            {
                if (this._AvailableModes == null)
                {
                    this._AvailableModes = UIHelper.GetEnumValues<AuthAnvilPasswordServerListMode>();
                }

                return this._AvailableModes;
            }
        }

        [Export("controlsEnabled")]
        public bool ControlsEnabled
        {
            get => this._ControlsEnabled;
            // Also announces privateVaultKeyControlsEnabled, because that value reads
            // _ControlsEnabled. Without this, the key field's enabled binding would keep its old
            // state.
            set { this.WillChangeValue ("controlsEnabled"); this.WillChangeValue ("privateVaultKeyControlsEnabled"); this._ControlsEnabled = value; this.DidChangeValue ("privateVaultKeyControlsEnabled"); this.DidChangeValue ("controlsEnabled"); }
        }

        [Export("privateVaultKeyControlsEnabled")]
        bool PrivateVaultKeyControlsEnabled => this._ControlsEnabled && this.PrivateVaultKeyEnabled;

        [Export("mode")]
        EnumValueModel Mode
        {
            // Returns the list entry whose Value equals _Mode cast to int, or null when no entry
            // matches.
            get => this.AvailableModes.ToManagedArray<EnumValueModel>().FirstOrDefault(m => m.Value == (int) this._Mode);
            // A null model, or a Value that the enum does not define, falls back to Unknown, which
            // also disables the key field. Going through SetMode keeps the dependent keys
            // notified.
            set { this.SetMode(value != null && Enum.IsDefined(typeof(AuthAnvilPasswordServerListMode), value.Value) ? (AuthAnvilPasswordServerListMode)value.Value : AuthAnvilPasswordServerListMode.Unknown); }
        }

        [Export("organizationID")]
        int OrganizationID
        {
            get => this._OrganizationID;
            // Like the other field setters, it wraps the change in Will/DidChangeValue so bound
            // controls refresh, and rechecks the OK button inside that pair.
            set { this.WillChangeValue ("organizationID"); this._OrganizationID = value; this.UpdateOKButToggle(); this.DidChangeValue ("organizationID"); }
        }

        [Export("password")]
        string Password
        {
            get => this._Password;
            set { this.WillChangeValue("password"); this._Password = value; this.UpdateOKButToggle(); this.DidChangeValue("password"); }
        }

        [Export("privateVaultKey")]
        string PrivateVaultKey
        {
            get => this._PrivateVaultKey;
            set { this.WillChangeValue ("privateVaultKey"); this._PrivateVaultKey = value; this.UpdateOKButToggle(); this.DidChangeValue ("privateVaultKey"); }
        }

        [Export("privateVaultKeyEnabled")]
        bool PrivateVaultKeyEnabled => this._Mode != AuthAnvilPasswordServerListMode.Unknown;

        [Export("userName")]
        string UserName
        {
            get => this._UserName;
            set { this.WillChangeValue("userName"); this._UserName = value; this.UpdateOKButToggle(); this.DidChangeValue("userName"); }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Null when the view is not hosted in a dialog, so the button setup is skipped.
            if (this.DialogHost != null)
            {
                this.DialogHost.OtherButtonVisible = true;
                this.DialogHost.OtherButton.Title = UIResources.butClear;
            }

            this.hvHeaderView.Image = ImageResources.CredentialAuthAnvilPasswordServerLarge;
            this.hvHeaderView.Title = UIResources.FrmAuthAnvilPasswordServerMyAccountSettings_WizardTitle;

			this.pvPassword.ShowToggleButton = true;
            this.pvPassword.ShowOptionButton = true;
            // Continuous updates push each keystroke into the Password setter, so OK follows
            // typing rather than waiting for editing to end.
            this.pvPassword.TextField.Bind("value", this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.Bind("enabled", this, "controlsEnabled", ObjectHelper.NSDictionaryEmpty);

            this.pvPrivateVaultKey.ShowToggleButton = true;
            this.pvPrivateVaultKey.ShowOptionButton = true;
            this.pvPrivateVaultKey.TextField.Bind("value", this, "privateVaultKey", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPrivateVaultKey.Bind("enabled", this, "controlsEnabled", ObjectHelper.NSDictionaryEmpty);
            // This second enabled binding replaces the first and combines both conditions, so the
            // key field is enabled only when both controlsEnabled and privateVaultKeyEnabled are true.
            this.pvPrivateVaultKey.Bind("enabled", this, "privateVaultKeyControlsEnabled", ObjectHelper.NSDictionaryEmpty);

            // Values may have been loaded before DialogHost existed, when the null check skipped
            // the buttons, so the state is computed again here.
            this.UpdateOKButToggle();
        }

        /// <summary>
        /// Uses the property setters rather than the fields, so each value raises change
        /// notifications and the OK check. The mode goes through SetMode.
        /// </summary>
        public void LoadDataInControls()
        {
			if (this._Connection == null || this._Connection.UseMyAccountSettings)
			{
	            this.OrganizationID = Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerOrganizationID;
                this.UserName = Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerUsername;
                this.Password = Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerPassword;
                this.PrivateVaultKey = Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerPrivateVaultKey;
                this.SetMode(Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerListMode);
            }
            else
            {
                this.OrganizationID = this._Connection.AuthAnvilPasswordServerOrganizationID;
                this.UserName = this._Connection.AuthAnvilPasswordServerUsername;
                this.Password = this._Connection.AuthAnvilPasswordServerPassword;
                this.PrivateVaultKey = this._Connection.AuthAnvilPasswordServerPrivateVaultKey;
                this.SetMode(this._Connection.AuthAnvilPasswordServerListMode);
            }
        }

        /// <summary>
        /// Stops if the base refuses. Values are saved only in the user-settings case, and the key
        /// is stored as empty when the mode is Unknown. In the connection case it returns true
        /// without writing anything; the values stay available through Credential.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (this._Connection == null || this._Connection.UseMyAccountSettings)
            {
                Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerOrganizationID = this._OrganizationID;
                Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerUsername = this._UserName;
                Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerPassword = this._Password;
                Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerListMode = this._Mode;
                Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerPrivateVaultKey = this.PrivateVaultKeyEnabled ? this._PrivateVaultKey : string.Empty;
                Kernel.DataSourceService.SaveUserSettings();
            }

            return true;
        }

        /// <summary>
        /// Resets through the setters so the bound fields clear. Organization ID goes to 1, not 0.
        /// Returns false after the reset.
        /// </summary>
        public override bool OnBeforeOtherClick()
        {
            if (!base.OnBeforeOtherClick())
                return false;

            this.OrganizationID = 1;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.PrivateVaultKey = string.Empty;
            this.SetMode(AuthAnvilPasswordServerListMode.Unknown);

            return false;
        }

        /// <summary>
        /// An explicit cast, so it throws InvalidCastException if the base view is of another type.
        /// </summary>
        public AuthAnvilPasswordServerMyAccountSettingsView View => (AuthAnvilPasswordServerMyAccountSettingsView) base.View;

        public AuthAnvilPasswordServerCredential Credential
        {
            get
            {
                // Same rule as when saving: the key is empty whenever the mode is Unknown.
                string privateVaultKey = this.PrivateVaultKeyEnabled ? this._PrivateVaultKey : string.Empty;
                return new AuthAnvilPasswordServerCredential(this._OrganizationID, this._UserName, this._Password, this._Mode, privateVaultKey);
            }
        }

        /// <summary>
        /// OK is enabled when user name and password are both empty, or both filled and the key is
        /// valid. Example: user "a" with an empty password is neither case, so OK is off. User "a"
        /// with password "b", a mode other than Unknown and an empty key is also off.
        /// </summary>
        void UpdateOKButToggle()
        {
			var twoFieldsEmpty = string.IsNullOrEmpty(this._UserName) && string.IsNullOrEmpty(this._Password);
			var twoFieldsFilled = !string.IsNullOrEmpty(this._UserName) && !string.IsNullOrEmpty(this._Password);
			var privateVaultKeyValid = !this.PrivateVaultKeyEnabled || !string.IsNullOrEmpty(this._PrivateVaultKey);
			
			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Enabled = twoFieldsEmpty || (twoFieldsFilled && privateVaultKeyValid);
			}
			
			// With a connection, Clear is always disabled. Editing follows UseMyAccountSettings.
			// Setting ControlsEnabled does not call back into this method, so there is no loop.
			if (this._Connection != null)
			{
				if (this.DialogHost != null)
				{
					this.DialogHost.OtherButton.Enabled = false;
				}
				
				this.ControlsEnabled = this._Connection.UseMyAccountSettings;
			}
		}

        /// <summary>
        /// Announces mode and both derived keys around the change, since all of them read _Mode.
        /// The OK check runs inside, so the key requirement follows the new mode.
        /// </summary>
        void SetMode(AuthAnvilPasswordServerListMode mode)
        {
            this.WillChangeValue("mode");
            this.WillChangeValue("privateVaultKeyEnabled");
            this.WillChangeValue("privateVaultKeyControlsEnabled");
            this._Mode = mode;
            this.UpdateOKButToggle();
            this.DidChangeValue("privateVaultKeyControlsEnabled");
            this.DidChangeValue("privateVaultKeyEnabled");
            this.DidChangeValue("mode");
        }

        NSArray _AvailableModes;
        /// <summary>
        /// Starts true, so controls stay editable unless a connection turns them off.
        /// </summary>
        bool _ControlsEnabled = true;
        AuthAnvilPasswordServerListMode _Mode;
        int _OrganizationID;
        string _Password;
        string _PrivateVaultKey;
        string _UserName;
    }
}

/*
 * Edits an RSA SecurID user name and PIN in a GTK view and copies them between two entry controls
 * and a DataSourceUserSettings object. The public constructor creates a Builder and hands it to
 * the private one, which binds and translates the controls, then wraps the PIN entry. The load,
 * save and clear overrides act on the settings object passed in, while the save location goes to
 * the shared DataSourceManager.UserSettings.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Object = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.MyAccountSettings.Credentials
{
    /// <summary>
    /// Stores the RSA SecurID user name and PIN for the current user. No entry-supplied values are
    /// handled here.
    /// </summary>
    public class RSASecurIDMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region Controls

        /// <summary>
        /// Set by builder.Autoconnect in the constructor, matched by field name, so it is null
        /// before that call.
        /// </summary>
        [Object] private readonly Entry txtUsername;

        /// <summary>
        /// Has no Object attribute, so Autoconnect skips it and the constructor builds it by hand.
        /// </summary>
        private readonly PasswordEntry txtPIN;

        #endregion

        #region Constructors

        public RSASecurIDMyAccountSettingsView(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private RSASecurIDMyAccountSettingsView(ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(RSASecurIDMyAccountSettingsView)))
        {
            // Must run first, because Translate and the later steps need the bound controls.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // The policy flag can hide the reveal button for every user.
            PasswordVisibilityButton visibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPIN"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings,
            };

            // A hidden button is passed as null, so the PIN entry gets no reveal control at all.
            this.txtPIN = new PasswordEntry(builder.GetRawOwnedObject("txtPIN"),
                visibilityButton.Visible ? visibilityButton : null);

            this.SetControlStates();
        }

        #endregion

        #region Methods
        /// <summary>
        /// An empty PIN always passes, even with a user name. A PIN without a user name blocks the
        /// save.
        /// </summary>
        public override bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(this.txtPIN.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                // The message is shown before false is returned, so a blocked save always tells
                // the user why.
                UIManager.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUserNameIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Empties only the controls, while ClearSettings below empties the stored values.
        /// </summary>
        public override void ClearCredentials()
        {
            this.txtPIN.Password = string.Empty;
            this.txtUsername.Text = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.RSASecurIDUsername = string.Empty;
            userSettings.RSASecurIDPin = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.RSASecurIDUsername;
            this.txtPIN.Password = userSettings.RSASecurIDPin;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.RSASecurIDUsername = this.txtUsername.Text;
            userSettings.RSASecurIDPin = this.txtPIN.Password;
        }

        /// <summary>
        /// Writes to the global user settings, not to an object passed in like the other overrides.
        /// </summary>
        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.RSASecurIDSaveLocation = saveLocation;
        }
        #endregion
    }
}

/*
 * Collects a Google Authenticator login: an account name, a secret key in a password entry with a
 * reveal button, and optionally a trust-this-device choice. The caller reads these back through
 * Key, Account and TrustThisDevice. OK stays enabled only while a key is entered.
 */
namespace Client.Windows.TwoFactorAuthentication
{
    using System;
    using Client.Helpers;
    using Client.Windows;
    using Client.Views.Controls;
    using Gtk;
    using Client.Views.Controls;

    public class GoogleAuthenticatorLoginWindow : BaseModalDialog
    {
        // Widgets
        #pragma warning disable CS0649, CS8618
        [Builder.Object]
        private readonly Image imgGoogleAuthenticator;

        [Builder.Object]
        private readonly Image imgShowPassword;

        [Builder.Object]
        private readonly Entry txtAccount;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRevealPassword;

        /// <summary>
        /// This field is not bound by Builder.Object. Instead, the constructor wraps the raw
        /// txtSecretKey widget together with a visibility button built on butRevealPassword.
        /// </summary>
        private readonly PasswordEntry txtSecretKey;

        [Builder.Object]
        private readonly CheckButton chkTrustDevice;

        private readonly bool showTrustThisDevice;

        public GoogleAuthenticatorLoginWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Only this constructor sets the trust checkbox's visibility; the parameterless
        /// constructor leaves it as the builder defines it.
        /// </summary>
        public GoogleAuthenticatorLoginWindow(bool showTrustThisDevice) : this(BuilderHelper.CreateBuilder())
        {
            this.showTrustThisDevice = showTrustThisDevice;
            chkTrustDevice.Visible = this.showTrustThisDevice;
        }

        // Attributes
        private bool isRevealed;

        // Constructors
        private GoogleAuthenticatorLoginWindow(Builder builder) : base(builder.GetRawOwnedObject("GoogleAuthenticatorLoginWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.txtSecretKey = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword")));
        }

        // Public properties
        public string Key
        {
            // Key reads and writes the PasswordEntry's Password rather than the raw widget text.
            get => this.txtSecretKey.Password;
            set => this.txtSecretKey.Password = value;
        }

        public string Account
        {
            get => this.txtAccount.Text;
            set => this.txtAccount.Text = value;
        }

        public bool TrustThisDevice
        {
            get => this.chkTrustDevice.Active;
            set => this.chkTrustDevice.Active = value;
        }

        /// <summary>
        /// OK is disabled while Key is null or empty, so an empty secret cannot be submitted.
        /// </summary>
        private void OnKeyChange(object sender, EventArgs args)
        {
            this.butOk.Sensitive = !string.IsNullOrEmpty(Key);
        }
    }
}

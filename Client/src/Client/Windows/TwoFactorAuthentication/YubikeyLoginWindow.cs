/*
 * Prompts for a YubiKey value at login, masked in a password entry, with an optional
 * trust-this-device checkbox. The caller reads Yubikey and TrustThisDevice after an Ok response.
 */
namespace Client.Windows.TwoFactorAuthentication
{
    using System;
    using Client.Helpers;
    using Client.Windows;
    using Gtk;
    using Client.Views.Controls;

    public class YubikeyLoginWindow : BaseModalDialog
    {
        // Widgets
        #pragma warning disable CS0649, CS8618
        [Builder.Object]
        private readonly Image imgYubikeyFactor;

        [Builder.Object]
        private readonly Image imgShowPassword;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butOk;

        /// <summary>
        /// This field is not bound by Builder.Object. The constructor builds it from the raw
        /// txtYubikey widget, without a visibility button.
        /// </summary>
        private readonly PasswordEntry txtYubikey;

        [Builder.Object]
        private readonly CheckButton chkTrustDevice;

        private readonly bool showTrustThisDevice;

        public YubikeyLoginWindow() : this(BuilderHelper.CreateBuilder())
        { }
        /// <summary>
        /// Only this constructor sets the trust checkbox's visibility; the parameterless
        /// constructor keeps the builder's default.
        /// </summary>
        public YubikeyLoginWindow(bool showTrustThisDevice) : this(BuilderHelper.CreateBuilder())
        {
            this.showTrustThisDevice = showTrustThisDevice;
            chkTrustDevice.Visible = this.showTrustThisDevice;
        }

        // Constructors
        private YubikeyLoginWindow(Builder builder) : base(builder.GetRawOwnedObject("YubikeyLoginWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtYubikey = new PasswordEntry(builder.GetRawOwnedObject("txtYubikey"));
        }

        // Public properties
        public string Yubikey
        {
            get => this.txtYubikey.Password;
            set => this.txtYubikey.Password = value;
        }

        public bool TrustThisDevice
        {
            get => this.chkTrustDevice.Active;
            set => this.chkTrustDevice.Active = value;
        }

        private void OnYubikeyChange(object sender, EventArgs args)
        {
            // OK is disabled while the field is null or empty.
            this.butOk.Sensitive = !string.IsNullOrEmpty(Yubikey);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // This guards against activation with an empty key. Otherwise it responds Ok before
            // hiding, so Run returns Ok.
            if (string.IsNullOrEmpty(Yubikey))
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}

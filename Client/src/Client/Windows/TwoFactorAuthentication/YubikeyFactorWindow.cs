/*
 * Asks for a YubiKey value during factor setup and answers Accept once YubikeyManager.ValidateKey
 * passes the key. When deferring is allowed, it can accept without that check. The caller reads
 * the entered value from Yubikey after the dialog returns.
 */
namespace Client.Windows.TwoFactorAuthentication
{
    using System;
    using Client.Helpers;
    using Client.Windows;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gtk;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public class YubikeyFactorWindow : TwoFactorWindow
    {
        // Widgets
        #pragma warning disable CS0649, CS8618
        [Builder.Object]
        private readonly Image imgYubikeyFactor;

        [Builder.Object]
        private readonly Entry txtYubikey;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butSave;

        [Builder.Object]
        private readonly CheckButton chkPreConfigured;

        // Constructors
        public YubikeyFactorWindow() : this(false, BuilderHelper.CreateBuilder())
        {
        }

        public YubikeyFactorWindow(bool canConfigureLater) : this(canConfigureLater, BuilderHelper.CreateBuilder())
        {
        }

        private YubikeyFactorWindow(bool canConfigureLater, Builder builder) : base(canConfigureLater, builder.GetRawOwnedObject("YubikeyFactorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The pre-configured box is visible only when configuring later is allowed.
            this.chkPreConfigured.Visible = canConfigureLater;
        }

        // Public properties
        public string Yubikey
        {
            get => txtYubikey.Text;
            set => txtYubikey.Text = value;
        }

        // Events
        private void OnChange(object sender, EventArgs args)
        {
            // Save is enabled either by a typed key or by a ticked pre-configured box. For
            // example, an empty key with the box ticked still enables Save.
            butSave.Sensitive = !string.IsNullOrEmpty(txtYubikey.Text) || chkPreConfigured.Active;
        }

        private void OnSave(object sender, EventArgs args)
        {
            // Validation runs when the pre-configured box is hidden or when configuring later is
            // not allowed. When the box is visible and later configuration is allowed, the typed
            // value is accepted without a check.
            if (!chkPreConfigured.Visible || !CanConfigureLater)
            {
                if (!YubikeyManager.ValidateKey(this.txtYubikey.Text))
                {
                    UIManager.ShowErrorMessage(MsgResources.YubikeyIsInvalid);
                    return;
                }
            }

            // Respond comes before Hide so the caller's Run receives Accept. The window is only
            // hidden here, not disposed.
            this.Respond(ResponseType.Accept);
            this.Hide();
        }
    }
}

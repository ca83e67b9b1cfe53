/*
 * Modal dialog that asks for an RSA SecurID one-time code. It builds its layout from the builder
 * and wraps the code field in a password entry with a visibility toggle. OK stays disabled until
 * the trimmed code is non-empty, and on OK the dialog responds with ResponseType.Ok and hides,
 * after which the caller reads OTP.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class RSASecurIDPromptWindow : BaseModalDialog
    {
        public RSASecurIDPromptWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RSASecurIDPromptWindow(Builder builder) : base(builder.GetRawOwnedObject("RSASecurIDPromptWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.txtOTP = new PasswordEntry(builder.GetRawOwnedObject(nameof(this.txtOTP)),
                new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));
        }

        [UI]
        private readonly Button butOk = null;

        private readonly PasswordEntry txtOTP;

        public string OTP
        {
            get
            {
                // Returns the text as typed, without trimming.
                return this.txtOTP.Password;
            }
        }

        private void OnOtpChange(object sender, EventArgs args)
        {
            // Whitespace-only input, such as three spaces, trims to empty and leaves OK disabled.
            this.butOk.Sensitive = !String.IsNullOrEmpty(this.txtOTP.Password.Trim());
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The same test is repeated here, so this handler never responds Ok with a blank code.
            if (String.IsNullOrEmpty(this.txtOTP.Password.Trim()))
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}

/*
 * Shows a modal prompt for a password-manager two-factor code. The constructor picks a header icon
 * and label suffix from the two-factor mode and shows or hides the remember-device checkbox. The
 * caller reads ValidationCode and RememberDevice after running the dialog. Validate stays enabled
 * only while a code is entered.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Pixbuf = Gdk.Pixbuf;
using PasswordManagerAccessTwoFactorMode = Daldevel.RemoteDesktopManager.PasswordManagerAccessTwoFactorMode;
using Button = Gtk.Button;

namespace Client.Windows
{
    public class PasswordManagementTwoFactorLoginWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Image imgHeader = null;
        [Builder.Object] private readonly Label lblHeader = null;
        [Builder.Object] private readonly Entry txtValidationCode = null;
        [Builder.Object] private readonly CheckButton chkRememberThisDevice = null;
        [Builder.Object] private readonly Button butValidate = null;

        /// <summary>
        /// Creates a fresh builder and chains to the private constructor that loads the dialog from
        /// it.
        /// </summary>
        public PasswordManagementTwoFactorLoginWindow(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible) : this(mode, rememberMeVisible, BuilderHelper.CreateBuilder())
        { }

        /// <summary>
        /// Connects the builder fields and handlers, then translates the texts before the header
        /// suffix is added, so the suffix follows the translated header.
        /// </summary>
        private PasswordManagementTwoFactorLoginWindow(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible, Builder builder) :
            base(builder.GetRawOwnedObject("PasswordManagementTwoFactorLoginWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // The header gets ": " followed by the name of the chosen method, or a generic code
            // label.
            this.lblHeader.Text += ": ";
            if (mode.HasValue)
            {
                switch (mode.Value)
                {
                    case PasswordManagerAccessTwoFactorMode.GOOGLE_AUTHENTICATOR:
                        this.imgHeader.Pixbuf = ImageResources.DashboardGoogleAuthenticatorLarge.ToPixbuf();
                        this.lblHeader.Text += BusinessResources.TwoFactorAuthenticationType_GoogleAuthenticator;
                        break;
                    case PasswordManagerAccessTwoFactorMode.YUBIKEY:
                        this.imgHeader.Pixbuf = ImageResources.DashboardYubikeyLarge.ToPixbuf();
                        this.lblHeader.Text += BusinessResources.TwoFactorAuthenticationType_Yubikey;
                        break;
                    case PasswordManagerAccessTwoFactorMode.MICROSOFT_AUTHENTICATOR:
                        this.imgHeader.Pixbuf = ImageResources.DashboardMicrosoftAuthenticatorLarge.ToPixbuf();
                        this.lblHeader.Text += BusinessResources.LastPassTwoFactorAuthenticationType_MicrosoftAuth;
                        break;
                    case PasswordManagerAccessTwoFactorMode.DUO:
                        this.imgHeader.Pixbuf = ImageResources.DashboardDuoLarge.ToPixbuf();
                        this.lblHeader.Text += BusinessResources.LastPassTwoFactorAuthenticationType_Duo;
                        break;
                    case PasswordManagerAccessTwoFactorMode.OUTOFBAND_EMAIL:
                        this.imgHeader.Pixbuf = ImageResources.DashboardMailLarge.ToPixbuf();
                        this.lblHeader.Text += UIResources.lblEmail;
                        break;
                    // Modes without their own entry fall back to no image and the generic code
                    // label, as a null mode does below.
                    default:
                        this.imgHeader.Pixbuf = null;
                        this.lblHeader.Text += UIResources.lblCode;
                        break;
                }
            }
            else
            {
                this.imgHeader.Pixbuf = null;
                this.lblHeader.Text += UIResources.lblCode;
            }

            // When the caller passes false the checkbox is hidden, but RememberDevice still
            // reports its Active state.
            this.chkRememberThisDevice.Visible = rememberMeVisible;
        }

        /// <summary>
        /// Both values are read live from the widgets, so they reflect whatever the user left when
        /// the dialog closed.
        /// </summary>
        public string ValidationCode => this.txtValidationCode.Text;

        public bool RememberDevice => this.chkRememberThisDevice.Active;

        /// <summary>
        /// Enables Validate only while the code field is non-empty.
        /// </summary>
        private void OnValidationCodeChange(object sender, System.EventArgs args)
        {
            this.butValidate.Sensitive = !string.IsNullOrEmpty(this.txtValidationCode.Text);
        }
    }
}

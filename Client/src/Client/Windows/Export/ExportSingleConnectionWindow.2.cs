/*
 * Modal dialog that collects an export password and format options for exporting one connection.
 * The constructor binds the widgets and sets format-specific text through CustomTranslate. Signal
 * handlers keep the OK button's state, the security note and the password field current as the
 * user edits. OnOk validates the two password fields before answering Ok, after which callers read
 * Password, ResolveVariables and HTMLCreateZipFile.
 */
using System;
using Client.Frames;
using Client.Helpers;
using Client.Managers;
using Client.Views.Controls;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Export
{
    public class ExportSingleConnectionWindow : BaseModalDialog
    {
        #region Builder Widgets
        [Builder.Object] private readonly Image imgLogo;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Label lblForSecurityReasons;
        [Builder.Object] private readonly Entry txtPasswordQuality;
        [Builder.Object] private readonly CheckButton chkEncryptSensitiveDataUsingAES;
        [Builder.Object] private readonly CheckButton chkResolveVariables;
        [Builder.Object] private readonly Button butOk;
        #endregion

        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtConfirmPassword;

        private ConnectionExportType connectionExportType;

        public ExportSingleConnectionWindow(ConnectionExportType dataEntryExportType) : this(dataEntryExportType, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect has to come before any use of the Builder.Object fields, which stay null
        /// until bound. The password entries are wrapped here because they are not Builder.Object
        /// fields.
        /// </summary>
        private ExportSingleConnectionWindow(ConnectionExportType dataEntryExportType, Builder builder) : base(builder.GetRawOwnedObject("ExportSingleConnectionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Each entry is paired with its own visibility toggle button from the builder.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility")));
            this.txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility1")));
            // Links the strength display to txtPassword; the instance is held only in this local.
            var passwordStrenght = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);

            this.connectionExportType = dataEntryExportType;
            // Only Html exports offer the AES option; other formats hide the checkbox.
            this.chkEncryptSensitiveDataUsingAES.Visible = this.connectionExportType == ConnectionExportType.Html;

            this.CustomTranslate();
        }

        #region Properties

        /// <summary>
        /// True exactly when the AES checkbox is cleared.
        /// </summary>
        public bool HTMLCreateZipFile => !this.chkEncryptSensitiveDataUsingAES.Active;
        public bool ResolveVariables => this.chkResolveVariables.Active;
        public string Password => this.txtPassword.Password;

        #endregion
        #region Private Methods

        /// <summary>
        /// Only the Html case reads the AES checkbox, so this method must be re-run when that box
        /// changes. The other listed formats always show the zip note, and unlisted formats keep
        /// the builder defaults.
        /// </summary>
        private void CustomTranslate()
        {
            switch (this.connectionExportType)
            {
                case ConnectionExportType.Csv:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge.ToPixbuf();
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Csv;
                        this.lblForSecurityReasons.Text = UIResources.lblForSecurityReasons_Zip;
                        break;
                    }

                case ConnectionExportType.Html:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge;
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Html;
                        this.lblForSecurityReasons.Text = this.chkEncryptSensitiveDataUsingAES.Active ? UIResources.lblForSecurityReasons_Html : UIResources.lblForSecurityReasons_Zip;
                        break;
                    }
                case ConnectionExportType.Xml:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge;
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xml;
                        this.lblForSecurityReasons.Text = UIResources.lblForSecurityReasons_Zip;
                        break;
                    }
                case ConnectionExportType.Xlsx:
                    {
                        this.imgLogo.Pixbuf = ImageResources.RibbonExportLarge;
                        this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xlsx;
                        this.lblForSecurityReasons.Text = UIResources.lblForSecurityReasons_Zip;
                        break;
                    }
            }
        }

        /// <summary>
        /// Validation runs in order: empty password, empty confirmation, then mismatch. A failure
        /// shows one message and returns with the dialog still open. Only a full pass responds Ok
        /// and hides the dialog.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return;
            }

            if (string.IsNullOrEmpty(this.txtConfirmPassword.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheConfirmPasswordIsRequired);
                return;
            }

            if (this.txtPassword.Password != this.txtConfirmPassword.Password)
            {
                UIManager.ShowErrorMessage(MsgResources.YourPasswordsDonTMatch);
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
        #region Builder Signals

        private void OnPasswordChanged(object sender, EventArgs args)
        {
	        // Enables OK once both fields are non-empty; whether the two values match is checked
	        // only in OnOk.
	        this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtPassword.Password) && !string.IsNullOrEmpty(this.txtConfirmPassword.Password);
        }

        private void OnEncryptSensitiveDataUsingAES(object sender, System.EventArgs args)
        {
            // Re-running CustomTranslate switches the Html security note between the AES and zip
            // texts as the box is toggled.
            this.CustomTranslate();
        }

        private void OnShowPasswordGenerator(object sender, System.EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            // A null or empty generator result keeps the current password. Only txtPassword is
            // filled, so OnOk still compares the confirmation field against the generated value.
            this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }
        #endregion
    }
}

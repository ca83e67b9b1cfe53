/*
 * Modal dialog that sets the options for exporting a single connection in a chosen format: the
 * title, a protected-zip choice, variable resolution and a confirmed password. The constructor
 * wires the two password entries and their visibility buttons by hand, sets the title for the
 * export type, and computes the initial control states. SetControlStates runs again on every
 * password change. OnOk validates the fields, responds Ok and hides the dialog, so callers can
 * still read CreateZipFile, ResolveVariables and Password afterwards.
 */
using Client.Enums;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Export
{
    public class ExportSingleConnectionWindow : BaseModalDialog
    {
        #region UI ATTRIBUTES
        [UI] private readonly Image imgLogo;
        [UI] private readonly Label lblTitle;
        [UI] private readonly Entry txtPasswordQuality;
        [UI] private readonly CheckButton chkExportAsProtectedZip;
        [UI] private readonly CheckButton chkResolveVariables;
        [UI] private readonly Button butOk;
        [UI] private readonly PasswordStrength txtPasswordStrength;
        #endregion

        /// <summary>
        /// Created from raw builder objects in the constructor rather than by Autoconnect.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtConfirmPassword;
        private ConnectionExportType connectionExportType;

        #region CONSTRUCTORS
        public ExportSingleConnectionWindow(ConnectionExportType dataEntryExportType) : this(dataEntryExportType, BuilderHelper.CreateBuilder(SourcePathHelper.GetCurrentSourceFilePath())) { }

        private ExportSingleConnectionWindow(ConnectionExportType dataEntryExportType, Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(ExportSingleConnectionWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility")));
            this.txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility1")));
            // The strength meter tracks only the first password field.
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;

            this.connectionExportType = dataEntryExportType;
            this.CustomTranslate();

            // Signal handlers do not fire for the initial widget values, so the states are set
            // once here.
            this.SetControlStates(this, EventArgs.Empty); // Required to set control's state upon open
        }

        #endregion

        #region METHODS

        public bool CreateZipFile => this.chkExportAsProtectedZip.Active;

        public bool ResolveVariables => this.chkResolveVariables.Active;

        public string Password
        {
            get => this.txtPassword.Password;
        }

        /// <summary>
        /// All four export types share the Export image and differ only in title; other enum values
        /// keep the builder's defaults.
        /// </summary>
        private void CustomTranslate()
        {
            switch (this.connectionExportType)
            {
                case ConnectionExportType.Csv:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Csv;
                    break;
                case ConnectionExportType.Html:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Html;
                    break;
                case ConnectionExportType.Xml:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xml;
                    break;
                case ConnectionExportType.Excel:
                    this.imgLogo.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Export, ImagePaletteType.Auto).ToPixbuf();
                    this.lblTitle.Text = UIResources.gbExportConnections_WizardTitle_Xlsx;
                    break;
            }
        }
        #endregion

        #region EVENT HANDLERS

        private void OnOk(object sender, EventArgs args)
        {
            // HTML always needs a password, whatever the zip checkbox says. The checks run in
            // order: password, confirmation, equality. Each failure shows its message and returns,
            // so the dialog stays open.
            if (this.chkExportAsProtectedZip.Active || this.connectionExportType == ConnectionExportType.Html)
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
            }

            // Hidden, not destroyed, so the properties above remain readable by the caller.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnPasswordChanged(object sender, EventArgs args)
        {
            this.SetControlStates(sender, args);
        }

        /// <summary>
        /// A null or empty result from the generator keeps the current password. Only the first
        /// field is filled, so the confirmation still has to be typed to pass OnOk.
        /// </summary>
        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(this.Engine);
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }

        private void SetControlStates(object sender, EventArgs args)
        {
            // The password fields are enabled for a protected zip, and always for HTML.
            bool zipSelected = this.chkExportAsProtectedZip.Active || this.connectionExportType == ConnectionExportType.Html;
            this.txtPassword.Sensitive = zipSelected;
            this.txtConfirmPassword.Sensitive = zipSelected;

            // Ok is enabled when the zip box is unchecked, or when both fields are non-empty.
            // Equality is not checked here. For an HTML export with the zip box unchecked, Ok is
            // enabled with empty fields, and OnOk then shows the required-password error.
            this.butOk.Sensitive = !this.chkExportAsProtectedZip.Active || (!string.IsNullOrEmpty(this.txtPassword.Password) && !string.IsNullOrEmpty(this.txtConfirmPassword.Password));
        }

        #endregion
    }
}

/*
 * Edits a connection's CyberArk AIM credential settings in a GTK view whose widgets come from a
 * builder UI definition. The constructor wraps the application ID entry, loads the stored
 * credential values into the widgets, and greys out the settings when the advanced credential
 * resolver license is missing. SaveInConnection checks the license again and validates the
 * required fields in a fixed order, stopping at the first failure. Only after every check passes
 * does it copy the widget values back. Signal handlers for the use-my-account check box and the
 * certificate mode combo call SetControlStates, and the browse handler fills the thumbprint from a
 * certificate picker.
 */
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Utils;
using Client.Windows.Select;
using System;
using JetBrains.Annotations;
using static Daldevel.RemoteDesktopManager.Business.ProductLicense;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(CyberArkAimCredentialResolverConnectionTypeDescriptor))]
    public class CyberArkAimCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// The [UI] fields start as null but are read in the constructor right after the base call,
        /// so they must already be bound from the builder's UI definition by then.
        /// </summary>
        [UI] private readonly Gtk.Grid gridInvalidLicense = null;
        [UI] private readonly Gtk.Image imgInvalidLicense = null;
        [UI] private readonly Gtk.Box boxSettings = null;
        [UI] private readonly Gtk.Label lblTitle = null;
        [UI] private readonly Gtk.Entry txtWebServiceURL = null;
        [UI] private readonly Gtk.Entry txtApplicationName = null;
        /// <summary>
        /// This field is not bound by [UI]. The constructor builds it from the builder's raw
        /// txtApplicationId object and butApplicationIdVisibility, so it must exist before
        /// LoadSettings sets its Password.
        /// </summary>
        private readonly PasswordEntry txtApplicationId;
        [UI] private readonly Gtk.Button butApplicationIdVisibility = null;
        [UI] private readonly Gtk.ComboBox cbCertificateMode = null;
        [UI] private readonly Gtk.ListStore storeCertificateMode = null;
        [UI] private readonly Gtk.Label lblCertificateThumbprint = null;
        [UI] private readonly Gtk.Entry txtCertificateThumbprint = null;
        [UI] private readonly Gtk.Button butBrowseCertificate = null;
        [UI] private readonly Gtk.CheckButton chkUseMyAccount = null;
        [UI] private readonly Gtk.Entry txtSafeName = null;
        [UI] private readonly Gtk.Entry txtFolder = null;
        [UI] private readonly Gtk.Entry txtObject = null;
        [UI] private readonly Gtk.CheckButton chkPromptForReason = null;

        public CyberArkAimCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            txtApplicationId = new PasswordEntry(Builder.GetRawOwnedObject("txtApplicationId"), new PasswordVisibilityButton(butApplicationIdVisibility.OwnedHandle));
            // The error icon belongs to the license warning grid, which is shown only when the
            // product is unlicensed.
            imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error).ToPixbuf();

            // Loading runs before the license check, so an unlicensed user still sees the saved
            // values, only in an insensitive box.
            LoadSettings();

            lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductLicense.ProductTypes.AdvancedCredentialResolver);
            var isLicensed = RegistrationManager.IsLicensed(ProductLicense.ProductTypes.AdvancedCredentialResolver);
            // An unlicensed product shows the warning grid and disables every control in
            // boxSettings. A licensed one hides the grid and leaves the controls enabled.
            gridInvalidLicense.Visible = !isLicensed;
            boxSettings.Sensitive = isLicensed;
        }

        /// <summary>
        /// Returns false to refuse the save. Because connectionToSave is written only after every
        /// check passes, a false result leaves it unchanged.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The license is checked again at save time. Without a license, nothing is validated
            // or written.
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.AdvancedCredentialResolver, true))
            {
                return false;
            }

            if (string.IsNullOrEmpty(txtWebServiceURL.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUrlIsRequired, txtWebServiceURL);
                return false;
            }

            // An application ID is needed only when the user's own account settings are not used.
            // For example, an empty ID with chkUseMyAccount checked passes.
            if (string.IsNullOrEmpty(txtApplicationId.Password) && !chkUseMyAccount.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheApplicationIDIsRequired, txtApplicationId);
                return false;
            }

            // A thumbprint is required only when the mode is Certificate and account settings are
            // off. An empty thumbprint with any other mode passes.
            if (string.IsNullOrEmpty(txtCertificateThumbprint.Text) && WidgetUtils.GetSelectedValue<CyberArkAimCertificateMode>(cbCertificateMode) == CyberArkAimCertificateMode.Certificate && !chkUseMyAccount.Active)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.CyberArkAimTheCertificateIsRequired, txtCertificateThumbprint);
                return false;
            }

            if (string.IsNullOrEmpty(txtSafeName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.CyberArkAimTheSafeIsRequired, txtSafeName);
                return false;
            }

            // The folder field is validated with the group-required message.
            if (string.IsNullOrEmpty(txtFolder.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheGroupIsRequired, txtFolder);
                return false;
            }

            if (string.IsNullOrEmpty(txtObject.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.CyberArkAimTheObjectIsRequired, txtObject);
                return false;
            }

            connectionToSave.Credentials.CyberArkAimFolder = txtFolder.Text;
            connectionToSave.Credentials.CyberArkAimObject = txtObject.Text;
            connectionToSave.Credentials.CyberArkAimSafeName = txtSafeName.Text;
            connectionToSave.Credentials.CyberArkAimPromptForReason = chkPromptForReason.Active;

            connectionToSave.Credentials.CyberArkAimUrl = txtWebServiceURL.Text;
            connectionToSave.Credentials.CyberArkAimUrl = txtApplicationName.Text;
            connectionToSave.Credentials.CyberArkAimUseMyAccountSettings = chkUseMyAccount.Active;
            connectionToSave.Credentials.CyberArkAimApplicationId = txtApplicationId.Password;
            // The mode and thumbprint are saved even when the mode is not Certificate, so a
            // thumbprint hidden by SetControlStates is still kept.
            connectionToSave.Credentials.CyberArkAimCertificateMode = WidgetUtils.GetSelectedValue<CyberArkAimCertificateMode>(cbCertificateMode);
            connectionToSave.Credentials.CyberArkAimCertificateThumbprint = txtCertificateThumbprint.Text;

            return true;
        }

        /// <summary>
        /// Reads from the view's own Connection rather than a parameter, so it reflects the
        /// connection the view was built with.
        /// </summary>
        private void LoadSettings()
        {
            txtFolder.Text = Connection.Credentials.CyberArkAimFolder;
            txtObject.Text = Connection.Credentials.CyberArkAimObject;
            txtSafeName.Text = Connection.Credentials.CyberArkAimSafeName;
            chkPromptForReason.Active = Connection.Credentials.CyberArkAimPromptForReason;

            txtWebServiceURL.Text = Connection.Credentials.CyberArkAimUrl;
            txtApplicationName.Text = Connection.Credentials.CyberArkAimUrl;
            chkUseMyAccount.Active = Connection.Credentials.CyberArkAimUseMyAccountSettings;
            txtApplicationId.Password = Connection.Credentials.CyberArkAimApplicationId;
            // Fills the combo with localized enum values. The predicate matches the entry equal to
            // the stored certificate mode.
            WidgetUtils.PopulateLocalized<CyberArkAimCertificateMode>(cbCertificateMode, value => value == this.Connection.Credentials.CyberArkAimCertificateMode);
            txtCertificateThumbprint.Text = Connection.Credentials.CyberArkAimCertificateThumbprint;
        }

        /// <summary>
        /// Derives visibility and sensitivity from the current combo and check box values. It is
        /// called from the two change handlers.
        /// </summary>
        private void SetControlStates()
        {
            bool visible = WidgetUtils.GetSelectedValue<CyberArkAimCertificateMode>(cbCertificateMode) == CyberArkAimCertificateMode.Certificate;
            // The thumbprint label, entry and browse button are visible only in Certificate mode.
            lblCertificateThumbprint.Visible = txtCertificateThumbprint.Visible = butBrowseCertificate.Visible = visible;

            // Using the account settings disables the application ID, the certificate mode and the
            // thumbprint controls, matching the checks SaveInConnection skips in that case.
            txtApplicationId.Sensitive = butApplicationIdVisibility.Sensitive = !chkUseMyAccount.Active;
            cbCertificateMode.Sensitive = !chkUseMyAccount.Active;
            txtCertificateThumbprint.Sensitive = butBrowseCertificate.Sensitive = !chkUseMyAccount.Active;
            // The policy only hides the check box. Its Active value, loaded from the connection,
            // still affects validation and is still saved.
            chkUseMyAccount.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
        }

        [UsedImplicitly]
#pragma warning disable IDE0060 // Remove unused parameter
        private void OnUseMyCredentials(object sender, EventArgs args)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            SetControlStates();
        }

        [UsedImplicitly]
#pragma warning disable IDE0060 // Remove unused parameter
        private void OnCertificateModeChange(object sender, EventArgs args)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            SetControlStates();
        }

        [UsedImplicitly]
#pragma warning disable IDE0060 // Remove unused parameter
        private void OnBrowseCertificate(object sender, EventArgs args)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            // Browsing does nothing unless the certificate fields are in use, which mirrors the
            // conditions in SetControlStates.
            if (chkUseMyAccount.Active || WidgetUtils.GetSelectedValue<CyberArkAimCertificateMode>(cbCertificateMode) != CyberArkAimCertificateMode.Certificate)
            {
                return;
            }

            using SelectCertificateThumbprintWindow window =
                new SelectCertificateThumbprintWindow(System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, true);
            // The picker lists the current user's personal certificate store. Only an OK response
            // copies its thumbprint, and the using declaration disposes the window on both paths.
            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            txtCertificateThumbprint.Text = window.Thumbprint;
        }

        [UsedImplicitly]
#pragma warning disable IDE0060 // Remove unused parameter
        private void OnInvalidLicenseHelp(object sender, EventArgs args)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            // Opens the help page through TrackingManager, tagged with the help campaign.
            TrackingManager.OpenUrl("https://help.vendor.example/redirection/baed4c79-ac9c-4e8f-a4a7-66c8e1a1d58d", TrackingManager.CampaignHelp);
        }
    }
}

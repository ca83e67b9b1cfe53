/*
 * Edits the one-time-password settings stored in a connection's credentials. The constructor links
 * the key entry to its reveal button and loads the stored values into the widgets.
 * SaveInConnection checks the key and writes the widget values back. Recovery codes are held in
 * OTPRecoveryCodes between load and save. OnRecoveryCodes resolves them from the connection once
 * per view, lets the user edit them in a dialog, and replaces the held array only when the dialog
 * returns OK.
 */
namespace Client.Views.Connections.CredentialSettings
{
    using System;
    using Client.Utils;
    using Client.Views.Controls;
    using Client.Windows;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Gdk;
    using Gtk;

    [EditorForTypeDescriptor(typeof(OTPCredentialResolverConnectionTypeDescriptor))]
    public class OTPCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object]
        private readonly Grid gridGeneral = null!;
        [Builder.Object]
        private readonly ComboBox cbCodeSize = null!;
        [Builder.Object]
        private readonly ComboBox cbHashAlgorithm = null!;
        [Builder.Object]
        private readonly Entry txtQRCodeAccount = null!;
        [Builder.Object]
        private readonly Entry txtQRCodeApplication = null!;
        [Builder.Object]
        private readonly SpinButton sbTimeStep = null!;

        private readonly PasswordEntry txtKey;
        private PasswordVisibilityButton butHidePassword;

        // Don't query multiple times for OTP codes
        private bool hasResolvedOTPCodes = false;

        public OTPCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // The visibility button is built first because the key entry takes it as its toggle.
            this.butHidePassword = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butHidePassword"));
            this.txtKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtKey"), this.butHidePassword) { TouchConnection = connection };

            // The reveal button stays only for administrators or on private connections; otherwise
            // it is removed from the grid.
            if (Engine.Context.IsAdministrator || this.Connection.IsPrivate)
            {
                this.butHidePassword.Visible = true;
            }
            else
            {
                this.gridGeneral.Remove(this.butHidePassword);
            }

            LoadSettings(connection);
        }

        /// <summary>
        /// Not backed by a widget: SaveInConnection copies this array into the connection's meta
        /// information, so codes edited in the dialog persist only if the view is saved.
        /// </summary>
        public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Both key checks run before any field is written, so a rejected save leaves
            // connectionToSave untouched.
            if (string.IsNullOrEmpty(this.txtKey.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.KeyIsRequired);
                return false;
            }

            if (!OtpHelper.ValidateBase32(this.txtKey.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.KeyMustBeInBase32);
                return false;
            }

            // Column 1 of each combo model holds the enum value; with no active row the existing
            // setting on connectionToSave is kept.
            if (this.cbCodeSize.GetActiveIter(out TreeIter tree))
            {
                connectionToSave.Credentials.OTPCodeSize = (OTPCodeSize)cbCodeSize.Model.GetValue(tree, 1);
            }

            if (this.cbHashAlgorithm.GetActiveIter(out tree))
            {
                connectionToSave.Credentials.OTPHashAlgorithm = (OTPHashAlgorithm)cbHashAlgorithm.Model.GetValue(tree, 1);
            }
            connectionToSave.Credentials.OTPKey = this.txtKey.Password;
            connectionToSave.Credentials.OTPTimeStep = this.sbTimeStep.ValueAsInt;
            connectionToSave.Credentials.OTPQRCodeAccountName = this.txtQRCodeAccount.Text;
            connectionToSave.Credentials.OTPQRCodeApplicationName = this.txtQRCodeApplication.Text;
            connectionToSave.MetaInformation.OTPRecoveryCodes = OTPRecoveryCodes;
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            // Each predicate compares a candidate enum value with the stored setting, which
            // PopulateLocalized uses to pick the matching row.
            cbCodeSize.PopulateLocalized(codeSize => connection.Credentials.OTPCodeSize == codeSize);
            cbHashAlgorithm.PopulateLocalized(codeSize => connection.Credentials.OTPHashAlgorithm == codeSize);
            this.txtKey.Password = connection.Credentials.OTPKey;
            this.sbTimeStep.Value = connection.Credentials.OTPTimeStep;
            this.txtQRCodeAccount.Text = Connection.Credentials.OTPQRCodeAccountName;
            this.txtQRCodeApplication.Text = Connection.Credentials.OTPQRCodeApplicationName;
            this.OTPRecoveryCodes = connection.MetaInformation.OTPRecoveryCodes;
        }

        private void OnRecoveryCodes(object sender, EventArgs args)
        {
            // The flag makes ResolvePasswords run at most once per view, so later clicks reopen
            // the dialog with codes edited earlier instead of reloading them from the connection.
            if (!hasResolvedOTPCodes && Connection is not null)
            {
                Daldevel.RemoteDesktopManager.Managers.ActionManager.ResolvePasswords(Connection, null);

                OTPRecoveryCodes = Connection.MetaInformation.OTPRecoveryCodes;

                hasResolvedOTPCodes = true;
            }

            RecoveryCodesWindow window = new RecoveryCodesWindow(OTPRecoveryCodes, Connection);

            // Run blocks until the dialog closes; any response other than OK discards the dialog's
            // edits.
            int response = window.Run();
            if (response == (int)ResponseType.Ok)
            {
                OTPRecoveryCodes = window.OTPRecoveryCodes;
            }

            // The dialog is disposed only after its codes have been read.
            window.Dispose();
        }
    }
}

/*
 * Edits the one-time-password settings of a connection's credentials. The constructor pairs the
 * masked key entry with a visibility button, then LoadSettings copies the code size, hash
 * algorithm, key, time step, QR code labels and recovery codes from the connection into the
 * widgets. SaveInConnection checks the key before it writes anything back, so a rejected key
 * leaves the target connection unchanged. The recovery-codes handler resolves the connection's
 * passwords once per view and then opens a dialog. The codes that dialog returns stay in
 * OTPRecoveryCodes until a save copies them into the connection's metadata.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Connections;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptorAttribute(typeof(OTPCredentialResolverConnectionTypeDescriptor))]
    public class OTPCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Carries the recovery codes from LoadSettings through any recovery-codes dialogs to
        /// SaveInConnection, which is the only place they are written back to the connection's
        /// metadata.
        /// </summary>
        public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

		#region Builder Widgets

		[Builder.Object] private readonly Grid gridGeneral;
        [Builder.Object] private readonly ComboBox cbCodeSize;
		[Builder.Object] private readonly ComboBox cbHashAlgorithm;
		[Builder.Object] private readonly Entry txtQRCodeAccount;
		[Builder.Object] private readonly Entry txtQRCodeApplication;
		[Builder.Object] private readonly SpinButton sbTimeStep;
        private readonly PasswordEntry txtKey;

        private PasswordVisibilityButton butHidePassword;

		/// <summary>
		/// Set after the first recovery-codes click, so ActionManager.ResolvePasswords runs at most
		/// once per view; later clicks reuse OTPRecoveryCodes as it stands, including edits from
		/// earlier dialogs.
		/// </summary>
		private bool hasResolvedOTPCodes = false;

        #endregion

        #region Constructors

        public OTPCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            butHidePassword = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butHidePassword"));
            this.txtKey = new PasswordEntry(Builder.GetRawOwnedObject("txtKey"), butHidePassword) { TouchConnection = this.Connection };

            // The visibility button is kept only for administrators or private connections;
            // otherwise it is removed from the grid, so the key cannot be revealed from this view.
            if (engine.Context.IsAdministrator || Connection.IsPrivate)
            {
                butHidePassword.Visible = true;
            }
            else
            {
                this.gridGeneral.Remove(butHidePassword);
            }

			LoadSettings(connection);
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// The key checks run in order, empty first and Base32 second, so an empty key gets the
        /// "required" message rather than the Base32 one, and either failure returns false before
        /// any credential is written.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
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

            // Column 1 of each combo model holds the enum value; with no active row the stored
            // code size (or hash algorithm) on connectionToSave is left as it was.
            if (this.cbCodeSize.GetActiveIter(out var iter))
            {
                connectionToSave.Credentials.OTPCodeSize = (OTPCodeSize)this.cbCodeSize.Model.GetValue(iter, 1);
            }

            if (this.cbHashAlgorithm.GetActiveIter(out iter))
            {
                connectionToSave.Credentials.OTPHashAlgorithm = (OTPHashAlgorithm)this.cbHashAlgorithm.Model.GetValue(iter, 1);
            }

            connectionToSave.Credentials.OTPKey = this.txtKey.Password;
            connectionToSave.Credentials.OTPTimeStep = this.sbTimeStep.ValueAsInt;
            connectionToSave.Credentials.OTPQRCodeAccountName = this.txtQRCodeAccount.Text;
            connectionToSave.Credentials.OTPQRCodeApplicationName = this.txtQRCodeApplication.Text;
			connectionToSave.MetaInformation.OTPRecoveryCodes = this.OTPRecoveryCodes;

			return true;
        }

        private void LoadSettings(Connection connection)
        {
            // Each combo is filled with localized enum entries, and the entry equal to the stored
            // value becomes the active one.
            cbCodeSize.PopulateLocalized<OTPCodeSize>(value => value == connection.Credentials.OTPCodeSize);
            cbHashAlgorithm.PopulateLocalized<OTPHashAlgorithm>(value => value == connection.Credentials.OTPHashAlgorithm);
            txtKey.Password = connection.Credentials.OTPKey;
            sbTimeStep.Value = connection.Credentials.OTPTimeStep;
            txtQRCodeAccount.Text = Connection.Credentials.OTPQRCodeAccountName;
            txtQRCodeApplication.Text = Connection.Credentials.OTPQRCodeApplicationName;
			OTPRecoveryCodes = connection.MetaInformation.OTPRecoveryCodes;
        }

		#endregion

		#region Event Handlers

		private void OnRecoveryCodes(object sender, EventArgs args)
		{
			if (!hasResolvedOTPCodes && Connection != null)
			{
				// After resolving, the codes are read again from the connection's metadata and
				// replace the copy taken in LoadSettings.
				ActionManager.ResolvePasswords(Connection);

				OTPRecoveryCodes = Connection.MetaInformation.OTPRecoveryCodes;
				hasResolvedOTPCodes = true;
			}

			// Only an Ok response replaces the codes; any other response keeps the previous ones,
			// and the dialog is disposed in both cases.
			var dialog = new RecoveryCodesWindow(OTPRecoveryCodes, Connection);
			if (dialog.Run() == (int)ResponseType.Ok)
			{
				OTPRecoveryCodes = dialog.OTPRecoveryCodes;
			}

			dialog.Dispose();
		}

		#endregion
	}
}

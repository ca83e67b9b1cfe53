/*
 * Lets a user choose where a connection's one-time password settings come from, and edit them
 * through GTK widgets. The constructor wraps the key entry, sets the combine-mode tooltip and key
 * visibility, then calls LoadSettings. LoadSettings fills the source, combine mode, code size and
 * hash combo boxes and the two lists of candidate OTP entries, then selects the saved values.
 * SaveInConnection reads the widgets back into a connection and blanks fields that do not belong
 * to the chosen source mode. The browse and recovery-code handlers change the selection or the
 * codes held in the view. The combine-mode handler refreshes the inherited labels using a copy of
 * the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections
{
    public class ConnectionOTPSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes shared by the ListStores: column 0 holds the display text and column 1
        /// the underlying value, as in AppendValues(conn.GetNameFull(), conn).
        /// </summary>
        private const int COMBOBOX_NAME = 0;
        private const int COMBOBOX_VALUE = 1;

        #region Widgets

        [Builder.Object]
        readonly ComboBox cbSource;

        [Builder.Object]
        readonly ListStore storeSource;

        [Builder.Object]
        readonly Label lblSourceInherited;

        [Builder.Object]
        readonly SizeGroup sgCustom;

        [Builder.Object]
        readonly Entry txtAccount;

        [Builder.Object]
        readonly Entry txtApplication;

        [Builder.Object]
        readonly SpinButton sbTimeStep;

        [Builder.Object]
        readonly ComboBox cbCodeSize;

        [Builder.Object]
        readonly ListStore storeCodeSize;

        [Builder.Object]
        readonly ComboBox cbHashAlgorithm;

        [Builder.Object]
        readonly ListStore storeHashAlgorithm;

        [Builder.Object]
        readonly ComboBox cbOTPConnection;

        [Builder.Object]
        readonly ListStore storeOTPConnection;

        [Builder.Object]
        readonly Button butBrowseOTP;

        [Builder.Object]
        readonly ComboBox cbOTPPrivateConnection;

        [Builder.Object]
        readonly ListStore storeOTPPrivateConnection;

        [Builder.Object]
        readonly Button butBrowsePrivateOTP;

        [Builder.Object]
        readonly Entry txtPrivateVaultSearch;

        [Builder.Object]
        readonly Label lblCombineMode;

        [Builder.Object]
        readonly ComboBox cbCombineMode;

        [Builder.Object]
        readonly ListStore storeCombineMode;

        [Builder.Object]
        readonly Image imgCombineModeInfo;

        [Builder.Object]
        readonly Label lblUsageInherited;

        #endregion

        readonly PasswordEntry txtKey;

        readonly PasswordVisibilityButton butKeyVisibility;
        
        /// <summary>
        /// Kept apart from the connection until save. The recovery-codes dialog replaces it on OK,
        /// and it is written back only in Manual source mode.
        /// </summary>
        RecoveryCodeItem[] recoveryCodeItems;

        /// <summary>
        /// Copy of Connection taken in LoadSettings, so OnCombineModeChange can try the selected
        /// combine mode without changing the edited connection.
        /// </summary>
        Connection clonedConnection;

        /// <summary>
        /// True when Connection.CreatedBy is null or empty. It is passed to OtpHelper when the
        /// inherited combine mode is resolved.
        /// </summary>
        bool isNewEntry;

        public ConnectionOTPSettingsView(Connection connection) : base(connection, ConnectionEditMode.SinglePage)
        {
            // The visibility button is created first because the PasswordEntry constructor takes
            // it as an argument.
            butKeyVisibility = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butKeyVisibility"));
            txtKey = new PasswordEntry(Builder.GetRawOwnedObject("txtKey"), butKeyVisibility);
            
            imgCombineModeInfo.TooltipText = string.Format(MsgResources.IfXIsSelectedOTPWillBeUsedInSessionSpecificManner, LocalizationManager.GetEnumText(OTPCombineMode.SessionSpecificAndEntrySpecific));

			// The key can be revealed only by admins or vault owners, or on a private connection.
			butKeyVisibility.Visible = Engine.IsAdminOrVaultOwner || Connection.IsPrivate;

			LoadSettings();
        }

        /// <summary>
        /// Falls back to Inherited when no row is active.
        /// </summary>
        CredentialSourceMode CurrentSourceMode
        {
            get
            {
                if (!cbSource.GetActiveIter(out var iter))
                    return CredentialSourceMode.Inherited;

                return (CredentialSourceMode) storeSource.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        /// <summary>
        /// Falls back to SessionSpecificOnly when no row is active.
        /// </summary>
        OTPCombineMode CurrentCombineMode
        {
            get
            {
                if (!cbCombineMode.GetActiveIter(out var iter))
                    return OTPCombineMode.SessionSpecificOnly;

                return (OTPCombineMode) storeCombineMode.GetValue(iter, COMBOBOX_VALUE);
            }
        }

        string OTPConnectionID
        {
            get
            {
                // Returns an empty string when nothing is selected or the row's value is not a
                // Connection.
                if (!cbOTPConnection.GetActiveIter(out var iter) || storeOTPConnection.GetValue(iter, COMBOBOX_VALUE) is not Connection conn)
                    return string.Empty;

                return conn.ID.ToString();
            }
            set
            {
                // Selects the first row whose connection ID string equals value; returning true
                // stops Foreach. When nothing matches, the current selection is left as it is.
                storeOTPConnection.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_VALUE) is not Connection conn)
                        return false;

                    if (conn.ID.ToString() != value)
                        return false;

                    cbOTPConnection.SetActiveIter(iter);
                    return true;
                });
            }
        }

        /// <summary>
        /// Mirrors OTPConnectionID, but for the entries from the private vault store.
        /// </summary>
        string OTPPrivateConnectionID
        {
            get
            {
                if (!cbOTPPrivateConnection.GetActiveIter(out var iter) || storeOTPPrivateConnection.GetValue(iter, COMBOBOX_VALUE) is not Connection conn)
                    return string.Empty;

                return conn.ID.ToString();
            }
            set
            {
                storeOTPPrivateConnection.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_VALUE) is not Connection conn)
                        return false;

                    if (conn.ID.ToString() != value)
                        return false;

                    cbOTPPrivateConnection.SetActiveIter(iter);
                    return true;
                });
            }
        }

        #region Callbacks

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Returns false before changing anything if any of the four combo boxes has no active
            // row.
            if (!cbSource.GetActiveIter(out var sourceIter) || !cbCodeSize.GetActiveIter(out var codeSizeIter) || !cbHashAlgorithm.GetActiveIter(out var hashAlgorithmIter) || !cbCombineMode.GetActiveIter(out var combineModeIter))
                return false;

            connectionToSave.OTP.SourceMode = (CredentialSourceMode) storeSource.GetValue(sourceIter, COMBOBOX_VALUE);
            // Key, account, recovery codes, application, code size and hash are kept only in
            // Manual mode. Other modes store an empty string, null or the enum default.
            connectionToSave.OTP.Key = connectionToSave.OTP.SourceMode == CredentialSourceMode.Manual ? txtKey.Password : string.Empty;
            connectionToSave.OTP.QRCodeAccountName = connectionToSave.OTP.SourceMode == CredentialSourceMode.Manual ? txtAccount.Text : string.Empty;
            connectionToSave.MetaInformation.OTPRecoveryCodes = connectionToSave.OTP.SourceMode == CredentialSourceMode.Manual ? recoveryCodeItems : null;
            connectionToSave.OTP.QRCodeApplicationName = connectionToSave.OTP.SourceMode == CredentialSourceMode.Manual ? txtApplication.Text : string.Empty;
            connectionToSave.OTP.CodeSize = connectionToSave.OTP.SourceMode == CredentialSourceMode.Manual ? (OTPCodeSize) storeCodeSize.GetValue(codeSizeIter, COMBOBOX_VALUE) : default;
            // Time step is saved in every source mode, unlike the Manual-only fields around it.
            connectionToSave.OTP.TimeStep = sbTimeStep.ValueAsInt;
            connectionToSave.OTP.HashAlgorithm = connectionToSave.OTP.SourceMode == CredentialSourceMode.Manual ? (OTPHashAlgorithm) storeHashAlgorithm.GetValue(hashAlgorithmIter, COMBOBOX_VALUE) : default;

            // The ID comes from the public list for Connection mode and from the private list for
            // CurrentVault. For example, a CurrentVault source saves the private selection and
            // ignores the public combo box.
            if (connectionToSave.OTP.SourceMode == CredentialSourceMode.Connection)
                connectionToSave.OTP.ConnectionID = OTPConnectionID;
            else if (connectionToSave.OTP.SourceMode == CredentialSourceMode.CurrentVault)
                connectionToSave.OTP.ConnectionID = OTPPrivateConnectionID;
            else
                connectionToSave.OTP.ConnectionID = string.Empty;

            // The search string is kept only for AnyOpenVaults; every other mode clears it.
            connectionToSave.OTP.PrivateVaultSearchString = connectionToSave.OTP.SourceMode == CredentialSourceMode.AnyOpenVaults ? txtPrivateVaultSearch.Text : string.Empty;
            // An inherited source stores the default combine mode instead of the selection.
            connectionToSave.OTP.CombineMode = connectionToSave.OTP.SourceMode == CredentialSourceMode.Inherited ? default : CurrentCombineMode;
            return true;
        }

        #endregion

        #region Methods

        void LoadSettings()
        {
            clonedConnection = Connection.Clone(true);
            isNewEntry = string.IsNullOrEmpty(Connection.CreatedBy);
            
            // The order added here is the order offered. Groups do not get
            // UserConnectionProperties.
            var sourceModes = new List<CredentialSourceMode>();
            sourceModes.Add(CredentialSourceMode.Inherited);

            if (Connection.ConnectionType != ConnectionType.Group)
                sourceModes.Add(CredentialSourceMode.UserConnectionProperties);

            sourceModes.Add(CredentialSourceMode.Manual);
            sourceModes.Add(CredentialSourceMode.CurrentSession);

            var privateVaultSupported = PrivateConnectionManager.IsSupported();

            // Connection mode is offered when private vaults are unsupported, when the private
            // vault is not current, or when the data source allows a credential repository in the
            // private vault.
            if (!privateVaultSupported || !PrivateConnectionManager.IsCurrent || ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                sourceModes.Add(CredentialSourceMode.Connection);

            // Exactly one vault mode is added: CurrentVault when the private vault is current,
            // otherwise AnyOpenVaults.
            if (privateVaultSupported)
                sourceModes.Add(PrivateConnectionManager.IsCurrent ? CredentialSourceMode.CurrentVault : CredentialSourceMode.AnyOpenVaults);

            // Selects the row equal to the saved source mode. CurrentSession is shown with its own
            // label instead of the localized enum text.
            cbSource.PopulateLocalizedFromList(sourceModes.ToArray(), value => value == Connection.OTP.SourceMode, null, new Dictionary<CredentialSourceMode, string>
            {
                { CredentialSourceMode.CurrentSession, UIResources.lblCurrentSessionCredentials }
            });

            cbCombineMode.PopulateLocalized(value => value == Connection.OTP.CombineMode,
                (Connection.ConnectionType == ConnectionType.Group) ? new[] { OTPCombineMode.Inherited } : null);

            // Both stores use the full entry name for display and the connection itself as the
            // value, which the ID properties read back.
            UIHelper.GetAvailableOTPEntries(EngineCurrencyManager.DataSourceEngine).ForEach(conn =>
            {
                storeOTPConnection.AppendValues(conn.GetNameFull(), conn);
            });

            UIHelper.GetAvailableOTPEntries(EngineCurrencyManager.PrivateVaultEngine).ForEach(conn =>
            {
                storeOTPPrivateConnection.AppendValues(conn.GetNameFull(), conn);
            });

            // This has to come after the stores are filled; otherwise the ID setters find no rows
            // to select.
            switch (Connection.OTP.SourceMode)
            {
                case CredentialSourceMode.Connection:
                    OTPConnectionID = Connection.OTP.ConnectionID;
                    break;
                case CredentialSourceMode.CurrentVault:
                    OTPPrivateConnectionID = Connection.OTP.ConnectionID;
                    break;
            }

            txtKey.Password = Connection.OTP.Key;
            txtAccount.Text = Connection.OTP.QRCodeAccountName;
            recoveryCodeItems = Connection.MetaInformation.OTPRecoveryCodes;
            txtApplication.Text = Connection.OTP.QRCodeApplicationName;
            sbTimeStep.Value = Connection.OTP.TimeStep;
            txtPrivateVaultSearch.Text = Connection.OTP.PrivateVaultSearchString;

            // Code size and hash algorithm lists are populated with the saved values preselected,
            // even when the source mode is not Manual.
            cbCodeSize.PopulateLocalized(value => value == Connection.OTP.CodeSize);
            cbHashAlgorithm.PopulateLocalized(value => value == Connection.OTP.HashAlgorithm);
        }

        #region Buttons

        void OnBrowseOTP(object sender, EventArgs args)
        {
            // A cancelled browse returns null and leaves the selection unchanged. A chosen entry
            // is selected only if it is in storeOTPConnection.
            var connection = ActionManager.BrowseCredentials(EngineCurrencyManager.DataSourceEngine.OTPCredentials);

            if (connection == null)
                return;

            OTPConnectionID = connection.ID.ToString();
        }

        void OnBrowseOTPPrivate(object sender, EventArgs args)
        {
            // Same as OnBrowseOTP, but searches the private vault's OTP credentials and updates
            // the private list.
            var connection = ActionManager.BrowseCredentials(PrivateConnectionManager.Engine.OTPCredentials);

            if (connection == null)
                return;

            OTPPrivateConnectionID = connection.ID.ToString();
        }

        void OnRecoveryCodes(object sender, EventArgs args)
        {
            // The dialog starts from the current codes. They are replaced only on OK, and the
            // using block disposes the dialog either way.
            using (var dlg = new RecoveryCodesWindow(recoveryCodeItems, Connection))
            {
                if (dlg.Run() != (int)ResponseType.Ok)
                    return;
                recoveryCodeItems = dlg.OTPRecoveryCodes;
            }
        }

        #region Fields Update

        void OnCombineModeChange(object sender, EventArgs args)
        {
            var sourceMode = CurrentSourceMode;
            var combineMode = CurrentCombineMode;

            // Shows the inherited hint for the source combo box only while Inherited is the
            // selected source.
            lblSourceInherited.Visible = sourceMode == CredentialSourceMode.Inherited;
            // The usage hint is shown only when the combine-mode label itself is visible and
            // Inherited is selected.
            lblUsageInherited.Visible = lblCombineMode.Visible && combineMode == OTPCombineMode.Inherited;
            // The selection is copied into the clone before resolving, so the helper works from
            // the current choice while the edited connection stays untouched.
            clonedConnection.OTP.CombineMode = CurrentCombineMode;
            lblUsageInherited.Text = LocalizationManager.GetEnumText(OtpHelper.GetInheritedOTPCombineMode(clonedConnection, isNewEntry));
        }

        #endregion

        #endregion

        #endregion
    }
}

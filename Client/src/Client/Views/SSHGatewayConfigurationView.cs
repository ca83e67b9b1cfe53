/*
 * Edits the SSH gateway settings of a connection: host, port, credential mode, private key, and an
 * optional public key with its comment. The constructor builds the widgets from a builder and adds
 * a port selector that starts at 22, a credential mode view and a private key view. It also
 * preloads the private key view from the connection's FTP key settings. LoadConfiguration then
 * fills every control from an SSHGateway, or from a blank one when null, replacing that preloaded
 * key. SaveConfiguration builds a fresh SSHGateway back from the controls. The public key and its
 * comment live only in two fields, which the set and clear handlers change, and SetControlStates
 * mirrors them in the visibility of two buttons.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Protocols;
using Daldevel.Utils;

namespace Client.Views
{

    [SuppressMessage("ReSharper", "ConvertToUsingDeclaration")]
    public class SSHGatewayConfigurationView : BaseView
    {
        /// <summary>
        /// Used both as the selector's starting value and as the port shown when a loaded gateway
        /// stores 0.
        /// </summary>
        private const int DEFAULT_PORT = 22;

        /// <summary>
        /// These fields are filled by builder.Autoconnect in the constructor and are null before
        /// that call.
        /// </summary>
        [Builder.Object]
        private readonly Box boxCredentialMode;
        [Builder.Object]
        private readonly Box boxPort;
        [Builder.Object]
        private readonly Box boxPrivateKey;
        [Builder.Object]
        private readonly Button butClearPublicKey;
        [Builder.Object]
        private readonly Button butViewComment;
        [Builder.Object]
        private readonly Entry txtSSHGatewayHost;

        /// <summary>
        /// Child views are created in the constructor and hosted inside the matching boxes above.
        /// </summary>
        private readonly CredentialModeView credentialModeView;
        private readonly PortSelectorButton sshGatewayPortSelectorButton;
        private readonly PrivateKeySettingsView privateKeySettingsView;

        /// <summary>
        /// The public key and comment are kept outside any control; they come from a loaded gateway
        /// or a chosen key file, and are saved only with a private key.
        /// </summary>
        private string publicKeyCommentGateway;
        private string publicKeyGateway;

        public SSHGatewayConfigurationView(ConnectionEngine engine, Connection connection) :
            this(engine, connection, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// The base view receives the builder's root object named after this class, so the UI
        /// definition must contain an object with that name.
        /// </summary>
        private SSHGatewayConfigurationView(ConnectionEngine engine, Connection connection, Builder builder) :
            base(engine, builder.GetRawOwnedObject(nameof(SSHGatewayConfigurationView)))
        {
            // Must run before any builder-bound field is touched, since boxPort, boxCredentialMode
            // and the buttons below are null until it binds them.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            sshGatewayPortSelectorButton = new PortSelectorButton(DEFAULT_PORT);
            boxPort.Add(sshGatewayPortSelectorButton);
            butClearPublicKey.TooltipText = UIResources.lblClear;
            butClearPublicKey.HasTooltip = true;

            credentialModeView = new CredentialModeView(connection);
            boxCredentialMode.Add(credentialModeView);

            privateKeySettingsView = new PrivateKeySettingsView();
            boxPrivateKey.Add(privateKeySettingsView);
            // This key comes from the connection's FTP settings; a later LoadConfiguration call
            // overwrites it with the gateway's own key.
            privateKeySettingsView.LoadPrivateKey(ToDataPrivateKey(connection), connection);
        }

        #region Public methods

        /// <summary>
        /// Only the host is checked, and SaveConfiguration does not repeat the check; a host of
        /// only spaces passes because only null or empty is rejected.
        /// </summary>
        public bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtSSHGatewayHost.Text ))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            return true;
        }

        public void LoadConfiguration(SSHGateway sshGateway, Connection connection)
        {
            // A null gateway is replaced by a default one, so the controls show its defaults
            // instead of failing.
            sshGateway ??= new SSHGateway();

            txtSSHGatewayHost.Text = sshGateway.Host;
            // A port of 0 counts as unset, so a stored 0 shows 22 while a stored 2222 shows 2222.
            sshGatewayPortSelectorButton.Port = sshGateway.Port == 0 ? DEFAULT_PORT : sshGateway.Port;
            publicKeyGateway = sshGateway.PublicKeyValue;
            publicKeyCommentGateway = sshGateway.PublicKeyComment;

            // These flags pick which credential sources the gateway offers and are set before the
            // gateway's credential info is loaded into the view.
            credentialModeView.ShowAllowCredentialsToToolsAddOn = false;
            credentialModeView.ShowCredentialRepository = true;
            credentialModeView.ShowCustomCredentials = true;
            credentialModeView.ShowCustomCredentialsDomain = false;
            credentialModeView.ShowCustomCredentialsPassword = true;
            credentialModeView.ShowCustomCredentialsUser = true;
            credentialModeView.ShowDefaultCredentials = false;
            credentialModeView.ShowMyPersonalCredentials = true;
            credentialModeView.ShowNone = false;
            credentialModeView.ShowPrivateVaultCredentials = true;
            credentialModeView.ShowPromptCredentials = false;
            credentialModeView.ShowSameAsManagement = false;
            credentialModeView.ShowSessionCredentials = false;
            credentialModeView.Connection = connection;
            var cmi = sshGateway.GetCredentialModeInfo();
            credentialModeView.LoadConnectionInControls(cmi);

            // Replaces the key preloaded from the connection's FTP settings in the constructor.
            privateKeySettingsView.LoadPrivateKey(sshGateway.ToPrivateKey(), connection);
            // Runs after loading so both the credential controls and the public key buttons match
            // the loaded values.
            credentialModeView.SetControlStates();
            SetControlStates();
        }

        public SSHGateway SaveConfiguration()
        {
            // A new object is built on each save, so only the host, port, credential info and key
            // fields set here reach the result.
            var sshGateway = new SSHGateway()
            {
                Host = txtSSHGatewayHost.Text,
                Port = sshGatewayPortSelectorButton.Port
            };

            var cmi = new CredentialModeInfo();
            credentialModeView.SaveConnectionFromControls(ConnectionEditMode.Normal, cmi);
            sshGateway.SaveCredentialModeInfo(cmi);

            var dataPrivate = privateKeySettingsView.PrivateKey;
            // When no private key type is chosen, the public key and comment are left out even if
            // the fields still hold values.
            if(dataPrivate.PrivateKeyType != PrivateKeyType.None)
            {
                sshGateway.SetPrivateKey(dataPrivate);
                sshGateway.PublicKeyValue = publicKeyGateway;
                sshGateway.PublicKeyComment = publicKeyCommentGateway;
            }
            return sshGateway;
        }

        public void SetControlStates()
        {
            // Each button is hidden while its field is null or empty, so clearing or loading a key
            // updates them here.
            butClearPublicKey.Visible = !string.IsNullOrEmpty(publicKeyGateway);
            butViewComment.Visible = !string.IsNullOrEmpty(publicKeyCommentGateway);
        }

        #endregion

        /// <summary>
        /// Clears only the in-memory values; the gateway keeps its key until SaveConfiguration
        /// builds a new one.
        /// </summary>
        private void OnClearPublicKey(object sender, EventArgs e)
        {
            publicKeyGateway = string.Empty;
            publicKeyCommentGateway = string.Empty;
            SetControlStates();
        }

        /// <summary>
        /// Offers the known public key filters plus four extra extensions, opens a file panel, and
        /// reads the key and comment from the chosen file.
        /// </summary>
        private void OnSetPublicKey(object sender, EventArgs e)
        {
            var extensions = new List<string>(FilterConsts.PBK_FILTER) { "pub", "pgp", "asc", "pem" };
            try
            {
                // Any exception that reaches the catch below is logged silently and a generic
                // error message is shown instead.
                UIManager.ShowOpenPanel(extensions.ToArray(), false, fileNames =>
                {
                    // An empty selection leaves the current key and comment untouched.
                    if (fileNames.IsNullOrEmpty())
                    {
                        return;
                    }

                    // Only the first selected file is read; its key text and comment replace both
                    // fields together.
                    DaldevelProtocolsHelper.StringFromPublicKeyFile(fileNames[0], out var publicKey, out var comment);
                    publicKeyGateway = publicKey;
                    publicKeyCommentGateway = comment;
                    SetControlStates();
                });
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
            }
        }

        private void OnViewComment(object sender, EventArgs args)
        {
            UIManager.ShowMessage(publicKeyCommentGateway);
        }

        /// <summary>
        /// Maps the connection's private key settings into a DataPrivateKey, copying only the
        /// fields the key type uses and blanking the rest. Link and PrivateVault read the
        /// connection ID and the dynamic fields from the connection itself rather than from its FTP
        /// settings. A type matching no case keeps its type and an empty passphrase, with the other
        /// fields left at their defaults.
        /// </summary>
        private DataPrivateKey ToDataPrivateKey(Connection connection)
        {
            var dataPrivateKey = new DataPrivateKey
            {
                PrivateKeyPassPhrase = string.Empty,
                PrivateKeyType = connection.Ftp.PrivateKeyType
            };

            switch (dataPrivateKey.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.None;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.File:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.File;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    // The passphrase is copied only when no prompt is set; with
                    // PrivateKeyPromptForPassPhrase true it becomes empty.
                    dataPrivateKey.PrivateKeyPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase ? string.Empty : connection.Ftp.PrivateKeyPassPhrase;
                    dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.Data:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.Data;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    dataPrivateKey.PrivateKeyData = connection.Ftp.PrivateKeyData;
                    dataPrivateKey.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    dataPrivateKey.PrivateKeyPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase ? string.Empty : connection.Ftp.PrivateKeyPassPhrase;
                    dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.Link:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.Link;
                    dataPrivateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicDescription = connection.PrivateKeyDynamicDescription;
                    dataPrivateKey.PrivateKeyDynamicValue = connection.PrivateKeyDynamicValue;
                    break;
                case PrivateKeyType.MyDefault:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.MyDefault;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.PrivateVault:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.PrivateVault;
                    dataPrivateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicDescription = connection.PrivateKeyDynamicDescription;
                    dataPrivateKey.PrivateKeyDynamicValue = connection.PrivateKeyDynamicValue;
                    break;
                case PrivateKeyType.IdentityFromSearch:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.IdentityFromSearch;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = connection.PrivateKeySearchString;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicDescription = string.Empty;
                    dataPrivateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
            }

            return dataPrivateKey;
        }

    }
}

/*
 * Edits the SSH gateway settings of a connection in a notebook built from a Builder layout: host,
 * port, credential mode, private key, and an optional public key with its comment. The constructor
 * builds the port selector, credential mode and private key subviews, and fills the key view from
 * the connection's Ftp key settings. LoadConfiguration then fills every control from a gateway
 * object, and SaveConfiguration builds a new gateway from the controls. The public key and its
 * comment live in two fields rather than in widgets; the set and clear handlers change them, and
 * SetControlStates shows or hides the clear and view-comment buttons to match. SaveConfiguration
 * does no checks of its own; only CanSaveFromControls rejects an empty host.
 */
using System;
using System.IO;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Gtk;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Applications.Shell;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Views.Controls;

namespace Client.Views
{
    public class SSHGatewayConfigurationView : Notebook
    {
        /// <summary>
        /// Used both for the new port selector and for a loaded gateway whose port is 0.
        /// </summary>
        private const int DEFAULT_PORT = 22;
        
        /// <summary>
        /// These fields are set to widgets from the layout by builder.Autoconnect in the
        /// constructor, and are null until it runs. The three boxes are empty containers that
        /// receive the subviews.
        /// </summary>
        [Builder.Object] private readonly Box boxCredentialMode = null;
        [Builder.Object] private readonly Box boxPort = null;
        [Builder.Object] private readonly Box boxPrivateKey = null;
        [Builder.Object] private readonly Entry txtSSHGatewayHost = null;
        [Builder.Object] private readonly Button butClearPublicKey;
        [Builder.Object] private readonly Button butViewComment;
        
        private readonly CredentialModeView credentialModeView;
        private readonly PortSelectorButton sshGatewayPortSelectorButton;
        private readonly PrivateKeySettingsView privateKeySettingsView;
        /// <summary>
        /// Neither value is shown in a widget. They are copied into the saved gateway only when a
        /// private key type other than None is chosen.
        /// </summary>
        private string publicKeyCommentGateway;
        private string publicKeyGateway;

        public SSHGatewayConfigurationView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run before any Builder.Object field is touched, because boxPort,
        /// boxCredentialMode, boxPrivateKey and the buttons are null until then.
        /// </summary>
        private SSHGatewayConfigurationView(Connection connection, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(SSHGatewayConfigurationView)))
        {
            builder.Autoconnect(this);
            Helpers.BuilderHelper.Translate(this);
            
            sshGatewayPortSelectorButton = new PortSelectorButton(SSHGatewayConfigurationView.DEFAULT_PORT);
            boxPort.Add(sshGatewayPortSelectorButton);

            butClearPublicKey.TooltipText = UIResources.lblClear;
            butClearPublicKey.HasTooltip = true;

            credentialModeView = new CredentialModeView(connection);
            boxCredentialMode.Add(credentialModeView);
            
            privateKeySettingsView = new PrivateKeySettingsView();
            boxPrivateKey.Add(privateKeySettingsView);
            // This first key load comes from the connection's Ftp settings. LoadConfiguration
            // later replaces it with the gateway's own key.
            privateKeySettingsView.LoadPrivateKey(ToDataPrivateKey(connection), connection);
        }

        public bool CanSaveFromControls()
        { 
            // IsNullOrEmpty does not trim, so a host of only spaces passes this check.
            if (string.IsNullOrEmpty(txtSSHGatewayHost.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            return true;
        }
   
        public void LoadConfiguration(SSHGateway sshGateway, Connection connection)
        {
            // A missing gateway is replaced by a default one, so every control still gets a value.
            if (sshGateway is null)
                sshGateway = new SSHGateway();

            txtSSHGatewayHost.Text = sshGateway.Host;
            // For example, a stored port of 0 shows 22, while 2222 stays 2222.
            sshGatewayPortSelectorButton.Port = sshGateway.Port == 0 ? DEFAULT_PORT : sshGateway.Port;
            publicKeyGateway = sshGateway.PublicKeyValue;
            publicKeyCommentGateway = sshGateway.PublicKeyComment;
            
            // The visibility flags and the connection are set on every load, before the gateway's
            // credential info is loaded into the view.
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

            var credentialModeInfo = sshGateway.GetCredentialModeInfo();
            credentialModeView.LoadConnectionInControls(credentialModeInfo);
            // Replaces the key that the constructor loaded from the connection's Ftp settings.
            privateKeySettingsView.LoadPrivateKey(sshGateway.ToPrivateKey(), connection);
            // The subview's states are refreshed first; then this view's own buttons, which depend
            // on the public key fields assigned above.
            credentialModeView.SetControlStates();
            SetControlStates();
        }
        
        public SSHGateway SaveConfiguration()
        {
            // A fresh gateway is built, so only what the controls hold is kept; nothing is carried
            // over from the gateway that was loaded.
            var sshGateway = new SSHGateway
            {
                Host = this.txtSSHGatewayHost.Text,
                Port = this.sshGatewayPortSelectorButton.Port
            };
            
            var credentialModeInfo = new CredentialModeInfo();
            // The credential view writes its current choice into credentialModeInfo, which is then
            // stored on the gateway.
            credentialModeView.SaveConnectionFromControls(ConnectionEditMode.ApplicationOnly, credentialModeInfo);
            sshGateway.SaveCredentialModeInfo(credentialModeInfo);
            
            var privateKey = privateKeySettingsView.PrivateKey;
            // With key type None, the public key and its comment are dropped even if one was
            // loaded or set.
            if (privateKey.PrivateKeyType != PrivateKeyType.None)
            {
                sshGateway.SetPrivateKey(privateKey);
                sshGateway.PublicKeyValue = publicKeyGateway;
                sshGateway.PublicKeyComment = publicKeyCommentGateway;
            }

            return sshGateway;
        }

        public void SetControlStates()
        {
            butClearPublicKey.Visible = !string.IsNullOrEmpty(publicKeyGateway);
            butViewComment.Visible = !string.IsNullOrEmpty(publicKeyCommentGateway);
        }

        private void OnClearPublicKey(object sender, EventArgs e)
        {
            // Empty strings hide both buttons through SetControlStates. A later save with a
            // private key set stores empty values.
            publicKeyGateway = string.Empty;
            publicKeyCommentGateway = string.Empty;
            SetControlStates();
        }

        private void OnSetPublicKey(object sender, EventArgs e)
        {
            // The filter list starts from PBK_FILTER and then adds four more extensions.
            var exts = new System.Collections.Generic.List<string>(FilterConsts.PBK_FILTER)
                           {
                               "pub",
                               "pgp",
                               "asc",
                               "pem"
                           };
            
            try
            {
                // An empty or null selection returns without changing anything; only the first
                // chosen file is read.
                UIManager.ShowOpenPanel(exts, false, delegate(string[] fileNames)
                                                         {
                                                             if (ArrayUtils.IsNullOrEmpty(fileNames))
                                                                 return;

                                                             // Both fields are overwritten from the file,
                                                             // including the comment even when it comes back
                                                             // empty.
                                                             DaldevelProtocolsHelper.StringFromPublicKeyFile(fileNames[0], out var publicKey, out var publicKeyComment);
                                                             publicKeyGateway = publicKey;
                                                             publicKeyCommentGateway = publicKeyComment;
                                                             SetControlStates();
                                                         });
            }
            catch (Exception ex)
            {
                // The exception is logged and the user sees a generic error; the key fields keep
                // whatever they held.
                LogManager.LogSilentError(ex, true);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
            }
        }

        private void OnViewComment(object sender, EventArgs args)
        {
            UIManager.ShowMessage(publicKeyCommentGateway);
        }
        
        /// <summary>
        /// Builds the key settings passed to the private key view from the connection's Ftp
        /// settings, plus PrivateKeyConnectionID and PrivateKeySearchString from the connection
        /// itself. Each case blanks the fields that its key type does not use. A type matched by no
        /// case keeps only its type and the empty passphrase.
        /// </summary>
        private DataPrivateKey ToDataPrivateKey(Connection connection) 
        { 
            DataPrivateKey dataPrivateKey = new DataPrivateKey()
            {
                PrivateKeyPassPhrase = string.Empty,
                PrivateKeyType = connection.Ftp.PrivateKeyType
            };

            switch(dataPrivateKey.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.None;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;

                    break;
                case PrivateKeyType.File:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.File;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    // The passphrase is copied only when no prompt is asked for. For example, File
                    // with prompt true gives an empty passphrase; File with prompt false copies
                    // the stored one.
                    dataPrivateKey.PrivateKeyPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase ? string.Empty : connection.Ftp.PrivateKeyPassPhrase;
                    
                    break;
                case PrivateKeyType.FileInBase64:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.FileInBase64;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = connection.Ftp.PrivateKeyFileName;
                    dataPrivateKey.PrivateKeyData = connection.Ftp.PrivateKeyData;
                    dataPrivateKey.PrivateKeyPromptForPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase;
                    dataPrivateKey.PrivateKeyPassPhrase = connection.Ftp.PrivateKeyPromptForPassPhrase ? string.Empty : connection.Ftp.PrivateKeyPassPhrase;
                    
                    break;
                case PrivateKeyType.Attachment:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.Attachment;
                    // The attachment types take their ID from the connection rather than from its
                    // Ftp settings, and carry no passphrase.
                    dataPrivateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    
                    break;
                case PrivateKeyType.AttachmentInBase64:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.AttachmentInBase64;
                    dataPrivateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    
                    break;
                case PrivateKeyType.DatabaseAttachment:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.DatabaseAttachment;
                    dataPrivateKey.PrivateKeyConnectionID = connection.PrivateKeyConnectionID;
                    dataPrivateKey.PrivateKeySearchString = string.Empty;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    
                    break;
                case PrivateKeyType.CredentialRepository:
                    dataPrivateKey.PrivateKeyType = PrivateKeyType.CredentialRepository;
                    dataPrivateKey.PrivateKeyConnectionID = string.Empty;
                    // Only the credential repository type uses the search string.
                    dataPrivateKey.PrivateKeySearchString = connection.PrivateKeySearchString;
                    dataPrivateKey.PrivateKeyFileName = string.Empty;
                    dataPrivateKey.PrivateKeyData = string.Empty;
                    dataPrivateKey.PrivateKeyPassPhrase = string.Empty;
                    
                    break; 
            };

            return dataPrivateKey;
        }
    }
}

/*
 * Hosts a PrivateKeySettingsView inside the SSH shell private key page and maps data between it
 * and the connection. GetPrivateKey builds a DataPrivateKey from the connection's Terminal
 * settings and its connection-level key fields, filling only the fields that belong to the stored
 * key type. The constructor hands that key to the embedded view, then adds the view to the builder
 * box. SaveInConnection asks the embedded view whether it can save, then copies its key back,
 * again keeping only the fields of the chosen type and blanking the rest. Passphrases move only
 * for the KeyFile and KeyString types, and on load only when prompting is off.
 */
using System;

using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsPrivateKeyView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Container from the UI file that receives the embedded key view.
        /// </summary>
        [Builder.Object] private readonly Box boxPrivateKeySettingsView;

        /// <summary>
        /// Created in the constructor. SaveInConnection reads its CanSave result and its
        /// PrivateKey.
        /// </summary>
        private readonly PrivateKeySettingsView privateKeySettingsView;

        public SshShellConnectionSettingsPrivateKeyView(Connection connection, ConnectionEngine engine) : base(engine, connection, UiFileHelpers.GetUiFilePath())
        {
            // The key is loaded into the view before the view is added to the box, using the base
            // class's Engine.
            privateKeySettingsView = new PrivateKeySettingsView(Engine) { Visible = true };
            privateKeySettingsView.LoadPrivateKey(Engine, GetPrivateKey(), connection);
            boxPrivateKeySettingsView.Add(privateKeySettingsView);
        }

        /// <summary>
        /// Reads the base class's Connection property. A type not listed in the switch returns a
        /// key that carries only the type and an empty passphrase.
        /// </summary>
        private DataPrivateKey GetPrivateKey()
        {
            var privateKey = new DataPrivateKey { PrivateKeyPassPhrase = string.Empty, PrivateKeyType = Connection.Terminal.PrivateKeyType };

            switch (Connection.Terminal.PrivateKeyType)
            {
                // Inherited carries no key data, so every string field is emptied.
                case PrivateKeyType.Inherited:
                    privateKey.PrivateKeyType = PrivateKeyType.Inherited;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;

                    break;
                case PrivateKeyType.KeyFile:
                    privateKey.PrivateKeyType = PrivateKeyType.KeyFile;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    // A key file keeps its file name and prompt flag.
                    privateKey.PrivateKeyFileName = Connection.Terminal.PrivateKeyFileName;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPromptForPassPhrase = Connection.Terminal.PrivateKeyPromptForPassPhrase;
                    // The stored passphrase reaches the view only when prompting is off. Example:
                    // with PrivateKeyPromptForPassPhrase true, the view gets an empty passphrase
                    // even if one is stored.
                    privateKey.PrivateKeyPassPhrase = !Connection.Terminal.PrivateKeyPromptForPassPhrase ? Connection.Terminal.PrivateKeyPassPhrase : string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;

                    break;
                case PrivateKeyType.KeyString:
                    privateKey.PrivateKeyType = PrivateKeyType.KeyString;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = Connection.Terminal.PrivateKeyFileName;
                    // A key string carries both the raw key data and the file name.
                    privateKey.PrivateKeyData = Connection.Terminal.PrivateKeyData;
                    privateKey.PrivateKeyPromptForPassPhrase = Connection.Terminal.PrivateKeyPromptForPassPhrase;
                    privateKey.PrivateKeyPassPhrase = !Connection.Terminal.PrivateKeyPromptForPassPhrase ? Connection.Terminal.PrivateKeyPassPhrase : string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;

                    break;
                case PrivateKeyType.SecretPlugin:
                    privateKey.PrivateKeyType = PrivateKeyType.SecretPlugin;
                    // The plugin types read the connection ID and the dynamic description and
                    // value from the Connection itself, not from its Terminal settings.
                    privateKey.PrivateKeyConnectionID = Connection.PrivateKeyConnectionID;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = Connection.PrivateKeyDynamicDescription;
                    privateKey.PrivateKeyDynamicValue = Connection.PrivateKeyDynamicValue;

                    break;
                // KeyManager passes no key fields, so only the type reaches the view.
                case PrivateKeyType.KeyManager:
                    privateKey.PrivateKeyType = PrivateKeyType.KeyManager;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;

                    break;
                case PrivateKeyType.SecretPluginKey:
                    privateKey.PrivateKeyType = PrivateKeyType.SecretPluginKey;
                    // Same mapping as SecretPlugin, under its own type value.
                    privateKey.PrivateKeyConnectionID = Connection.PrivateKeyConnectionID;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = Connection.PrivateKeyDynamicDescription;
                    privateKey.PrivateKeyDynamicValue = Connection.PrivateKeyDynamicValue;

                    break;
                case PrivateKeyType.KeyManagerSearch:
                    privateKey.PrivateKeyType = PrivateKeyType.KeyManagerSearch;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    // The search type carries only the search string, read from the Connection,
                    // and clears the dynamic fields.
                    privateKey.PrivateKeySearchString = Connection.PrivateKeySearchString;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
            }

            return privateKey;
        }

        /// <summary>
        /// Returns false and leaves the connection untouched when the embedded view refuses to
        /// save.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!privateKeySettingsView.CanSave())
            {
                return false;
            }

            DataPrivateKey privateKey = privateKeySettingsView.PrivateKey;

            // The type-pattern binds before the &&, so the prompt flag is kept only for KeyFile
            // and KeyString. Every other type stores false.
            connectionToSave.Terminal.PrivateKeyPromptForPassPhrase = privateKey.PrivateKeyPromptForPassPhrase && privateKey.PrivateKeyType is PrivateKeyType.KeyFile or PrivateKeyType.KeyString;
            // The passphrase is cleared first. Only the KeyFile and KeyString branches set it
            // again.
            connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
            connectionToSave.Terminal.PrivateKeyType = privateKey.PrivateKeyType;

            // Each listed branch writes all key fields on both the Connection and its Terminal
            // settings. Switching types therefore clears whatever the previous type stored.
            switch (connectionToSave.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.Inherited:

                    connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.Inherited;
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeyDynamicDescription = string.Empty;
                    connectionToSave.PrivateKeyDynamicValue = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;

                    break;
                case PrivateKeyType.KeyFile:

                    connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.KeyFile;
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeyDynamicDescription = string.Empty;
                    connectionToSave.PrivateKeyDynamicValue = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    // A key file saves its file name and passphrase but no key data.
                    connectionToSave.Terminal.PrivateKeyFileName = privateKey.PrivateKeyFileName;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;

                    break;
                case PrivateKeyType.KeyString:

                    connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.KeyString;
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeyDynamicDescription = string.Empty;
                    connectionToSave.PrivateKeyDynamicValue = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = privateKey.PrivateKeyFileName;
                    // A key string saves the data together with the file name.
                    connectionToSave.Terminal.PrivateKeyData = privateKey.PrivateKeyData;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = privateKey.PrivateKeyPassPhrase;
                    break;
                case PrivateKeyType.SecretPlugin:

                    connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.SecretPlugin;
                    // The plugin-backed types save the connection ID and the dynamic description
                    // and value, and clear the file, data and passphrase.
                    connectionToSave.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
                    connectionToSave.PrivateKeyDynamicDescription = privateKey.PrivateKeyDynamicDescription;
                    connectionToSave.PrivateKeyDynamicValue = privateKey.PrivateKeyDynamicValue;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.KeyManager:

                    connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.KeyManager;
                    // KeyManager clears every key field, so only the type identifies the key
                    // source.
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeyDynamicDescription = string.Empty;
                    connectionToSave.PrivateKeyDynamicValue = string.Empty;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.SecretPluginKey:

                    connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.SecretPluginKey;
                    connectionToSave.PrivateKeyConnectionID = privateKey.PrivateKeyConnectionID;
                    connectionToSave.PrivateKeyDynamicDescription = privateKey.PrivateKeyDynamicDescription;
                    connectionToSave.PrivateKeyDynamicValue = privateKey.PrivateKeyDynamicValue;
                    connectionToSave.PrivateKeySearchString = string.Empty;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.KeyManagerSearch:

                    connectionToSave.Terminal.PrivateKeyType = PrivateKeyType.KeyManagerSearch;
                    connectionToSave.PrivateKeyConnectionID = string.Empty;
                    connectionToSave.PrivateKeyDynamicDescription = string.Empty;
                    connectionToSave.PrivateKeyDynamicValue = string.Empty;
                    // The search string is the only value kept for the search type.
                    connectionToSave.PrivateKeySearchString = privateKey.PrivateKeySearchString;
                    connectionToSave.Terminal.PrivateKeyFileName = string.Empty;
                    connectionToSave.Terminal.PrivateKeyData = string.Empty;
                    connectionToSave.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
            }

            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;

using Client.Windows.KeyAgent;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Managers
{
    /// <summary>
    /// Wraps the SSH key agent and keeps the list of loaded key files in the saved options in step
    /// with it. Every operation quietly does nothing when the agent is not running.
    /// </summary>
    public static class KeyAgentManager
    {
        public static bool IsRunning => DAgent.IsRunning;

        /// <summary>
        /// Add a key using a file with an optional option save
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="saveToOptions"></param>
        /// <param name="password"></param>
        public static bool AddKeyFromFile(string fileName, bool saveToOptions = true, string password = null, bool isSilent = false)
        {
            if (!KeyAgentManager.IsRunning)
                return false;

            // A missing file returns false with no message, even when isSilent is false.
            if (!File.Exists(fileName))
                return false;

            try
            {
                SecretString passwordSS = null;
                // An empty password is passed as null, not as an empty secret.
                if (string.IsNullOrEmpty(password) == false)
                    passwordSS = SecretStringUtils.FromString(password);
                CompletionCode ret = DAgent.AddKeyFromFile(fileName, passwordSS);

                switch (ret)
                {
                    // A wrong password always shows an error, whatever isSilent says; the other
                    // failures respect isSilent.
                    case CompletionCode.BAD_DECRYPTION:
                        UIManager.ShowErrorMessage(MsgResources.TheEnteredPasswordIsInvalid);
                        return false;
                    case CompletionCode.KEY_ALREADY_ADDED:
                        LogManager.LogDebug(@"Unable to add the key: " + ret, debugLevel: DebugLevel.Low);
                        if (isSilent == false)
                            UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyIsAlreadyAddedToTheKeyAgent);
                        return false;
                    case CompletionCode.FAIL_AND_DOES_NOT_CONTINUE: //Not a private key.
                        LogManager.LogDebug(@"Unable to add the key: " + ret, debugLevel: DebugLevel.Low);
                        if (!isSilent)
                            UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyFormatIsNotSupportedByTheKeyAgent);
                        return false;
                    case CompletionCode.SUCCESS:
                        break;
                    default:
                        LogManager.LogDebug(@"Unable to add the key: " + ret, debugLevel: DebugLevel.Low);
                        if (!isSilent)
                            UIManager.ShowErrorMessage(MsgResources.UnableToAddThePrivateKeyPleaseCheckTheLogs);
                        return false;
                }


                // The file is recorded only after the agent accepted it, so a rejected key never
                // lands in the options.
                if (saveToOptions)
                    SaveKeyFileToOptions(fileName);
            }
            catch (Exception ex)
            {
                // On an exception the file is taken out of the options, so a file that throws is
                // not retried on the next start.
                RemoveKeyFileFromOptions(fileName);
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(ex.Message);
                return false;
            }
            return true;
        }


        public static bool AddKeyFromText(string data, string name = "", string password = null)
        {
            if (!KeyAgentManager.IsRunning)
                return false;

            // Null or empty key text returns false with no message.
            if (string.IsNullOrEmpty(data))
                return false;

            try
            {
                SecretString passwordSS = null;
                if (string.IsNullOrEmpty(password) == false)
                    passwordSS = SecretStringUtils.FromString(password);
                CompletionCode ret = DAgent.AddKeyFromText(data, name, passwordSS);

                switch (ret)
                {
                    case CompletionCode.BAD_DECRYPTION:
                        // On a bad password the user is asked again and the method calls itself.
                        // A cancelled or empty prompt stops the retries. When the inner call fails,
                        // the outer call then shows its own password error as well.
                        string newPassword = UIManager.ShowLoginPassword($"{UIResources.lblEnterPassword} {UIResources.lblFor.ToLower()} {name}", ImageResources.RibbonCredentialsSmall);

                        if (string.IsNullOrEmpty(newPassword))
                            return false;

                        if (AddKeyFromText(data, name, newPassword))
                            return true;

                        UIManager.ShowErrorMessage(MsgResources.TheEnteredPasswordIsInvalid);
                        return false;
                    // Unlike the file path, text keys have no silent mode, so every failure is
                    // shown to the user.
                    case CompletionCode.KEY_ALREADY_ADDED:
                        UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyIsAlreadyAddedToTheKeyAgent);
                        return false;
                    case CompletionCode.FAIL_AND_DOES_NOT_CONTINUE: //Not a private key.
                        UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyFormatIsNotSupportedByTheKeyAgent);
                        return false;
                    case CompletionCode.SUCCESS:
                        break;
                    default:
                        LogManager.LogSilentError("Unable to add the key: " + ret);
                        UIManager.ShowErrorMessage(MsgResources.UnableToAddThePrivateKeyPleaseCheckTheLogs);
                        return false;
                }

            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get all Key that where added
        /// </summary>
        /// <returns></returns>
        public static DAgent.Key[] GetAllKeys()
        {
            return DAgent.GetKeyList();
        }

        /// <summary>
        /// Remove all keyFile in the option
        /// </summary>
        public static void RemoveAllKeyFilesFromOptions()
        {
            // Clears only the saved list; keys already in the agent stay loaded.
            OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Clear();
            OptionManager.SaveOptionExtension();
        }

        /// <summary>
        /// Remove all key in the key agent and remore the keyfile from the option
        /// </summary>
        /// <returns></returns>
        public static void RemoveAllKeys()
        {
            if (!KeyAgentManager.IsRunning)
                return;

            // The agent is emptied before the saved list, so keys stay in the options if the agent
            // call throws.
            DAgent.RemoveAllKeys();

            RemoveAllKeyFilesFromOptions();

        }

        /// <summary>
        /// Remove a key in the key agent using the key object
        /// </summary>
        /// <param name="sshKey"></param>
        /// <returns></returns>
        public static void RemoveKey(DAgent.Key sshKey)
        {
            if (!KeyAgentManager.IsRunning)
                return;

            DAgent.RemoveKey(sshKey);
            // Uses the key's Path to update the options. Keys added from text were never saved
            // there, so the removal matches nothing for them.
            RemoveKeyFileFromOptions(sshKey.Path);
        }

        public static void RemoveKeyFileFromOptions(string fileName)
        {
            OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Remove(fileName);
            OptionManager.SaveOptionExtension();
        }

        /// <summary>
        /// Remove a group of key using the key object.
        /// </summary>
        /// <param name="sshKeys"></param>
        /// <returns></returns>
        public static void RemoveKeys(DAgent.Key[] sshKeys)
        {
            if (!KeyAgentManager.IsRunning)
                return;

            // A null array would throw here; an empty one does nothing.
            foreach (var sshkey in sshKeys)
                RemoveKey(sshkey);

        }

        /// <summary>
        /// Add a keyfile to the option
        /// </summary>
        /// <param name="fileName"></param>
        public static void SaveKeyFileToOptions(string fileName)
        {
            // Removing before adding keeps one entry per file name and moves it to the end.
            OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Remove(fileName);
            OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Add(fileName);
            OptionManager.SaveOptionExtension();
        }

        /// <summary>
        /// Start the key agent and add all beginning key
        /// </summary>
        public static void StartAgent()
        {
            try
            {
                DAgent.Create();
                // Handlers are removed before being added, so calling StartAgent again never
                // attaches them twice.
                DAgent.NeedKeyPassword -= NeedKeyPassword;
                DAgent.NeedKeyPassword += NeedKeyPassword;
                DAgent.Log -= KeyAgentLog;
                DAgent.Log += KeyAgentLog;

                DAgent.ActionOnClose = DAgent.CloseMode.KeepRunning;
                DAgent.Start();

                // If the start failed, the agent is released and no key loading is attempted.
                if (!DAgent.IsRunning)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToStartTheKeyAgent);
                    DAgent.Release();
                    return;
                }


                var allCredentials = new List<Connection>();
                allCredentials.AddRange(EngineCurrencyManager.CurrentUIEngine.Credentials);
                allCredentials.AddRange(PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries);

                var myPersonalPrivateKey = TemplateManager.CreateMyPersonalPrivateKey(false);
                if (myPersonalPrivateKey != null)
                    allCredentials.Add(myPersonalPrivateKey);
                var myPersonalCredentials = TemplateManager.CreateMyPersonalCredentials(false);
                if (myPersonalCredentials != null)
                    allCredentials.Add(myPersonalCredentials);

                var allCredentialsWithDefineKeys = new List<Connection>();
                foreach (var credential in allCredentials)
                {
                    // Keeps only credential entries of the private-key type that are flagged to
                    // load automatically into the agent.
                    if (credential.ConnectionType != ConnectionType.Credential)
                        continue;

                    if (credential.Credentials.CredentialType != CredentialResolverConnectionType.PrivateKey)
                        continue;

                    if (credential.Credentials.PrivateKeyAutomaticallyLoadToKeyAgent == false)
                        continue;

                    allCredentialsWithDefineKeys.Add(credential);
                }

                foreach (var credential in allCredentialsWithDefineKeys)
                {
                    // Variables and secrets are resolved before the private key is read, so the
                    // file name, data and passphrase come out expanded.
                    var connection = VariableManager.ApplyVariables(false, false, credential, applyVariableToCredential: true);
                    ActionManager.ResolveSensitivesAndPasswords(connection);

                    var dataPrivateKey = PrivateKeyManager.ResolvePrivateKey(connection);
                    // An entry whose key cannot be resolved is skipped; the others still load.
                    if (dataPrivateKey == null)
                        continue;

                    // A file name wins over inline data. Data is used only for PrivateKeyType.Data
                    // and is not recorded in the options.
                    if (!string.IsNullOrEmpty(dataPrivateKey.PrivateKeyFileName))
                        AddKeyFromFile(dataPrivateKey.PrivateKeyFileName, false, dataPrivateKey.PrivateKeyPassPhrase, true);
                    else if (dataPrivateKey.PrivateKeyType == PrivateKeyType.Data && !string.IsNullOrEmpty(dataPrivateKey.PrivateKeyData))
                        AddKeyFromText(dataPrivateKey.PrivateKeyData, connection.Name, dataPrivateKey.PrivateKeyPassPhrase);
                }

                //Add all saved key files
                foreach(var file in OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFilesArray)
                    AddKeyFromFile(file, false, isSilent: true);
            }
            catch(Exception ex)
            {
                // Any failure during start or loading stops and releases the agent, including
                // failures after some keys were loaded.
                DAgent.Stop();
                DAgent.Release();
                LogManager.LogSilentError(ex);
                UIManager.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stop the key agent
        /// </summary>
        public static void StopAgent()
        {
            if (!KeyAgentManager.IsRunning)
                return;

            DAgent.Stop();
            DAgent.Release();
        }

        private static void KeyAgentLog(object sender, Daldevel.Protocols.LogType type, string message)
        {
            // USED messages go to the key-usage log; everything else is logged at low debug level.
            if (type == LogType.USED)
            {
                LogManager.LogKeyAgentKeyUsed(message);
            }
            else
            {
                LogManager.LogDebug($@"KeyAgentLog {type}: {message}", forceLog: false, debugLevel: DebugLevel.Low);
            }
        }

        /// <summary>
        /// Asks the user for a key password, labelled with the key path or, when there is none, the
        /// key info. Returns null on cancel.
        /// </summary>
        private static SecretString NeedKeyPassword(string keypath, string keyinfo)
        {
            bool? result;
            SecretString password = null;

            using (KeyAgentNeedPasswordDialog dialog = new KeyAgentNeedPasswordDialog(string.IsNullOrEmpty(keypath) ? keyinfo : keypath))
            {
                result = (dialog.Run() == (int)Gtk.ResponseType.Ok);

                if(result == true)
                    password = dialog.Password;
                return password;
            }
            
        }

    }
}

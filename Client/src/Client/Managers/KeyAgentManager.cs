/*
 * Manages the SSH key agent wrapped by DAgent: starting and stopping it, adding private keys from
 * files or text, removing keys, and keeping a saved list of key files in the option extension.
 * StartAgent creates and starts the agent, then loads keys from stored private-key credential
 * entries and from that saved list. AddKeyFromFile adds a file to the list only when asked to, and
 * RemoveKey and RemoveAllKeys take entries out of it. Most members return early or report failure
 * while the agent is not running, so StartAgent must succeed before keys can be added.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Managers;

public static partial class KeyAgentManager
{
    public static bool IsRunning => DAgent.IsRunning;

    /// <summary>
    /// Returns true only when the agent accepts the key. A missing file or a stopped agent fails
    /// quietly. Other agent refusals are logged, and shown unless isSilent is set; the
    /// denied-password message is shown either way.
    /// </summary>
    public static bool AddKeyFromFile(string fileName, bool saveToOptions, string password, bool isSilent)
    {
        if (!IsRunning)
        {
            return false;
        }

        if (!File.Exists(fileName))
        {
            return false;
        }

        try
        {
            SecretString sPassword = null;

            // A null or empty password is passed to the agent as null, not as an empty secret.
            if (!string.IsNullOrEmpty(password))
            {
                sPassword = SecretStringUtils.FromString(password);
            }

            var result = DAgent.AddKeyFromFile(fileName, sPassword);

            switch (result)
            {
                case CompletionCode.Success:
                    break;

                case CompletionCode.FAIL_PERMISSION_DENIED:
                    UIManager.ShowErrorMessage(MsgResources.TheEnteredPasswordIsInvalid);
                    return false;

                case CompletionCode.FAIL_NOT_IMPLEMENTED:
                    LogManager.LogDebug("Unable to add the key: " + result.ToString());
                    if (!isSilent)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyFormatIsNotSupportedByTheKeyAgent);
                    }
                    return false;

                case CompletionCode.SSH_FAIL_KEY_DUPLICATE:
                    LogManager.LogDebug("Unable to add the key: " + result.ToString());
                    if (!isSilent)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyIsAlreadyAddedToTheKeyAgent);
                    }
                    return false;

                default:
                    LogManager.LogDebug("Unable to add the key: " + result.ToString());
                    if (!isSilent)
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToAddThePrivateKeyPleaseCheckTheLogs);
                    }
                    return false;
            }

            // Only a successful add gets here, so this method never saves a file the agent
            // refused.
            if (saveToOptions)
            {
                SaveKeyFileToOptions(fileName);
            }
        }
        catch (Exception ex)
        {
            // Any exception while adding takes the file out of the saved list, so StartAgent will
            // not try to load it again.
            RemoveKeyFileFromOptions(fileName);

            LogManager.LogSilentError(ex);
            UIManager.ShowErrorMessage(ex.Message);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds a key held as text, labelled with name. Unlike AddKeyFromFile, failures reported by the
    /// agent are always shown, and a denied password leads to a prompt instead of an immediate
    /// failure.
    /// </summary>
    public static bool AddKeyFromText(string data, string name, string password)
    {
        if (!IsRunning)
        {
            return false;
        }

        if (string.IsNullOrEmpty(data))
        {
            return false;
        }

        try
        {
            SecretString sPassword = null;

            if (!string.IsNullOrEmpty(password))
            {
                sPassword = SecretStringUtils.FromString(password);
            }

            var result = DAgent.AddKeyFromText(data, name, sPassword);

            switch (result)
            {
                case CompletionCode.Success:
                    break;

                case CompletionCode.FAIL_PERMISSION_DENIED:
                    // On a denied password the user is asked for a new one and the method calls
                    // itself with it. A further denial prompts again, so this repeats until the
                    // key is added or the prompt returns empty.
                    var newPassword = UIManager.ShowLoginPassword($"{UIResources.lblEnterPassword} {UIResources.lblFor.ToLower()} {name}",
                        ImageResources.GetSvgSmallImage(SvgNames.Credentials));

                    if (string.IsNullOrEmpty(newPassword))
                    {
                        return false;
                    }

                    if (AddKeyFromText(data, name, newPassword))
                    {
                        return true;
                    }

                    // A false result from the retry, whether from a cancelled later prompt or
                    // another failure, also shows the invalid-password message at this level.
                    UIManager.ShowErrorMessage(MsgResources.TheEnteredPasswordIsInvalid);
                    return false;

                case CompletionCode.FAIL_NOT_IMPLEMENTED:
                    UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyFormatIsNotSupportedByTheKeyAgent);
                    return false;

                case CompletionCode.SSH_FAIL_KEY_DUPLICATE:
                    UIManager.ShowErrorMessage(MsgResources.ThePrivateKeyIsAlreadyAddedToTheKeyAgent);
                    return false;

                default:
                    LogManager.LogSilentError("Unable to add the key: " + result.ToString());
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

    public static DAgent.Key[] GetAllKeys()
    {
        return DAgent.GetKeyList();
    }

    /// <summary>
    /// Clears the saved list and persists it at once. Keys already loaded in the agent stay loaded.
    /// </summary>
    public static void RemoveAllKeyFilesFromOptions()
    {
        OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Clear();
        OptionManager.SaveOptionExtension();
    }

    public static void RemoveAllKeys()
    {
        if (!IsRunning)
        {
            return;
        }

        // Keys leave the agent first, then the saved list is cleared so none of them reload at the
        // next start.
        DAgent.RemoveAllKeys();
        RemoveAllKeyFilesFromOptions();
    }

    public static void RemoveKey(DAgent.Key sshKey)
    {
        if (!IsRunning)
        {
            return;
        }

        DAgent.RemoveKey(sshKey);
        // The key's Path is the entry removed, matching the file names stored by
        // SaveKeyFileToOptions.
        RemoveKeyFileFromOptions(sshKey.Path);
    }

    public static void RemoveKeyFileFromOptions(string fileName)
    {
        OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Remove(fileName);
        OptionManager.SaveOptionExtension();
    }

    public static void RemoveKeys(DAgent.Key[] sshKeys)
    {
        if (!IsRunning)
        {
            return;
        }

        // Each RemoveKey call repeats the running check and saves the options once per key.
        foreach (var key in sshKeys)
        {
            RemoveKey(key);
        }
    }

    public static void SaveKeyFileToOptions(string fileName)
    {
        // Removing before adding keeps an already saved file from being listed twice.
        OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Remove(fileName);
        OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFiles.Add(fileName);
        OptionManager.SaveOptionExtension();
    }

    public static void StartAgent(ConnectionEngine engine, int verboseLevel = 0)
    {
        try
        {
            DAgent.Create();
            DAgent.VerboseLevel = verboseLevel;

            // Each handler is detached before it is attached, so repeated StartAgent calls do not
            // register it twice.
            DAgent.NeedKeyPassword -= NeedKeyPassword;
            DAgent.NeedKeyPassword += NeedKeyPassword;

            DAgent.Log -= KeyAgentLog;
            DAgent.Log += KeyAgentLog;

            DAgent.ActionOnClose = DAgent.CloseMode.KEEP_ALL;

            DAgent.Start();

            // If Start did not bring the agent up, it is released and no keys are loaded.
            if (!DAgent.IsRunning)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToStartTheKeyAgent);
                DAgent.Release();
                return;
            }

            // Candidates come from the current UI engine's credentials, the private engine's
            // credential entries, and the personal private key and personal credentials templates;
            // either template may be null and is skipped.
            List<Connection> connections = new List<Connection>();

            var credList = EngineCurrencyManager.CurrentUIEngine.Credentials;
            connections.AddRange(credList);

            var privateCredList = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries;
            connections.AddRange(privateCredList);

            Connection privateKeyConnection = TemplateManager.CreateMyPersonalPrivateKey(allowNull: true);

            if (privateKeyConnection != null)
            {
                connections.Add(privateKeyConnection);
            }

            Connection myPersonalCredentials = TemplateManager.CreateMyPersonalCredentials(allowNull: true);

            if (myPersonalCredentials != null)
            {
                connections.Add(myPersonalCredentials);
            }

            foreach (var connection in connections)
            {
                // Only stored private-key entries flagged for automatic loading are used.
                if (connection.ConnectionType == ConnectionType.PrivateKey &&
                    connection.Credentials.CredentialType == CredentialResolverConnectionType.Stored &&
                    connection.Credentials.PrivateKeyAutomaticallyLoadToKeyAgent)
                {
                    // Variables, including the password, are applied and sensitive values are
                    // resolved on cnx before the private key is resolved from it.
                    Connection cnx = VariableManager.ApplyVariables(toClipboard: false, inPlace: false,
                        connection: connection, includePassword: true, engine: engine);

                    ActionManager.ResolveSensitivesAndPasswords(new[] { cnx }, engine);
                    var privateKey = Daldevel.RemoteDesktopManager.Managers.PrivateKeyManager.ResolvePrivateKey(engine, cnx);

                    if (privateKey == null)
                    {
                        continue;
                    }

                    // A key file name takes priority. Embedded key text is used only when no file
                    // name is set and the key type is PrivateKeyFile. File loads are silent and
                    // not saved to the list, but text loads can show errors and password prompts.
                    if (!string.IsNullOrEmpty(privateKey.PrivateKeyFileName))
                    {
                        AddKeyFromFile(privateKey.PrivateKeyFileName, false, privateKey.PrivateKeyPassPhrase, true);
                    }
                    else if (privateKey.PrivateKeyType == PrivateKeyType.PrivateKeyFile
                        && !string.IsNullOrEmpty(privateKey.PrivateKeyData))
                    {
                        AddKeyFromText(privateKey.PrivateKeyData, cnx.Name, privateKey.PrivateKeyPassPhrase);
                    }
                }
            }

            // Saved files are reloaded silently with no password. saveToOptions is false, so the
            // list is not rewritten during startup.
            foreach (var key in OptionManager.OptionExtension.KeyAgentLoadedPrivateKeyFilesArray)
            {
                AddKeyFromFile(key, false, null, true);
            }
        }
        catch (Exception ex)
        {
            DAgent.Stop();
            DAgent.Release();
            LogManager.LogSilentError(ex);
            UIManager.ShowMessage(ex.Message);
        }
    }

    /// <summary>
    /// Does nothing while the agent is stopped; otherwise it stops the agent and then releases it,
    /// in the same order as the startup failure path.
    /// </summary>
    public static void StopAgent()
    {
        if (!IsRunning)
        {
            return;
        }

        DAgent.Stop();
        DAgent.Release();
    }

    /// <summary>
    /// Access-type entries go to the key-used log; every other type goes to the debug log with its
    /// type name.
    /// </summary>
    private static void KeyAgentLog(object sender, LogType type, string message)
    {
        if (type == LogType.LOG_TYPE_AGENT_ACCESS)
        {
            LogManager.LogKeyAgentKeyUsed(message);
        }
        else
        {
            LogManager.LogDebug("KeyAgentLog " + type.ToString() + ": " + message);
        }
    }
}

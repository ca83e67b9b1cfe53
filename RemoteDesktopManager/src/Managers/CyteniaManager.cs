/*
 * Connects the application to the Cytenia SDK. CyteniaLogger routes SDK log messages into the
 * debug log, and the static constructor of CyteniaManager registers it with CyteniaSettingsStorage
 * before any member of the manager runs. Login must succeed first: Initialize locates the CLI and
 * creates or reuses the client, the client is authenticated, and then the device is checked and
 * registered if needed. The account and password methods use that shared client, log the reason
 * phrase on failure and return null.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Cytenia.SDK;
using Cytenia.SDK.DTOs;
using Cytenia.SDK.Helpers;
using Cytenia.SDK.Interfaces;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Managers;

public class CyteniaLogger : ILogger
{
    private static CyteniaLogger instance;

    private CyteniaLogger()
    {

    }

    public static CyteniaLogger Instance
    {
        // The instance is created on first access through the null-coalescing assignment and
        // reused afterwards.
        get { return instance ??= new CyteniaLogger(); }
    }

    public void SaveLog(string message, LogType type)
    {
        // Each SDK message is tagged with a Cytenia prefix and its LogType so it can be picked out
        // of the debug log.
        LogManager.LogDebug($"[Cytenia] {type} - {message}");
    }
}

public static class CyteniaManager
{
    private static CyteniaClient cyteniaClient;

    /// <summary>
    /// Registration happens once, before the first use of any CyteniaManager member, so the SDK
    /// already has its store and logger when Initialize builds a client.
    /// </summary>
    static CyteniaManager()
    {
        KeyValueHelper.RegisterStore(CyteniaSettingsStorage.Instance);
        LogHelper.RegisterLogger(CyteniaLogger.Instance);
    }
    
    /// <summary>
    /// cyteniaClient is only set by Login through Initialize; calling this or the other fetch methods
    /// first dereferences null.
    /// </summary>
    public static async Task<Account> GetAccount(string accountId)
    {
        GetAccountResponse response = await cyteniaClient.GetAccount(accountId);
        // On failure the reason phrase is logged and null is returned, so callers cannot tell an
        // unknown account from a failed request.
        if (response.IsSuccess)
        {
            return response.Account;
        }

        LogManager.LogDebug("Reason Phrase: " + response.ReasonPhrase);
        return null;
    }

    public static async Task<List<Account>> GetAccounts(string accountName = "", int limit = 100, int startIndex = 1)
    {
        SearchAccountsResponse response = await cyteniaClient.SearchAccounts(accountName, limit, startIndex);
        if (response.IsSuccess)
        {
            var accounts = response.Accounts;
            // An empty result list is turned into null, so both failure and no matches look the
            // same to the caller.
            return accounts.Count > 0 ? accounts : null;
        }

        LogManager.LogDebug("Reason Phrase: " + response.ReasonPhrase);
        return null;
    }

    public static async Task<string> GetPassword(string accountId)
    {
        GetPasswordResponse response = await cyteniaClient.GetAccountPassword(accountId);
        if (response.IsSuccess)
        {
            // A null or empty password becomes an empty string, leaving null to mean only a failed
            // request.
            return !string.IsNullOrEmpty(response.Password) ? response.Password : string.Empty;
        }

        LogManager.LogDebug("Reason Phrase: " + response.ReasonPhrase);
        return null;
    }

    public static bool Login(string workspace)
    {
        if (!Initialize(workspace))
        {
            return false;
        }

        // Authenticate is tried once; if the client is still not authenticated, Login returns
        // false without showing a message.
        if (!cyteniaClient.IsAuthenticated)
        {
            cyteniaClient.Authenticate();
            if (!cyteniaClient.IsAuthenticated)
            {
                return false;
            }
        }

        // The flag is shared by the work delegate and the cancel callback below, and Login's
        // result is read from it.
        var canceled = false;
        
        UIManager.ShowCancellableWaitProgress(MsgResources.ValidatingCurrentDeviceIsTrustedByCytenia, () =>
        {
            try
            {
                if (!cyteniaClient.ValidateRegisteredDevice().Result)
                {
                    var osName = "Mac";
                    // With a machine named host1 and an application named App, the identifier is
                    // "host1 - Mac/App", including the surrounding quotes.
                    var deviceIdentifier = $"\"{System.Environment.MachineName} - {osName}/{ApplicationManager.ApplicationName}\"";

                    if (!cyteniaClient.RequestDeviceActivation(deviceIdentifier).Result)
                    {
                        canceled = true;
                        return;
                    }


                    // This check catches a cancel raised by the user while the activation request
                    // was blocking on Result.
                    if (canceled)
                    {
                        return;
                    }

                    string code = string.Empty;
                    
                    // The code is read after Invoke returns, so this step relies on Invoke running
                    // the dialog before it comes back.
                    ThreadManager.Invoke(() =>
                    {
                        code = UIManager.ShowVerificationCodeDialog(SvgNames.Cytenia, UIResources.lblVerificationCode, MsgResources.EnterCyteniaVerificationCodeSentToEmailAddress);
                    });

                    // An empty code means nothing was entered or the dialog was dismissed, and it
                    // is handled the same way as a cancel.
                    if (string.IsNullOrEmpty(code) || canceled)
                    {
                        canceled = true;
                        return;
                    }

                    if (!cyteniaClient.RegisterDevice(code, deviceIdentifier).Result)
                    {
                        canceled = true;
                    }
                }
            }
            catch (System.Exception e)
            {
                UIManager.ShowErrorMessage(e.Message);
                LogManager.LogDebugErrorWithoutErrorHandling(e);
                canceled = true;
            }
        }, () =>
        {
            canceled = true;
        });


        return !canceled;
    }

    private static bool Initialize(string workspace)
    {
        // An empty workspace is compared as the default workspace address, so an empty value and
        // that address reuse the same client.
        if (cyteniaClient != null && cyteniaClient.Workspace == (!string.IsNullOrEmpty(workspace) ? workspace : "https://app.cytenia.com"))
        {
            return true;
        }

        // The configured CLI path is tried first; if it is missing, each PATH entry is searched
        // for cytenia-macos and the first match wins.
        var cliPath = OptionManager.Options.CyteniaCLIPath;

        // If the file doesn't exist, try to find it in PATH
        if (!File.Exists(cliPath))
        {
            string pathEnv = System.Environment.GetEnvironmentVariable("PATH");
            if (!string.IsNullOrEmpty(pathEnv))
            {
                string[] paths = pathEnv.Split(Path.PathSeparator);
                foreach (string path in paths)
                {
                    string pathWithExe = Path.Combine(path, "cytenia-macos");
                    if (File.Exists(pathWithExe))
                    {
                        cliPath = pathWithExe;
                        break;
                    }
                }
            }
        }

        if (!File.Exists(cliPath))
        {
            UIManager.ShowErrorMessage(MsgResources.UnableToFindTheCyteniaCLIExecutable);
            return false;
        }

        // Existing is not enough: the file must also be executable, or the client could not run
        // it.
        if (!NSFileManager.DefaultManager.IsExecutableFile(cliPath))
        {
            UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToExecuteXValidateThatItHasTheExecuteAccessPermission, cliPath));
            return false;
        }

        // A changed workspace replaces the earlier client, so the next Login authenticates the new
        // client from scratch.
        cyteniaClient = !string.IsNullOrEmpty(workspace) ? new CyteniaClient(workspace, cliPath) : new CyteniaClient("https://app.cytenia.com", cliPath);

        return true;
    }

}

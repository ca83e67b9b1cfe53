using System;
using PasswordManagerAccess.Bitwarden;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

/// <summary>
/// Host services the Bitwarden client uses: the device ID it signs in as, the folders to offer, progress
/// and error reporting.
/// </summary>
public interface IBitwardenManagerExecutionContext
{
    string GetBitwardenDeviceId();

    string[] GetFolders(BitwardenCredentialMode credentialMode, bool isInitialized, Vault vault);

    void ShowWaitProgress(string message);

    void HideWaitProgress();

    void LogDebug(string message);

    void LogError(Exception exception);

    void ShowErrorMessage(string message);
}

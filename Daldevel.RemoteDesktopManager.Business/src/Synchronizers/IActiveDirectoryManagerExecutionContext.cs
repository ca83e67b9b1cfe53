using System;
using System.Net.Security;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services ActiveDirectoryManager uses: logging, error display, online checks and SSL validation.
    /// </summary>
    public interface IActiveDirectoryManagerExecutionContext
    {
        RemoteCertificateValidationCallback GetSslCertificateCallback();

        bool IsDebugLevel(DebugLevel debugLevel);

        bool IsOnline(IsOnlineParameter parameter);

        void LogDebug(string message);

        void LogDebug(Exception exception);

        void LogError(Exception exception);

        void LogSilentError(Exception exception);

        void ShowErrorMessage(string message);
    }
}

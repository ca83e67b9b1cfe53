using System;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services AwsSynchronizerManager uses: logging and error reporting.
    /// </summary>
    public interface IAwsSynchronizerManagerExecutionContext
    {
        void LogDebug(string message);

        void LogDebug(Exception exception);

        void LogSilentError(string message);

        void LogSilentError(Exception exception);

        void ShowErrorMessage(string message);
    }
}

using System;

namespace Daldevel.Synchronizers.Synchronizers.Lansweeper
{
    /// <summary>
    /// Host services the Lansweeper API client reports through.
    /// </summary>
    public interface ILansweeperApiClientExecutionContext
    {
        void LogSilentErrorWithoutErrorHandling(Exception exception);

        void ShowErrorMessage(string message);
    }
}

using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The single service access point the newer front-end files call (<c>IServiceExtensions.Instance.X</c>). Each
    /// member hands on to the manager or service of this version that does the work: threading to ThreadManager, logs
    /// to LogManager, the policy to PolicyManager, the clipboard to the clipboard service, multi-vault search to
    /// MultiVaultAdvancedSearchManager and the engine's data source.
    /// </summary>
    public static class IServiceExtensions
    {
        public static ServiceAccess Instance { get; } = new ServiceAccess();

        public sealed class ServiceAccess
        {
            internal ServiceAccess()
            {
            }

            public PolicyInformation Policy => PolicyManager.Policy;

            public BaseConnectionDataSource DataSource => ConnectionManager.DataSource;

            public void BeginInvoke(Action action, bool force = false, bool propagateException = false) => ThreadManager.BeginInvoke(action, force, propagateException);

            public void Invoke(Action action, bool force = false, bool propagateException = false) => ThreadManager.Invoke(action, force, propagateException);

            public void Push(Action action, int delay = 100) => ThreadManager.Push(action, delay);

            public void LogDebug(string text, DebugLevel level = DebugLevel.Error, bool force = false) => LogManager.LogDebug(text, level, force);

            public bool LogDebug(Exception exception, bool handleError = false, bool showPrompt = true) => LogManager.LogDebug(exception, handleError, showPrompt);

            public bool LogSilentError(Exception e, bool showPrompt = true) => LogManager.LogSilentError(e, showPrompt);

            public void LogSilentError(string message, bool showPrompt = true) => LogManager.LogSilentError(message, showPrompt);

            public bool LogSilentErrorWithoutErrorHandling(Exception e) => LogManager.LogSilentErrorWithoutErrorHandling(e);

            public bool SetText(string value) => Kernel.ClipboardService.SetText(value);

            public MultiVaultSearchItemParameters CreateFilterSearchParameters(string searchTerm) => MultiVaultAdvancedSearchManager.CreateFilterSearchParameters(searchTerm);

            /// <summary>Searches the given vaults of the engine's data source; the results carry that engine.</summary>
            public ConnectionCollection MultiVaultSearch(ConnectionEngine engine, Guid[] vaultIDs, MultiVaultSearchItemParameters parameters)
            {
                var result = new ConnectionCollection();
                result.AddRange(engine, engine.DataSource.GetConnectionsWithMultiVaultFilter(vaultIDs, parameters));
                return result;
            }
        }
    }
}

using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The front end's host services for the CSV password importers: entries are created as the
    /// connection manager creates them, logging goes to LogManager, errors are shown in a message box.
    /// </summary>
    public class CsvPasswordImporterExecutionContext : ICsvPasswordImporterExecutionContext
    {
        public Connection CreateConnectionInstance(ConnectionType connectionType)
        {
            return ConnectionManager.CreateConnectionInstance(connectionType);
        }

        public void LogDebug(string message)
        {
            LogManager.LogDebug(message);
        }

        public void LogDebug(Exception exception)
        {
            LogManager.LogDebug(exception);
        }

        public void LogSilentError(string message)
        {
            LogManager.LogSilentError(message);
        }

        public void LogSilentError(Exception exception)
        {
            LogManager.LogSilentError(exception);
        }

        public void ShowErrorMessage(string message)
        {
            MessageBox.ShowErrorMessage(message);
        }
    }
}

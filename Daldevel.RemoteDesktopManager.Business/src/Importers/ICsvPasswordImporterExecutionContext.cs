using System;

namespace Daldevel.RemoteDesktopManager.Business.Importers;

/// <summary>
/// Host services a password importer uses: creating entries, logging and showing errors.
/// </summary>
public interface ICsvPasswordImporterExecutionContext
{
	Connection CreateConnectionInstance(ConnectionType connectionType);
	void LogDebug(string message);
	void LogDebug(Exception exception);
	void LogSilentError(string message);
	void LogSilentError(Exception exception);
	void ShowErrorMessage(string message);
}

using System;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Host services the generic CSV import uses: entries from templates and error logging.
/// </summary>
public interface ICsvImportServiceExecutionContext
{
    Connection CreateFromTemplate(string templateId, bool allowEmpty, ConnectionType defaultType);
    void LogSilentErrorWithoutErrorHandling(Exception exception);
}

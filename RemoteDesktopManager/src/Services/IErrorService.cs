/*
 * Declares error helpers: generic exception tests and conversion constrained to Exception
 * subtypes, SQL exception checks by message or error code, error handling and error report
 * content.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IErrorService : IService
    {
        /// <summary>
        /// params lets callers list the messages as separate arguments, or pass none.
        /// </summary>
        T AsException<T>(Exception exception, params string[] messages) where T : Exception;
        string GetErrorReportContent(string content, bool includeDiagnostic, string details = null);
        bool HandleError(Exception exception);
        bool IsException<T>(Exception exception, params string[] messages) where T : Exception;
        bool IsSqlConnectionTypeException(Exception exception);

        bool IsSQLException(Exception exception, params string[] messages);
        bool IsSQLException(Exception exception, params int[] errorCodes);
    }
}

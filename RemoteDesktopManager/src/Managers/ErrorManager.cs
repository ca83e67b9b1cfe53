/*
 * Routes error work to the kernel's ErrorService: building an exception of a chosen type,
 * composing an error report, handling an exception, and testing whether an exception is of a given
 * type or is an SQL error. AsException and IsException are extension methods on Exception, so
 * callers can write exception.IsException<T>(...).
 */
using System;
using System.Data.SQLite;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ErrorManager
    {
        /// <summary>
        /// T must derive from Exception. messages is a params array, so any number of strings,
        /// including none, can follow.
        /// </summary>
        internal static T AsException<T>(this Exception exception, params string[] messages) where T : Exception
        {
            return ErrorService.AsException<T>(exception, messages);
        }

        internal static string GetErrorReportContent(string content, bool includeDiagnostic, string details = null)
        {
            return ErrorService.GetErrorReportContent(content, includeDiagnostic, details);
        }

        internal static bool HandleError(Exception exception)
        {
            return ErrorService.HandleError(exception);
        }

        /// <summary>
        /// Opens the help on configuring Kerberos for integrated security. This version holds no
        /// address of its own for that page, so the knowledge base is opened.
        /// </summary>
        internal static void ShowKerberosConfigurationHelpPage()
        {
            TrackingManager.OpenUrl(UrlConsts.DALDEVEL_KNOWLEDGE_BASE);
        }

        internal static bool IsException<T>(this Exception exception, params string[] messages) where T : Exception
        {
            return ErrorService.IsException<T>(exception, messages);
        }

        internal static bool IsSqlConnectionTypeException(Exception exception)
        {
            return ErrorService.IsSqlConnectionTypeException(exception);
        }

        /// <summary>
        /// Passing strings selects this message overload, and passing integers selects the
        /// error-code overload below.
        /// </summary>
        internal static bool IsSQLException(Exception exception, params string[] messages)
        {
            return ErrorService.IsSQLException(exception, messages);
        }

        internal static bool IsSQLException(Exception exception, params int[] errorCodes)
        {
            return ErrorService.IsSQLException(exception, errorCodes);
        }
    }
}

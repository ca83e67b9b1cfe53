using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Microsoft.Data.SqlClient;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The error service Kernel hands out: finds an exception of a kind (and message) in an exception's chain,
    /// tells SQL Server errors apart, builds the text of an error report and says whether an error needs no
    /// report. It calls no logging: LogManager.LogError hands its errors here.
    /// </summary>
    public class ErrorService : IErrorService
    {
        public string ServiceName => "ErrorService";

        /// <summary>
        /// The exception itself, its inner exceptions and those of an aggregate, outermost first.
        /// </summary>
        private static IEnumerable<Exception> Chain(Exception exception)
        {
            var pending = new Stack<Exception>();
            if (exception != null) pending.Push(exception);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                yield return current;
                if (current is AggregateException aggregate)
                {
                    foreach (var inner in aggregate.InnerExceptions.Reverse()) pending.Push(inner);
                }
                else if (current.InnerException != null)
                {
                    pending.Push(current.InnerException);
                }
            }
        }

        /// <summary>
        /// With no messages, any exception of the kind matches; else its message must contain one of them.
        /// </summary>
        private static bool HasMessage(Exception exception, string[] messages)
        {
            return messages == null || messages.Length == 0
                || messages.Any(m => !string.IsNullOrEmpty(m) && exception.Message.IndexOf(m, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public T AsException<T>(Exception exception, params string[] messages) where T : Exception
        {
            return Chain(exception).OfType<T>().FirstOrDefault(e => HasMessage(e, messages));
        }

        public bool IsException<T>(Exception exception, params string[] messages) where T : Exception
        {
            return AsException<T>(exception, messages) != null;
        }

        public bool IsSQLException(Exception exception, params string[] messages)
        {
            return IsException<SqlException>(exception, messages);
        }

        /// <summary>
        /// True when one of the SQL Server errors the exception carries has one of the numbers (547: a
        /// constraint refused the statement).
        /// </summary>
        public bool IsSQLException(Exception exception, params int[] errorCodes)
        {
            return Chain(exception).OfType<SqlException>()
                .Any(e => e.Errors.Cast<SqlError>().Any(error => errorCodes.Contains(error.Number)));
        }

        /// <summary>
        /// An error of severity 20 or more: SQL Server closed the connection, so the caller opens it again.
        /// </summary>
        public bool IsSqlConnectionTypeException(Exception exception)
        {
            return Chain(exception).OfType<SqlException>().Any(e => e.Class >= 20);
        }

        /// <summary>
        /// The report's text, the details and, when asked, the diagnostic report after it.
        /// </summary>
        public string GetErrorReportContent(string content, bool includeDiagnostic, string details = null)
        {
            var report = new StringBuilder(content ?? string.Empty);
            if (!string.IsNullOrEmpty(details))
            {
                report.AppendLine().AppendLine().Append(details);
            }

            if (includeDiagnostic)
            {
                report.AppendLine().AppendLine().Append(Kernel.DiagnosticService.CreateDiagnosticReport());
            }

            return report.ToString();
        }

        /// <summary>
        /// A cancel by the user needs no report: it is handled. Any other error is left to the caller, which
        /// logs, shows or throws it.
        /// </summary>
        public bool HandleError(Exception exception)
        {
            return IsException<UserCancelConnectionException>(exception);
        }
    }
}

/*
 * Runs data-source web API calls with profiling, result checks, logging and a retry step.
 * ExecuteAction invokes a delegate inside a stopwatch scope and inspects its result. On an
 * Unauthorized result while logged in, a "Not Found" message, a web or HTTP request exception, or
 * another caught exception, it hands off to RetryAction. RetryAction logs off the data source,
 * then invokes the same delegate again. HandleException turns the logger's verdict into
 * GoOfflineException or UserCancelConnectionException. The Data, MultipleData and Result wrappers
 * turn a null result into a default value, an empty array or an Error result.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web;
using Daldevel.Server.ApiWrapper;
using Daldevel.Server.Pam.Dto;
using Newtonsoft.Json;
using System;
using System.Net.Http.Headers;
using System.Threading;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;


namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
    {
        /// <summary>
        /// Returns null when the user has canceled, or when the action itself returns null, so
        /// callers must handle null.
        /// </summary>
        private T ExecuteAction<T>(ExecuteActionDelegate<T> action, ExecuteActionLogMode logMode = ExecuteActionLogMode.LogSilentErrorWithoutErrorHandling)
            where T : BaseResultEntity
        {
            if (UserCanceled)
                return null;

            var label = "WebAPI";

            // The delegate's method name is added to the label only while profiling is on, so
            // retries log as "WebAPI.Method (Retry)".
            if (DebugStopwatchManager.IsProfilingEnabled)
                label += $".{action.ExtractDelegateMethodName()}";

            using (DebugStopwatchManager.Create(label))
            {
                try
                {
                    var executeAction = action.Invoke();

                    if (executeAction == null)
                    {
                        return null;
                    }

                    ProcessProfilerLogs(executeAction);

                    // IsLogged is cleared before retrying, and RetryAction logs off before
                    // invoking again.
                    if (DataSource.IsLogged && executeAction.Result == SaveResult.Unauthorized)
                    {
                        DataSource.IsLogged = false;
                        return RetryAction(action, label);
                    }

                    // Exact string match; any other message text skips this retry.
                    if (executeAction.ErrorMessage == "Not Found")
                        return RetryAction(action, label);

                    // Both conditions must hold: a "Service Unavailable" message with a non-Error
                    // result is returned as is. The exception is raised inside the try, so the
                    // catch below also receives it.
                    if (executeAction.ErrorMessage == "Service Unavailable" && executeAction.Result == SaveResult.Error)
                        throw new TryGoOfflineException(MsgResources.BRAROVANIsUnreachableCheckYourConnectionAndMakeSureTheServerIsntOffline);

                    return executeAction;
                }
                catch (Exception exception)
                {
                    var httpRequestException = exception.AsException<HttpRequestException>();
                    var webException = exception.AsException<WebException>();

                    if (webException != null)
                    {
                        // A retry of true lets an Unauthorized response be retried here; a
                        // ServiceUnavailable response throws TryGoOfflineException out of this
                        // catch.
                        if (HandleHttpWebResponse(action, webException, label, true, out var webExceptionResult))
                            return webExceptionResult;

                        HandleWebException(webException);
                        HandleException(webException, logMode);

                        // Reached only when HandleException did not throw, meaning the logger did
                        // not ask to stop.
                        return RetryAction(action, label);
                    }

                    if (httpRequestException != null)
                    {
                        HandleHttpRequestException(httpRequestException);
                        HandleException(httpRequestException, logMode);

                        return RetryAction(action, label);
                    }

                    // Cancellation is rethrown so the user's cancel ends the call instead of
                    // triggering a retry.
                    if (exception.IsException<UserCancelConnectionException>())
                        throw;

                    if (UserCanceled == false)
                    {
                        LogManager.LogSilentError(exception);
                    }

                    // Other exceptions are logged, then the code waits 300 ms and falls through to
                    // the second attempt below.
                    Thread.Sleep(300);
                }

                if (UserCanceled)
                    return null;

                try
                {
                    return RetryAction(action, label);
                }
                catch (Exception exception)
                {
                    if (exception.IsException<UserCancelConnectionException>())
                        throw;

                    if (UserCanceled)
                        return null;

                    var webException = exception.AsException<WebException>();

                    if (webException != null)
                    {
                        // With retry set to false, an Unauthorized response is not retried again;
                        // only the ServiceUnavailable check can still throw.
                        HandleHttpWebResponse(action, webException, label, false, out _);
                        HandleWebException(webException);
                        HandleException(webException, logMode);
                    }

                    // Rethrows the retry's exception after any web-specific handling.
                    throw;
                }
            }
        }


        /// <summary>
        /// A null result is logged and yields default(T), for example null for reference types or 0
        /// for int.
        /// </summary>
        private T ExecuteActionData<T>(ExecuteActionDelegate<Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<T>> action)
        {
            var actionResult = ExecuteAction(action);

            if (actionResult == null)
            {
                LogActionReturnedNullError(action);
                return default;
            }

            return actionResult.Data;
        }

        private T[] ExecuteActionMultipleData<T>(ExecuteActionDelegate<Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<T>> action)
        {
            var actionResult = ExecuteAction(action);

            if (actionResult == null)
            {
                LogActionReturnedNullError(action);
                // Callers get an empty array instead of null.
                return Array.Empty<T>();
            }

            return actionResult.Data;
        }

        private BaseResultEntity ExecuteActionResult<T>(ExecuteActionDelegate<T> action) where T : BaseResultEntity
        {
            BaseResultEntity result = ExecuteAction(action);

            if (result == null)
            {
                LogActionReturnedNullError(action);
                // A null result becomes a new result with Result set to Error, so callers can
                // always read Result.
                result = new BaseResultEntity() { Result = SaveResult.Error };
            }

            return result;
        }

        /// <summary>
        /// Runs without the retry, logoff or exception handling of ExecuteAction; only a null
        /// DataSource short-circuits to null.
        /// </summary>
        private T ExecuteAnonymousAction<T>(Func<RDMSWebClient, T> action) where T : BaseResultEntity
        {
            if (DataSource == null)
                return null;

            var result = action.Invoke(CreateWebClient(true));
            ProcessProfilerLogs(result);
            return result;
        }

        private void HandleException(Exception exception, ExecuteActionLogMode logMode)
        {
            if (exception == null)
                return;

            // Log modes other than the two handled here leave doThrow false, so the exception is
            // only swallowed.
            bool doThrow = false;

            switch (logMode)
            {
                case ExecuteActionLogMode.LogSilentErrorWithoutErrorHandling:
                    // The logger's return value decides whether the call is aborted.
                    doThrow = LogManager.LogSilentErrorWithoutErrorHandling(exception);
                    break;
                case ExecuteActionLogMode.LogDebug:
                    doThrow = LogManager.LogDebug(exception, handleError: true);
                    break;
            }

            if (doThrow)
            {
                // While the data source is offline, the abort becomes a GoOfflineException with
                // its prompt disabled; otherwise it becomes a cancellation.
                if (DataSource.IsOffline)
                    throw new GoOfflineException(exception.Message) { DisablePrompt = true };

                throw new UserCancelConnectionException(exception.Message);
            }
        }


        private bool HandleHttpWebResponse<T>(ExecuteActionDelegate<T> action, WebException webException, string label, bool retry, out T executeAction)
            where T : BaseResultEntity
        {
            executeAction = null;

            // An Unauthorized response with retry off falls through and returns false, so the
            // caller continues its own handling.
            if (webException.Response is HttpWebResponse {StatusCode: HttpStatusCode.Unauthorized} httpWebResponse)
            {
                if (retry)
                {
                    executeAction = RetryAction(action, label);
                    return true;
                }
            }

            // Throws whatever the value of retry, so ServiceUnavailable is never retried here.
            if (webException.Response is HttpWebResponse { StatusCode: HttpStatusCode.ServiceUnavailable } httpWebResponseUnavailable)
            {
                throw new TryGoOfflineException(webException.Message);
            }

            return false;
        }



        private T RetryAction<T>(ExecuteActionDelegate<T> action, string label) where T : BaseResultEntity
        {
            // Waits 300 ms, then logs off without the argument-true option before the action runs
            // again, so the retry runs against a fresh login state.
            Thread.Sleep(300);
            LogManager.LogDebug($"[BRAROVAN] RetryAction Logoff url: {DataSource?.Server} user: {DataSource?.LoggedUserName}", DebugLevel._A);
            DataSource?.Logoff(false);

            // A retry needs a thread that can prompt, for example to sign in again; elsewhere the
            // request is turned into a TryGoOfflineException.
            if (ThreadManager.CanPromptFromCurrentThread == false)
                throw new TryGoOfflineException("Request failed on background thread.");

            using (DebugStopwatchManager.Create($"{label} (Retry)"))
            {
                T executeAction;

                try
                {
                    executeAction = action.Invoke();
                }
                catch (Exception ex)
                {
                    // A NullReferenceException while webClient is null yields null instead of an
                    // exception.
                    if (ex.IsException<NullReferenceException>() && webClient == null)
                        return null;

                    throw;
                }

                if (executeAction == null)
                {
                    return null;
                }

                ProcessProfilerLogs(executeAction);

                // A second Unauthorized result is treated as the user canceling the connection.
                if (executeAction.Result == SaveResult.Unauthorized)
                    throw new UserCancelConnectionException();

                return executeAction;
            }
        }

        private void SetUiCallbacks(RDMSWebClient client)
        {
            // The waiting panel is shown directly on the calling thread, while error messages are
            // queued to the UI thread through BeginInvoke.
            client.showWaitingPanelAction = (cts, token) => UIManager.ShowProxyPreAuthenticationWaitingPanel(cts, token);

            client.showErrorMessageAction = (message, detail) =>
            {
                ThreadManager.BeginInvoke(() => UIManager.ShowErrorDetailMessage(message, detail));
            };
        }

        /// <summary>
        /// The out modifier makes the delegate covariant, so a delegate returning a derived result
        /// entity can be used where a base type is expected.
        /// </summary>
        private delegate T ExecuteActionDelegate<out T>()
            where T : BaseResultEntity;
    }
}

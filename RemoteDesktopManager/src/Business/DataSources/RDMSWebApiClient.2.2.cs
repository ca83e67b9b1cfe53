/*
 * Runs web API requests, passed in as delegates, and adds a retry step and error translation
 * around each one. ExecuteAction times each call and checks the result entity. A forbidden result,
 * a "Not Found" error message or a caught web or HTTP exception makes it call RetryAction, which
 * logs off the data source and runs the delegate again. An Unauthorized response also leads to a
 * retry, while a service-unavailable status or message becomes TryGoOfflineException. The Data,
 * MultipleData and Result helpers turn a null outcome into a default value, and HandleException
 * turns a silent-error choice into an offline or cancel exception.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public sealed partial class RDMSWebApiClient : IBrarovanPamWebApiClient
{
    /// <summary>
    /// Execute any action expecting to return a BaseResultEntity
    /// </summary>
    /// <param name="action">The action to execute</param>
    /// <param name="logMode">Specifies how to log the exception that might occur while executing the action</param>
    /// <returns>An instance of BaseResultEntity, or of any object extended from it. The return type is respected, as long as the delegate reflects it</returns>
    [DebuggerStepThrough]
    private T ExecuteAction<T>(ExecuteActionDelegate<T> action, ExecuteActionLogMode logMode = ExecuteActionLogMode.ErrorHandling) where T : BaseResultEntity
    {
        // If the user has already canceled, no request is sent, so callers must handle a null
        // result.
        if (UserCanceled)
        {
            return null;
        }

        string label = "WebAPI";

        // The delegate's method name is looked up only while profiling is on, so the label
        // otherwise stays "WebAPI".
        if (DebugStopwatchManager.IsProfilingEnabled)
            label = $"{label}.{ReflectionUtils.ExtractDelegateMethodName(action)}";

        using (DebugStopwatchManager.Create(label))
        {
            try
            {
                T executeAction = action();

                // A null result skips profiler processing and every check below.
                if (executeAction == null)
                    return null;

                ProcessProfilerLogs(executeAction);

                // Check if Forbidden/User is disabled
                if (DataSource.IsLogged && executeAction.Result == SaveResult.Forbidden)
                {
                    // The logged-in flag is cleared before the retry, and RetryAction does not
                    // check for Forbidden, so a second Forbidden result is returned as it is.
                    DataSource.IsLogged = false;
                    return RetryAction(action, label);
                }

                // This is an exact string match on the message, and it triggers a retry whatever
                // the Result value is.
                if (executeAction.ErrorMessage == "Not Found")
                {
                    return RetryAction(action, label);
                }

                if (executeAction.ErrorMessage == "Service Unavailable" && executeAction.Result == SaveResult.Error)
                {
                    throw new TryGoOfflineException(MsgResources.BRAROVANIsUnreachableCheckYourConnectionAndMakeSureTheServerIsntOffline);
                }

                return executeAction;
            }
            catch (Exception e)
            {
                WebException webException = e.AsException<WebException>();

                if (webException != null)
                {
                    // For a 401 the helper has already retried and returns that result; for a 503
                    // it throws before reaching this point.
                    if (HandleHttpWebResponse(action, webException, label, true, out T re))
                    {
                        return re;
                    }

                    HandleWebException(webException);

                    // If logging reports a silent choice, this throws GoOfflineException or
                    // UserCancelConnectionException; otherwise control moves on to a single retry.
                    HandleException(webException, logMode);

                    return RetryAction(action, label);
                }

                HttpRequestException httpRequestException = e.AsException<HttpRequestException>();

                if (httpRequestException != null)
                {
                    HandleHttpRequestException(httpRequestException);

                    HandleException(httpRequestException, logMode);

                    return RetryAction(action, label);
                }
                else if (e.IsException<UserCancelConnectionException>())
                {
                    // A cancel exception is rethrown unchanged and is never retried.
                    throw;
                }
                else if (!UserCanceled)
                {
                    LogManager.LogSilentError(e);
                }

                // Other exceptions are logged unless the user canceled, and after this pause
                // control falls through to the retry below. RetryAction pauses another 300 ms, so
                // the total wait is about 600 ms.
                Thread.Sleep(300);
            }

            if (UserCanceled)
                return null;

            try
            {
                // This is the only retry for a non-web, non-HTTP exception; anything it throws is
                // sorted out by the handler below.
                return RetryAction(action, label);
            }
            catch (Exception ex)
            {
                if (ex.IsException<UserCancelConnectionException>())
                {
                    throw;
                }
                else if (UserCanceled)
                {
                    return null;
                }
                else
                {
                    WebException webException = ex.AsException<WebException>();

                    if (webException != null)
                    {
                        // retry is false here, so a 401 is not retried a second time, but a 503
                        // still throws TryGoOfflineException from inside the helper.
                        HandleHttpWebResponse(action, webException, label, false, out T _);

                        HandleWebException(webException);
                        HandleException(webException, logMode);
                    }

                    // If none of the handlers threw, the exception from the retry is rethrown.
                    throw;
                }
            }
        }
    }

    [DebuggerStepThrough]
    private T ExecuteActionData<T>(ExecuteActionDelegate<InfoDataEntity<T>> action)
    {
        // ExecuteAction returns null after a user cancel, a null delegate result, or a retry that
        // yields null.
        InfoDataEntity<T> data = ExecuteAction(action);

        if (data == null)
        {
            LogActionReturnedNullError(action);
            // This is default(T): null for reference types and zero or false for value types.
            return default;
        }

        return data.Data;
    }

    [DebuggerStepThrough]
    private T[] ExecuteActionMultipleData<T>(ExecuteActionDelegate<InfoMultipleDataEntity<T>> action)
    {
        InfoMultipleDataEntity<T> data = ExecuteAction(action);

        if (data == null)
        {
            LogActionReturnedNullError(action);
            // When there is no result entity, an empty array is returned rather than null.
            return Array.Empty<T>();
        }

        return data.Data;
    }

    [DebuggerStepThrough]
    private BaseResultEntity ExecuteActionResult<T>(ExecuteActionDelegate<T> action) where T : BaseResultEntity
    {
        var result = (BaseResultEntity)ExecuteAction(action);

        if (result == null)
        {
            LogActionReturnedNullError(action);

            // A null outcome is replaced by a new entity whose Result is Error.
            result = new BaseResultEntity { Result = SaveResult.Error };
        }

        return result;
    }

    private T ExecuteAnonymousAction<T>(Func<RDMSWebClient, T> action) where T : BaseResultEntity
    {
        if (DataSource == null)
        {
            return null;
        }

        // Anonymous calls skip retrying and exception handling, so any exception from the delegate
        // reaches the caller.
        var executeAction = action(CreateWebClient(true));

        ProcessProfilerLogs(executeAction);

        return executeAction;
    }

    [DebuggerStepThrough]
    private void HandleException(Exception exception, ExecuteActionLogMode logMode)
    {
        if (exception == null)
            return;

        // For any log mode other than the two cases below, askedSilent stays false and the method
        // returns without throwing.
        bool askedSilent = false;
        switch (logMode)
        {
            case ExecuteActionLogMode.ErrorHandling:
                askedSilent = LogManager.LogSilentErrorWithoutErrorHandling(exception);
                break;
            case ExecuteActionLogMode.Debug:
                askedSilent = LogManager.LogDebug(exception, true, true);
                break;
        }

        if (askedSilent)
        {
            // An offline data source gets GoOfflineException with its prompt turned off; in every
            // other case UserCancelConnectionException is thrown, which ExecuteAction rethrows.
            if (DataSource.IsOffline)
            {
                throw new GoOfflineException(exception.Message)
                {
                    DisablePrompt = true
                };
            }

            throw new UserCancelConnectionException(exception.Message);
        }
    }
    
    [DebuggerStepThrough]
    private bool HandleHttpWebResponse<T>(ExecuteActionDelegate<T> action, WebException webException, string label, bool retry, out T executeAction) 
        where T : BaseResultEntity
    {
        executeAction = null;

        // The method returns true only for a 401 when retry is set. Responses that are not
        // HttpWebResponse, and all other status codes, return false and leave executeAction null.
        if (webException.Response is HttpWebResponse webResponse)
        {
            switch (webResponse.StatusCode)
            {
                case HttpStatusCode.Unauthorized: // Access denied (Not logged in or session expired)
                    if (retry)
                    {
                        executeAction = RetryAction(action, label);
                        return true;
                    }
                    break;
                case HttpStatusCode.ServiceUnavailable: // Offline
                    throw new TryGoOfflineException(webException.Message);
            }

            return false;
        }

        return false;
    }

    [DebuggerStepThrough]
    private T RetryAction<T>(ExecuteActionDelegate<T> action, string label) where T : BaseResultEntity
    {
        Thread.Sleep(300);

        LogManager.LogDebug($"[BRAROVAN] RetryAction Logoff url: {DataSource?.Server} user: {DataSource?.LoggedUserName}", DebugLevel.BrarovanSdk);
        // Every retry logs off the data source before running the delegate again.
        DataSource?.Logoff(false);

        // On a thread that cannot prompt, the retry is refused and the caller gets
        // TryGoOfflineException instead.
        if (!ThreadManager.CanPromptFromCurrentThread)
            throw new TryGoOfflineException("Request failed on background thread.");

        using (DebugStopwatchManager.Create(label + " (Retry)"))
        {
            T executeAction;

            try
            {
                executeAction = action();
            }
            catch (Exception e)
            {
                // A NullReferenceException raised while the webClient field is null yields null
                // instead of an exception.
                if (e.IsException<NullReferenceException>() && webClient == null)
                    return null;

                throw;
            }

            if (executeAction == null)
                return null;

            ProcessProfilerLogs(executeAction);

            // A ForcedCancel result from the retried call becomes a cancel exception.
            if (executeAction.Result == SaveResult.ForcedCancel)
                throw new UserCancelConnectionException();

            return executeAction;
        }
    }

    private void SetUiCallbacks(RDMSWebClient client)
    {
        client.showWaitingPanelAction = (cts, token) => { UIManager.ShowProxyPreAuthenticationWaitingPanel(cts, token); };
        client.showErrorMessageAction = (message, detail) =>
        {
            // Error messages are queued through ThreadManager.BeginInvoke rather than shown
            // directly on the thread that raised them.
            ThreadManager.BeginInvoke(() =>
            {
                UIManager.ShowErrorDetailMessage(message, detail);
            });
        };
    }

    /// <summary>
    /// Because T is covariant, a delegate that returns a derived entity such as
    /// InfoDataEntity&lt;T&gt; can be used where a delegate of the base entity type is expected.
    /// </summary>
    private delegate T ExecuteActionDelegate<out T>() where T : BaseResultEntity;
}

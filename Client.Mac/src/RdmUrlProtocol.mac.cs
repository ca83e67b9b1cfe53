/*
 * Intercepts URL loading for target hosts registered through RegisterProxy and resends each
 * claimed request through a private NSUrlSession set up with an HTTP proxy. A static map from
 * target (host, port) to a list of proxies, guarded by _proxiesLock, is shared by all instances.
 * CanInitWithRequest claims a request only when its host and port are in that map, and
 * StartLoading routes it through the last proxy listed for that target. Session delegate callbacks
 * pass the response, data and completion on to the protocol's Client until StopLoading sets
 * _stopLoading. StopSession then cancels and releases the session and task under
 * _dataTaskSyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using ObjCRuntime;
using Security;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class RDMUrlProtocol : NSUrlProtocol, INSUrlSessionDelegate, INSUrlSessionTaskDelegate, INSUrlSessionDataDelegate
    {
        private NSUrlSession _session;
        /// <summary>
        /// Set by StopLoading and never cleared; every callback checks it so nothing reaches Client
        /// after a stop.
        /// </summary>
        private bool _stopLoading;
        private NSUrlSessionDataTask _dataTask;
        /// <summary>
        /// Guards disposal of _session and _dataTask, which StopLoading and DidCompleteWithError
        /// both perform.
        /// </summary>
        private readonly object _dataTaskSyncObject = new object();

        public RDMUrlProtocol()
        { }

        public RDMUrlProtocol(NSObjectFlag t) : base(t)
        { }
        
        public RDMUrlProtocol(IntPtr handle) : base(handle)
        { }

        public RDMUrlProtocol(NSUrlRequest request, NSCachedUrlResponse cachedResponse, INSUrlProtocolClient client) : base(request, cachedResponse, client)
        { }

        /// <summary>
        /// Keys are target endpoints and values are proxies in registration order; duplicate pairs
        /// are kept.
        /// </summary>
        static readonly Dictionary<(string host, int port), List<(string host, int port)>> _proxies = new Dictionary<(string host, int port), List<(string host, int port)>>();
        /// <summary>
        /// The class is registered with the URL loading system once, on the first RegisterProxy,
        /// and stays registered after the map empties; CanInitWithRequest then returns false.
        /// </summary>
        static bool _firstRegister;
        static readonly object _proxiesLock = new object();

        [Export("canInitWithRequest:")]
        public static bool CanInitWithRequest(NSUrlRequest request)
        {
            if (request?.Url != null)
            {
                // Only requests whose exact host and port have a registered proxy are claimed; a
                // URL without an explicit port counts as port 0, as the page registers it.
                lock (_proxiesLock)
                {
                    return _proxies.ContainsKey((request.Url.Host, request.Url.Port?.Int32Value ?? 0));
                }
            }

            return false;
        }

        [Export("canonicalRequestForRequest:")]
        public static NSUrlRequest GetCanonicalRequest(NSUrlRequest request)
        {
            // Requests are used as given, with no normalization.
            return request;
        }

        public static void RegisterProxy(string host, int port, string proxyHost, int proxyPort)
        {
            lock (_proxiesLock)
            {
                if (!_firstRegister)
                {
                    _firstRegister = true;
                    NSUrlProtocol.RegisterClass(new Class(typeof(RDMUrlProtocol)));
                }

                // Example: registering ("a", 443, "p", 8080) twice leaves one key whose list holds
                // two equal pairs.
                if (_proxies.ContainsKey((host, port)))
                {
                    _proxies[(host, port)].Add((proxyHost, proxyPort));
                }
                else
                {
                    _proxies.Add((host, port), new List<(string host, int port)>() { (proxyHost, proxyPort) });
                }
            }
        }

        public static void UnregisterProxy(string host, int port, string proxyHost, int proxyPort)
        {
            lock (_proxiesLock)
            {
                if (_proxies.TryGetValue((host, port), out var value))
                {
                    // List.Remove drops only the first equal pair, so one unregister undoes one
                    // register; unknown pairs are ignored.
                    value.Remove((proxyHost, proxyPort));
                    // An emptied list removes the key, so requests to that target are no longer
                    // claimed.
                    if(value.Count <= 0)
                    { _proxies.Remove((host, port)); }
                }
            }
        }

        [Export("URLSession:task:didCompleteWithError:")]
        public void DidCompleteWithError(NSUrlSession session, NSUrlSessionTask task, NSError error)
        {
            if (_stopLoading)
            { return; }

            // An error goes to FailedWithError and success to FinishedLoading; either way the
            // session is released afterwards.
            if (error != null)
            {
                this.Client.FailedWithError(this, error);
            }
            else
            {
                this.Client.FinishedLoading(this);
            }
            StopSession();
        }

        [Export("URLSession:didReceiveChallenge:completionHandler:")]
        public void DidReceiveChallenge(NSUrlSession session, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
        {
            // Session-level and task-level challenges share one handler.
            HandleChallenge(challenge, completionHandler);
        }

        [Export("URLSession:task:didReceiveChallenge:completionHandler:")]
        public void DidReceiveChallenge(NSUrlSession session, NSUrlSessionTask task, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
        {
            HandleChallenge(challenge, completionHandler);
        }

        [Export("URLSession:dataTask:didReceiveData:")]
        public void DidReceiveData(NSUrlSession session, NSUrlSessionDataTask dataTask, NSData data)
        {
            if (this._stopLoading)
            { return; }

            this.Client.DataLoaded(this, data);
        }

        [Export("URLSession:dataTask:didReceiveResponse:completionHandler:")]
        public void DidReceiveResponse(NSUrlSession session, NSUrlSessionDataTask dataTask, NSUrlResponse response, Action<NSUrlSessionResponseDisposition> completionHandler)
        {
            if (this._stopLoading)
            { return; }

            this.Client.ReceivedResponse(this, response, NSUrlCacheStoragePolicy.Allowed);
            // Allow lets the task go on to deliver body data through DidReceiveData.
            completionHandler(NSUrlSessionResponseDisposition.Allow);
        }

        public override void StartLoading()
        {
            if (this.Request?.Url != null)
            lock (_proxiesLock)
            {
                // The lookup runs under the registration lock; if the target was unregistered
                // after CanInitWithRequest, no session starts.
                if (_proxies.TryGetValue((this.Request.Url.Host, this.Request.Url.Port?.Int32Value ?? 0), out var proxies))
                {
                    // The most recently registered proxy for the target wins.
                    var proxy = proxies.Last();

                    var configuration = NSUrlSessionConfiguration.DefaultSessionConfiguration;
                    // Keys and objects pair by position: HTTPEnable is set to true, HTTPProxy to
                    // the proxy host and HTTPPort to the proxy port.
                    configuration.ConnectionProxyDictionary = NSDictionary.FromObjectsAndKeys(new NSObject[]
                    {
                       NSNumber.FromBoolean(true),
                       new NSString(proxy.host),
                       NSNumber.FromInt32(proxy.port)
                    }, new NSObject[]
                    {
                        new NSString("HTTPEnable"),
                        new NSString("HTTPProxy"),
                        new NSString("HTTPPort")
                    });

                    // This instance is the delegate, and a null queue lets the session create its
                    // own delegate queue.
                    _session = NSUrlSession.FromConfiguration(configuration, this, null);

                    _dataTask = _session.CreateDataTask(this.Request);
                    _dataTask.Resume();
                }
            }
        }

        public override void StopLoading()
        {
            // The flag is set before taking the lock, so callbacks already running stop forwarding
            // to Client.
            _stopLoading = true;

            lock (_dataTaskSyncObject)
            {
                if (_dataTask != null)
                {
                    // Only an unfinished task is cancelled before the session is torn down.
                    if (_dataTask.State != NSUrlSessionTaskState.Completed)
                    {
                        _dataTask.Cancel();
                    }
                }
                // StopSession locks the same object again; C# locks are reentrant, so this does
                // not deadlock.
                StopSession();
            }
        }

        private void StopSession()
        {
            lock (_dataTaskSyncObject)
            {
                _session?.InvalidateAndCancel();
                _session?.Dispose();
                // Nulling both fields makes a second StopSession call a no-op.
                _session = null;

                if (_dataTask != null)
                {
                    _dataTask.Dispose();
                    _dataTask = null;
                }
            }
        }

        private void HandleChallenge(NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
        {
            LogManager.LogInfo($"authenticationMethod = {challenge.ProtectionSpace.AuthenticationMethod}");

            // For server trust, a Proceed or Unspecified evaluation result accepts the server with
            // a credential built from its trust object; any other result falls back to default
            // handling.
            if (challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
            {
                var serverTrust = challenge.ProtectionSpace.ServerSecTrust;
                if(serverTrust != null)
                {
                    var trustResult = serverTrust.Evaluate();
                    if (trustResult == SecTrustResult.Proceed || trustResult == SecTrustResult.Unspecified)
                    {
                        var credential = NSUrlCredential.FromTrust(serverTrust);
                        completionHandler(NSUrlSessionAuthChallengeDisposition.UseCredential, credential);
                    }
                    else
                    {
                        completionHandler(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
                    }
                }
                else
                {
                    // With no trust object, the failure is logged through the UI service.
                    Kernel.UIService.Invoke(() =>
                    {
                        LogManager.LogSilentError($"Couldn't get {challenge.ProtectionSpace.AuthenticationMethod} auth method.", true);
                    });
                }
            }
            else
            {
                // Every other authentication method gets the system's default handling.
                completionHandler(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
            }
        }
    }
}

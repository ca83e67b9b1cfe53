/*
 * Claims URL requests to host and port pairs registered through RegisterProxy and re-sends each
 * through an HTTPS proxy in a session of its own. A static map guarded by _allowedUrlsLock holds
 * each target's proxy list, and the class joins the URL loading system on the first registration.
 * StartLoading makes this instance the session delegate, and the delegate callbacks pass response,
 * data, completion and errors to the protocol client. StopLoading sets a flag that silences later
 * callbacks and tears the session down under _taskLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Security;

namespace Daldevel.RemoteDesktopManager
{
	public class RDMUrlProtocol : NSUrlProtocol, INSUrlSessionDelegate, INSUrlSessionTaskDelegate, INSUrlSessionDataDelegate
	{
        private NSUrlSession _session;
        private bool _cancelRequested;
        private NSUrlSessionDataTask _task;
        private readonly object _taskLock = new object();

		public RDMUrlProtocol()
		{
		}

		public RDMUrlProtocol(NSObjectFlag t) : base(t)
		{
		}

		public RDMUrlProtocol(IntPtr handle) : base(handle)
		{
		}

		public RDMUrlProtocol(NSUrlRequest request, NSCachedUrlResponse cachedResponse, INSUrlProtocolClient client) : base(request, cachedResponse, client)
		{
		}

        /// <summary>
        /// Each list keeps a target's proxies in registration order, duplicates allowed;
        /// StartLoading uses the last.
        /// </summary>
        private static readonly Dictionary<(string host, int port), List<(string proxyHost, int proxyPort)>> _allowedUrls = new Dictionary<(string host, int port), List<(string proxyHost, int proxyPort)>>();
        /// <summary>
        /// Set once, so RegisterClass runs only on the first RegisterProxy call.
        /// </summary>
        private static bool _enablePlugin = false;
        private static readonly object _allowedUrlsLock = new object();

        /// <summary>
        /// Only requests whose URL host and port are map keys are claimed; requests with no URL are
        /// left to the standard handlers.
        /// </summary>
        [Export("canInitWithRequest:")]
        public static bool CanInitWithRequest(NSUrlRequest request)
        {
            lock (_allowedUrlsLock)
            {
                return (request?.Url != null) && _allowedUrls.ContainsKey((request.Url.Host, request.Url.Port));
            }
        }

		[Export("canonicalRequestForRequest:")]
        public static new NSUrlRequest GetCanonicalRequest(NSUrlRequest request)
		{
			return request;
		}

        /// <summary>
        /// Creates the target's list on first use; registering the same pair twice adds it twice.
        /// </summary>
        public static void RegisterProxy(string host, int port, string proxyHost, int proxyPort)
		{
			lock (_allowedUrlsLock)
			{
			if (!_enablePlugin)
			{
                _enablePlugin = true;
                bool success = RegisterClass(new ObjCRuntime.Class(typeof(RDMUrlProtocol)));
			}

            if (_allowedUrls.ContainsKey((host, port)))
            {
                _allowedUrls[(host, port)].Add((proxyHost, proxyPort));
            }
            else
            {
                _allowedUrls.Add((host, port), new List<(string proxyHost, int proxyPort)> { (proxyHost, proxyPort) });
            }
			}
		}

		/// <summary>
		/// Removes one occurrence; an emptied list drops the target, so its requests are no longer
		/// claimed. Unknown pairs are ignored.
		/// </summary>
		public static void UnregisterProxy(string host, int port, string proxyHost, int proxyPort)
		{
			lock (_allowedUrlsLock)
			{
			if (_allowedUrls.TryGetValue((host, port), out List<(string proxyHost, int proxyPort)> proxies))
			{
				var res = proxies.Remove((proxyHost, proxyPort));

                if (proxies.Count <= 0)
				{
                    bool success = _allowedUrls.Remove((host, port));
				}
			}
			}
		}

        /// <summary>
        /// After a cancel nothing is reported; otherwise failure or completion goes to the client
        /// before the session is released.
        /// </summary>
        [Export("URLSession:task:didCompleteWithError:")]
        public void DidCompleteWithError(NSUrlSession session, NSUrlSessionTask task, NSError error)
        {
            if (_cancelRequested) return;

            if (error != null)
            {
                Client.FailedWithError(this, error);
            }
            else
            {
                Client.FinishedLoading(this);
            }

            DisposeSession();
        }

        [Export("URLSession:didReceiveChallenge:completionHandler:")]
        public void DidReceiveChallenge(NSUrlSession session, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
        {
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
            if (_cancelRequested) return;

            Client.DataLoaded(this, data);
        }

        [Export("URLSession:dataTask:didReceiveResponse:completionHandler:")]
        public void DidReceiveResponse(NSUrlSession session, NSUrlSessionDataTask dataTask, NSUrlResponse response, Action<NSUrlSessionResponseDisposition> completionHandler)
        {
            if (_cancelRequested) return;

            // Forwards the response unchanged and lets the task go on delivering data.
            Client.ReceivedResponse(this, response, NSUrlCacheStoragePolicy.Allowed);
            completionHandler(NSUrlSessionResponseDisposition.Allow);
        }

		/// <summary>
		/// A request whose target is no longer in the map starts no task.
		/// </summary>
		public override void StartLoading()
        {
			if (Request?.Url != null)
			lock (_allowedUrlsLock)
			{
                if (_allowedUrls.TryGetValue((Request.Url.Host, Request.Url.Port), out List<(string proxyHost, int proxyPort)> proxies))
				{
                    // Example: registering P1 then P2 sends traffic through P2; unregistering P2
                    // falls back to P1.
                    var proxy = proxies.Last();
                    var configuration = NSUrlSessionConfiguration.DefaultSessionConfiguration;
					// Keys and values pair by position: HTTPS proxying on, proxy host, proxy port.
					configuration.ConnectionProxyDictionary = NSDictionary.FromObjectsAndKeys
					(
						new NSObject[] { NSNumber.FromBoolean(true), new NSString(proxy.proxyHost), NSNumber.FromInt32(proxy.proxyPort), },
                        new NSObject[] { new NSString("HTTPSEnable"), new NSString("HTTPSProxy"), new NSString("HTTPSPort"), }
					);

                    _session = NSUrlSession.FromConfiguration(configuration, this, null);
                    _task = _session.CreateDataTask(Request);
                    _task.Resume();
				}
			}
        }

        /// <summary>
        /// The flag is set first so callbacks already in flight return early; a completed task is
        /// not cancelled.
        /// </summary>
        public override void StopLoading()
        {
            _cancelRequested = true;

            lock (_taskLock)
            {
                if (_task != null)
                {
                    switch (_task.State)
                    {
                        case NSUrlSessionTaskState.Completed:
                            break;
                        default:
                            _task.Cancel();
                            break;
                    }
                }

                DisposeSession();
            }
        }

        /// <summary>
        /// Both references are cleared, so a later call from StopLoading after completion does
        /// nothing.
        /// </summary>
        private void DisposeSession()
        {
            lock (_taskLock)
            {
                _session?.InvalidateAndCancel();
                _session?.Dispose();
                _session = null;

                if (_task != null)
                {
                    _task.Dispose();
                    _task = null;
                }
            }
        }

        /// <summary>
        /// Server-trust challenges are evaluated: Proceed or Unspecified accepts with a credential
        /// from that trust, any other result cancels. Other methods get default handling.
        /// </summary>
        private void HandleChallenge(NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
        {
            LogManager.LogInfo($"Received challenge for authentication method {challenge.ProtectionSpace.AuthenticationMethod}");

            if (challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
            {
				var sec_trust = challenge.ProtectionSpace.ServerSecTrust;

                if (sec_trust != null)
                {
                    var trustResult = sec_trust.Evaluate();

                    if (trustResult == SecTrustResult.Proceed || trustResult == SecTrustResult.Unspecified)
                    {
                        var credentials = NSUrlCredential.FromTrust(sec_trust);
                        completionHandler(NSUrlSessionAuthChallengeDisposition.UseCredential, credentials);
                    }
                    else
                    {
                        completionHandler(NSUrlSessionAuthChallengeDisposition.CancelAuthenticationChallenge, null);
                    }
                }
                else
                {
                    Kernel.UIService.Invoke(() => LogManager.LogSilentError($"Client trust failed for authentication method {challenge.ProtectionSpace.AuthenticationMethod}"));
                }
            }
            else
            {
                completionHandler(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
            }
        }
    }
}

/*
 * Wraps a native WebKitGTK web view, reached through P/Invoke into a shim library, as a GTK widget
 * that offers navigation, settings, JavaScript evaluation, proxy, cookie, find-in-page, printing
 * and injected-script operations. The static constructor loads the shim build that matches the
 * installed WebKitGTK version, and each instance owns one native handle. Many members test that
 * handle under a shared lock and return a default or do nothing once Dispose has set it to zero.
 * Callback events hand their single current delegate to the native side, which calls back into it;
 * cookie headers are parsed into Cookie objects first. EvaluateJavaScript turns the asynchronous
 * ready and error callbacks into a blocking call by pumping UI events until one of them fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;

using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Services.Managers;
using Application = Gtk.Application;

namespace Client.Controls
{
    /// <summary>
    /// The Widget base is built over the GTK view pointer taken from the native web view, so GTK
    /// lays out and draws the WebKit view itself while this class keeps the web-view handle for
    /// every other native call.
    /// </summary>
    public class WebView : Widget, IWebView
    {
        /// <summary>
        /// Library name used by every DllImport below. The static constructor loads the concrete
        /// shared object before any of these entry points is first called.
        /// </summary>
        private const string Lib = "WebView";
        /// <summary>
        /// Native web-view pointer owned by this instance. Dispose sets it to IntPtr.Zero, and that
        /// zero value is what the locked members test before touching the native side.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// True when the view was created ephemeral; AcceptCookies then refuses to set a cookie
        /// save path.
        /// </summary>
        private bool isPrivate;

        static WebView()
        {
            // Picks the shim built for WebKitGTK 4.1 when that library is installed and falls back
            // to the 4.0 build otherwise. A static constructor runs before the type is first used,
            // so the load happens before any instance calls native code.
            LibraryManager.Load(LibraryManager.CheckInstalled("libwebkit2gtk-4.1") ? "libWebView-4.1.so" : "libWebView-4.0.so");
        }
        
        /// <summary>
        /// Keeps each registered script-message delegate referenced by name while the native side
        /// can still call it, and lets UnregisterScriptMessageHandler pass the same delegate back
        /// when removing it.
        /// </summary>
        private readonly 
            Dictionary<string, ScriptMessageReceivedHandler> scriptMessageReceivedHandlers = new();
        
        /// <summary>
        /// Serializes access to handle between the locked members and Dispose. C# locks are
        /// re-entrant, so a callback raised on the thread that already holds the lock can enter
        /// another locked member without blocking.
        /// </summary>
        private object lockObj = new object();
        
        /// <summary>
        /// Creates the native view first, ephemeral when isPrivate is true, and hands the resulting
        /// pointer to the private constructor. The pointer must exist before the base Widget can be
        /// built from it.
        /// </summary>
        public WebView(bool isPrivate = false) : this(isPrivate, isPrivate ? webview_new_ephemeral() : webview_new()) { }

        /// <summary>
        /// webview_get_view(handle) runs before the body, so handle is stored only after the base
        /// Widget has wrapped the GTK view.
        /// </summary>
        private WebView(bool isPrivate, IntPtr handle) : base(webview_get_view(handle))
        {
            this.isPrivate = isPrivate;
            this.handle = handle;
            // Removes the widget as a GTK drag-and-drop destination.
            Drag.DestUnset(this);

            // Hardware acceleration is forced off only when the option disables it; otherwise the
            // native default policy stays in place.
            if(!OptionManager.Options.WebViewHardwareAcceleration)
                HardwareAccelerationPolicy = WebKitHardwareAccelerationPolicy.WEBKIT_HARDWARE_ACCELERATION_POLICY_NEVER;

            // Everything after this early return runs only on a development computer: console
            // messages go to stdout, developer extras are enabled and the default proxy is
            // applied.
            if(!Daldevel.RemoteDesktopManager.Kernel.SystemService.IsDevelopmentComputer)
                return;

            EnableWriteConsoleMessagesToStdout = true;
            EnableDeveloperExtras = true;
            SetProxy(OptionManager.Options.DefaultProxy);
        }
        
        #region CallBack
        

        /// <summary>
        /// Every event below follows the same pattern. An add stores only the newest delegate,
        /// replacing any earlier subscriber, and a remove clears the slot whatever delegate is
        /// passed. Either way the slot is then handed to native code. Keeping the delegate in a
        /// field keeps it referenced while native code may call it.
        /// </summary>
        public event AuthenticateHandler OnAuthenticateHandler
        {
            add
            {
                onAuthenticateHandler = value;
                set_callback_authenticate(handle, onAuthenticateHandler);
            }
            remove
            {
                onAuthenticateHandler = null;
                set_callback_authenticate(handle, onAuthenticateHandler);
            }
        }

        public event DecidePolicyHandler OnDecidePolicyHandler
        {
            add
            {
                onDecidePolicyHandler = value;
                set_callback_decide_policy(handle, onDecidePolicyHandler);
            }
            remove
            {
                onDecidePolicyHandler = null;
                set_callback_decide_policy(handle, onDecidePolicyHandler);
            }
        }

        public event DecidePolicyForNewWindowActionHandler OnDecidePolicyForNewWindowActionHandler
        {
            add
            {
                onDecidePolicyForNewWindowAction = value;
                set_callback_decide_new_window_policy(handle, onDecidePolicyForNewWindowAction);
            }
            remove
            {
                onDecidePolicyForNewWindowAction = null;
                set_callback_decide_new_window_policy(handle, onDecidePolicyForNewWindowAction);
            }
        }

        /// <summary>
        /// ContextMenuEnabled also uses this slot, so setting a handler here and toggling
        /// ContextMenuEnabled overwrite each other.
        /// </summary>
        public event ContextMenuHandler OnContextMenuHandler
        {
            add
            {
                onContextMenuHandler = value;
                set_callback_menu(handle, onContextMenuHandler);
            }
            remove
            {
                onContextMenuHandler = null;
                set_callback_menu(handle, onContextMenuHandler);
            }
        }

        public event ScriptMessageReceivedHandler OnScriptMessageReceivedHandler
        {
            add
            {
                onScriptMessageReceivedHandler = value;
                set_callback_script_message_received(handle, onScriptMessageReceivedHandler);
            }
            remove
            {
                onScriptMessageReceivedHandler = null;
                set_callback_script_message_received(handle, onScriptMessageReceivedHandler);
            }
        }

        public event DownloadStartedHandler OnDownloadStartedHandler
        {
            add
            {
                onDownloadStartedHandler = value;
                set_callback_download_started(handle, onDownloadStartedHandler);
            }
            remove
            {
                onDownloadStartedHandler = null;
                set_callback_download_started(handle, onDownloadStartedHandler);
            }
        }

        [Obsolete("Consider using EvaluateJavaScript() instead.")]
        public event JsReadyHandler OnJsReadyHandler
        {
            add
            {
                onJsReadyHandler = value;
                set_callback_js_ready(handle, onJsReadyHandler);
            }
            remove
            {
                onJsReadyHandler = null;
                set_callback_js_ready(handle, onJsReadyHandler);
            }
        }

        /// <summary>
        /// EvaluateJavaScript also replaces this slot and clears it when it finishes.
        /// </summary>
        public event JsErrorHandler OnJsErrorHandler
        {
            add
            {
                onJsErrorHandler = value;
                set_callback_js_error(handle, onJsErrorHandler);
            }
            remove
            {
                onJsErrorHandler = null;
                set_callback_js_error(handle, onJsErrorHandler);
            }
        }

        public event LoadChangedHandler OnLoadChanged
        {
            add
            {
                onLoadChanged = value;
                set_callback_load_changed(handle, onLoadChanged);
            }
            remove
            {
                onLoadChanged = null;
                set_callback_load_changed(handle, onLoadChanged);
            }
        }

        public event LoadFailedHandler OnLoadFailed
        {
            add
            {
                onLoadFailed = value;
                set_callback_load_failed(handle, onLoadFailed);
            }
            remove
            {
                onLoadFailed = null;
                set_callback_load_failed(handle, onLoadFailed);
            }
        }
        
        /// <summary>
        /// Receives parsed cookies; only CookieReceived raises it, after the native side reports a
        /// raw header string.
        /// </summary>
        private event GetCookieHandler onCookieReceived;
        /// <summary>
        /// Holds the delegate passed to native code so it stays referenced for as long as the
        /// native side has it registered.
        /// </summary>
        private GetCookieHeaderHandler cookieHeaderHandler;
        /// <summary>
        /// Turns a raw cookie header into Cookie objects. For example, "a=1; b=2" splits into "a=1"
        /// and " b=2", and the trimmed parts give cookies a/1 and b/2. An empty segment, such as
        /// one after a trailing ';', yields a null entry because Cookie.FromString returns null for
        /// it.
        /// </summary>
        private void CookieReceived(string header)
        {
            // An empty or null header raises nothing, so subscribers never get an empty array from
            // this path.
            if(string.IsNullOrEmpty(header))
                return;

            Cookie[] cookies;

            // A header with no ';' is a single name=value pair and becomes a one-element array.
            if(header.Contains(";"))
                cookies = header.Split(";").Select(Cookie.FromString).ToArray();
            else
                cookies = new Cookie[] { Cookie.FromString(header) };

            onCookieReceived?.Invoke(cookies);
        }
        
        /// <summary>
        /// Unlike the other events, the native side gets the private CookieReceived wrapper and not
        /// the subscriber's delegate, so parsing always happens before subscribers see the data.
        /// </summary>
        public event GetCookieHandler OnCookieReceived
        {
            add
            {
                onCookieReceived = value;
                cookieHeaderHandler = CookieReceived;
                set_callback_get_cookie(handle, cookieHeaderHandler);
            }
            remove
            {
                onCookieReceived = null;
                // The native callback is unset before the wrapper field is cleared, so native code
                // never holds a delegate that this object has stopped referencing.
                set_callback_get_cookie(handle, null);
                cookieHeaderHandler = null;
            }
        }
        
        public event ClearDataManagerFinishHandler OnClearDataManagerFinishHandler
        {
            add
            {
                onClearDataManagerFinishHandler = value;
                set_callback_clear_data_manager_finish(handle, onClearDataManagerFinishHandler);
            }
            remove
            {
                onClearDataManagerFinishHandler = null;
                set_callback_clear_data_manager_finish(handle, onClearDataManagerFinishHandler);
            }
        }
        
        #endregion

        #region Property

        /// <summary>
        /// Returns false once the view is disposed instead of calling native code with a zero
        /// handle.
        /// </summary>
        public bool CanGoBack
        {
            get
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return false;

                    return webview_can_go_back(handle);
                }
            }
        }

        public bool CanGoForward
        {
            get
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return false;

                    return webview_can_go_forward(handle);
                }
            }
        }
        
        /// <summary>
        /// Context menus start enabled, and no handler is installed for them until
        /// ContextMenuEnabled is first set to false.
        /// </summary>
        private bool contextMenuEnabled = true;
        public bool ContextMenuEnabled
        {
            get => contextMenuEnabled;
            // The equality check stops repeated sets from re-registering. Disabling installs
            // DisableContextMenuFunction; enabling runs the remove accessor, which clears the
            // context-menu slot entirely, so any handler added through OnContextMenuHandler is
            // removed as well.
            set
            {
                if(contextMenuEnabled == value)
                    return;
                
                contextMenuEnabled = value;
                if(!contextMenuEnabled)
                    OnContextMenuHandler += DisableContextMenuFunction;
                else
                    OnContextMenuHandler -= DisableContextMenuFunction;
            }
        }

        /// <summary>
        /// This and the following setting properties share one shape: a getter returns a fixed
        /// default after disposal, and a setter silently does nothing.
        /// </summary>
        public bool AllowUniversalAccessFromFileUrls
        {
            get
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return false;

                    return webview_get_allow_universal_access_from_file_urls(handle);
                }
            }
            set
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return;

                    webview_set_allow_universal_access_from_file_urls(handle, value);
                }
            }
        }

        public bool AllowFileAccessFromFileUrls
        {
            get
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return false;

                    return webview_get_allow_file_access_from_file_urls(handle);
                }
            }
            set
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return;

                    webview_set_allow_file_access_from_file_urls(handle, value);
                }
            }
        }
        
        public bool EnableWriteConsoleMessagesToStdout
        {
            get 
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return false;

                    return webview_get_enable_write_console_messages_to_stdout(handle);
                }
            }
            set 
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return;

                    webview_set_enable_write_console_messages_to_stdout(handle, value);
                }
            }
        }
        
        public WebKitHardwareAccelerationPolicy HardwareAccelerationPolicy 
        {
            get
            {
                lock (lockObj)
                {
                    // After disposal this reports ON_DEMAND, the first member of the enum, and not
                    // the policy last set.
                    if(handle == IntPtr.Zero)
                        return WebKitHardwareAccelerationPolicy.WEBKIT_HARDWARE_ACCELERATION_POLICY_ON_DEMAND;

                    return webview_get_hardware_acceleration_policy(handle);
                }
            }
            set 
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return;

                    webview_set_hardware_acceleration_policy(handle, value);
                }
            }
        }

        public bool EnableDeveloperExtras
        {
            get
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return false;

                    return webview_get_enable_developer_extras(handle);
                }
            }
            set
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return;

                    webview_set_enable_developer_extras(handle, value);
                }
            }
        }

        public double ZoomLevel
        {
            get
            {
                lock (lockObj)
                {
                    // A disposed view reports a zoom level of 0.
                    if(handle == IntPtr.Zero)
                        return 0;

                    return webview_get_zoom_level(handle);
                }
            }
            set
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return;

                    webview_set_zoom_level(handle, value);
                }
            }
        }

        public WebKitCacheModel CacheModel
        {
            get
            {
                lock (lockObj)
                {
                    // A disposed view reports WEB_BROWSER as its cache model.
                    if(handle == IntPtr.Zero)
                        return WebKitCacheModel.WEBKIT_CACHE_MODEL_WEB_BROWSER;

                    return webview_get_cache_model(handle);
                }
            }
            set
            {
                lock (lockObj)
                {
                    if(handle == IntPtr.Zero)
                        return;

                    webview_set_cache_model(handle, value);
                }
            }
        }

        #endregion

        #region Static Method

        /// <summary>
        /// Builds a native credential for AuthenticateRequest. The pointer is passed through as is
        /// and nothing here frees it.
        /// </summary>
        public static IntPtr CreateWebKitCredential(string username, string password, WebKitCredentialPersistence persistence)
        {
            return webkit_create_credential(username, password, persistence);
        }

        /// <summary>
        /// request is the pointer the native side passes to an AuthenticateHandler.
        /// </summary>
        public static WebKitAuthenticationScheme GetAuthenticationScheme(IntPtr request)
        {
            return get_webKit_authentication_request_authentication_scheme(request);
        }

        /// <summary>
        /// result is the pointer handed to a ScriptMessageReceivedHandler; the native side converts
        /// it to a string.
        /// </summary>
        public static string GetJavascriptResultMessage(IntPtr result)
        {
            return get_js_result_message(result);
        }

        /// <summary>
        /// Starts a native cookie lookup for uri and ignores the string the native call returns.
        /// Subscribers of OnCookieReceived get cookies through the get-cookie callback. This member
        /// does not check handle or take the lock.
        /// </summary>
        public void GetCookies(string uri)
        {
            webview_get_cookies(handle, uri);
        }

        /// <summary>
        /// decision is a pointer given to a DecidePolicyHandler. A null result pointer becomes an
        /// empty string, so callers never receive null.
        /// </summary>
        public static string GetDecisionUri(IntPtr decision)
        {
            var p = webview_get_decision_uri(decision);

            if (p != IntPtr.Zero)
                return Marshal.PtrToStringAuto(p);

            return string.Empty;
        }

        /// <summary>
        /// Answers an authentication request with a credential from CreateWebKitCredential,
        /// typically from inside the authenticate callback.
        /// </summary>
        public static void AuthenticateRequest(IntPtr request, IntPtr credentials)
        {
            webkit_authenticate_request(request, credentials);
        }

        /// <summary>
        /// Lets an authenticate callback tell a repeated challenge apart from the first one for the
        /// same request.
        /// </summary>
        public static bool RequestIsRetry(IntPtr request)
        {
            return webkit_authentication_is_retry(request);
        }

        /// <summary>
        /// Same null-to-empty rule as GetDecisionUri, applied to the request URI of a navigation
        /// action.
        /// </summary>
        public static string GetNavigationRequestUri(IntPtr decision)
        {
            var p = webview_get_navigation_action_request_uri(decision);

            if (p != IntPtr.Zero)
                return Marshal.PtrToStringAuto(p);

            return string.Empty;
        }

        #endregion

        #region Method

        /// <summary>
        /// Runs a script and blocks until the native side reports either a result or an error. The
        /// result is read back through GetJavaScriptRespond. It returns null without running
        /// anything when the view is disposed. errorMessage is set only for a non-empty error; an
        /// error with an empty message leaves it null, and the method then returns null.
        /// </summary>
        public string EvaluateJavaScript(string script, out string errorMessage)
        {
            errorMessage = null;
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return null;

                string response = null, error = null;

                try
                {
                    // These adds replace whatever ready and error handlers were set, because each
                    // event slot holds a single delegate.
                    OnJsReadyHandler += () => response = GetJavaScriptRespond();
                    // A null error message is mapped to an empty string, so the wait loop still
                    // ends when the error callback fires without text.
                    OnJsErrorHandler += error_message => error = error_message ?? string.Empty;

                    evaluate_javascript(handle, script);
                    
                    // Polls every 50 ms and pumps UI events, which gives the native callbacks a
                    // chance to run. The loop exits as soon as either captured variable becomes
                    // non-null.
                    while(response is null && error is null)
                    {
                        Thread.Sleep(50);
                        ApplicationManager.DoEvents();
                    }

                    if (!string.IsNullOrEmpty(error))
                    {
                        errorMessage = error;
                    }
                    return response;
                }
                finally
                {
                    // The remove accessors clear the slots whatever delegate they are given, so
                    // these new lambda instances still unregister the callbacks installed above.
                    OnJsReadyHandler -= () => response = GetJavaScriptRespond();
                    OnJsErrorHandler -= error_message => error = error_message ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Fire-and-forget form of EvaluateJavaScript: it neither waits for nor reads a result.
        /// </summary>
        public void ExecuteJavaScript(string script)
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;
                
                evaluate_javascript(handle, script);
            }
        }
        
        /// <summary>
        /// Reads the string the native side keeps from the last evaluation. It is meant to be
        /// called once the ready callback fires, as EvaluateJavaScript does, and returns "" after
        /// disposal.
        /// </summary>
        public string GetJavaScriptRespond()
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return "";
                
                var content = get_evaluate_javascript_string(handle);
                return content;
            }
        }

        /// <summary>
        /// Returns null after disposal; otherwise it converts the native URI pointer to a managed
        /// string.
        /// </summary>
        public string GetUri()
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return null;

                var uriPtr = webview_get_uri(handle);
                return Marshal.PtrToStringAuto(uriPtr);
            }
        }

        /// <summary>
        /// Last HTML string passed to LoadHtml and accepted while the view was alive; it is
        /// compared before reloading.
        /// </summary>
        private string loadedHtml = string.Empty;
        public void LoadHtml(string html)
        {
            // Calling again with the same string loads nothing. The comparison runs before the
            // lock, against the last string loaded through this method only.
            if(loadedHtml == html)
                return;

            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;

                load_html(handle, html);
                // Recorded only after load_html runs, so a call made while the view was disposed
                // does not block a later identical load.
                loadedHtml = html;
            }
        }

        public void Open(string url)
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;

                // No URL validation happens here; the string goes to native code unchanged.
                load_uri(handle, url);
            }
        }

        public void ReloadPage(bool bypassCache)
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return;

                webview_reload_page(handle, bypassCache);
            }
        }
        
        /// <summary>
        /// Sets a custom proxy directly from a host string with no bypass list. Unlike most
        /// members, it does not check for a disposed handle.
        /// </summary>
        public void SetProxy(string host = null)
        {
            lock (lockObj)
            {
                set_proxy(handle, host, null, WebKitNetworkProxyMode.WEBKIT_NETWORK_PROXY_MODE_CUSTOM);
            }
        }

        /// <summary>
        /// Maps the application's proxy settings onto WebKit's three proxy modes, then applies them
        /// under the lock. Setting types not listed below fall through with the DEFAULT mode, no
        /// URI and an empty bypass list.
        /// </summary>
        public void SetProxy(ProxySettings proxySettings)
        {
            System.Net.IWebProxy webProxy = null;
            string proxyUri = null;
            string[] ignoredHosts = Array.Empty<string>();
            var proxyMode = WebKitNetworkProxyMode.WEBKIT_NETWORK_PROXY_MODE_DEFAULT;

            switch (proxySettings.ProxySettingType)
            {
                case ProxySettingType.None:
                    {
                        // With no proxy configured, the type name of HttpClient.DefaultProxy
                        // decides the mode: the "HttpNoProxy" type maps to NO_PROXY, and anything
                        // else leaves WebKit on its default proxy resolution.
                        proxyMode = System.Net.Http.HttpClient.DefaultProxy.GetType().Name == "HttpNoProxy" ? WebKitNetworkProxyMode.WEBKIT_NETWORK_PROXY_MODE_NO_PROXY : WebKitNetworkProxyMode.WEBKIT_NETWORK_PROXY_MODE_DEFAULT;
                        break;
                    }
                case ProxySettingType.Custom:
                    {
                        proxyMode = WebKitNetworkProxyMode.WEBKIT_NETWORK_PROXY_MODE_CUSTOM;
                        webProxy = ProxyManager.GetCustomWebProxy(null);

                        // The custom proxy is resolved for a fixed HTTPS address. If it yields no
                        // proxy URI the method returns early and the web view's proxy is left
                        // unchanged.
                        var proxyCredentialUri = webProxy.GetProxy(new Uri("https://daldevel.net"));
                        if (proxyCredentialUri == null)
                            return;
                        
                        var networkCredential = webProxy.Credentials as System.Net.NetworkCredential;
                        var proxyCredential = "";
                        if (networkCredential != null)
                        {
                            if (!string.IsNullOrWhiteSpace(networkCredential.Domain))
                                proxyCredential += $"{Uri.EscapeDataString(networkCredential.Domain)}\\";
                            if (!string.IsNullOrWhiteSpace(networkCredential.UserName))
                                proxyCredential += $"{Uri.EscapeDataString(networkCredential.UserName)}";
                            if (!string.IsNullOrWhiteSpace(networkCredential.Password))
                                proxyCredential += $":{Uri.EscapeDataString(networkCredential.Password)}";
                        }
                        
                        var proxyUrl = proxyCredentialUri.Scheme  + "://";
                        if (!string.IsNullOrWhiteSpace(proxyCredential)) 
                            proxyUrl += $"{proxyCredential}@";
                        proxyUrl += $"{proxyCredentialUri.Host}:{proxyCredentialUri.Port}";
                        proxyUri = proxyUrl;
                        
                        // The semicolon-separated bypass list becomes a string array ending in
                        // null, the terminator a C string list uses. For example,
                        // "localhost;*.local" becomes ["localhost", "*.local", null].
                        ignoredHosts = proxySettings.BypassList.Split(";").Append(null).ToArray();
                        
                        break;
                    }
                case ProxySettingType.Internet:
                    {
                        // The Internet setting type maps to NO_PROXY.
                        proxyMode = WebKitNetworkProxyMode.WEBKIT_NETWORK_PROXY_MODE_NO_PROXY;
                        break;
                    }
            }
            
            
            // Only the native call is locked; the proxy URI and list are built outside the lock.
            // The handle is not checked, as in the string overload.
            lock (lockObj)
            {
                set_proxy(handle, proxyUri, ignoredHosts, proxyMode);
            }
        }

        public void StopLoading()
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;

                webview_stop_loading(handle);
            }
        }

        public void GoBack()
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;

                webview_go_back(handle);
            }
        }

        public void GoForward()
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return;

                webview_go_forward(handle);
            }
        }

        /// <summary>
        /// Only one native find controller is kept at a time, so an active search is finished
        /// before a new one starts. A disposed view leaves findControllerHandle at zero.
        /// </summary>
        public void StartSearch(string searchText, bool caseSensitive, bool forward, bool wrap)
        {
            if (findControllerHandle != IntPtr.Zero)
            {
                FinishSearch();
            }

            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return;

                // The two trailing false arguments turn off word-start-only matching and
                // camel-case word starts.
                findControllerHandle = webview_search_start(handle, searchText, caseSensitive, forward, wrap, false, false);
            }
        }

        /// <summary>
        /// Native find-controller pointer from webview_search_start; zero means no search is
        /// active. The search members read and write it without taking lockObj.
        /// </summary>
        private IntPtr findControllerHandle = IntPtr.Zero;

        /// <summary>
        /// Safe to call with no active search. Resetting to zero afterwards is what makes
        /// NextSearch and PreviousSearch no-ops until the next StartSearch.
        /// </summary>
        public void FinishSearch()
        {
            if (findControllerHandle == IntPtr.Zero)
                return;

            webview_search_finish(findControllerHandle);
            findControllerHandle = IntPtr.Zero;
        }

        public void NextSearch()
        {
            if (findControllerHandle == IntPtr.Zero)
                return;

            webview_search_next(findControllerHandle);
        }

        public void PreviousSearch()
        {
            if (findControllerHandle == IntPtr.Zero)
                return;

            webview_search_previous(findControllerHandle);
        }
        
        /// <summary>
        /// Saves the page's current DOM as HTML. It appends ".htm" when the suggested name has no
        /// extension; a null name becomes just ".htm".
        /// </summary>
        public void ShowSaveAsDialog(string defaultFileName = null)
        {
            if (string.IsNullOrEmpty(System.IO.Path.GetExtension(defaultFileName)))
            {
                defaultFileName += ".htm";
            }

            var fileName = string.Empty;
            Daldevel.RemoteDesktopManager.Managers.UIManager.ShowSavePanel(
                FilterConsts.HTML_FILTER, 
                defaultFileName, s => fileName = s,
                null
            );

            // fileName is read right after ShowSavePanel returns, so only a selection reported
            // through its callback before then gets saved; a cancelled dialog leaves it empty.
            if (string.IsNullOrEmpty(fileName)) 
                return;
            
            // Serializes document.documentElement.outerHTML through the blocking
            // EvaluateJavaScript, so UI events keep being pumped while the script runs.
            var svgContent = EvaluateJavaScript("document.documentElement.outerHTML", out _);
            try
            {
                File.WriteAllText(fileName, svgContent);
            }
            catch (Exception e)
            {
                // Write failures are logged and swallowed; the caller gets no signal that the save
                // failed.
                LogManager.LogDebug(e, false, true);
            }
        }

        /// <summary>
        /// Runs the native print dialog modal to parent's native window handle and reports CANCEL
        /// when the view is already disposed.
        /// </summary>
        public WebKitPrintOperationResponse ShowPrintPreviewDialog(Window parent)
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return WebKitPrintOperationResponse.WEBKIT_PRINT_OPERATION_RESPONSE_CANCEL;

                return webview_print_operation_run_dialog(handle, parent.Handle);
            }
        }

        /// <summary>
        /// Registers handler under name on the native side and keeps it in the dictionary. A second
        /// registration with the same name replaces the stored delegate. A disposed view registers
        /// nothing.
        /// </summary>
        public void RegisterScriptMessageHandler(string name, ScriptMessageReceivedHandler handler = null)
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;
                
                scriptMessageReceivedHandlers[name] = handler;
                webview_register_script_message_handler(handle, name, handler);
            }
        }
        
        public void UnregisterAllScriptMessageHandlers()
        {
            // Removes each stored name through UnregisterScriptMessageHandler, which also deletes
            // it from the dictionary.
            scriptMessageReceivedHandlers.ForEach(pair => UnregisterScriptMessageHandler(pair.Key));
        }

        /// <summary>
        /// name must have been registered through RegisterScriptMessageHandler, because the
        /// dictionary indexer throws KeyNotFoundException for an unknown name. The stored delegate
        /// is passed back so the native side can match it.
        /// </summary>
        public void UnregisterScriptMessageHandler(string name)
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;
                
                webview_unregister_script_message_handler(handle, name, scriptMessageReceivedHandlers[name]);

                scriptMessageReceivedHandlers.Remove(name);
            }
        }

        /// <summary>
        /// Persists cookies under the application home directory. Ephemeral views return before
        /// touching the native side, so their cookies are never given a save path.
        /// </summary>
        public void AcceptCookies()
        {
            if(isPrivate)
                return;

            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;

                set_cookies_save_path(handle, FileManager.ApplicationHomeDirectory);
            }
        }

        /// <summary>
        /// Toggles the native shim's logging for this view; does nothing once the view is disposed.
        /// </summary>
        public void SetEnableLogging(bool enable)
        {
            lock (lockObj)
            {
                if(handle == IntPtr.Zero)
                    return;

                set_enable_logging(handle, enable);
            }
        }

        /// <summary>
        /// Injects a user script and returns a UserScript carrying the new native handle together
        /// with the settings used. After disposal it returns a UserScript with a zero handle and
        /// null source, which RemoveScript can pass back.
        /// </summary>
        public UserScript AddScript(string source, WebKitUserContentInjectedFrames injectedFrames, WebKitUserScriptInjectionTime injectionTime, string[] allowList, string[] blockList)
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return new UserScript(IntPtr.Zero, null);

                return new UserScript(webview_add_script(handle, source, injectedFrames, injectionTime, allowList, blockList), source)
                {
                    InjectedFrames = injectedFrames,
                    InjectionTime = injectionTime,
                    AllowList = allowList,
                    BlockList = blockList
                };
            }
        }

        /// <summary>
        /// Re-adds an existing script description and overwrites the caller's struct with one
        /// holding the new native handle. Handle is read-only, so replacing the whole struct is the
        /// only way to update it.
        /// </summary>
        public void AddScript(ref UserScript script)
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return;

                script = new UserScript(webview_add_script(handle, script.Source, script.InjectedFrames, script.InjectionTime, script.AllowList, script.BlockList), script.Source)
                {
                    InjectedFrames = script.InjectedFrames,
                    InjectionTime = script.InjectionTime,
                    AllowList = script.AllowList,
                    BlockList = script.BlockList
                };
            }
        }

        /// <summary>
        /// script.Handle must come from AddScript on this view; a zero handle is passed through
        /// unchanged.
        /// </summary>
        public void RemoveScript(UserScript script)
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return;

                webview_remove_script(handle, script.Handle);
            }
        }

        public void RemoveAllScripts()
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return;

                // Removes every injected script at once, including ones added outside AddScript.
                webview_remove_all_scripts(handle);
            }
        }

        public void ShowInspector()
        {
            lock (lockObj)
            {
                if (handle == IntPtr.Zero)
                    return;

                // Opens the WebKit inspector for this view; this is most useful when
                // EnableDeveloperExtras is on.
                webview_show_inspector(handle);
            }
        }

        /// <summary>
        /// Completion is reported asynchronously through OnClearDataManagerFinishHandler. Unlike
        /// most members, this calls native code without the lock or a handle check.
        /// </summary>
        public void ClearDataManager(WebKitWebsiteDataTypes types, TimeSpan timespan)
        {
            webview_website_data_manager_clear(handle, types, timespan);
        }

        /// <summary>
        /// Ends any active search first, because the find controller belongs to the native view
        /// that is closed next. Zeroing handle inside the lock turns later calls to the locked
        /// members into no-ops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            FinishSearch();

            lock (lockObj)
            {
                close_webview(handle);
                handle = IntPtr.Zero;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Installed by ContextMenuEnabled when menus are disabled. Returning true is how the
        /// native side suppresses the menu.
        /// </summary>
        private bool DisableContextMenuFunction(IntPtr webview, IntPtr contextMenu, IntPtr hitTestResult, IntPtr userData)
        {
            return true;
        }

        #endregion
        
        /// <summary>
        /// Name and value pair parsed from one cookie header segment. Its setters are private, so
        /// instances are fixed after construction.
        /// </summary>
        public class Cookie
        {
            public Cookie(string name, string value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; private set; }
            public string Value { get; private set; }

            /// <summary>
            /// Splits on '=' and keeps only the first two parts, trimmed; "a = b=c" yields name "a"
            /// and value "b". Input with no '=' throws inside the try and returns null, so callers
            /// may receive null entries.
            /// </summary>
            public static Cookie FromString(string value)
            {
                try
                {
                    var cookieSplitted = value.Split('=');
                    return new Cookie(cookieSplitted[0].Trim(), cookieSplitted[1].Trim());
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Value-type record of an injected script. Handle is the native pointer from
        /// webview_add_script, and the other fields record how the script was injected so
        /// AddScript(ref) can inject it again.
        /// </summary>
        public struct UserScript
        {
            public UserScript(IntPtr handle, string source)
            {
                Handle = handle;
                Source = source;
            }

            public readonly IntPtr Handle { get; }
            public readonly string Source { get; }

            /// <summary>
            /// The defaults inject into all frames at document start, with no allow or block lists.
            /// </summary>
            public WebKitUserContentInjectedFrames InjectedFrames { readonly get; set; } = WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_ALL_FRAMES;

            public WebKitUserScriptInjectionTime InjectionTime { readonly get; set; } = WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START;

            public string[] AllowList { readonly get; set; } = null;

            public string[] BlockList { readonly get; set; } = null;
        }
        
        /// <summary>
        /// The order of these members sets their numeric values, and those values cross to native
        /// code unchanged, just as with the other enums below; reordering changes what native code
        /// receives or returns.
        /// </summary>
        public enum WebKitAuthenticationScheme
        {
            WEBKIT_AUTHENTICATION_SCHEME_DEFAULT,
            WEBKIT_AUTHENTICATION_SCHEME_HTTP_BASIC,
            WEBKIT_AUTHENTICATION_SCHEME_HTTP_DIGEST,
            WEBKIT_AUTHENTICATION_SCHEME_HTML_FORM,
            WEBKIT_AUTHENTICATION_SCHEME_NTLM,
            WEBKIT_AUTHENTICATION_SCHEME_NEGOTIATE,
            WEBKIT_AUTHENTICATION_SCHEME_CLIENT_CERTIFICATE_REQUESTED,
            WEBKIT_AUTHENTICATION_SCHEME_SERVER_TRUST_EVALUATION_REQUESTED,
            WEBKIT_AUTHENTICATION_SCHEME_UNKNOWN
        }

        public enum WebKitCacheModel
        {
            WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
            WEBKIT_CACHE_MODEL_WEB_BROWSER,
            WEBKIT_CACHE_MODEL_DOCUMENT_BROWSER
        }

        public enum WebKitCredentialPersistence
        {
            WEBKIT_CREDENTIAL_PERSISTENCE_NONE,
            WEBKIT_CREDENTIAL_PERSISTENCE_FOR_SESSION,
            WEBKIT_CREDENTIAL_PERSISTENCE_PERMANENT
        }

        public enum WebKitHardwareAccelerationPolicy
        {
            WEBKIT_HARDWARE_ACCELERATION_POLICY_ON_DEMAND,
            WEBKIT_HARDWARE_ACCELERATION_POLICY_ALWAYS,
            WEBKIT_HARDWARE_ACCELERATION_POLICY_NEVER
        }

        /// <summary>
        /// Passed to LoadChangedHandler as the load_event argument.
        /// </summary>
        public enum WebKitLoadEvent
        {
            WEBKIT_LOAD_STARTED,
            WEBKIT_LOAD_REDIRECTED,
            WEBKIT_LOAD_COMMITED,
            WEBKIT_LOAD_FINISHED
        }

        public enum WebKitNavigationType
        {
            WEBKIT_NAVIGATION_TYPE_LINK_CLICKED,
            WEBKIT_NAVIGATION_TYPE_FORM_SUBMITTED,
            WEBKIT_NAVIGATION_TYPE_BACK_FORWARD,
            WEBKIT_NAVIGATION_TYPE_RELOAD,
            WEBKIT_NAVIGATION_TYPE_FORM_RESUBMITTED,
            WEBKIT_NAVIGATION_TYPE_OTHER
        }

        /// <summary>
        /// Chosen by both SetProxy overloads; CUSTOM needs a proxy URI, while DEFAULT and NO_PROXY
        /// take none.
        /// </summary>
        public enum WebKitNetworkProxyMode
        {
            WEBKIT_NETWORK_PROXY_MODE_DEFAULT,
            WEBKIT_NETWORK_PROXY_MODE_NO_PROXY,
            WEBKIT_NETWORK_PROXY_MODE_CUSTOM
        }

        /// <summary>
        /// Passed as the type argument of DecidePolicyHandler.
        /// </summary>
        public enum WebKitPolicyDecisionType
        {
            WEBKIT_POLICY_DECISION_TYPE_NAVIGATION_ACTION,
            WEBKIT_POLICY_DECISION_TYPE_NEW_WINDOW_ACTION,
            WEBKIT_POLICY_DECISION_TYPE_RESPONSE
        }

        public enum WebKitPrintOperationResponse
        {
            WEBKIT_PRINT_OPERATION_RESPONSE_PRINT,
            WEBKIT_PRINT_OPERATION_RESPONSE_CANCEL
        }

        public enum WebKitUserContentInjectedFrames
        {
            WEBKIT_USER_CONTENT_INJECT_ALL_FRAMES,
            WEBKIT_USER_CONTENT_INJECT_TOP_FRAME
        }

        public enum WebKitUserScriptInjectionTime
        {
            WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START,
            WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_END
        }

        /// <summary>
        /// ClearDataManager passes a single member of this enum to the native clear call.
        /// </summary>
        public enum WebKitWebsiteDataTypes
        {
            WEBKIT_WEBSITE_DATA_MEMORY_CACHE,
            WEBKIT_WEBSITE_DATA_DISK_CACHE,
            WEBKIT_WEBSITE_DATA_OFFLINE_APPLICATION_CACHE,
            WEBKIT_WEBSITE_DATA_SESSION_STORAGE,
            WEBKIT_WEBSITE_DATA_LOCAL_STORAGE,
            WEBKIT_WEBSITE_DATA_WEBSQL_DATABASES,
            WEBKIT_WEBSITE_DATA_INDEXEDDB_DATABASES,
            WEBKIT_WEBSITE_DATA_PLUGIN_DATA,
            WEBKIT_WEBSITE_DATA_COOKIES,
            WEBKIT_WEBSITE_DATA_DEVICE_ID_HASH_SALT,
            WEBKIT_WEBSITE_DATA_HSTS_CACHE,
            WEBKIT_WEBSITE_DATA_ITP,
            WEBKIT_WEBSITE_DATA_SERVICE_WORKER_REGISTRATIONS,
            WEBKIT_WEBSITE_DATA_DOM_CACHE,
            WEBKIT_WEBSITE_DATA_ALL
        }

        /// <summary>
        /// These delegate signatures must match the native callback shapes exactly, since native
        /// code calls them through function pointers.
        /// </summary>
        public delegate bool AuthenticateHandler(IntPtr view, IntPtr request, IntPtr user_data);

        public delegate void ClearDataManagerFinishHandler(bool clearSuccessful);

        public delegate bool ContextMenuHandler(IntPtr webview, IntPtr context_menu, IntPtr hit_test_result, IntPtr user_data);

        /// <summary>
        /// Returns a pointer to the native side; what that pointer must refer to is decided by the
        /// native shim.
        /// </summary>
        public delegate IntPtr DecidePolicyForNewWindowActionHandler(IntPtr view, IntPtr action, WebKitNavigationType type);

        public delegate bool DecidePolicyHandler(IntPtr view, IntPtr decision, WebKitPolicyDecisionType type);

        public delegate void DownloadStartedHandler(IntPtr contentManager, IntPtr download, IntPtr user_data);

        /// <summary>
        /// Public shape raised with parsed cookies; GetCookieHeaderHandler below is the raw-string
        /// shape the native side actually calls.
        /// </summary>
        public delegate void GetCookieHandler(Cookie[] cookies);

        private delegate void GetCookieHeaderHandler(string header);

        public delegate void JsErrorHandler(string error_message);

        public delegate void JsReadyHandler();

        public delegate bool LoadChangedHandler(IntPtr webview, WebKitLoadEvent load_event, IntPtr user_data);

        /// <summary>
        /// Receives the URI that failed and a message, already converted to managed strings.
        /// </summary>
        public delegate bool LoadFailedHandler(string failedUri, string message);

        /// <summary>
        /// result can be turned into text with GetJavascriptResultMessage.
        /// </summary>
        public delegate void ScriptMessageReceivedHandler(IntPtr contentManager, IntPtr result);
        
        #region OnCallback

        // Callback
        private event AuthenticateHandler onAuthenticateHandler;

        /// <summary>
        /// Each private event is the single-delegate backing slot for the matching public event
        /// above; the public accessors read and write only these.
        /// </summary>
        private event DecidePolicyHandler onDecidePolicyHandler;

        private event DecidePolicyForNewWindowActionHandler onDecidePolicyForNewWindowAction;

        private event ScriptMessageReceivedHandler onScriptMessageReceivedHandler;

        private event ContextMenuHandler onContextMenuHandler;

        private event DownloadStartedHandler onDownloadStartedHandler;

        private event JsReadyHandler onJsReadyHandler;

        private event JsErrorHandler onJsErrorHandler;

        private event LoadChangedHandler onLoadChanged;

        private event LoadFailedHandler onLoadFailed;

        private event ClearDataManagerFinishHandler onClearDataManagerFinishHandler;

        #endregion

        #region DllImport

        // Method
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webview_new();

        /// <summary>
        /// Creates a view that, per its name, keeps no persistent data; the constructor uses it
        /// when isPrivate is true.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webview_new_ephemeral();

        [DllImport(Lib)]
        private static extern void load_html(IntPtr webview, string html);

        [DllImport(Lib)]
        private static extern void load_uri(IntPtr webview, string uri);

        [DllImport(Lib)]
        private static extern void close_webview(IntPtr webview);

        [DllImport(Lib)]
        private static extern IntPtr webkit_create_credential(string username, string password, WebKitCredentialPersistence persistence);

        /// <summary>
        /// ignoreHosts is either null or a null-terminated array, as built by SetProxy.
        /// </summary>
        [DllImport(Lib)]
        private static extern void set_proxy(IntPtr webview, string proxyUri, string[] ignoreHosts, WebKitNetworkProxyMode proxyMode);

        // Callback
        [DllImport(Lib)]
        private static extern bool set_callback_authenticate(IntPtr webview, AuthenticateHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_decide_policy(IntPtr webview, DecidePolicyHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_decide_new_window_policy(IntPtr webview, DecidePolicyForNewWindowActionHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_load_changed(IntPtr webview, LoadChangedHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_load_failed(IntPtr webview, LoadFailedHandler fn);

        [DllImport(Lib)]
        private static extern void evaluate_javascript(IntPtr webview, string script);

        [DllImport(Lib)]
        private static extern bool set_cookies_save_path(IntPtr webview, string path);

        [DllImport(Lib)]
        private static extern bool set_enable_logging(IntPtr webview, bool enable);

        [DllImport(Lib)]
        private static extern void webkit_authenticate_request(IntPtr request, IntPtr credentials);

        [DllImport(Lib)]
        private static extern bool webkit_authentication_is_retry(IntPtr request);

        [DllImport(Lib)]
        private static extern IntPtr webview_get_decision_uri(IntPtr decision);

        [DllImport(Lib)]
        private static extern IntPtr webview_get_navigation_action_request_uri(IntPtr decision);

        [DllImport(Lib)]
        private static extern IntPtr webview_get_uri(IntPtr webview);

        [DllImport(Lib)]
        private static extern IntPtr webview_get_view(IntPtr webview);

        [DllImport(Lib)]
        private static extern WebKitAuthenticationScheme get_webKit_authentication_request_authentication_scheme(IntPtr request);
        
        /// <summary>
        /// The returned native string is marshaled to a managed string by the default P/Invoke
        /// rules.
        /// </summary>
        [DllImport(Lib)]
        private static extern string get_evaluate_javascript_string(IntPtr webview);

        [DllImport(Lib)]
        private static extern bool set_callback_menu(IntPtr webview, ContextMenuHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_js_ready(IntPtr webview, JsReadyHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_js_error(IntPtr webview, JsErrorHandler fn);
        
        [DllImport(Lib)]
        private static extern bool set_callback_clear_data_manager_finish(IntPtr webview, ClearDataManagerFinishHandler fn);
        
        [DllImport(Lib)]
        private static extern bool set_callback_get_cookie(IntPtr webview, GetCookieHeaderHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_script_message_received(IntPtr webview, ScriptMessageReceivedHandler fn);

        [DllImport(Lib)]
        private static extern bool set_callback_download_started(IntPtr webview, DownloadStartedHandler fn);

        [DllImport(Lib)]
        private static extern void webview_reload_page(IntPtr webview, bool bypassCache);

        [DllImport(Lib)]
        private static extern void webview_stop_loading(IntPtr webview);

        [DllImport(Lib)]
        private static extern bool webview_can_go_back(IntPtr webview);

        [DllImport(Lib)]
        private static extern bool webview_can_go_forward(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_go_back(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_go_forward(IntPtr webview);

        /// <summary>
        /// Returns the find-controller pointer that the finish, next and previous calls below take.
        /// </summary>
        [DllImport(Lib)]
        private static extern IntPtr webview_search_start(IntPtr webview, string searchText, bool caseSensitive, bool forward, bool wrap, bool searchOnlyWordStart, bool treatCamelcaseAsWordStart);

        [DllImport(Lib)]
        private static extern void webview_search_finish(IntPtr findcontroller);

        [DllImport(Lib)]
        private static extern void webview_search_next(IntPtr findcontroller);

        [DllImport(Lib)]
        private static extern void webview_search_previous(IntPtr findcontroller);

        [DllImport(Lib)]
        private static extern WebKitPrintOperationResponse webview_print_operation_run_dialog(IntPtr webview, IntPtr parent);
        
        [DllImport(Lib)]
        private static extern bool webview_get_allow_file_access_from_file_urls(IntPtr webview);
        
        [DllImport(Lib)]
        private static extern void webview_set_allow_file_access_from_file_urls(IntPtr webview, bool allowed);

        [DllImport(Lib)]
        private static extern bool webview_get_allow_universal_access_from_file_urls(IntPtr webview);
        
        [DllImport(Lib)]
        private static extern void webview_set_allow_universal_access_from_file_urls(IntPtr webview, bool allowed);

        [DllImport(Lib)]
        private static extern bool webview_get_enable_write_console_messages_to_stdout(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_set_enable_write_console_messages_to_stdout(IntPtr webview, bool enabled);

        [DllImport(Lib)]
        private static extern WebKitHardwareAccelerationPolicy webview_get_hardware_acceleration_policy(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_set_hardware_acceleration_policy(IntPtr webview, WebKitHardwareAccelerationPolicy policy);

        [DllImport(Lib)]
        private static extern bool webview_get_enable_developer_extras(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_set_enable_developer_extras(IntPtr webview, bool enabled);

        [DllImport(Lib)]
        private static extern WebKitCacheModel webview_get_cache_model(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_set_cache_model(IntPtr webview, WebKitCacheModel cacheModel);

        [DllImport(Lib)]
        private static extern double webview_get_zoom_level(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_set_zoom_level(IntPtr webview, double zoomLevel);

        [DllImport(Lib)]
        private static extern void webview_register_script_message_handler(IntPtr webview, string name, ScriptMessageReceivedHandler handler);

        [DllImport(Lib)]
        private static extern void webview_unregister_script_message_handler(IntPtr webview, string name, ScriptMessageReceivedHandler handler);

        [DllImport(Lib)]
        private static extern string get_js_result_message(IntPtr js_result);

        /// <summary>
        /// Declared as returning a string, but GetCookies discards that value.
        /// </summary>
        [DllImport(Lib)]
        private static extern string webview_get_cookies(IntPtr webview, string url);

        /// <summary>
        /// Returns the native script handle that RemoveScript later takes.
        /// </summary>
        [DllImport(Lib)]
        private static extern IntPtr webview_add_script(IntPtr webview, string source, WebKitUserContentInjectedFrames injectedFrames, WebKitUserScriptInjectionTime injectionTime, string[] allowList, string[] blockList);

        [DllImport(Lib)]
        private static extern void webview_remove_script(IntPtr webview, IntPtr script);

        [DllImport(Lib)]
        private static extern void webview_remove_all_scripts(IntPtr webview);

        [DllImport(Lib)]
        private static extern void webview_show_inspector(IntPtr webview);

        /// <summary>
        /// Takes a single data-type value and a TimeSpan, exactly as ClearDataManager forwards
        /// them.
        /// </summary>
        [DllImport(Lib)]
        private static extern void webview_website_data_manager_clear(IntPtr webview, WebKitWebsiteDataTypes types, TimeSpan timespan);

        #endregion
    }
}

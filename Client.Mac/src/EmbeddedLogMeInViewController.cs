/*
 * Runs a LogMeIn web session in an embedded browser and fills its login forms automatically. Setup
 * stores the connection and picks the start URL: a fixed site for CloudConnected mode, otherwise
 * the connection's own URL. Connect opens the first tab with a LogMeIn frame-load delegate, or
 * navigates the existing browser. Each finished main-frame load calls ProcessAction, which rearms
 * a timer. When the timer fires, KeepTimerRunning checks the current URL and page inputs, then
 * redirects to the dashboard or fills the username or password. Three flags keep the redirect and
 * each fill from repeating, and Reconnect clears them before connecting again.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.Timers;
using WebKit;
using WebView = WebKit.WebView;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedLogMeInViewController : EmbeddedWebBrowserPagerViewController
    {
        /// <summary>
        /// Set once the login page has been redirected to DashboardHostUrl, so the redirect happens
        /// only once per connect.
        /// </summary>
        private bool _IsRedirectedToDashboard = false;
        private Connection _Connection;
        /// <summary>
        /// Set from FillAutoLogin's out value after a username fill, so the same field is not
        /// filled on later ticks.
        /// </summary>
        private bool _IsInputDashboardUsernameAttempt = false;
        private bool _IsInputDashboardPasswordAttempt = false;
        /// <summary>
        /// Interval and handler are set in ProcessAction. Each tick stops the timer first, so one
        /// page load leads to at most one check.
        /// </summary>
        private readonly Timer _Timer = new Timer();

        public EmbeddedLogMeInViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {
        }


        protected override Connection Connection
        {
            get
            {
                return _Connection;
            }
        }

        /// <summary>
        /// Returns null before Setup has stored a connection.
        /// </summary>
        protected override Business.IWebConnection WebConnection
        {
            get
            {
                if (_Connection == null)
                {
                    return null;
                }

                return _Connection.LogMeIn;
            }
        }

        /// <summary>
        /// Same value as WebConnection, typed as LogMeInConnection so the mode and dashboard URL
        /// can be read.
        /// </summary>
        LogMeInConnection _LogMeInConnection
        {
            get
            {
                if (_Connection == null)
                {
                    return null;
                }

                return _Connection.LogMeIn;
            }
        }

        public override bool Connect()
        {
            // The first call opens a tab and installs the LogMeIn delegate, whose load callbacks
            // drive ProcessAction and the processing flag. Later calls only navigate, so the
            // delegate is installed once.
            if (WebBrowser == null)
            {
                EmbeddedWebBrowserPageViewController view = OpenNewTab(Url);


                WebBrowser.FrameLoadDelegate = new LogMeInWebFrameLoadDelegate(this, IgnoreCertificateErrors);
            }
            else
            {
                WebBrowser.Navigate(Url);
            }



            // Always true; load failures are reported through the delegate.
            return true;
        }

        public override void ProcessAction()
        {
            base.ProcessAction();

            // Disabling first restarts the countdown, so a new page load postpones any pending
            // check.
            _Timer.Enabled = false;
            // The interval comes from the LogMeIn process time option. The Elapsed handler is
            // detached before being attached, so a single tick runs KeepTimerRunning once.
            _Timer.Interval = Kernel.OptionService.LogMeInProcessTime;
            _Timer.Elapsed -= _Timer_Elapsed;
            _Timer.Elapsed += _Timer_Elapsed;
            _Timer.Enabled = true;
        }


        public override void Reconnect()
        {
            // Clearing all three flags allows the redirect and both fills to run again on the new
            // attempt; the result of Connect is ignored.
            _IsInputDashboardUsernameAttempt = false;
            _IsInputDashboardPasswordAttempt = false;

            _IsRedirectedToDashboard = false;

            bool result = Connect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            _Connection = connection;

            if (Connection.LogMeIn.Mode == LogMeInMode.CloudConnected)
            {
                return SetupUrl("http://www.logmeinpro.com", null);
            }

            return SetupUrl(Connection.LogMeIn.Url, null);
        }

        /// <summary>
        /// The checks run in order: the active-sessions page, then the login-page redirect, then
        /// form filling. Example: on login.logmeininc.com in a non-Default mode with no username
        /// attempt yet, the browser goes to DashboardHostUrl and the redirect flag is set. On the
        /// next load that branch is skipped and form filling runs instead.
        /// </summary>
        void KeepTimerRunning()
        {
            _Timer.Stop();
            if (MainFrameUrlContains("/ActiveSessions.aspx"))
            {
                // On the active-sessions page the browser is sent to the fixed operator URL, and
                // no form is filled on this tick.
                Kernel.UIService.Invoke(() => WebBrowser.Navigate("https://support.logmeinrescue.com/operator/ActiveSessions.aspx"));
                return;
            }

            if (MainFrameUrlContains("//login.logmeininc.com/"))
            {
                if ((!_IsInputDashboardUsernameAttempt) && (!_IsRedirectedToDashboard))
                {
                    if (_LogMeInConnection.Mode != LogMeInMode.Default)
                    {
                        Kernel.UIService.Invoke(() => WebBrowser.Navigate(_LogMeInConnection.DashboardHostUrl));
                        _IsRedirectedToDashboard = true;
                        return;
                    }
                }
            }

            // Form lookups read the main frame, so they run on the UI thread.
            Kernel.UIService.Invoke(() =>
            {
                bool updatedFlag = false;

                if (WebBrowserManager.HtmlInputExists("txtUserId", WebBrowser.MainFrame))
                {
                    // The username is filled at most once and the lambda returns, so the password
                    // field is not touched on the same tick.
                    if (!_IsInputDashboardUsernameAttempt)
                    {
                        Kernel.UIService.Sleep(250);
                        bool loginResult = WebBrowserManager.FillAutoLogin(WebBrowser, _Connection.LogMeIn, _IsInputDashboardUsernameAttempt, out updatedFlag);

                        // If FillAutoLogin leaves the flag false, the next tick tries again.
                        _IsInputDashboardUsernameAttempt = updatedFlag;
                        return;
                    }
                }

                if (WebBrowserManager.HtmlInputExists("inputPassword", WebBrowser.MainFrame))
                {
                    if (!_IsInputDashboardPasswordAttempt)
                    {
                        // The password is filled only in non-Default modes, using the login info
                        // from GetAutoFillLoginInfo instead of the connection itself.
                        if (_LogMeInConnection.Mode != LogMeInMode.Default)
                        {
                            IWebConnection webConnect = _Connection.LogMeIn.GetAutoFillLoginInfo(Connection);

                            Kernel.UIService.Sleep(250);
                            bool toggleTA = WebBrowserManager.FillAutoLogin(WebBrowser, webConnect, _IsInputDashboardPasswordAttempt, out updatedFlag);
                            _IsInputDashboardPasswordAttempt = updatedFlag;
                        }
                    }
                }
            });
        }

        bool MainFrameUrlContains(string value)
        {
            // Case-insensitive substring match on the current main frame URL, read on the UI
            // thread.
            string url = null;
            Kernel.UIService.Invoke(() => url = WebBrowser.MainFrameUrl);
            return url.ToLower().Contains(value.ToLower());
        }


        void _Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            KeepTimerRunning();
        }


        /// <summary>
        /// Ties browser load events to the container's processing flag and to the timer. A start
        /// sets the flag, a finish calls ProcessAction and clears the flag after 500 ms, and a
        /// failure clears it. Both start and finish count only for the main frame or its children.
        /// </summary>
        class LogMeInWebFrameLoadDelegate : BaseWebFrameLoadDelegate
        {
            private readonly EmbeddedLogMeInViewController _EmbeddedLogMeInViewController;

            public LogMeInWebFrameLoadDelegate(EmbeddedLogMeInViewController embeddedLogMeInViewController, bool ignoreCertificateErrors) : base(ignoreCertificateErrors, true)
            {
                _EmbeddedLogMeInViewController = embeddedLogMeInViewController;
            }

            public override void FailedProvisionalLoad(WebView webView, NSError error, WebFrame frame)
            {
                base.FailedProvisionalLoad(webView, error, frame);

                if (_EmbeddedLogMeInViewController.EmbeddedContainer != null)
                {
                    _EmbeddedLogMeInViewController.EmbeddedContainer.IsProcessing = false;
                }
            }

            public override void FinishedLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (_EmbeddedLogMeInViewController.EmbeddedContainer != null)
                    {
                        _EmbeddedLogMeInViewController.ProcessAction();
                        Kernel.UIService.Sleep(500);
                        _EmbeddedLogMeInViewController.EmbeddedContainer.IsProcessing = false;
                    }
                }
            }

            public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (_EmbeddedLogMeInViewController.EmbeddedContainer != null)
                    {
                        _EmbeddedLogMeInViewController.EmbeddedContainer.IsProcessing = true;
                    }
                }
            }
        }
    }
}

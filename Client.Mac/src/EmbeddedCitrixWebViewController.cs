/*
 * Shows a Citrix web connection inside an embedded browser tab and can fill in the login form on
 * one management page. Setup stores the connection and its URL, and Connect then either opens a
 * first tab or navigates the existing browser, so Setup must run first. ProcessAction starts a
 * timer, and when it elapses the timer checks the current page and runs an auto-fill attempt.
 */
using System.Windows.Forms;
using Client;
using Client.Connectors;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using WebKit;

// ReSharper disable LocalizableElement
namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedCitrixWebViewController : EmbeddedWebBrowserPagerViewController
    {
        /// <summary>
        /// Set by Setup; WebConnection and CitrixConnection return null until then.
        /// </summary>
        private Connection _connection;
        private bool _loginPerformed;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so the login code below
        /// marshals browser access through Kernel.UIService.Invoke.
        /// </summary>
        private readonly System.Timers.Timer _logMeInTimer = new System.Timers.Timer();

        #region Constructors

        public EmbeddedCitrixWebViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {
        }

        #endregion

        #region Properties
        protected override IWebConnection WebConnection => _connection?.Citrix;

        private CitrixConnection CitrixConnection => _connection?.Citrix;

        #endregion

        #region IEmbeddedView Members

        public override bool Connect()
        {
            if (WebBrowser == null)
            {
                // The first call creates the browser tab and attaches the frame-load delegate;
                // later calls reuse the browser and only navigate.
                OpenNewTab(Url);

                WebBrowser.FrameLoadDelegate = new EmbeddedWebBrowserFrameLoadDelegate(this, 500);
            }
            else
            {
                WebBrowser.Navigate(Url);
            }

            return true;
        }

        public override void ProcessAction()
        {
            base.ProcessAction();

            _logMeInTimer.Stop();
            // Each call restarts the countdown from the full interval in the options, discarding
            // any earlier countdown.
            _logMeInTimer.Interval = Kernel.OptionService.LogMeInProcessTime;
            // The Elapsed handler is removed before it is added so the timer holds one handler
            // however many times this runs.
            _logMeInTimer.Elapsed -= OnLogMeInTimer_Tick;
            _logMeInTimer.Elapsed += OnLogMeInTimer_Tick;
            _logMeInTimer.Start();
        }

        public override void Reconnect()
        {
            // Clearing the flag lets auto-login run again after the page reloads.
            _loginPerformed = false;

            Connect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            _connection = connection;

            return SetupUrl(connection.Citrix.Url, WebConnection);
        }

        #endregion

        private void DoActionSetupLogin()
        {
            // Stops the timer first, so each ProcessAction leads to at most one login attempt even
            // though the timer would otherwise fire again.
            _logMeInTimer.Stop();

            // Acts only when the browser's main frame URL contains this fixed address; every other
            // page returns without doing anything.
            if (IsUrl("https://secure.labs.3tera.net/appliance/Manage.aspx"))
            {
                if (!_loginPerformed)
                {
                    if (!_connection.Citrix.AutoFillLogin)
                    {
                        return;
                    }

                    // Waits 250 ms before filling the form.
                    Kernel.UIService.Sleep(250);

                    bool clearCache = false;

                    // The fill runs on the UI thread because it touches the web view. The flag
                    // then takes the clearCache value returned by the fill.
                    Kernel.UIService.Invoke(() =>
                    {
                        bool loginHandled = WebBrowserManager.FillAutoLogin(WebBrowser, _connection.Citrix, _loginPerformed,
                            out clearCache);
                    });


                    _loginPerformed = clearCache;
                }
            }
        }

        private bool IsUrl(string url)
        {
            string mainFrameUrl = null;
            Kernel.UIService.Invoke(() => mainFrameUrl = WebBrowser.MainFrameUrl);
            return mainFrameUrl.ToLower().Contains(url.ToLower());
        }

        private void OnLogMeInTimer_Tick(object sender, System.EventArgs e)
        {
            DoActionSetupLogin();
        }
    }
}

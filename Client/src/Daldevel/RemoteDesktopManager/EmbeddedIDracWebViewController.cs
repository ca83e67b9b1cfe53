/*
 * Shows an iDRAC web page in an embedded browser tab and can fill in its login form. Setup stores
 * the connection and its URL, and Connect either opens a tab with a frame-load delegate or
 * navigates the existing browser. ProcessAction arms a 500 ms timer. On each tick,
 * AutoFillLoginForm stops the timer, waits the connection's AutoFillTimer, fills the form on the
 * UI service and may submit it with Enter. A successful fill sets autoFillWebPageEventLoginForm,
 * which blocks later fills until Reconnect clears it.
 */
using System.Timers;

using AppKit;
using Foundation;
using ObjCRuntime;

using WebKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Controllers;
using Daldevel.RemoteDesktopManager.Attributes;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Views;

using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedIDracWebViewController : EmbeddedWebBrowserPagerViewController
    {
        private Connection _connection;
        /// <summary>
        /// Set to true only after a successful fill, and cleared only in Reconnect.
        /// </summary>
        private bool autoFillWebPageEventLoginForm = false;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the browser is touched
        /// only inside Kernel.UIService.Invoke.
        /// </summary>
        private readonly Timer timer = new Timer();

        public EmbeddedIDracWebViewController(EmbeddedConnectionResult embeddedConnectionResult)
            : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {
        }

        protected IDracConnection IDracConnection
        {
            get
            {
                return _connection?.IDrac;
            }
        }

        protected override IWebConnection WebConnection
        {
            get
            {
                return _connection?.IDrac;
            }
        }

        public override bool Connect()
        {
            // On the first call this creates the tab and its frame-load delegate. Later calls
            // reuse the browser and only navigate.
            if (WebBrowser == null)
            {
                OpenNewTab(this.Url);
                WebBrowser.FrameLoadDelegate = new EmbeddedWebBrowserFrameLoadDelegate(this, 500);

            }
            else
            {
                WebBrowser.Navigate(Url);
            }

            return true;
        }

        /// <summary>
        /// The Elapsed handler is removed before it is added, so AutoFillLoginForm runs once per
        /// tick however many times this is called.
        /// </summary>
        public override void ProcessAction()
        {
            base.ProcessAction();

            // Stopping before restarting resets the countdown. Repeated calls push the tick back
            // to 500 ms after the last call.
            this.timer.Stop();
            this.timer.Interval = 500;
            this.timer.Elapsed -= this.timer_Elapsed;
            this.timer.Elapsed += this.timer_Elapsed;
            this.timer.Start();
        }

        public override void Reconnect()
        {
            autoFillWebPageEventLoginForm = false;
            this.Connect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            _connection = connection;
            // Setup must run before any tick, because AutoFillLoginForm reads _connection without
            // a null check.
            return this.SetupUrl(connection.IDrac.Url);
        }

        private void AutoFillLoginForm()
        {
            // Stopping first makes each arming fire only once. ProcessAction must run again to
            // retry.
            this.timer.Stop();
            
            if (!this.autoFillWebPageEventLoginForm)
            {
                if (!_connection.IDrac.AutoFillLogin)
                {
                    return;
                }

                // Blocks the timer thread, not the UI, for the connection's AutoFillTimer.
                Kernel.UIService.Sleep(_connection.IDrac.AutoFillTimer);
                bool loginFormExist = false;
                bool autoLogin = false;
                // The flag passed here is always false, since this branch only runs while it is
                // false. loginFormExist is not read afterwards.
                Kernel.UIService.Invoke(() => autoLogin = WebBrowserManager.FillAutoLogin(WebBrowser, _connection.IDrac, autoFillWebPageEventLoginForm, out loginFormExist));
                
                if (autoLogin)
                {
                    if (_connection.IDrac.AutoSubmit)
                    {
                        // The form is submitted only when SubmitControlId is "ID" in any letter
                        // case. Any other value leaves it filled but unsubmitted.
                        if (this.WebConnection.SubmitControlId.ToUpper() == "ID")
                        {
                            // Focusing the content before SendEnter makes the key go to the page.
                            UIManager.Sleep(2000); // a bit of delay before loading
                            FocusContent();
                            Kernel.SendKeyService.SendEnter();
                        }
                    }
                }
                if (autoLogin)
                {
                    // A failed fill leaves the flag false, so the next ProcessAction tries again.
                    this.autoFillWebPageEventLoginForm = autoLogin;
                }
            }
        }
        
        private void timer_Elapsed(object sender, System.EventArgs e)
        {
            this.AutoFillLoginForm();
        }
        
    }
}

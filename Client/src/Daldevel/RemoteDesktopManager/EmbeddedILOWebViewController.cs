/*
 * Shows an iLO web page in an embedded browser tab and can fill in its login form. Setup stores
 * the connection and its URL, and Connect opens a tab or navigates the existing browser.
 * ProcessAction arms a 1000 ms timer, and each tick runs AutoFillLoginForm once. That method fills
 * the form on the UI service when auto-fill is on and IsNotSubmitedExpired holds, then latches
 * autoFillWebPageEventLoginForm on success. Reconnect clears the latch. This version does no delay
 * and no submit.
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
    public class EmbeddedILOWebViewController : EmbeddedWebBrowserPagerViewController
    {
        private Connection _connection;
        private bool autoFillWebPageEventLoginForm = false;

        private readonly Timer timer = new Timer();

        public EmbeddedILOWebViewController(EmbeddedConnectionResult embeddedConnectionResult)
            : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {
        }

        protected ILOConnection ILOConnection
        {
            get
            {
                return _connection?.ILO;
            }
        }

        protected override IWebConnection WebConnection
        {
            get
            {
                // Goes through ILOConnection, so it is null until Setup has stored a connection.
                return ILOConnection;
            }
        }

        public override bool Connect()
        {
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
        /// The Elapsed handler is removed before it is added, so the timer holds it once.
        /// </summary>
        public override void ProcessAction()
        {
            base.ProcessAction();

            this.timer.Stop();
            // Re-arming restarts a full 1000 ms countdown from this call.
            this.timer.Interval = 1000;
            this.timer.Elapsed -= this.timer_Elapsed;
            this.timer.Elapsed += this.timer_Elapsed;
            this.timer.Start();
        }

        public override void Reconnect()
        {
            autoFillWebPageEventLoginForm = false;
            // Connect always returns true, so the result carries no information.
            bool result = this.Connect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            _connection = connection;
            return this.SetupUrl(connection.ILO.Url);
        }

        private void AutoFillLoginForm()
        {
            // Stopping makes the timer one-shot per ProcessAction.
            this.timer.Stop();

            if (!this.autoFillWebPageEventLoginForm)
            {
                // Without a connection, the tick does nothing and the timer stays stopped.
                if (this.WebConnection != null)
                {
                    if (this.WebConnection.AutoFillLogin && IsNotSubmitedExpired)
                    {
                        bool autoLogin = false;
                        // Success comes from the out parameter, and the call's return value is
                        // discarded.
                        Kernel.UIService.Invoke(() => WebBrowserManager.FillAutoLogin(WebBrowser, _connection.ILO, autoFillWebPageEventLoginForm, out autoLogin));
                        
                        if (autoLogin)
                        {
                            // Only success sets the latch, so a failed fill can be retried on the
                            // next arming.
                            this.autoFillWebPageEventLoginForm = true;
                        }
                    }
                }
            }
        }
        
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.AutoFillLoginForm();
        }
    }
}

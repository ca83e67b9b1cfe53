/*
 * Shows a web page for a connection and may auto-fill its login form. Setup must run first, since
 * it stores the connection that WebConnection, the URL and the auto-fill read. After each
 * ProcessAction a timer waits an interval taken from options, then tries the auto-fill once. The
 * timer fires off the UI thread, so browser access goes through Kernel.UIService.Invoke.
 * _loginPageAutofillDone stops repeat fills until Reconnect clears it.
 */
using System;
using System.Linq;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedCitrixWebViewController : EmbeddedWebBrowserPagerViewController
    {
        private readonly System.Timers.Timer _timer = new Timer();
        private Connection _connection;
        /// <summary>
        /// Set from FillAutoLogin's out result and cleared only by Reconnect.
        /// </summary>
        private bool _loginPageAutofillDone;

        public EmbeddedCitrixWebViewController(EmbeddedConnectionResult embeddedConnectionResult) 
            : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {
        }

        protected override IWebConnection WebConnection => this._connection?.Citrix;

        private CitrixConnection Citrix => this._connection?.Citrix;

        /// <summary>
        /// The first call opens a tab and attaches a frame-load delegate; later calls navigate the
        /// existing browser. The result is always true.
        /// </summary>
        public override bool Connect()
        {
            if (this.WebBrowser == null)
            {
                this.OpenNewTab(Url);

                this.WebBrowser.FrameLoadDelegate = new Daldevel.RemoteDesktopManager.Client.Controls.EmbeddedWebBrowserFrameLoadDelegate(this, 500);
            }
            else
            {
                this.WebBrowser.Navigate(this.Url);
            }

            return true;
        }

        public override void ProcessAction()
        {
            base.ProcessAction();

            // Stop before changing the interval so a run already going is reset. The handler is
            // removed before it is attached, so the timer holds it once.
            this._timer.Stop();
            // Timer.Interval is in milliseconds, so the option value is read as milliseconds.
            this._timer.Interval = Kernel.OptionService.LogMeInProcessTime;
            this._timer.Elapsed -= TimerEvent;
            this._timer.Elapsed += TimerEvent;
            this._timer.Start();
        }

        public override void Reconnect()
        {
            this._loginPageAutofillDone = false;
            this.Connect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            this._connection = connection;
            
            return base.SetupUrl(connection.Citrix.Url, this.WebConnection);
        }

        /// <summary>
        /// The timer is stopped and not restarted, so each ProcessAction gives at most one attempt.
        /// No fill happens when the page URL does not match, a fill already succeeded, or
        /// AutoFillLogin is off.
        /// </summary>
        private void FillLoginIfNecessary()
        {
            //stop timer event to be sure do not raise it again
            this._timer.Stop();

            //verify if we are on en good login page
            if (this.CheckUrlIs(Resources.LoginLogMeInPage))
            {
                if (this._loginPageAutofillDone)
                {
                    return;
                }

                if (!this._connection.Citrix.AutoFillLogin)
                {
                    return;
                }

                // Pauses 250 ms on the timer thread before filling.
                Kernel.UIService.Sleep(250);

                bool loginDone = false;

                Kernel.UIService.Invoke(() => WebBrowserManager.FillAutoLogin(this.WebBrowser, this.Citrix, this._loginPageAutofillDone, out loginDone));

                // loginDone is read after Invoke returns and decides whether later attempts are
                // skipped.
                this._loginPageAutofillDone = loginDone;
            }
        }

        /// <summary>
        /// Reads MainFrameUrl on the UI thread, then does a substring match after lower-casing both
        /// strings.
        /// </summary>
        private bool CheckUrlIs(string url)
        {
            string mainFrameUrl = null;
            Kernel.UIService.Invoke(() => mainFrameUrl = this.WebBrowser.MainFrameUrl);
            return mainFrameUrl.ToLower().Contains(url.ToLower());
        }

        private void TimerEvent(object sender, EventArgs e)
        {
            this.FillLoginIfNecessary();
        }
    }
}

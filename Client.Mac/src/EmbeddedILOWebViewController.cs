/*
 * Shows an iLO web console in an embedded browser tab and auto-fills its login. Setup keeps the
 * connection and URL, and Connect opens or navigates the tab. ProcessAction arms a 1000 ms timer
 * whose tick runs AutoFill. AutoFill fills without an extra delay and never submits. Before
 * filling, it checks that WebConnection is not null, that AutoFillLogin is on and that the base
 * class's IsNotSubmitedExpired holds.
 */
using System;
using AppKit;
using Foundation;
using WebKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Services;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedILOWebViewController : EmbeddedWebBrowserPagerViewController
    {
        #region Private Variables

        private Connection m_connection;

        /// <summary>
        /// Set true after a successful fill and cleared only by Reconnect; while true, AutoFill
        /// skips filling.
        /// </summary>
        private bool m_isSubmited;

        private readonly Timer m_timer = new Timer();

        #endregion

        #region Constructors

        public EmbeddedILOWebViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {

        }

        #endregion

        #region Properties

        protected ILOConnection ILOConnection
        {
            get
            {
                if (m_connection == null)
                {
                    return null;
                }
                return m_connection.ILO;
            }
        }

        /// <summary>
        /// Returns null until Setup has stored a connection, a case AutoFill checks before filling.
        /// </summary>
        protected override IWebConnection WebConnection => ILOConnection;

        #endregion

        #region Implementation of abstract methods

        public override bool Connect()
        {
            if (WebBrowser == null)
            {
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

            // The timer is re-armed with a 1000 ms interval after each page load. The Elapsed
            // handler is removed before it is added, so the timer holds it once.
            m_timer.Stop();
            m_timer.Interval = 1000;
            m_timer.Elapsed -= OnTimedEvent;
            m_timer.Elapsed += OnTimedEvent;
            m_timer.Start();
        }

        public override void Reconnect()
        {
            m_isSubmited = false;

            bool result = Connect();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            m_connection = connection;

            return SetupUrl(connection.ILO.Url, null);
        }

        private void AutoFill()
        {
            // Stopping the timer on every tick makes each ProcessAction produce at most one fill
            // attempt.
            m_timer.Stop();

            if (!m_isSubmited) // Prevent infinite loop
            {
                if (WebConnection != null)
                {
                    if (WebConnection.AutoFillLogin)
                    {
                        if (IsNotSubmitedExpired)
                        {
                            bool passwordFilled = false;

                            // Success comes from FillAutoLogin's out parameter, not its return
                            // value. The call is passed to Kernel.UIService.Invoke rather than
                            // made from the timer's thread-pool thread.
                            Kernel.UIService.Invoke((Action)(() => WebBrowserManager.FillAutoLogin(WebBrowser, m_connection.ILO, m_isSubmited, out passwordFilled)));

                            if (passwordFilled)
                            {
                                // Only success is recorded; after a failure the flag stays false
                                // and the next page load retries.
                                m_isSubmited = true;
                            }
                        }
                    }
                }
            }
        }

        private void OnTimedEvent(object sender, EventArgs e)
        {
            AutoFill();
        }

        #endregion
    }
}

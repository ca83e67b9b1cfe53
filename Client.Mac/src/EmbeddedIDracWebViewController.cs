/*
 * Shows an iDRAC web console in an embedded browser tab and, when the connection asks for it,
 * fills in the login form automatically. Setup stores the connection and its URL. Connect either
 * opens a tab with a frame-load delegate or navigates the existing browser. ProcessAction re-arms
 * a 500 ms timer whose tick calls AutoFill. AutoFill waits the configured delay, fills the
 * credentials and may press Enter. m_isSubmited, cleared only by Reconnect, stops later page loads
 * from filling again after a fill succeeded.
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
    public class EmbeddedIDracWebViewController : EmbeddedWebBrowserPagerViewController
    {
        #region Private Variables

        private Connection m_connection;

        /// <summary>
        /// Holds the outcome of the last fill attempt; while true, AutoFill does nothing until
        /// Reconnect clears it.
        /// </summary>
        private bool m_isSubmited;

        /// <summary>
        /// Elapsed is raised on a thread-pool thread; AutoFill passes the browser work to
        /// Kernel.UIService.Invoke instead of doing it directly there.
        /// </summary>
        private readonly Timer m_timer = new Timer();

        #endregion

        #region Constructors

        public EmbeddedIDracWebViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {

        }

        #endregion

        #region Properties

        protected IDracConnection IDracConnection
        {
            get
            {
                if (m_connection == null)
                {
                    return null;
                }
                return m_connection.IDrac;
            }
        }

        protected override IWebConnection WebConnection =>  m_connection != null ? m_connection.IDrac : null;

        #endregion

        #region Implementation of abstract methods

        public override bool Connect()
        {
            if (WebBrowser == null)
            {
                OpenNewTab(Url);

                // The delegate is attached right after the first tab is created; later calls reuse
                // that browser and only navigate.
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

            // The timer is stopped before being re-armed so a load cannot fire while the interval
            // changes. The Elapsed handler is removed before being added so each tick runs AutoFill
            // only once.
            m_timer.Stop();
            m_timer.Interval = 500;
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

            return SetupUrl(connection.IDrac.Url, null);
        }

        private void AutoFill()
        {
            // Stopping first turns the repeating timer into one shot per ProcessAction, so one
            // page load gives at most one fill attempt.
            m_timer.Stop();

            if (!m_isSubmited && m_connection.IDrac.AutoFillLogin) // Prevent infinite loop
            {
                // Waits the connection's AutoFillTimer before touching the page; this blocks the
                // timer thread, not the caller of ProcessAction.
                Kernel.UIService.Sleep(m_connection.IDrac.AutoFillTimer);

                bool isPageReady = false;

                bool passwordFilled = false;

                // The lambda captures FillAutoLogin's return value, and that value alone decides
                // whether the fill counts as done.
                Kernel.UIService.Invoke((Action)(() => passwordFilled =  WebBrowserManager.FillAutoLogin(WebBrowser, m_connection.IDrac, m_isSubmited, out isPageReady)));

                if (passwordFilled)
                {
                    if (m_connection.IDrac.AutoSubmit)
                    {
                        // Enter is sent only when the submit control id equals id:onswitchsso,
                        // compared case-insensitively. For any other id, nothing is submitted here
                        // even with AutoSubmit on. The 2000 ms pause and FocusContent come first
                        // so the key press lands in the page.
                        if (string.Equals(WebConnection.SubmitControlId, "id:onswitchsso", StringComparison.OrdinalIgnoreCase))
                        {
                            System.Threading.Thread.Sleep(2000);
                            FocusContent();
                            Kernel.SendKeyService.SendEnter();
                        }
                    }
                }

                // Assigned the outcome directly: a failed fill leaves it false, so the next
                // ProcessAction tries again.
                m_isSubmited = passwordFilled;
            }
        }

        private void OnTimedEvent(object sender, EventArgs e)
        {
            AutoFill();
        }

        #endregion
    }
}

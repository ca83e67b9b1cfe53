/*
 * Hosts a Spiceworks page in an embedded browser and can fill in its login form. Connect builds
 * the page URL from the connection's Spiceworks mode and either opens a new tab or navigates the
 * existing browser. ProcessAction then arms a 500 ms timer whose tick runs Start once. Start fills
 * the login form through Kernel.UIService.Invoke and may press Enter to submit it. The loginDone
 * flag, cleared by Reconnect, stops the form from being filled again once a login page was
 * handled.
 */
using System;
using System.Threading;
using System.Timers;
using WebKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Controls;
using Extensions = Daldevel.RemoteDesktopManager.Services.Extensions;
using Foundation;
using Thread = System.Threading.Thread;
using Timers = System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedSpiceworksViewController")]
    public class EmbeddedSpiceworksViewController : EmbeddedWebBrowserPagerViewController
    {

        #region Constructors

        public EmbeddedSpiceworksViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Connection that Start reads its login settings from; both Connect and Setup set it.
        /// </summary>
        Business.Connection connection;

        /// <summary>
        /// True once a login page has been filled. While it is true, timer ticks do nothing.
        /// </summary>
        bool loginDone;

        /// <summary>
        /// A System.Timers timer raises Elapsed on a thread-pool thread, not the UI thread, so
        /// Start routes its browser work through UIService.Invoke.
        /// </summary>
        readonly Timers.Timer tmrStart = new Timers.Timer();

        [Outlet]
        private WebView wvSpiceworks { get; set; }

        #endregion

        #region Methods

        public override bool Connect()
        {
            // Before the URL is built, the field ids used by the auto-fill are set to the names of
            // the login form's inputs, and script errors are suppressed.
            this.connection = this.Connection;

            ((WebConnection)this.Connection.Spiceworks).UserNameControlId = "login[username]";
            ((WebConnection)this.Connection.Spiceworks).PasswordControlId = "login[password]";
            ((WebConnection)this.Connection.Spiceworks).SubmitControlId = "login[submit]";
            ((WebConnection)this.Connection.Spiceworks).ScriptErrorsSuppressed = true;

            // Each mode appends a different path to Host. For example, Device with GroupId 5 and
            // DeviceId 12 gives Host + "/groups/5/devices/12". A mode that none of these checks
            // match leaves Url as it was.
            if (Connection.Spiceworks.Mode == SpiceworksMode.Wall)
            {
                this.Url = Connection.Spiceworks.Host + "/materials";
            }

            if (Connection.Spiceworks.Mode == SpiceworksMode.Inventory)
            {
                this.Url = Connection.Spiceworks.Host + "/hardware";
            }

            if (Connection.Spiceworks.Mode == SpiceworksMode.Group)
            {
                this.Url = Connection.Spiceworks.Host + "/groups/" + Connection.Spiceworks.GroupId.ToString();
            }

            if (Connection.Spiceworks.Mode == SpiceworksMode.Device)
            {
                this.Url = Connection.Spiceworks.Host + "/groups/" + Connection.Spiceworks.GroupId.ToString() + "/devices/" + Connection.Spiceworks.DeviceId.ToString();
            }

            // With no browser yet, a tab is opened on the URL, and the next line relies on
            // OpenNewTab having set WebBrowser before attaching the frame-load delegate. Otherwise
            // the existing browser just navigates.
            if (WebBrowser == null)
            {
                var newTab = OpenNewTab(this.Url);

                WebBrowser.FrameLoadDelegate = new EmbeddedWebBrowserFrameLoadDelegate(this,500);
            }
            else
            {
                Extensions.Navigate(WebBrowser, this.Url);
            }


            return true;
        }


        public override void ProcessAction()
        {
            base.ProcessAction();

            // Stopped before restarting so an earlier tick cannot fire with the old interval. The
            // Elapsed handler is removed before it is added, so each tick runs Start once.
            tmrStart.Stop();
            tmrStart.Interval = 500;

            tmrStart.Elapsed -= tmrStart_Tick;
            tmrStart.Elapsed += tmrStart_Tick;
            tmrStart.Start();

        }

        void tmrStart_Tick(object sender, EventArgs e)
        {
            this.Start();
        }

        void Start()
        {
            // Stopping the timer first turns each ProcessAction call into a single run of this
            // method.
            tmrStart.Stop();

            if (!loginDone)
            {
                //Login Page
                if (((WebConnection)connection.Spiceworks).AutoFillLogin)
                {
                    //wait time to make sure html is loaded
                    Kernel.UIService.Sleep(250);

                    // Both flags are written inside the Invoke lambda and read after it returns.
                    bool isLoginPage = false;
                    bool needPostTimerSubmit = false;

                    Kernel.UIService.Invoke(() =>
                    {
                        needPostTimerSubmit = WebBrowserManager.FillAutoLogin(this.WebBrowser, connection.Spiceworks, loginDone, out isLoginPage);
                    });
                    
                    

                    // Enter is sent only when the auto-fill reports that a later submit is needed,
                    // the connection allows auto-submit, and SubmitControlId equals SUBMIT
                    // ignoring case. The content is focused first so the key reaches the page.
                    if (needPostTimerSubmit && ((WebConnection)connection.Spiceworks).AutoSubmit)
                    {
                        if (WebConnection.SubmitControlId.ToUpper() == "SUBMIT")
                        {
                            this.FocusContent();
                            Kernel.SendKeyService.SendEnter();
                        }
                    }

                    // If the page was not a login page, loginDone stays false, so the next
                    // ProcessAction tries again.
                    loginDone = isLoginPage;
                }
            }
        }

        /// <summary>
        /// Clearing loginDone lets the login form be filled again after Connect navigates anew.
        /// </summary>
        public override void Reconnect()
        {
            loginDone = false;
            var r = Connect();
        }

        /// <summary>
        /// Keeps the connection for Start and sets up with the current Url, which Connect builds
        /// from the Spiceworks mode.
        /// </summary>
        public override bool Setup(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {
            this.connection = connection;
            return SetupUrl(this.Url);
        }

        void ReleaseDesignerOutlets()
        {
            if (wvSpiceworks != null)
            {
                wvSpiceworks.Dispose();
                wvSpiceworks = null;
            }
        }

        #endregion
    }
}

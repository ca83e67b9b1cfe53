/*
 * Shows a Splunk web page in an embedded browser tab and fills its login form automatically. Setup
 * stores the connection, gives it the ids of the login fields and builds the URL; Connect then
 * creates the tab or navigates the existing one. Each main-frame load that finishes calls
 * ProcessAction, which re-arms a 500 ms timer. When the timer elapses, CheckViewLoaded runs on a
 * timer thread and uses UI invocations to check for a login URL, run the auto-login fill and click
 * through Splunk menus. The isLoaded flag links these steps: it stops repeated fills once a login
 * succeeds, and Reconnect clears it.
 */
using System;
using System.Timers;
using Foundation;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Services;
using WebKit;
using WebView = WebKit.WebView;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedSplunkViewController : EmbeddedWebBrowserPagerViewController
    {
        /// <summary>
        /// Control ids handed to the connection in Setup, so the auto-login fill can locate the
        /// username and password inputs.
        /// </summary>
        const string passwordSelector = "password";
        const string loginButtonSelector = "splButton-primary btn";
        const string usernameSelector = "username";

        Connection connection;
        /// <summary>
        /// True once auto-login reports success; while it is true, later visits to a login page are
        /// not filled again.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// Null until Setup assigns the connection.
        /// </summary>
        protected override IWebConnection WebConnection => connection?.Splunk;

        /// <summary>
        /// Delays the login check after a page load; its Elapsed handler runs off the UI thread, so
        /// CheckViewLoaded routes browser access through Kernel.UIService.Invoke.
        /// </summary>
        readonly System.Timers.Timer timer = new System.Timers.Timer();
        public EmbeddedSplunkViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, embeddedConnectionResult.Connection)
        {

        }

        /// <summary>
        /// The delegate is attached only when the tab is first created; later calls reuse the same
        /// browser and delegate. Always returns true.
        /// </summary>
        public override bool Connect()
        {
            if (WebBrowser == null)
            {
                var e = OpenNewTab(Url);
                WebBrowser.FrameLoadDelegate = new CustomFrameLoadDelegate(this, IgnoreCertificateErrors);
            }
            else
            {
                WebBrowser.Navigate(Url);
            }

            return true;
        }

        /// <summary>
        /// Removing the handler before adding it keeps one subscription across repeated page loads,
        /// and Stop/Start restarts the countdown, so rapid loads produce one check 500 ms after the
        /// last.
        /// </summary>
        public override void ProcessAction()
        {
            base.ProcessAction();

            timer.Stop();
            timer.Interval = 500;
            timer.Elapsed -= TimerOnElapsed;
            timer.Elapsed += TimerOnElapsed;
            timer.Start();
        }

        /// <summary>
        /// Clearing isLoaded lets the next login page be filled again.
        /// </summary>
        public override void Reconnect()
        {
            isLoaded = false;
            Connect();
        }

        /// <summary>
        /// connectionToOpen must be non-null and carry Splunk settings; the result of SetupUrl is
        /// returned.
        /// </summary>
        public override bool Setup(Connection connectionToOpen, OpenConnectionMode openConnectionMode)
        {
            this.connection = connectionToOpen;
            connection.Splunk.UserNameControlId = usernameSelector;
            connection.Splunk.PasswordControlId = passwordSelector;
            connection.Splunk.ScriptErrorsSuppressed = true;

            return SetupUrl(connectionToOpen.Splunk.Host, WebConnection);
        }


        void CheckViewLoaded()
        {
            // Stopping first makes each ProcessAction yield at most one check, even though the
            // timer would otherwise keep firing.
            timer.Stop();

            var isLoginPage = false;
            // The URL is read on the UI thread into a captured local, because this method runs on
            // the timer's thread.
            Kernel.UIService.Invoke(() => { isLoginPage = UrlContains("login"); });

            if (isLoginPage && !isLoaded)
            {
                Kernel.UIService.Sleep(250);

                var successfulLogin = false;
                Kernel.UIService.Invoke(() => WebBrowserManager.FillAutoLogin(WebBrowser, connection.Splunk, isLoaded, out successfulLogin));

                if (WebConnection is SplunkConnection)
                {
                    Kernel.UIService.Invoke(ActivateSplunkTab);
                }

                // A failed login leaves isLoaded false, so the next load that lands on a login
                // page retries the fill.
                isLoaded = successfulLogin;
            }
        }

        /// <summary>
        /// Case-insensitive substring test done by lowercasing both sides; MainFrameUrl must be
        /// non-null.
        /// </summary>
        bool UrlContains(string v)
        {
            return WebBrowser.MainFrameUrl.ToLower().Contains(v.ToLower());
        }

        void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            CheckViewLoaded();
        }

        /// <summary>
        /// Sets the container's busy flag while a main-frame load is in progress and starts the
        /// login check when it finishes; frames rejected by IsSameWebFrameOrChild are ignored.
        /// </summary>
        private class CustomFrameLoadDelegate : BaseWebFrameLoadDelegate
        {
            readonly EmbeddedSplunkViewController parent;
            public CustomFrameLoadDelegate(EmbeddedSplunkViewController parent, bool trustCertificates) : base(trustCertificates, true)
            {
                this.parent = parent;
            }

            public override void FailedProvisionalLoad(WebView webView, NSError error, WebFrame frame)
            {
                // Clearing IsProcessing here keeps a failed navigation from leaving the container
                // marked busy.
                base.FailedProvisionalLoad(webView, error, frame);

                if (parent.EmbeddedContainer != null)
                {
                    parent.EmbeddedContainer.IsProcessing = false;
                }
            }

            public override void FinishedLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (parent.EmbeddedContainer != null)
                    {
                        // Re-arms the login timer, then waits 500 ms before clearing the busy
                        // flag.
                        parent.ProcessAction();
                        Kernel.UIService.Sleep(500);
                        parent.EmbeddedContainer.IsProcessing = false;
                    }
                }
            }

            public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (parent.EmbeddedContainer != null)
                    {
                        parent.EmbeddedContainer.IsProcessing = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a fixed series of page scripts in order: one from BrowserSelectors, then jQuery
        /// clicks on the deployment gear link, the entities menu item, and the menu items labelled
        /// "Association Targets" and "Credential Group". Each call is a separate evaluation that
        /// relies on the page defining $.
        /// </summary>
        void ActivateSplunkTab()
        {
            NSObject monitoringTreeItem = WebBrowser.WindowScriptObject.EvaluateWebScript(BrowserSelectors.SplunkMonitoringTreeItemId);
            NSObject monitoringAutoDiscoveryTab =
                WebBrowser.WindowScriptObject.EvaluateWebScript("$('div.deployment-gear-bar > a')[0].click();");
            NSObject middleObjectTreeItem =
                WebBrowser.WindowScriptObject.EvaluateWebScript("$('#splMenuItem-id-entities > a')[0].click();");
            NSObject middleObjectTargets =
                WebBrowser.WindowScriptObject.EvaluateWebScript(
                    @"$('li[class^=""menu-item""] a:contains(""Association Targets"")')[0].click();");
            NSObject middleObjectCredentialGroup =
                WebBrowser.WindowScriptObject.EvaluateWebScript(
                    @"$('li[class^=""menu-item""] a:contains(""Credential Group"")')[0].click();");
        }
    }
}

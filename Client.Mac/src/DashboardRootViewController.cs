/*
 * Builds the root dashboard: a left action pane with buttons for main-menu commands and a web view
 * on the right that shows a generated overview page. After the nib loads, AwakeFromNib restores
 * the saved pane width, styles the boxes, fills the action panel and loads the page. LoadHtml
 * shows a quick base page at once, then may build an admin version on a worker thread. A
 * generation counter makes sure only the newest build replaces the page, and the page is rebuilt
 * whenever the view's effective appearance changes. The last loaded HTML is kept so it can be
 * saved to a file.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.IO;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardRootViewController")]
    public class DashboardRootViewController : ConnectionModelViewController
    {
        /// <summary>
        /// The application's main menu, whose commands the action panel shows.
        /// </summary>
        private static MainMenuManager MainMenuManager => Kernel.MainMenuManager;

        /// <summary>
        /// Backing field for SupportAdministation; change it only through the property, so
        /// key-value observers are notified.
        /// </summary>
        bool supportAdministation;

        /// <summary>
        /// The HTML most recently loaded into wvAdminPanel; SaveAsRootDashboardOverview writes
        /// exactly this string.
        /// </summary>
        string html = string.Empty;

        /// <summary>
        /// Counts LoadHtml calls so that only the most recent admin build replaces the page.
        /// </summary>
        int htmlGeneration;

        public DashboardRootViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardRootViewController(NSCoder coder) : base(coder)
        {
        }

        public DashboardRootViewController() : base("DASHBOARD_ROOT_VIEW_NIB")
        {
        }

        [Outlet]
        NSView cvActionPanelContainer { get; set; }

        [Outlet]
        NSBox groupBox { get; set; }

        [Outlet]
        NSBox groupBoxAdmin { get; set; }

        [Outlet]
        NSBox rightBox { get; set; }

        [Outlet]
        NSView svActionPane { get; set; }

        [Outlet]
        NSSplitView svDashboardRoot { get; set; }

        [Outlet]
        WebView wvAdminPanel { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (cvActionPanelContainer != null)
            {
                cvActionPanelContainer.Dispose();
                cvActionPanelContainer = null;
            }

            if (groupBox != null)
            {
                groupBox.Dispose();
                groupBox = null;
            }

            if (groupBoxAdmin != null)
            {
                groupBoxAdmin.Dispose();
                groupBoxAdmin = null;
            }

            if (rightBox != null)
            {
                rightBox.Dispose();
                rightBox = null;
            }

            if (svActionPane != null)
            {
                svActionPane.Dispose();
                svActionPane = null;
            }

            if (svDashboardRoot != null)
            {
                svDashboardRoot.Dispose();
                svDashboardRoot = null;
            }

            if (wvAdminPanel != null)
            {
                wvAdminPanel.Dispose();
                wvAdminPanel = null;
            }
        }

        /// <summary>
        /// Exported under the key "supportAdministration", which differs from the C# spelling; the
        /// strings passed to WillChangeValue/DidChangeValue must match that key, or bindings on it
        /// will not update.
        /// </summary>
        [Export("supportAdministration")]
        public bool SupportAdministation
        {
            get { return this.supportAdministation; }
            set 
            {
                this.WillChangeValue("supportAdministration");
                this.supportAdministation = value;
                this.DidChangeValue("supportAdministration");
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast; the nib's root view must be a DashboardRootView
        /// or every access throws.
        /// </summary>
        public new DashboardRootView View
        {
            get { return (DashboardRootView)base.View; }
        }

        private readonly ActionPanelViewController actionPanel = new ActionPanelViewController();

        /// <summary>
        /// LoadOptions runs first so the saved action-pane width is applied before the split view
        /// delegate and page load take effect.
        /// </summary>
        public override void AwakeFromNib()
        {
            LoadOptions();

            //Delegate
            this.svDashboardRoot.Delegate = new SplitViewDelegateClass(this);

            //Window color fitting the *complete* window
            this.View.PreventDrawingWithSubViews = false;
            // With PreventDrawingWithSubViews off, the window background colour covers the whole
            // view, while the right box gets the darker dashboard fill.
            this.View.BackgroundColour = NSColor.WindowBackground;
            this.rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            // Navigation clicks inside the generated page are routed through
            // WebPolicyDelegateClass.
            this.wvAdminPanel.PolicyDelegate = new WebPolicyDelegateClass();
            this.groupBox.CreateTitledBox();
            this.groupBoxAdmin.CreateTitledBox(ColorConstants.DashboardDarkBackground);

            // Embed Action panel inside dashboard_action_pane
            this.cvActionPanelContainer.AddSubview(this.actionPanel.View);
            this.actionPanel.View.ResetConstraintsForEmbedding(this.cvActionPanelContainer);

            // Each button is created from a main-menu item, so it fires the same command as that
            // menu entry.
            var addEntryButton = this.actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddEntry);
            var settingsButton = this.actionPanel.Add(MainMenuManager.MnuRootSettings);
            this.actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddConnection);
            this.actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddGroup);
            var dataEntry = this.actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddDataEntry);
            this.actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddCredential);
            var refreshButton = this.actionPanel.Add(MainMenuManager.MnuRefresh);
            
            // LoadHtml
            LoadHtml(true);

            // A change of effectiveAppearance triggers a full reload, so the generated HTML is
            // rebuilt for the new appearance.
            this.ObservingHandler.StartObserving(this.View, "effectiveAppearance", NSKeyValueObservingOptions.New, () =>
            {
                this.LoadHtml(true);
            });

            base.AwakeFromNib();
        }

        /// <summary>
        /// Takes a new generation number, optionally loads the non-admin page synchronously, then
        /// on a worker builds the admin page only when the data source supports PAM approval and is
        /// logged in. For example, if call 1 is still building when an appearance change makes call
        /// 2, htmlGeneration becomes 2; call 1's result then sees 1 != 2 and is dropped. With
        /// doQuickLoad false, the page stays as it was unless the admin build succeeds.
        /// </summary>
        public void LoadHtml(bool doQuickLoad)
        {
            var generation = ++this.htmlGeneration;
            if (doQuickLoad)
            {
                using (var sw = DebugStopwatchManager.Create("LOADING BASE HTML", true, ProfilerLevel.DEBUG))
                {
                    this.html = RootDashboardOverviewManager.GenerateHtml(false);
                    this.wvAdminPanel.MainFrame.LoadHtmlString(this.html, null);
                }
            }

            ThreadManager.Execute(() =>
            {
                if (DataSourceService.DataSource.SupportPAMApproval && DataSourceService.DataSource.IsLogged)
                {
                    using (var sw = DebugStopwatchManager.Create("Thread: LoadAllAdminData", true, ProfilerLevel.DEBUG))
                    {
                        var adminHtml = RootDashboardOverviewManager.GenerateHtml(true);
                        // The generation check and the web view update run inside
                        // ThreadManager.Invoke rather than on the worker thread.
                        ThreadManager.Invoke(() =>
                        {
                            if (generation != this.htmlGeneration)
                            {
                                return;
                            }

                            this.html = adminHtml;
                            this.wvAdminPanel.MainFrame.LoadHtmlString(this.html, null);
                        });
                    }
                }
            });
        }

        /// <summary>
        /// A stored position of -1 means no width was ever saved, so the nib width is kept;
        /// otherwise only the width changes and the current height is preserved.
        /// </summary>
        public void LoadOptions()
        {
            // Splitview action
            if (OptionManager.OptionExtension.DashboardRootViewVerticalSplitterPosition != -1)
            {
                this.svActionPane.SetFrameSize(new CGSize(OptionManager.OptionExtension.DashboardRootViewVerticalSplitterPosition, this.svActionPane.Frame.Size.Height));
            }
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the last loaded HTML to the path chosen in the save panel; if the callback gives
        /// a null or empty path, htmlFile stays empty and nothing is written.
        /// </summary>
        public void SaveAsRootDashboardOverview()
        {
            var htmlFile = string.Empty;

            // Show Save File Panel
            DialogHelper.ShowSavePanel(new string[] { "html" }, htmlFile, false, true, (s) =>
            {
                if (s != null && s.Length > 0)
                {
                    htmlFile = s;
                }
            });

            if (!string.IsNullOrEmpty(htmlFile))
            {
                File.WriteAllText(htmlFile, this.html);
            }
        }

        /// <summary>
        /// Stores the action pane's current width, which LoadOptions reads back as the splitter
        /// position.
        /// </summary>
        public override void SaveOptions()
        {
            OptionManager.OptionExtension.DashboardRootViewVerticalSplitterPosition = (float)this.svActionPane.Frame.Width;
        }

        #region Events

        /// <summary>
        /// Allows requests that NSUrlConnection can handle to load in the web view. Otherwise, URLs
        /// that NavigationInternalManager recognises as internal are passed to it for navigation,
        /// and every other request is ignored.
        /// </summary>
        private class WebPolicyDelegateClass : WebPolicyDelegate
        {
            public override void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
            {
                if (NSUrlConnection.CanHandleRequest(request))
                {
                    WebPolicyDelegate.DecideUse(decisionToken);
                    return;
                }

                if (NavigationInternalManager.IsInternal((Uri)request.MainDocumentURL))
                {
                    NavigationInternalManager.Navigate((Uri)request.MainDocumentURL);
                    return;
                }

                WebPolicyDelegate.DecideIgnore(decisionToken);
            }
        }

        private class SplitViewDelegateClass : BaseSplitViewDelegate
        {
            readonly DashboardRootViewController _controller;
            public SplitViewDelegateClass(DashboardRootViewController controller)
            {
                this._controller = controller;
            }

            /// <summary>
            /// Returning false for the action pane keeps its width fixed when the split view
            /// resizes, so the right pane absorbs the change.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != this._controller.svActionPane;
            }
        }

        #endregion
    }
}

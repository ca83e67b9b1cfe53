/*
 * Searches handbook pages, groups the hits by the connection each page belongs to, and previews a
 * chosen page as rendered markdown in a web view. Setting the bound SearchString runs Search,
 * which fills searchResults and the acConnections array controller. A change of selection in
 * acConnections rebuilds AvailableHandbookPages for the popup. Setting selectedPage reloads an
 * HTML template, and once it loads the navigation delegate injects the theme and the page
 * markdown. The searchResults and isDarkTheme fields are shared across these steps, and OK passes
 * the chosen connection to UIService.FrmMain.SelectConnections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation.ViewControllers.Extra;
using Foundation;
using ObjCRuntime;
using WebKit;
using Daldevel.RemoteDesktopManager.Properties;
using HttpUtility = System.Web.HttpUtility;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Connections;

namespace Client
{
    [Register("HandbookSearchViewController")]
    public partial class HandbookSearchViewController : BaseViewController
    {
        /// <summary>
        /// Scope passed to HandbookManager.SearchPages; this is not the connection the user picks
        /// from the results.
        /// </summary>
        private readonly Connection connection;
        private bool isDarkTheme;
        private string searchString;
        /// <summary>
        /// Hits of the latest search, keyed by the connection that FindConnection returns for each
        /// page's ConnectionID; it is cleared and rebuilt on each search and read by
        /// UpdateHandbookPagesSelection.
        /// </summary>
        private readonly Dictionary<Connection, List<ConnectionHandbookPage>> searchResults = new Dictionary<Connection, List<ConnectionHandbookPage>>();
        /// <summary>
        /// Backing store for the KVO page list; the getter creates it on first access, so bindings
        /// never receive null.
        /// </summary>
        private NSMutableArray availableHandbookPages = null;
        private HandbookPopUpModel selectedPage;

        public HandbookSearchViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HandbookSearchViewController(NSCoder coder) : base(coder)
        {
        }

        public HandbookSearchViewController(ConnectionEngine engine, Connection connection) : base(engine, "HandbookSearchView", NSBundle.MainBundle)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Connection of the entry selected in acConnections, or null when nothing is selected.
        /// </summary>
        public Connection OpenedConnection => this.selectedConnection?.Connection;

        public ConnectionHandbookPage Page => this.SelectedPage?.Page;

        public new HandbookSearchView View => (HandbookSearchView)base.View;

        /// <summary>
        /// Bound by the "availableHandbookPages" key; the setter wraps the change in
        /// WillChangeValue/DidChangeValue so bound controls refresh, and it turns a null into an
        /// empty array.
        /// </summary>
        [Export("availableHandbookPages")]
        private NSMutableArray AvailableHandbookPages
        {
            get
            {
                if (this.availableHandbookPages == null)
                {
                    this.availableHandbookPages = new NSMutableArray();
                }

                return this.availableHandbookPages;
            }
            set
            {
                this.WillChangeValue("availableHandbookPages");
                this.availableHandbookPages = value ?? new NSMutableArray();
                this.DidChangeValue("availableHandbookPages");
            }
        }

        /// <summary>
        /// After the KVO notification the setter calls Search, so each change to the bound search
        /// text runs a fresh query.
        /// </summary>
        [Export("searchString")]
        private string SearchString
        {
            get
            {
                return this.searchString;
            }
            set
            {
                this.WillChangeValue("searchString");
                this.searchString = value;
                this.DidChangeValue("searchString");
                this.Search();
            }
        }

        /// <summary>
        /// First selected object of acConnections cast to ShortConnectionModel; it is null when
        /// SelectedObjects is null or empty.
        /// </summary>
        private ShortConnectionModel selectedConnection => this.acConnections.SelectedObjects == null || this.acConnections.SelectedObjects.Count() <= 0 ? null : this.acConnections.SelectedObjects[0] as ShortConnectionModel;

        /// <summary>
        /// The setter's KVO notification is observed by this controller itself (see AwakeFromNib),
        /// which leads to SelectedPage_Changed.
        /// </summary>
        [Export("selectedPage")]
        private HandbookPopUpModel SelectedPage
        {
            get
            {
                return this.selectedPage;
            }
            set
            {
                this.WillChangeValue("selectedPage");
                this.selectedPage = value;
                this.DidChangeValue("selectedPage");
            }
        }

        [Outlet]
        private NSArrayController acConnections { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }
       
        [Outlet]
        private WKWebView wkView { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeader.Title = UIResources.gbHandbookSearch;
            this.hvHeader.Image = ImageResources.RibbonSearchLarge;

            this.wkView.CustomUserAgent = WebViewUtils.UserAgent;
            // The delegate pushes page content into the web view after each load finishes.
            this.wkView.NavigationDelegate = new WebNavigationPolicyDelegate(this, false);

            //kvo appearance for Theme change
            this.ObservingHandler.StartObserving(this.View, "effectiveAppearance", NSKeyValueObservingOptions.Initial, this.AppearanceChanged);
            // A new connection selection rebuilds the page list for that connection.
            this.ObservingHandler.StartObserving(this.acConnections, "selectionIndexes", NSKeyValueObservingOptions.New, this.SelectionIndexes_Changed);
            this.ObservingHandler.StartObserving(this, "selectedPage", NSKeyValueObservingOptions.New, this.SelectedPage_Changed);

            this.isDarkTheme = this.View.EffectiveAppearance.IsDarkMode();

            // The OK button is relabelled only when the view is hosted in a dialog.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Title = UIResources.butSelectedEntriesInNavigation;
            }
        }

        /// <summary>
        /// Blocks OK when the base check fails or no page is chosen; otherwise it hands the
        /// selected entry's connection to the main form as a one-element array.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (this.SelectedPage == null)
                return false;

            if (UIService.FrmMain != null)
            {
                UIService.FrmMain.SelectConnections(new Connection[] { this.selectedConnection.Connection }, false);
            }

            return true;
        }

        /// <summary>
        /// Re-reads dark mode through ThreadManager.InvokeAndReturn, then reloads the selected page
        /// so the delegate applies the new theme.
        /// </summary>
        private void AppearanceChanged()
        {
            this.isDarkTheme = ThreadManager.InvokeAndReturn(() => this.View.EffectiveAppearance.IsDarkMode(), false);
            this.SelectedPage_Changed();
        }

        /// <summary>
        /// Example: pages whose ConnectionIDs resolve to A, B and A produce two keys, with A
        /// holding two pages and B one; a ShortConnectionModel for each key then becomes the array
        /// controller's content.
        /// </summary>
        private void Search()
        {
            this.searchResults.Clear();

            var pages = HandbookManager.SearchPages(this.Engine, this.connection, this.SearchString);

            // Runs after the results are cleared but before they are refilled.
            this.SetControlState();

            foreach (var p in pages)
            {
                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(p.ConnectionID);
                // Pages whose IDs resolve to the same connection are appended to one list instead
                // of creating a duplicate key.
                if (this.searchResults.ContainsKey(connection))
                {
                    this.searchResults[connection].Add(p);
                }
                else
                {
                    this.searchResults.Add(connection, new List<ConnectionHandbookPage>() { p });
                }
            }

            var connections = this.searchResults.Keys.ToArray();
            var list = new NSMutableArray();
            foreach (var connection in connections)
            {
                list.Add(new ShortConnectionModel(this.Engine, connection));
            }

            this.acConnections.Content = list;
        }

        private void SelectionIndexes_Changed()
        {
            // A new entry brings its own pages: refresh the page list, then the OK button.
            this.UpdateHandbookPagesSelection();
            this.SetControlState();
        }

        /// <summary>
        /// Updates OK first, then reloads the template from file whenever a page is set; the
        /// markdown itself arrives later, in DidFinishNavigation.
        /// </summary>
        private void SelectedPage_Changed()
        {
            this.SetControlState();
            if (this.SelectedPage == null)
                return;

            // The template is cached to disk and loaded from its file path.
            var htmlPath = HtmlAssetManager.CacheAsset("Daldevel.RemoteDesktopManager.Resources.Html.MarkdownToastUIViewer.htm");

            var folderPath = Path.GetDirectoryName(htmlPath);

            /* load the template file */
            var urlFile = NSUrl.CreateFileUrl(htmlPath);
            var urlFolder = NSUrl.CreateFileUrl(folderPath);

            // The folder URL is the read-access scope passed to LoadFileUrl, so files beside the
            // template can also load.
            this.wkView.LoadFileUrl(urlFile, urlFolder);
        }

        private void SetControlState()
        {
            // OK is enabled only when a page, a connection and a non-empty search string are all
            // present.
            this.DialogHost.OKButton.Enabled = this.SelectedPage != null && this.selectedConnection != null && !string.IsNullOrEmpty(this.SearchString);
        }

        private void UpdateHandbookPagesSelection()
        {
            if (this.selectedConnection == null)
                return;

            // The key is the selected entry's connection, which Search took from the keys of the
            // current searchResults.
            var selectedPages = this.searchResults[this.selectedConnection.Connection]?.ToArray();

            var possiblePages = new NSMutableArray();

            foreach (var page in selectedPages)
            {
                possiblePages.Add(new HandbookPopUpModel(page));
            }

            // Assigning through the property rather than the field raises the KVO notifications
            // the popup binding needs.
            this.AvailableHandbookPages = possiblePages;
        }

        /// <summary>
        /// Disposes each outlet that is set and clears its reference.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.wkView != null)
            {
                this.wkView.Dispose();
                this.wkView = null;
            }

            if (this.acConnections != null)
            {
                this.acConnections.Dispose();
                this.acConnections = null;
            }

            if (this.hvHeader != null)
            {
                this.hvHeader.Dispose();
                this.hvHeader = null;
            }
        }

        /// <summary>
        /// Exposes a page's Name under the "name" key for binding.
        /// </summary>
        private class HandbookPopUpModel : NSObject
        {
            public HandbookPopUpModel(ConnectionHandbookPage page)
            {
                this.Page = page;
            }

            public ConnectionHandbookPage Page { get; set; }

            [Export("name")]
            private string Name
            {
                get
                {
                    return this.Page.Name;
                }
            }
        }

        /// <summary>
        /// Exposes "image" and "name" keys for the connection list bindings; Engine is kept because
        /// GetSmallImage needs it.
        /// </summary>
        private class ShortConnectionModel : NSObject
        {
            public ShortConnectionModel(ConnectionEngine engine, Connection connection)
            {
                this.Connection = connection;
                this.Engine = engine;
            }

            public Connection Connection { get; private set; }

            public ConnectionEngine Engine { get; set; }

            [Export("image")]
            private NSImage Image
            {
                get
                {
                    return this.Connection.GetSmallImage(this.Engine);
                }
            }

            [Export("name")]
            private string Name
            {
                get
                {
                    return this.Connection.Name;
                }
            }
        }

        /// <summary>
        /// Loads the page content after the template finishes navigating, using state read back
        /// from the owning controller.
        /// </summary>
        private class WebNavigationPolicyDelegate : WKNavigationDelegate
        {
            private readonly HandbookSearchViewController controller;

            public WebNavigationPolicyDelegate(HandbookSearchViewController controller, bool preview)
            {
                this.controller = controller;
            }

            [Export("webView:didFinishNavigation:")]
            public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
            {
                // The selection is read when loading finishes; if it has been cleared by then,
                // nothing is injected.
                var connectionHandbookPage = this.controller.SelectedPage?.Page;
                if (connectionHandbookPage == null)
                    return;

                var data = connectionHandbookPage.Data;
                // JavaScriptStringEncode escapes quotes, backslashes and line breaks, so the
                // markdown stays inside the double-quoted JavaScript string.
                var script = "window.loadMarkdown(\"" + HttpUtility.JavaScriptStringEncode(data) + "\")";

                // isDarkTheme is updated by AppearanceChanged before it reloads the page.
                var theme = this.controller.isDarkTheme ? "window.setTheme('dark');" : "window.setTheme('light');";

                webView.EvaluateJavaScript(theme, null);
                webView.EvaluateJavaScript(new NSString(script), null);
            }
        }
    }
}

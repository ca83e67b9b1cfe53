/*
 * Modal dialog that searches handbook pages and shows the matches grouped by the connection they
 * belong to. Search clears previous state, collects pages into searchResults keyed by connection
 * and lists those connections in tvPages. Picking a connection fills cbPages with its pages, and
 * selecting a page renders its Markdown as HTML in the embedded WebView. searchResults and the two
 * list stores are shared state that ClearResults resets together. The select-in-pane button hands
 * the chosen connection and page to the main window's documentation view and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Helpers;
using Client.Managers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UI = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Handbook
{
    public class HandbookSearchWindow : BaseModalDialog
    {
        private const int COMBOBOX_PAGE_VALUE = 1;
        private const int TREEVIEW_PAGE_VALUE = 1;

        #region Builder Widgets
        [Builder.Object] private readonly Box boxWebView;
        [Builder.Object] private readonly Button butSearch;
        [Builder.Object] private readonly Button butSelectInPane;
        [Builder.Object] private readonly Button butReset;
        [Builder.Object] private readonly ComboBox cbPages;
        [Builder.Object] private readonly Image imgTitle;
        [Builder.Object] private readonly ListStore storeCbPages;
        [Builder.Object] private readonly ListStore storeTvPages;
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView tvPages;
        #endregion

        private readonly Connection connection;
        private readonly WebView webView;
        private readonly Dictionary<Connection, List<ConnectionHandbookPage>> searchResults = new Dictionary<Connection, List<ConnectionHandbookPage>>();
        /// <summary>
        /// True when the last LoadString call received non-empty text. LoadResults uses it to
        /// decide whether the web view stays visible.
        /// </summary>
        private bool hasLoadedString;

        public HandbookSearchWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private HandbookSearchWindow(Builder builder) : base(builder.GetRawOwnedObject("HandbookSearchWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.DocumentSearch, ImagePaletteType.White);
            // The web view is created in code and packed into the builder's boxWebView container.
            this.webView = new WebView(false) { Visible = true, Expand = true };
            this.boxWebView.Add(this.webView);
            this.webView.ShowAll();
            this.boxWebView.ShowAll();
        }

        /// <summary>
        /// Order matters here: LoadString clears hasLoadedString and shows the web view.
        /// LoadResults, called with no connections, then reads that flag and hides the view again.
        /// </summary>
        private void ClearResults()
        {
            this.storeCbPages.Clear();
            this.storeTvPages.Clear();
            this.searchResults.Clear();
            this.LoadString(String.Empty);
            this.LoadResults(Array.Empty<Connection>());
        }

        /// <summary>
        /// Uses the data of the first handbook stylesheet on the root. When the array is null or
        /// empty, the page renders with an empty style.
        /// </summary>
        private String GetStyle()
        {
            var style = String.Empty;
            
            var stylesheets = RootConnectionManager.RootConnection.Root.HandbookStyleSheets;
            
            if (stylesheets != null && stylesheets.Length > 0)
            {
                style = RootConnectionManager.RootConnection.Root.HandbookStyleSheets[0].Data;
            }
            return style;
        }

        private void LoadResults(Connection[] connections)
        {
            foreach (var con in connections)
            {
                // Column 1 holds the Connection itself; the selection handlers read it back as the
                // key into searchResults.
                this.storeTvPages.AppendValues(con.Name, con);
            }

            this.webView.Visible = this.hasLoadedString;
        }

        private void LoadString(String value)
        {
            // Empty or null text still generates and loads HTML, so the previous page is replaced
            // rather than left showing.
            this.hasLoadedString = !String.IsNullOrEmpty(value);

            var html = MarkdownHelper.GenerateMarkdown(value, this.GetStyle(), false);
            this.webView.LoadHtml(html);
            this.webView.ShowAll();
        }

        #region Builder Signals

        private void OnButSearchClicked(Object sender, EventArgs args)
        {
            this.Search();
        }

        private void OnButResetClicked(Object sender, EventArgs args)
        {
            this.txtSearch.Text = string.Empty;
            this.ClearResults();
        }

        private void OnCbPagesSelectionChanged(Object sender, EventArgs args)
        {
            // With no active page, the view is cleared and the select-in-pane button is disabled,
            // because there is no page to open.
            if (!this.cbPages.GetActiveIter(out var iter))
            {
                this.LoadString(string.Empty);
                this.butSelectInPane.Sensitive = false;
                return;
            }
            
            var page = this.storeCbPages.GetValue(iter, 1) as ConnectionHandbookPage;
            this.butSelectInPane.Sensitive = true;
            
            var value = String.Empty;
            if (page != null)
            {
                // The page text is turned into HTML inside LoadString.
                value = page.Data;
            }
            
            this.LoadString(value);
        }

        private void OnTvPagesSelectionChanged(Object sender, EventArgs args)
        {
            if (this.tvPages.Selection.CountSelectedRows() <= 0)
            {
                return;
            }

            if (!this.tvPages.Selection.GetSelected(out var iter))
            {
                return;
            }

            // The Connection stored in the row is the dictionary key, so each tvPages row maps to
            // its own list of pages.
            var pages = this.searchResults[this.storeTvPages.GetValue(iter, 1) as Connection]?.ToArray();
            
            if (pages == null)
            {
                return;
            }
            
            this.storeCbPages.Clear();
            foreach (var page in pages)
            {
                this.storeCbPages.AppendValues(page.Name, page);
            }

            // The first page is made active and the handler is called directly, so that page is
            // rendered straight away.
            if (this.storeCbPages.GetIterFirst(out var first))
            {
                this.cbPages.SetActiveIter(first);
                this.OnCbPagesSelectionChanged(sender, args);
            }
        }

        /// <summary>
        /// Runs a full search on every keystroke, each time starting from cleared results.
        /// </summary>
        private void OnTxtSearchChanged(Object sender, EventArgs args)
        {
            this.Search();
        }
        #endregion

        private void Search()
        {
            // Clearing first means results never accumulate across searches.
            this.ClearResults();
            UI.ShowWaitProgress(MsgResources.Searching);
            try
            {
                
                // Pages are grouped by their owning connection. For example, pages p1 and p2 of
                // connection A and p3 of connection B give {A: [p1, p2], B: [p3]} and two rows in
                // tvPages.
                foreach (var page in HandbookManager.SearchPages(this.connection,this.txtSearch.Text, null))
                {
                    var con = EngineCurrencyManager.DataSourceEngine.FindConnection(page.ConnectionID);
            
                    if (this.searchResults.ContainsKey(con))
                    {
                        this.searchResults[con].Add(page);
                    }
                    else
                    {
                        this.searchResults.Add(con, new List<ConnectionHandbookPage>(1) { page });
                    }
                }
            }
            finally
            {
                // The wait indicator is hidden in finally, so it goes away even when the search
                // throws; in that case LoadResults is not reached.
                UI.HideWaitProgress();
            }
            
            this.LoadResults(this.searchResults.Keys.ToArray());
        }

        private static void SelectConnections(Connection[] selectedConnections)
        {
            if (selectedConnections == null || !selectedConnections.Any())
                return;


            if (selectedConnections[0].IsPrivate)
            {
                if (UI.ViewMode != ViewMode.Personal)
                    UI.ViewMode = ViewMode.Personal;
            }
            else
            {
                if (UI.ViewMode != ViewMode.Normal)
                    UI.ViewMode = ViewMode.Normal;
            }
            
            ((IConnectionSource)UI.FrmMain).SelectConnections(selectedConnections, false);
        }

        private void OnButSelectInNavigationPaneClicked(object sender, EventArgs args)
        {
            if (!this.tvPages.Selection.GetSelected(out var iter))
            {
                return;
            }

            // Selects the connection in the main window and switches the dashboard to its
            // documentation view.
            var selectedConnection = (Connection)this.storeTvPages.GetValue(iter, 1);
            ((IConnectionSource)UI.FrmMain).SelectConnections(new[] {selectedConnection}, false);
            EmbeddedViewManager.FocusDashboard();
            EmbeddedViewManager.Dashboard.SelectDashboardView(Client.Enums.DashboardViewsOption.DOCUMENTATION);
            // The page is selected and the dialog hidden and destroyed only when the dashboard's
            // current view is the handbook view; otherwise the dialog stays open.
            if (EmbeddedViewManager.Dashboard.CurrentView is Client.Views.DetailViews.ConnectionHandbookView view)
            {
                view.SelectPage(this.cbPages.GetSelectedValue<ConnectionHandbookPage>(-1)?.ID);
                this.Hide();
                this.Destroy();
            }
        }
    }
}

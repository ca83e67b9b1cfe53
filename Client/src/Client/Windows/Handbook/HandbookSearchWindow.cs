/*
 * Modal dialog that searches handbook pages and previews them as rendered Markdown. Search fills
 * searchResults with the matching pages grouped by owning connection and lists the connections in
 * the tree view. Picking a connection fills the page combo with that connection's pages and loads
 * the first one into the web view. ClearResults resets the two stores, the dictionary and the
 * preview, so each search starts from nothing. The select-in-pane button moves the main window to
 * the chosen connection's documentation view and closes this dialog.
 */
using Client.Controls;
using Client.Enums;
using Client.Helpers;
using Client.Utils;
using Client.Views.DetailViews;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Handbook
{
    public class HandbookSearchWindow : BaseModalDialog
    {
        /// <summary>
        /// Both stores hold a display name in column 0 and the object (page or connection) in
        /// column 1.
        /// </summary>
        private const int COMBOBOX_PAGE_VALUE = 1;
        private const int TREEVIEW_PAGE_VALUE = 1;

        #region UI ATTRIBUTES
        [UI] private readonly Gtk.Box boxWebView;
        [UI] private readonly Gtk.Button butSearch;
        [UI] private readonly Gtk.Button butSelectInPane;
        [UI] private readonly Gtk.Button butReset;
        [UI] private readonly Gtk.ComboBox cbPages;
        [UI] private readonly Gtk.Image imgTitle;
        [UI] private readonly Gtk.ListStore storeCbPages;
        [UI] private readonly Gtk.ListStore storeTvPages;
        [UI] private readonly Gtk.SearchEntry txtSearch;
        [UI] private readonly Gtk.TreeView tvPages;
        #endregion

        private readonly Connection connection;
        private readonly WebView webView;
        /// <summary>
        /// True when the last string given to LoadString was non-empty; LoadResults uses it to
        /// decide whether the web view is shown.
        /// </summary>
        private bool hasLoadedString;
        /// <summary>
        /// Maps each connection to its matching pages. The tree store rows are built from its keys
        /// only, so every connection in the tree is a key here.
        /// </summary>
        private readonly Dictionary<Connection, List<ConnectionHandbookPage>> searchResults = new Dictionary<Connection, List<ConnectionHandbookPage>>();

        #region CONSTRUCTORS
        public HandbookSearchWindow(ConnectionEngine engine) : base(engine, callerFilePath: SourcePathHelper.GetCurrentSourceFilePath())
        {
            // The web view is created and added here rather than declared in the UI definition.
            this.imgTitle.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.DocumentSearch, ImagePaletteType.Auto);
            this.webView = new WebView(false) { Visible = true, Expand = true };
            this.boxWebView.Add(this.webView);
            this.webView.ShowAll();
            this.boxWebView.ShowAll();
        }
        #endregion

        #region METHODS PRIVATE
        private void ClearResults()
        {
            this.storeCbPages.Clear();
            this.storeTvPages.Clear();
            this.searchResults.Clear();
            // Loading an empty string also sets hasLoadedString to false, and the following
            // LoadResults call then hides the web view.
            this.LoadString(String.Empty);
            this.LoadResults(new Connection[] { });
        }

        private string GetStyle()
        {
            string style = string.Empty;

            // Only the first stylesheet of the root connection is used. A null or empty array
            // gives an empty style.
            if (Engine.RootConnection.Root.HandbookStyleSheets != null && Engine.RootConnection.Root.HandbookStyleSheets.Length > 0)
            {
                style = Engine.RootConnection.Root.HandbookStyleSheets[0].Data;
            }

            return style;
        }

        private void LoadResults(Connection[] connections)
        {
            foreach (var connection in connections)
            {
                this.storeTvPages.AppendValues(connection.Name, connection);
            }
            // After ClearResults this hides the preview, because hasLoadedString is false at that
            // point.
            this.webView.Visible = hasLoadedString;
        }

        private void LoadString(string value)
        {
            this.hasLoadedString = !String.IsNullOrEmpty(value);
            // The Markdown is rendered to HTML with the root stylesheet from GetStyle.
            var html = MarkdownHelper.GenerateMarkdown(value, GetStyle(), false);
            this.webView.LoadHtml(html);
            this.webView.ShowAll();
        }
        #endregion

        #region METHODS EVENTS
        private void OnButSearchClicked(object sender, EventArgs args)
        {
            this.Search();
        }

        private void OnButResetClicked(object sender, EventArgs args)
        {
            this.txtSearch.Text = String.Empty;
            this.ClearResults();
        }

        private void OnCbPagesSelectionChanged(object sender, EventArgs args)
        {
            // With no active combo entry, the preview is blanked and the select-in-pane button is
            // disabled.
            if (!this.cbPages.GetActiveIter(out TreeIter cbIter))
            {
                this.LoadString(String.Empty);
                this.butSelectInPane.Sensitive = false;
                return;
            }

            var page = this.storeCbPages.GetValue(cbIter, COMBOBOX_PAGE_VALUE) as ConnectionHandbookPage;

            this.butSelectInPane.Sensitive = true;
            var html = string.Empty;

            // A row whose column 1 is not a ConnectionHandbookPage renders an empty preview, but
            // the button stays enabled.
            if (page != null)
            {
                html = page.Data;
            }

            this.LoadString(html);
        }

        private void OnTvPagesSelectionChanged(object sender, EventArgs args)
        {
            if (this.tvPages.Selection.CountSelectedRows() <= 0)
            {
                return;
            }

            if (!this.tvPages.Selection.GetSelected(out TreeIter tvIter))
            {
                return;
            }

            // The connection from column 1 is the dictionary key, because LoadResults built the
            // rows from the dictionary's keys.
            var connectionPages = this.searchResults[this.storeTvPages.GetValue(tvIter, TREEVIEW_PAGE_VALUE) as Connection]?.ToArray();

            if (connectionPages == null)
            {
                return;
            }

            this.storeCbPages.Clear();
            foreach (var connectionPage in connectionPages)
            {
                this.storeCbPages.AppendValues(connectionPage.Name, connectionPage);
            }

            // The handler is called directly after selecting the first page so that page's content
            // is rendered into the preview. A connection with no pages leaves the combo empty.
            if (this.storeCbPages.GetIterFirst(out TreeIter cbIter))
            {
                this.cbPages.SetActiveIter(cbIter);
                this.OnCbPagesSelectionChanged(sender, args);
            }
        }

        private void OnTxtSearchChanged(object sender, EventArgs args)
        {
            this.Search();
        }

        private void Search()
        {
            // Clearing first means results from an earlier query never mix with this one.
            this.ClearResults();

            UIManager.ShowWaitProgress(MsgResources.Searching);

            try
            {
                // Each result is grouped under the connection the engine finds for its
                // ConnectionID. For example, three hits, two in connection A and one in B, give
                // the dictionary entries A → [p1, p2] and B → [p3], and two tree rows.
                var results = HandbookManager.SearchPages(this.Engine, this.connection, this.txtSearch.Text);
                foreach (var result in results)
                {
                    var correspondingConnection = this.Engine.FindConnection(result.ConnectionID);
                    if (this.searchResults.ContainsKey(correspondingConnection))
                    {
                        this.searchResults[correspondingConnection].Add(result);
                    }
                    else
                    {
                        this.searchResults.Add(correspondingConnection, new List<ConnectionHandbookPage> { result });
                    }
                }
            }
            finally
            {
                // The progress indicator is hidden even if the search throws. LoadResults below
                // then does not run.
                UIManager.HideWaitProgress();
            }

            this.LoadResults(this.searchResults.Keys.ToArray());
        }
        #endregion

        #region METHODS STATIC
        /// <summary>
        /// The view mode is switched to match the first connection's IsPrivate flag before
        /// selecting, and it is left as is if it already matches. A null or empty array returns
        /// without any change.
        /// </summary>
        private static void SelectConnections(Connection[] selectedConnections)
        {
            if (selectedConnections == null || !selectedConnections.Any())
                return;

            if (selectedConnections[0].IsPrivate && UIManager.ViewMode != ViewMode.Private)
            {
                UIManager.ViewMode = ViewMode.Private;
            }
            else if (!selectedConnections[0].IsPrivate && UIManager.ViewMode != ViewMode.Standard)
            {
                UIManager.ViewMode = ViewMode.Standard;
            }

            UIManager.FrmMain.SelectConnections(selectedConnections, false);
        }

        private void OnButSelectInNavigationPaneClicked(object sender, EventArgs args)
        {
            if (!this.tvPages.Selection.GetSelected(out TreeIter tvIter))
            {
                return;
            }

            var connection = (Connection)this.storeTvPages.GetValue(tvIter, TREEVIEW_PAGE_VALUE);
            UIManager.FrmMain.SelectConnections(new Connection[] { connection }, false);

            // The dashboard is focused and switched to the documentation view before the page is
            // selected.
            EmbeddedViewManager.FocusDashboard();
            EmbeddedViewManager.Dashboard.SelectDashboardView(DashboardViewsOption.DOCUMENTATION);

            // If the current dashboard view is not the handbook view, the method returns here and
            // the dialog stays open.
            if (EmbeddedViewManager.Dashboard.CurrentView is not ConnectionHandbookView tabHandbookProxyView)
                return;

            // The page ID is null when no page is chosen in the combo.
            tabHandbookProxyView.SelectPage(this.cbPages.GetSelectedValue<ConnectionHandbookPage>()?.ID);

            // The dialog is hidden and then destroyed, so it cannot be shown again after this.
            Hide();
            this.Destroy();
        }

        #endregion

    }
}

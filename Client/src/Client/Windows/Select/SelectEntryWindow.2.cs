/*
 * Lets the user pick one connection from a list shown in a ConnectionTreeView, with a search box,
 * expand and collapse actions and a jump to the main window's current folder. The caller fills the
 * list with LoadConnectionList and reads SelectedConnection after the Ok response. OK is enabled
 * while the view reports selected connections, and double-click presses OK only when it is
 * enabled. OnAdd creates a connection suited to the content type given at construction, edits it,
 * adds it and selects it in the list.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Iter = Gtk.TreeIter;
using Model = Gtk.ITreeModel;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using ConnectionTreeView = Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows.Select
{
    public class SelectEntryWindow : BaseModalDialog
    {
        [UI] private readonly Image imgHeader;
        [UI] private readonly Label lblTitle;
        [UI] private readonly SearchEntry txtSearch;
        [UI] private readonly TreeModelFilter filterEntries;
        [UI] private readonly TreeStore storeEntries;
        [UI] private readonly Button butOk;
        
        private readonly ConnectionTreeView treeView;

        /// <summary>
        /// Decides in OnAdd which kind of connection is created; the default Custom content falls
        /// to the default branch, so OnAdd returns without creating anything.
        /// </summary>
        private ConnectionContent connectionContent;

        public SelectEntryWindow(ConnectionContent connectionContent = ConnectionContent.Custom) : this (connectionContent, BuilderHelper.CreateBuilder())
        {
        }

        private SelectEntryWindow(ConnectionContent connectionContent, Builder builder) : base(builder.GetRawOwnedObject("SelectEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connectionContent = connectionContent;
            // The view wraps the builder's treeEntries widget; its selection callback updates OK
            // through ThreadManager.Invoke, and its double-click callback clicks the OK button so
            // both paths run the same OK handler.
            this.treeView = new ConnectionTreeView(ConnectionSourceContext.None, builder.GetRawOwnedObject("treeEntries"))
            {
                OnSelectionChange = (source) => ThreadManager.Invoke(() => 
                    this.butOk.Sensitive = !ArrayUtils.IsNullOrEmpty(source.CurrentConnections)),
                
                OnDoubleClick = (source) => {if (this.butOk.Sensitive) {this.butOk.Click();}},

                UseOptionFilter = false
            };
        }
        
        public string HeaderTitle { set => this.lblTitle.Text = value; }
        public Pixbuf HeaderImage { set => this.imgHeader.Pixbuf = value; }

        public Connection SelectedConnection => this.treeView.CurrentConnection;

        /// <summary>
        /// Loads the connections in list mode, then expands every node so all of them are visible
        /// at once.
        /// </summary>
        public void LoadConnectionList(Connection[] connections)
        {
            this.treeView.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine, connections, ConnectionViewMode.List, false);
            this.treeView.ExpandAll();
        }

        private void OnAdd(object sender, EventArgs e)
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            var dataSource = engine.DataSource;
            Connection connection;

            // PowerShell contents create a PowerShellForJump connection and web-style contents
            // create a Chat-type connection with a contact type; any other content returns before
            // an editor is opened.
            switch (this.connectionContent)
            {
                case ConnectionContent.PowerShell:
                case ConnectionContent.PowerShellWeb:
                    connection = ConnectionManager.CreateNewConnection(null, string.Empty, ConnectionType.PowerShellForJump, engine);
                    // Only the web variant switches the new connection's credentials to the Web
                    // credential type.
                    if (this.connectionContent == ConnectionContent.PowerShellWeb)
                    {
                        connection.Credentials.CredentialType = CredentialResolverConnectionType.Web;
                    }
                    break;

                case ConnectionContent.Web:
                case ConnectionContent.WindowsRDP:
                case ConnectionContent.Administration:
                    connection = ConnectionManager.CreateNewConnection(null, string.Empty, ConnectionType.Chat, engine);
                    
                    // Web and WindowsRDP map to the matching contact types; Administration keeps
                    // the contact type the new connection already has.
                    connection.MetaInformation.ContactType = this.connectionContent switch
                    {
                        ConnectionContent.Web => ContactConnectionType.Web,
                        ConnectionContent.WindowsRDP => ContactConnectionType.WindowsRDP,
                        _ => connection.MetaInformation.ContactType,
                    };
                    break;

                default:
                    return;
            }

            using (var editor = ConnectionEditorManager.GetEditor(connection, ConnectionEditMode.None, ConnectionEditMethod.None, true))
            {
                int response;
                // The editor runs again each time it returns -2, GTK's Reject response; only
                // Accept goes on to add the connection, and any other response leaves without
                // saving.
                do
                {
                    response = editor.Run();
                }
                while (response ==  -2);
                
                if (response != (int) ResponseType.Accept)
                {
                    editor.Dispose();
                    return;
                }
                // Adds the connection to the data source derived from it, then refreshes the view
                // so the new row exists before SelectConnection looks for it.
                ConnectionManager.AddConnection(DataSourceManager.FromConnection(connection), connection);

                _ = engine.FindConnections(this.connectionContent).Concat(EngineCurrencyManager.GlobalEngine.FindConnections(this.connectionContent)).ToArray();
                this.treeView.RefreshView(true);
                this.treeView.SelectConnection(connection);
            }
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            this.treeView.CollapseAll();
        }
        
        private void OnCurrentFolder(object sender, EventArgs e)
        {
            // Casts the main window to IConnectionSource and moves this view's selection to the
            // group that window currently shows, under the same root type.
            this.treeView.SelectGroup(((IConnectionSource)UIManager.FrmMain).CurrentGroup, ((IConnectionSource)UIManager.FrmMain).RootType);
        }

        private void OnExpandAll(object sender, EventArgs args)
        {
            this.treeView.ExpandAll();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            // Stores the search text as the view's custom filter and applies it immediately.
            this.treeView.CustomFilterString = this.txtSearch.Text;
            this.treeView.ApplyFilter(this.txtSearch.Text);
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // -5 is the Ok response; the dialog only closes when a connection is selected.
            if (this.SelectedConnection == null)
            {
                return;
            }
            this.Respond(-5);
            this.Hide();
        }
    }
}

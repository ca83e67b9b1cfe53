/*
 * Shows a modal picker of Password Manager Pro credentials as a two-level tree: one row per
 * resource, and under it one row per account of that resource. Loading asks PMProManager for the
 * resources and then for each resource's accounts, using a URL built from the shared
 * CredentialsConnection. A TreeModelFilter over the store hides rows according to the search text
 * and the filter mode chosen in the combo box. The public ID and name properties read whichever
 * account row is currently selected.
 */
using System;
using System.Linq;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Natives;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Newtonsoft.Json;
using Client.Helpers;
using Client.Utils;

namespace Client.Windows.Select
{
    public class SelectPMProEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// These four properties read the live tree selection, so they return empty strings when
        /// nothing is selected or when a resource row is selected.
        /// </summary>
        public string ResourceName => SelectedPMCredential?.ResourcesName ?? string.Empty;

        public string ResourceID => SelectedPMCredential?.ResourcesID ?? string.Empty;

        public string AccountName => SelectedPMCredential?.AccountName ?? string.Empty;

        public string AccountID => SelectedPMCredential?.AccountID ?? string.Empty;

        //--------

        /// <summary>
        /// Account of a resource as shown in the tree view.
        /// </summary>
        private class PMProCredentialInfo
        {
            public string AccountID { get; set; }

            public string AccountName { get; set; }

            public string ResourcesID { get; set; }

            public string ResourcesName { get; set; }
        }

        #region Constants and Fields

        // -  UI Elements
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly ComboBox cbFilterType;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeStore entryStore;
        [Builder.Object] private readonly TreeModelFilter filterStore;
        [Builder.Object] private readonly TreeView treeVault;
        /// <summary>
        /// Store layout: column 0 holds the display name, column 1 the icon and column 2 the
        /// PMProCredentialInfo, which is null on resource rows.
        /// </summary>
        private const int PMPROENTRY_NAME_COLUMN = 0;
        private const int PMPROENTRY_VALUE_COLUMN = 2;
        private const int FILTERMODE_VALUE_COLUMN = 1;

        // -  Data view / UI
        private readonly CredentialsConnection connection;
        /// <summary>
        /// OnFilterTypeChanged sets this, and OnTreeViewContactFilterFunc reads it on every
        /// refilter.
        /// </summary>
        private PasswordManagerProFilterMode currentFilterMode;

        #endregion

        #region Constructor
        public SelectPMProEntryWindow(CredentialsConnection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private SelectPMProEntryWindow(CredentialsConnection connection, Builder builder)
            : base(builder.GetRawOwnedObject("SelectPMProEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            // Populate Filter ComboBox
            WidgetUtils.PopulateLocalized<PasswordManagerProFilterMode>(cbFilterType, mode => mode == PasswordManagerProFilterMode.All);

            // The visibility function is installed before the first load so that the initial rows
            // already pass through the filter.
            filterStore.VisibleFunc = OnTreeViewContactFilterFunc;

            // Raises the refresh button's click so that its connected handler runs while the
            // dialog is being built.
            butRefresh.Click();
        }
        #endregion

        //--------

        #region Properties
        private PMProCredentialInfo SelectedPMCredential
        {
            get
            {
                // Resource rows carry null in the value column, so the `as` cast returns null for
                // them as well as for no selection, and only account rows count as selected.
                if (treeVault.Selection.GetSelected(out ITreeModel model, out var treeIter))
                {
                    return model.GetValue(treeIter, PMPROENTRY_VALUE_COLUMN) as PMProCredentialInfo;
                }

                return null;
            }
        }

        private string PMProWebUrlWithPort
        {
            get
            {
                // With resolution off, the configured URL is used as is and only the port is
                // added.
                if (!OptionManager.Options.ResolvePMProURLIntoIPAddress)
                {
                    return StringUtils.AddPortToURL(connection.PMProWebUrl, connection.PMProPort);
                }

                try
                {
                    var uri = new Uri(connection.PMProWebUrl);

                    if (PingManager.GetResolvedConnetionIPAddress(uri.Host, out var ip))
                    {
                        // This rewrites the shared connection's URL in place, so later reads
                        // already see the IP address. Replace swaps every occurrence of the host
                        // text in the URL, not just the authority.
                        connection.PMProWebUrl = connection.PMProWebUrl.Replace(uri.Host, ip.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Any failure, such as a malformed URL that Uri rejects, is shown and logged,
                    // and an empty string is returned in place of a URL.
                    UIManager.ShowErrorMessage(e.Message);
                    LogManager.LogSilentError(e);
                    return string.Empty;
                }

                return StringUtils.AddPortToURL(connection.PMProWebUrl, connection.PMProPort);
            }
        }
        #endregion

        //--------

        #region Methods

        private void LoadItemsInTreeView()
        {
            Kernel.UIService.ShowWaitProgress(string.Empty);

            // The resources come back as key/value pairs: the key is the resource ID and the value
            // is its display name.
            var resources = PMProManager.GetResources(PMProWebUrlWithPort, connection.PMProAuthToken);

            if (ArrayUtils.IsNullOrEmpty(resources))
            {
                UIManager.HideWaitProgress();
                return;
            }

            foreach (var pmProResource in resources)
            {
                // Resource rows get null in the value column, which is what the filter and the
                // selection use to tell them apart from accounts.
                var resourceEntry = entryStore.AppendValues(pmProResource.Value, ImageResources.NavAllSmall.ToPixbuf(), null);

                // There is one accounts request per resource, and each call re-evaluates
                // PMProWebUrlWithPort, including any DNS resolution.
                var accounts = PMProManager.GetAccounts(PMProWebUrlWithPort, pmProResource.Key, connection.PMProAuthToken);

                foreach (var pmProAccount in accounts)
                {
                    var credentialInfo = new PMProCredentialInfo
                    {
                        ResourcesID = pmProResource.Key,
                        ResourcesName = pmProResource.Value,
                        AccountID = pmProAccount.Key,
                        AccountName = pmProAccount.Value
                    };

                    // Each account becomes a child of its resource row, and the full info object
                    // is stored in column 2 for later retrieval by the selection.
                    entryStore.AppendValues(resourceEntry, credentialInfo.AccountName, ImageResources.CredentialPMProSmall.ToPixbuf(), credentialInfo);
                }
            }

            UIManager.HideWaitProgress();
        }

        #endregion

        //--------

        #region Event Handlers

        private void OnRefreshEntries(object sender, EventArgs args)
        {
            UIManager.ShowWaitProgress(MsgResources.ConnectingToPasswordManagerPro + "...");

            // The search text is cleared before reloading so that a stale query does not hide the
            // freshly loaded rows.
            txtSearch.Text = string.Empty;
            entryStore.Clear();
            LoadItemsInTreeView();
            // Refilter re-evaluates every row against the cleared search and the current filter
            // mode.
            filterStore.Refilter();
            treeVault.ExpandAll();

            UIManager.HideWaitProgress();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            filterStore.Refilter();
            treeVault.ExpandAll();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // OK is enabled only when an account row is selected, because resource rows yield
            // null.
            butOk.Sensitive = SelectedPMCredential != null;
        }

        private void OnFilterTypeChanged(object sender, EventArgs args)
        {
            if (cbFilterType.GetActiveIter(out var treeIter))
            {
                // Stores the mode and refilters the rows right away.
                currentFilterMode = (PasswordManagerProFilterMode)cbFilterType.Model.GetValue(treeIter, FILTERMODE_VALUE_COLUMN);
                filterStore.Refilter();
                treeVault.ExpandAll();
            }
        }

        private void OnExpendAll(object sender, EventArgs args)
        {
            treeVault.ExpandAll();
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            treeVault.CollapseAll();
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Double-clicking a row confirms the dialog only when that row is an account, since
            // that is the only case where OK is enabled.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }

        #endregion

        //--------

        #region Filter

        private bool OnTreeViewContactFilterFunc(ITreeModel model, TreeIter iter)
        {
            var valid = true;

            // The comparison is a case-insensitive substring test. An empty search makes
            // Contains("") true, so every named row matches; for example, searching "db" matches a
            // row named "ProdDB".
            var match = (model.GetValue(iter, PMPROENTRY_NAME_COLUMN) as string)?.ToUpper().Contains(txtSearch.Text.ToUpper()) ?? false;
            var pmProEntry = model.GetValue(iter, PMPROENTRY_VALUE_COLUMN) as PMProCredentialInfo;

            switch (currentFilterMode)
            {
                case PasswordManagerProFilterMode.All:
                case PasswordManagerProFilterMode.EntriesOnly:
                    // In these modes, resource rows always stay visible and account rows are shown
                    // only when their name matches.
                    valid = match || pmProEntry == null;
                    break;

                case PasswordManagerProFilterMode.FolderOnly:
                    // Here account rows always stay visible, while resource rows must match the
                    // search to be shown.
                    valid = match || pmProEntry != null;
                    break;

                case PasswordManagerProFilterMode.EntriesInFolders:

                    var entryMatch = false;
                    // Only direct children are scanned: a row stays visible if its own name
                    // matches or if any child's name matches, and the loop stops at the first
                    // matching child.
                    if (model.IterHasChild(iter))
                    {
                        for (int i = 0; i < model.IterNChildren(iter); i++)
                        {
                            if (!model.IterNthChild(out var childIter, iter, i))
                            {
                                continue;
                            }

                            entryMatch = (model.GetValue(childIter, PMPROENTRY_NAME_COLUMN) as string)?.ToUpper().Contains(txtSearch.Text.ToUpper()) ?? false;

                            if (entryMatch)
                            {
                                break;
                            }
                        }
                    }

                    valid = entryMatch || match;
                    break;
            }

            return valid;
        }

        #endregion
    }
}

/*
 * Shows a modal dialog that lists PMPro resources, each with its accounts as child rows, and lets
 * the user pick one account. The rows are fetched through PMProManager using the connection's URL,
 * port and auth token. A TreeModelFilter over the store shows or hides rows based on the search
 * text and the mode picked in the combo box, and each change to either refilters and expands the
 * tree. The picked account is exposed through four string properties read from the selected row,
 * and OK is enabled only while an account row is selected.
 */
namespace Client.Windows.Select
{
    using System;
    using System.Linq;
    using Client.Helpers;
    using Client.Utils;
    using Daldevel.RemoteDesktopManager;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Gtk;

    public class SelectPMProEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// The name and value columns index the entry store, whose column 1 holds the icon, while
        /// FILTERMODE_VALUE_COLUMN indexes the filter combo's own model.
        /// </summary>
        private const int PMPROENTRY_NAME_COLUMN = 0;
        private const int FILTERMODE_VALUE_COLUMN = 1;
        private const int PMPROENTRY_VALUE_COLUMN = 2;

        [Builder.ObjectAttribute]
        private readonly Button butOk;

        [Builder.ObjectAttribute]
        private readonly Button butRefresh;

        [Builder.ObjectAttribute]
        private readonly ComboBox cbFilterType;

        [Builder.ObjectAttribute]
        private readonly Label lblTitle;

        [Builder.ObjectAttribute]
        private readonly SearchEntry txtSearch;

        [Builder.ObjectAttribute]
        private readonly TreeStore entryStore;

        [Builder.ObjectAttribute]
        private readonly TreeModelFilter filterStore;

        [Builder.ObjectAttribute]
        private readonly TreeView treeVault;

        /// <summary>
        /// PMProWebUrlWithPort can overwrite this connection's PMProWebUrl with a resolved IP
        /// address.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection;

        /// <summary>
        /// ShowAll is left out of the combo at construction, so this starting value lasts only
        /// until the user picks a mode.
        /// </summary>
        private PasswordManagerProFilterMode currentFilterMode = PasswordManagerProFilterMode.ShowAll;

        /// <summary>Initializes a new instance of the <see cref="SelectPMProEntryWindow" /> class.</summary>
        /// <param name="connection">
        /// The connection.
        /// </param>
        public SelectPMProEntryWindow(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection)
            : this(connection, BuilderHelper.CreateBuilder(UIResources.SelectPMProEntryWindow))
        {
        }

        private SelectPMProEntryWindow(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection, Builder builder)
            : base(builder.GetRawOwnedObject("SelectPMProEntryWindow"))
        {
            // Autoconnect fills the builder-bound fields and hooks the handlers, so it must run
            // before any field is used below.
            builder.Autoconnect(this);
            builder.Translate(this);
            this.connection = connection;

            this.cbFilterType.PopulateLocalized<PasswordManagerProFilterMode>(exclude: mode => mode == PasswordManagerProFilterMode.ShowAll);

            // Runs for each row. A row's name matches if it contains the search text, ignoring
            // case; empty search text matches every named row, and a null name never matches. A
            // resource row carries null in the value column and an account row carries its
            // credential info. GTK hides a child whenever its parent is hidden.
            this.filterStore.VisibleFunc = (model, iter) =>
            {
                var res = true;

                var isResourceVisible = (model.GetValue(iter, PMPROENTRY_NAME_COLUMN) as string)?.ToUpper()
                    .Contains(this.txtSearch.Text.ToUpper()) ?? false;

                var pmProCredentialInfo = model.GetValue(iter, PMPROENTRY_VALUE_COLUMN) as PMProCredentialInfo;

                switch (currentFilterMode)
                {
                    // Resource rows always stay visible, and account rows show only when their
                    // names match.
                    case PasswordManagerProFilterMode.ShowAll:
                    case PasswordManagerProFilterMode.Resource:
                        res = isResourceVisible || pmProCredentialInfo is null;
                        break;

                    // Account rows always pass, but resource rows show only when their names
                    // match, so accounts appear only under matching resources.
                    case PasswordManagerProFilterMode.Account:
                        res = isResourceVisible || pmProCredentialInfo is not null;
                        break;

                    // A resource row stays visible if its own name or any direct child's name
                    // matches, and each account is still tested on its own name. Example:
                    // searching "adm" keeps resource "Web" because of its child "admin", while its
                    // sibling "root" is hidden.
                    case PasswordManagerProFilterMode.ShowBoth:
                        var isAnAccountVisible = false;

                        if (model.IterHasChild(iter))
                        {
                            // Stops at the first matching child.
                            for (int i = 0; i < model.IterNChildren(iter); i++)
                            {
                                if (model.IterNthChild(out TreeIter child, iter, i))
                                {
                                    isAnAccountVisible = (model.GetValue(child, PMPROENTRY_NAME_COLUMN) as string)?.ToUpper()
                                        .Contains(this.txtSearch.Text.ToUpper()) ?? false;

                                    if (isAnAccountVisible)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        res = isAnAccountVisible || isResourceVisible;
                        break;
                }

                return res;
            };

            // Emits the refresh button's click so the entries are loaded as the dialog is built.
            this.butRefresh.Click();
        }

        /// <summary>
        /// These four properties return an empty string when no row is selected or when a resource
        /// row is selected.
        /// </summary>
        public string ResourceName => this.SelectedPMCredential?.ResourcesName ?? string.Empty;

        public string ResourceID => this.SelectedPMCredential?.ResourcesID ?? string.Empty;

        public string AccountName => this.SelectedPMCredential?.AccountName ?? string.Empty;

        public string AccountID => this.SelectedPMCredential?.AccountID ?? string.Empty;

        /// <summary>Gets the current PMProEntry from the selection.</summary>
        private PMProCredentialInfo SelectedPMCredential
        {
            get
            {
                // GetSelected fails when nothing is selected. A selected resource row returns null
                // because its value column is null.
                if (!this.treeVault.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, PMPROENTRY_VALUE_COLUMN) as PMProCredentialInfo;
            }
        }

        /// <summary>Gets the WebUrl with Port.</summary>
        private string PMProWebUrlWithPort
        {
            get
            {
                // When resolution is off, the stored URL is returned with the port added.
                if (!OptionManager.Options.ResolvePMProURLIntoIPAddress)
                {
                    return connection.PMProWebUrl.AddPortToURL(connection.PMProPort);
                }
                try
                {
                    var uri = new Uri(connection.PMProWebUrl);

                    if (PingManager.GetResolvedConnetionIPAddress(uri.Host, out System.Net.IPAddress ipAddress))
                    {
                        // On a successful lookup, every occurrence of the host text in the stored
                        // URL is replaced with the IP address. Later reads therefore start from
                        // the IP address.
                        connection.PMProWebUrl = connection.PMProWebUrl.Replace(uri.Host, ipAddress.ToString());
                    }
                }
                catch (Exception e)
                {
                    // A URL that Uri cannot parse, or any other failure here, is shown and logged,
                    // and an empty URL is returned.
                    UIManager.ShowErrorMessage(e.Message);
                    LogManager.LogSilentError(e);
                    return string.Empty;
                }
                return connection.PMProWebUrl.AddPortToURL(connection.PMProPort);
            }
        }

        /// <summary>Loads the items in tree view.</summary>
        private void LoadItemsInTreeView()
        {
            UIService.ShowWaitProgress(string.Empty);

            // Each resource's Key is its ID and its Value is its display name. On a null or empty
            // result the progress is hidden and the store stays empty.
            var resources = PMProManager.GetResources(this.PMProWebUrlWithPort, connection.PMProAuthToken);

            if (resources.IsNullOrEmpty())
            {
                UIManager.HideWaitProgress();
                return;
            }


            foreach (var resource in resources)
            {
                // Resource rows store null as their value, which is how the filter and the
                // selection tell them apart from account rows.
                var resourcesIter = entryStore.AppendValues(resource.Value, ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.Black).ToPixbuf(), null);

                // The URL property is evaluated again for each resource, once per GetAccounts
                // call.
                foreach (var account in PMProManager.GetAccounts(PMProWebUrlWithPort, resource.Key, connection.PMProAuthToken))
                {
                    var pmProCredentialInfo = new PMProCredentialInfo()
                    {
                        ResourcesID = resource.Key,
                        ResourcesName = resource.Value,
                        AccountID = account.Key,
                        AccountName = account.Value
                    };

                    entryStore.AppendValues(resourcesIter, pmProCredentialInfo.AccountName, ImageResources.GetSvgSmallImage(SvgNames.PMPro, ImagePaletteType.Sun).ToPixbuf(), pmProCredentialInfo);
                }
            }

            UIManager.HideWaitProgress();
        }

        private void OnRefreshEntries(object sender, EventArgs args)
        {
            // The search text is cleared before reloading, so the new tree is first filtered with
            // an empty search. Refilter runs after the load and ExpandAll after that, so the
            // account rows are visible.
            UIManager.ShowWaitProgress(MsgResources.ConnectingToPasswordManagerPro + "...");
            this.txtSearch.Text = string.Empty;
            this.entryStore.Clear();
            this.LoadItemsInTreeView();
            this.filterStore.Refilter();
            this.treeVault.ExpandAll();
            UIManager.HideWaitProgress();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            this.filterStore.Refilter();
            this.treeVault.ExpandAll();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Only account rows carry credential info, so selecting a resource row disables OK.
            this.butOk.Sensitive = this.SelectedPMCredential is not null;
        }

        private void OnFilterTypeChanged(object sender, EventArgs args)
        {
            // If no combo entry is active, the current mode is kept.
            if (this.cbFilterType.GetActiveIter(out var iter))
            {
                // The stored mode changes here and the tree is refiltered right away.
                this.currentFilterMode = (PasswordManagerProFilterMode)this.cbFilterType.Model.GetValue(iter, FILTERMODE_VALUE_COLUMN);
                this.filterStore.Refilter();
                this.treeVault.ExpandAll();
            }
        }

        private void OnExpendAll(object sender, EventArgs args)
        {
            this.treeVault.ExpandAll();
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            this.treeVault.CollapseAll();
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Activating a row acts as OK only when OK is enabled, so activating a resource row
            // does nothing.
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }

        /// <summary>
        /// Stored in each account row. It carries the parent resource's ID and name along with the
        /// account's, so one selected row gives all four public properties.
        /// </summary>
        private class PMProCredentialInfo
        {
            public string AccountID { get; set; }

            public string AccountName { get; set; }

            public string ResourcesID { get; set; }

            public string ResourcesName { get; set; }
        }
    }
}

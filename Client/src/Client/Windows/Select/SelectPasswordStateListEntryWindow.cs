/*
 * Shows a modal picker of Passwordstate password lists. The constructor builds the dialog from its
 * builder definition, creates a PasswordstateReader from the credentials connection and fills the
 * tree. Every fill, whether initial, from the search box or from refresh, fetches the lists from
 * the reader again, keys each by its display text, sorts by that key and rebuilds the store under
 * a single root row. After the dialog closes the caller reads CurrentPasswordList; OK is enabled
 * only while the selected row carries a list with an ID other than -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Pages;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
    public class SelectPasswordStateListEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Store column that holds the RDMPasswordList object; column 0 is the display text and
        /// column 1 the icon, matching the order of values passed to AppendValues.
        /// </summary>
        private const int COLUMN_PASSWORDLISTITEM_VALUE = 2;
        [Builder.Object] private readonly Button butClear = null;
        [Builder.Object] private readonly Button butOk = null;
        [Builder.Object] private readonly Button butCollapseAll = null;
        [Builder.Object] private readonly Button butExpandAll = null;
        [Builder.Object] private readonly Entry txtSearch = null;
        [Builder.Object] private readonly Image imgHeader = null;
        [Builder.Object] private readonly Label lblHeader = null;
        [Builder.Object] private readonly TreeView treeVault = null;
        [Builder.Object] private readonly TreeStore storeVault = null;

        private readonly string credentialTarget;
        private readonly string username;
        private readonly string password;
        private readonly string selectedCredID;
        private TreePath selectedCredPath;
        private IKeeperRecord[] credentialsList;
        private string searchString;
        private readonly CyberArkSafe[] cyberArkSafes;
        private readonly CredentialsConnection credentialsConnection;
        private readonly PasswordstateReader passwordstateReader;

        public SelectPasswordStateListEntryWindow(ConnectionEngine engine, CredentialsConnection connectionCredentials)
            : this(engine, connectionCredentials, BuilderHelper.CreateBuilder())
        {
        }

        private SelectPasswordStateListEntryWindow(ConnectionEngine engine, CredentialsConnection connectionCredentials, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(SelectPasswordStateListEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            credentialsConnection = connectionCredentials;
            passwordstateReader = new PasswordstateReader(credentialsConnection);
            InitializeTree();
        }

        public RDMPasswordList CurrentPasswordList
        {
            get
            {
                // Returns null when nothing is selected, and also for the root row, whose item
                // column was stored as null, so the as cast yields null.
                return !treeVault.Selection.GetSelected(out var model, out var iter) ? null : model.GetValue(iter, COLUMN_PASSWORDLISTITEM_VALUE) as RDMPasswordList;
            }
        }

        public bool ShowClear
        {
            get => butClear.Visible;
            set => butClear.Visible = value;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // A missing list maps to -1: selecting the root row gives null, then -1, and OK stays
            // disabled, exactly as for a list whose PasswordListID is itself -1.
            butOk.Sensitive = (CurrentPasswordList?.PasswordListID ?? -1) != -1;
        }

        private void OnRowActivated(object sender, RowActivatedArgs e)
        {
            // Double-clicking a row confirms the dialog only when selecting that row would also
            // enable OK.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            // Re-queries the reader on each change instead of filtering the rows already shown.
            // The match tests Name, case-insensitively by upper-casing both sides, while the order
            // still comes from the ToString key; an empty search box keeps every list.
            var passwordLists = passwordstateReader
                .GetPasswordLists()
                .Select(pl => new KeyValuePair<string, RDMPasswordList>(pl.ToString(), pl))
                .Where(pl => pl.Value.Name.ToUpper().Contains(txtSearch.Text.ToUpper()))
                .OrderBy(kv => kv.Key)
                .ToArray();

            LoadItemsInTreeView(passwordLists);
        }

        private void InitializeTree()
        {
            // With no reader, the tree is left exactly as it is.
            if (passwordstateReader == null)
            {
                return;
            }

            var passwordLists = passwordstateReader
                .GetPasswordLists()
                .Select(pl => new KeyValuePair<string, RDMPasswordList>(pl.ToString(), pl))
                .OrderBy(kv => kv.Key)
                .ToArray();

            LoadItemsInTreeView(passwordLists);
        }

        private void LoadItemsInTreeView(KeyValuePair<string, RDMPasswordList>[] itemKeyValuePairs)
        {
            Kernel.UIService.ShowWaitProgress(string.Empty);            
            
            // Clearing first makes each call replace the whole tree, so successive searches never
            // pile up rows.
            storeVault.Clear();

            // The root row has a label and icon but a null item, which is what keeps it from being
            // chosen.
            var rootIter = storeVault.AppendValues(UIResources.lblPasswordList, ImageResources.GetSvgSmallImage(SvgNames.Passwordstate, ImagePaletteType.RdmColor).ToPixbuf(), null);
            
            foreach (var pw in itemKeyValuePairs)
            {
                // Each child shows the list's display text without its first character, uses the
                // list's own image, and keeps the list object in the item column for
                // CurrentPasswordList.
                storeVault.AppendValues(rootIter, pw.Value.ToString().Remove(0, 1), pw.Value.Image.ToPixbuf(), pw.Value);
            }

            treeVault.ExpandAll();
            
            UIManager.HideWaitProgress();
        }

        private void OnButRefresh(object sender, EventArgs args)
        {
            // Empties the search box so the reload shows every list unfiltered.
            txtSearch.Text = string.Empty;
            InitializeTree();
        }
    }
}

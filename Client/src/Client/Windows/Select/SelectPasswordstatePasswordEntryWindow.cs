/*
 * Offers a modal picker of individual Passwordstate password entries, with the same flow as the
 * list picker: build from the builder definition, create a PasswordstateReader from the engine and
 * credentials connection, then fill the tree. Each fill fetches the passwords again, pairs each
 * with its display text, sorts by that text and replaces the store with one root row holding every
 * match. CurrentPassword exposes the chosen RDMPassword, and OK stays disabled unless the selected
 * row carries a password whose ID is not -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectPasswordstatePasswordEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the store column that carries the RDMPassword; columns 0 and 1 hold the display
        /// text and the icon.
        /// </summary>
        private const int COLUMN_PASSWORDLISTITEM_VALUE = 2;
        [Builder.Object] private readonly Button butClear = null;
        [Builder.Object] private readonly Button butOk = null;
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
        private readonly string token;
        private readonly string url;
        private readonly string virtualAppName;
        private PasswordstateReader passwordstateReader;
        
        public SelectPasswordstatePasswordEntryWindow(ConnectionEngine engine, CredentialsConnection connectionCredentials)
            : this(engine, connectionCredentials, BuilderHelper.CreateBuilder())
        {
        }

        private SelectPasswordstatePasswordEntryWindow(ConnectionEngine engine, CredentialsConnection connectionCredentials, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(SelectPasswordstatePasswordEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            credentialsConnection = connectionCredentials;
            // This reader takes the engine as well as the connection; it has to exist before
            // InitializeTree runs, which otherwise leaves the tree empty.
            passwordstateReader = new PasswordstateReader(Engine, credentialsConnection);
            InitializeTree();
        }

        public RDMPassword CurrentPassword
        {
            get
            {
                // The root row stores a null item, so selecting it, or selecting nothing, yields
                // null here.
                return !treeVault.Selection.GetSelected(out var model, out var iter) ? null : model.GetValue(iter, COLUMN_PASSWORDLISTITEM_VALUE) as RDMPassword;
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Null maps to -1: the root row gives null, then -1, so OK is disabled, just as it is
            // for a password whose PasswordID is -1.
            butOk.Sensitive = (CurrentPassword?.PasswordID ?? -1) != -1;
        }

        private void OnRowActivated(object sender, RowActivatedArgs e)
        {
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            // Fetches the passwords afresh on every change and keeps those whose Name contains the
            // search text, ignoring case by upper-casing both sides; an empty box keeps all of
            // them.
            var passwordLists = passwordstateReader
                .GetPasswords()
                .Select(pl => new KeyValuePair<string, RDMPassword>(pl.ToString(), pl))
                .Where(pl => pl.Value.Name.ToUpper().Contains(txtSearch.Text.ToUpper()))
                .OrderBy(kv => kv.Key)
                .ToArray();

            LoadItemsInTreeView(passwordLists);
        }

        private void InitializeTree()
        {
            if (passwordstateReader == null)
            {
                return;
            }
            
            var passwordLists = passwordstateReader
                .GetPasswords()
                .Select(pl => new KeyValuePair<string, RDMPassword>(pl.ToString(), pl))
                .OrderBy(kv => kv.Key)
                .ToArray();

            LoadItemsInTreeView(passwordLists);
        }

        private void LoadItemsInTreeView(KeyValuePair<string, RDMPassword>[] itemKeyValuePairs)
        {
            // Removes the previous results so the tree reflects only this call's items.
            storeVault.Clear();

            var rootIter = storeVault.AppendValues(UIResources.lblPassword, ImageResources.GetSvgSmallImage(SvgNames.Passwordstate, ImagePaletteType.RdmColor).ToPixbuf(), null);
            
            foreach (var pw in itemKeyValuePairs)
            {
                // Each row shows the full display text, uses the generic credentials icon and
                // stores the password object for CurrentPassword.
                storeVault.AppendValues(rootIter, pw.Value.ToString(), ImageResources.GetSvgSmallImage(SvgNames.Credentials).ToPixbuf(), pw.Value);
            }

            treeVault.ExpandAll();
        }

        private void OnButRefresh(object sender, EventArgs args)
        {
            // Clears the filter before reloading so the refreshed tree lists every password.
            txtSearch.Text = string.Empty;
            InitializeTree();
        }
    }
}

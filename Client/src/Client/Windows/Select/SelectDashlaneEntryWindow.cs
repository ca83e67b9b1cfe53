/*
 * Shows a modal dialog that lists the accounts of a password vault object and exposes the chosen
 * one. Each account is stored as name, URL, note and the account object itself in a tree store,
 * which the view shows through a filter model. The constructor titles and ellipsizes the columns,
 * fills the store, installs a case-insensitive search filter, and then clicks refresh, which
 * rebuilds the store and refilters it. Search changes only refilter the rows already loaded.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Key = Gdk.Key;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using StaticResources = Daldevel.RemoteDesktopManager.Properties.StaticResources;

namespace Client.Windows.Select
{
    public class SelectDashlaneEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Model column indices; the first three are also used as indices into the tree view's
        /// columns when setting titles.
        /// </summary>
        const int MODEL_COLUMN_NAME = 0;
        const int MODEL_COLUMN_URL = 1;
        const int MODEL_COLUMN_NOTE = 2;
        const int MODEL_COLUMN_ACCOUNT = 3;

#pragma warning disable CS0649, CS0169
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView treeVault;
        [Builder.Object] private readonly TreeModelFilter storeFiltered;
        [Builder.Object] private readonly TreeStore storeVault;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;
#pragma warning restore CS0649, CS0169

        /// <summary>
        /// May be null, in which case the list stays empty.
        /// </summary>
        private readonly PasswordManagerAccess.Dashlane.Vault vault;

        public SelectDashlaneEntryWindow(PasswordManagerAccess.Dashlane.Vault vault)
            : this(vault, BuilderHelper.CreateBuilder())
        {
        }

        private SelectDashlaneEntryWindow(PasswordManagerAccess.Dashlane.Vault vault, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectDashlaneEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.vault = vault;

            // This assumes the view's columns are in the same order as the model's name, URL and
            // note columns.
            treeVault.Columns[MODEL_COLUMN_URL].Title = StaticResources.Url;
            treeVault.Columns[MODEL_COLUMN_NAME].Title = UIResources.lblName;
            treeVault.Columns[MODEL_COLUMN_NOTE].Title = UIResources.lblNote;

            // Ellipsizing applies only when the column's first cell renderer is a text renderer.
            if (treeVault.Columns[MODEL_COLUMN_URL].Cells[0] is CellRendererText urlTextCell)
            {
                urlTextCell.Ellipsize = Pango.EllipsizeMode.End;
            }

            if (treeVault.Columns[MODEL_COLUMN_NAME].Cells[0] is CellRendererText nameTextCell)
            {
                nameTextCell.Ellipsize = Pango.EllipsizeMode.End;
            }

            if (treeVault.Columns[MODEL_COLUMN_NOTE].Cells[0] is CellRendererText noteTextCell)
            {
                noteTextCell.Ellipsize = Pango.EllipsizeMode.End;
            }

            InitializeTree();

            // A null name, URL or note counts as empty text, so a row still matches on its other
            // fields. An empty search matches every row, since Contains("") is true.
            storeFiltered.VisibleFunc = (model, iter) =>
                (model.GetValue(iter, MODEL_COLUMN_NAME) as string ?? string.Empty).ToUpper().Contains(txtSearch.Text.ToUpper())
                || (model.GetValue(iter, MODEL_COLUMN_URL) as string ?? string.Empty).ToUpper().Contains(txtSearch.Text.ToUpper())
                || (model.GetValue(iter, MODEL_COLUMN_NOTE) as string ?? string.Empty).ToUpper().Contains(txtSearch.Text.ToUpper());

            // The refresh click rebuilds and refilters the list once the filter is in place.
            butRefresh.Click();
        }

        public PasswordManagerAccess.Dashlane.Account SelectedAccount
        {
            get
            {
                var sel = treeVault.Selection;

                // Returns the account object from column 3, or null when nothing is selected.
                return sel.GetSelected(out var model, out var iter)
                    ? model.GetValue(iter, MODEL_COLUMN_ACCOUNT) as PasswordManagerAccess.Dashlane.Account
                    : null;
            }
        }

        private void InitializeTree()
        {
            // The store is cleared first so that repeated refreshes do not duplicate rows.
            storeVault.Clear();

            if (this.vault == null) return;

            foreach (var dashlaneAccount in this.vault.Accounts)
            {
                storeVault.AppendValues(dashlaneAccount.Name, dashlaneAccount.Url, dashlaneAccount.Note,
                    dashlaneAccount);
            }
        }

        private void RefreshTree()
        {
            storeFiltered.Refilter();
            treeVault.ExpandAll();
        }

        private void OnButRefresh(object sender, EventArgs args)
        {
            InitializeTree();
            RefreshTree();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            RefreshTree();
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // OK is enabled only while an account row is selected.
            this.butOk.Sensitive = SelectedAccount != null;
        }
    }
}

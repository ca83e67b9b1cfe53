/*
 * Shows a modal list of online backup data sources and lets the user pick one or add a new name.
 * The caller fills the list with LoadDataSources and reads the choice through SelectedDataSource.
 * The OK button is enabled only while a non-empty row is selected.
 */
using System;
using System.Web;

using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Gtk;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Select
{
    public class SelectRDMOBackupDataSourceWindow : BaseModalDialog
    {
        public SelectRDMOBackupDataSourceWindow()
            : this(BuilderHelper.CreateBuilder(SourceFullPath))
        {

        }

        private SelectRDMOBackupDataSourceWindow(Builder builder)
            : base(builder.GetRawOwnedObject("SelectRDMOBackupDataSourceWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string SelectedDataSource
        {
            get
            {
                // This reads column 0 of the selected row and returns null when nothing is
                // selected.
                if (this.listDataSource.Selection.GetSelected(out TreeIter iter))
                {
                    return storeDataSource.GetValue(iter, MODEL_COLUMN_NAME) as string;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns false without touching the list when the manager yields null; an empty
        /// collection still returns true and leaves the list empty.
        /// </summary>
        public bool LoadDataSources()
        {
            var sources = OnlineBackupManager.GetBackupDataSources(false);
            if (sources == null)
            {
                return false;
            }
            foreach (var source in sources)
            {
                // Names are URL-decoded before display, so the stored and returned strings are the
                // decoded forms.
                this.storeDataSource.AppendValues(HttpUtility.UrlDecode(source));
            }

            return true;
        }

        #region constants
        private const int MODEL_COLUMN_NAME = 0;
        #endregion

        #region UI Controls

        [Builder.Object]
        private readonly TreeView listDataSource;
        [Builder.Object]
        private readonly Gtk.ListStore storeDataSource;
        [Builder.Object]
        private readonly Entry txtBackupName;
        [Builder.Object]
        private readonly Button butCreate;
        [Builder.Object]
        private readonly Button butOk;
        #endregion

        #region UI event
        private void OnCreate(object sender, EventArgs args)
        {
            if (string.IsNullOrWhiteSpace(txtBackupName.Text))
            {
                return;
            }


            // The typed name is added as entered, without URL-encoding, and then selected so that
            // OnSelectionChange can enable OK.
            var it = storeDataSource.AppendValues(txtBackupName.Text);
            listDataSource.Selection.SelectIter(it);
            // Activating the new row raises RowActivated, which runs OnSelect and confirms the
            // dialog when OK is enabled.
            listDataSource.ActivateRow(storeDataSource.GetPath(it), listDataSource.Columns[0]);
        }

        private void OnBackupNameChange(object sender, EventArgs args)
        {
            butCreate.Sensitive = !string.IsNullOrWhiteSpace(txtBackupName.Text);
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // Whitespace-only names cannot reach the list through OnCreate, but an empty selected
            // value still keeps OK disabled.
            butOk.Sensitive = !string.IsNullOrEmpty(SelectedDataSource);
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }

        #endregion
    }
}

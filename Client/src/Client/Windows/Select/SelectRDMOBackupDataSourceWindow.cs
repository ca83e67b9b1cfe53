using System;
using System.Linq;
using System.Web;

using Daldevel.RemoteDesktopManager.Properties;
namespace Client.Windows.Select
{
    using Client.Helpers;
    using Daldevel.RemoteDesktopManager.Managers;
    using Gtk;

    /// <summary>
    /// Window used to select a RDM Online backup data source
    /// </summary>
    public class SelectRDMOBackupDataSourceWindow : BaseModalDialog
    {
        /// <summary>
        /// The only model column, holding the decoded data source name.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;

        [Builder.ObjectAttribute]
        private readonly TreeView listDataSource;

        [Builder.ObjectAttribute]
        private readonly ListStore storeDataSource;

        [Builder.ObjectAttribute]
        private readonly Entry txtBackupName;

        [Builder.ObjectAttribute]
        private readonly Button butCreate;

        [Builder.ObjectAttribute]
        private readonly Button butOk;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectRDMOBackupDataSourceWindow" /> class.
        /// </summary>
        public SelectRDMOBackupDataSourceWindow()
            : this(BuilderHelper.CreateBuilder(UIResources.SelectRDMOBackupDataSourceWindow))
        {
        }

        private SelectRDMOBackupDataSourceWindow(Builder builder)
            : base(builder.GetRawOwnedObject("SelectRDMOBackupDataSourceWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);
        }

        /// <summary>
        /// Gets the the selected data source
        /// </summary>
        /// <returns>The selected data source</returns>
        public string SelectedDataSource =>
            this.listDataSource.Selection.GetSelected(out TreeIter iter) ? this.storeDataSource.GetValue(iter, MODEL_COLUMN_NAME) as string : null;

        /// <summary>
        /// Load data sources from the user backup account
        /// </summary>
        /// <returns>True if succeeded, otherwise false.</returns>
        public bool LoadDataSources()
        {
            // Null means the lookup failed. An empty array still succeeds and leaves the list
            // empty.
            string[] dataSources = OnlineBackupManager.GetBackupDataSources(false);

            if (dataSources == null)
            {
                return false;
            }

            // Rows are appended without clearing, so each call adds the whole list again.
            foreach (string str in dataSources)
            {
                // The backup name are url encoded by Online Backup Manager
                this.storeDataSource.AppendValues(HttpUtility.UrlDecode(str));
            }

            return true;
        }

        /// <summary>
        /// Create data source event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void OnCreate(object sender, EventArgs args)
        {
            // Whitespace-only names are ignored, which matches the create button's sensitivity. A
            // typed name is stored as entered, without decoding, and is not checked against
            // existing rows.
            if (string.IsNullOrWhiteSpace(this.txtBackupName.Text))
            {
                return;
            }

            // Create a new row, select it and activate it
            var iter = this.storeDataSource.AppendValues(this.txtBackupName.Text);
            // Selecting first makes OnSelectionChange enable OK. The activation that follows then
            // reaches OnSelect, which clicks OK.
            this.listDataSource.Selection.SelectIter(iter);
            this.listDataSource.ActivateRow(this.storeDataSource.GetPath(iter), this.listDataSource.Columns[MODEL_COLUMN_NAME]);
        }

        /// <summary>
        /// Backup account name change event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void OnBackupNameChange(object sender, EventArgs args)
        {
            // Update the create button states
            this.butCreate.Sensitive = !string.IsNullOrWhiteSpace(this.txtBackupName.Text);
        }

        /// <summary>
        /// Selection change event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void OnSelectionChange(object sender, EventArgs args)
        {
            // An empty name keeps OK disabled, the same as no selection.
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.SelectedDataSource);
        }

        /// <summary>
        /// Row activated event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Activating a row confirms only when a non-empty name is selected.
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}

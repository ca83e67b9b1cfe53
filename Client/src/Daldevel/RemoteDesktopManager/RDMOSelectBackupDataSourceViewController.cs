/*
 * Lets the user either pick an existing backup data source from a table or create a new one,
 * inside a dialog whose OK button belongs to DialogHost. LoadDataSources fills a one-column
 * DataTable from RDMOManager and publishes it through the key-value observed listModel.
 * AwakeFromNib binds the table column to that Url field and binds the OK button's Enabled state to
 * hasSelection. When OK is clicked, OnBeforeOKClick keeps the typed backup name only if the create
 * button started the click. SelectedDataSource then returns that name or, failing that, the
 * selected row.
 */
using System;
namespace Daldevel.RemoteDesktopManager
{
    using Daldevel.RemoteDesktopManager.Managers;
    using Foundation;
    using System.Linq;
    using AppKit;
    using Client;
using Daldevel.RemoteDesktopManager.Data.Models;
    using Daldevel.RemoteDesktopManager.Properties;
using Core.Forms;
    using Core;
    using Newtonsoft.Json;

    [Register ("RDMOSelectBackupDataSourceViewController")]
    public class RDMOSelectBackupDataSourceViewController : BaseViewController
    {
        public RDMOSelectBackupDataSourceViewController (IntPtr handle) : base (handle) { }

        [Export ("initWithCoder:")]
        public RDMOSelectBackupDataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        public RDMOSelectBackupDataSourceViewController() : base("RDMOSelectBackupDataSourceView", NSBundle.MainBundle)
        {

        }

        [Outlet]
        NSArrayController acList { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        NSTableView tvList { get; set; }

        /// <summary>
        /// Sets the create flag before clicking OK so OnBeforeOKClick keeps the entered name. OK is
        /// enabled first because its binding to hasSelection leaves it off when no row is selected.
        /// </summary>
        [Action("butCreate_Click:")]
        void butCreate_Click(NSObject sender)
        {
            _createNewBackupData = true;
            DialogHost.OKButton.Enabled = true;
            DialogHost.OKButton.PerformClick(this);
        }

        /// <summary>
        /// hasSelection is computed rather than stored, so this empty Will/Did pair is what makes
        /// the OK button binding re-read it.
        /// </summary>
        [Action("tvList_SelectionIndexesChanged:")]
        void tvList_SelectionIndexesChanged(NSObject sender)
        {
            WillChangeValue("hasSelection");
            DidChangeValue("hasSelection");
        }

        private string _backupName = null;
        [Export("backupName")]
        private string BackupName
        {
            get { return _backupName; }
            set
            {
                WillChangeValue("hasBackupName");
                WillChangeValue("backupName");
                _backupName = value;
                DidChangeValue("backupName");
                DidChangeValue("hasBackupName");
            }
        }

        [Export("hasBackupName")]
        private bool HasBackupName => !string.IsNullOrEmpty(_backupName);

        /// <summary>
        /// True when the array controller has at least one selected object.
        /// </summary>
        [Export("hasSelection")]
        private bool HasSelection => acList.SelectedObjects.Any();

        private DataTableModel _listModel;
        [Export("listModel")]
        DataTableModel ListModel
        {
            get { return _listModel; }
            set { WillChangeValue("listModel"); _listModel = value; DidChangeValue("listModel"); }
        }

        public override void AwakeFromNib()
        {
            DialogHost.OKButton.Title = UIResources.butSelect;
            DialogHost.OKButton.Bind("Enabled".ToNSString(), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            headerView.Title = UIResources.FrmRDMOSelectBackupDataSource_WizardTitle;
            headerView.Image = ImageResources.RibbonRDMOBackupLarge;

            ModelBinder.BindColumn(tvList, acList, new ColumnBinding
            {
                Name = "name",
                HeaderText = UIResources.gbName,
                DataPropertyName = "Url",
                Width = 560
            });
        }

        /// <summary>
        /// A null list from the manager yields an empty table instead of an exception. Each entry
        /// is URL-decoded, so a stored value with %20 is shown with a space.
        /// </summary>
        public void LoadDataSources()
        {
            var dataSources = RDMOManager.GetBackupDataSources();
            var dt = new DataTable();
            dt.Columns.Add(new DataColumn("Url"));

            if (dataSources != null)
            {
                foreach (var dataSource in dataSources)
                {
                    dt.Rows.Add(new[] { System.Web.HttpUtility.UrlDecode(dataSource) });
                }
            }
            // Assigning through the property raises the listModel notifications that the nib's
            // bindings observe.
            ListModel = new DataTableModel(dt);
        }

        /// <summary>
        /// Returns the typed backup name when it is non-empty, otherwise the Url of the first
        /// selected row, otherwise null. The casts expect each selected object to be a BindingNode
        /// wrapping one NSDictionary row.
        /// </summary>
        public string SelectedDataSource
        {
            get
            {
                if (!string.IsNullOrEmpty(_backupName))
                {
                    return _backupName;
                }
                
                if (acList.SelectedObjects.Any())
                {
                    return ((NSDictionary)((BindingNode)acList.SelectedObjects[0]).ContentObject)["Url"].ToString();
                }

                return null;
            }
        }

        new public RDMOSelectBackupDataSourceView View => (RDMOSelectBackupDataSourceView)base.View;

        /// <summary>
        /// Set only by butCreate_Click.
        /// </summary>
        private bool _createNewBackupData = false;
        /// <summary>
        /// On a plain select, clearing BackupName makes SelectedDataSource fall back to the table
        /// row. The setter also raises the hasBackupName notifications.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!_createNewBackupData)
            {
                BackupName = string.Empty;
            }
            return base.OnBeforeOKClick();
        }
    }
}

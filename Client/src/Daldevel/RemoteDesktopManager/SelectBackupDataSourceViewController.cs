/*
 * Backs the dialog that picks a backup data source from a table, or asks for a new backup. The OK
 * button is titled Select and is enabled through the hasSelection binding. The table selection
 * handler posts change notices so the binding reads that value again. SelectedDataSource returns
 * the backup name when one is set, or else the Name of the first selected row. OnBeforeOKClick
 * clears the backup name unless Create was clicked.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectBackupDataSourceViewController")]
    public class SelectBackupDataSourceViewController : BaseViewController
    {
        [Outlet]
        NSArrayController acList { get; set; }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        NSTableView tvList { get; set; }

        /// <summary>
        /// Disposes each outlet wrapper and sets it to null; the null checks let a second call pass
        /// over outlets already released.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (headerView != null)
            {
                headerView.Dispose ();
                headerView = null;
            }

            if (acList != null)
            {
                acList.Dispose ();
                acList = null;
            }

            if (tvList != null)
            {
                tvList.Dispose ();
                tvList = null;
            }
        }

        public SelectBackupDataSourceViewController (ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public SelectBackupDataSourceViewController (NSCoder coder) : base(coder)
        {
        }

        public SelectBackupDataSourceViewController (ConnectionEngine engine) : base(engine, "SelectBackupDataSourceView", NSBundle.MainBundle)
        {
        }

        public string SelectedDataSource
        {
            get
            {
                // Manage case where file is already selected vs new Backup File
                if (!string.IsNullOrEmpty (this.BackupName))
                {
                    return BackupName;
                }
                else if (this.acList.SelectedObjects.Any ())
                {
                    // Each selected object is a BindingNode whose content is a row dictionary, and
                    // the "Name" key matches the column that LoadDataSources creates.
                    return ((NSDictionary)(acList.SelectedObjects [0] as BindingNode).ContentObject) ["Name"].ToString ();
                }

                return null;
            }
        }

        public SelectBackupDataSourceView View
        {
            get
            {
                return (SelectBackupDataSourceView)base.View;
            }
        }

        [Export ("backupName")]
        string BackupName
        {
            get
            {
                return backupName;
            }
            // hasBackupName depends on backupName, so both keys are notified around the change.
            set
            {
                this.WillChangeValue ("backupName");
                this.WillChangeValue ("hasBackupName");
                backupName = value;
                this.DidChangeValue ("hasBackupName");
                this.DidChangeValue ("backupName");
            }
        }

        [Export ("hasBackupName")]
        bool HasBackupName
        {
            get
            {
                return !String.IsNullOrEmpty (BackupName);
            }
        }

        [Export ("hasSelection")]
        bool HasSelection
        {
            get
            {
                return acList.SelectedObjects.Any ();
            }
        }

        [Export ("listModel")]
        DataTableModel ListModel
        {
            get
            {
                return listModel;
            }
            set
            {
                this.WillChangeValue ("listModel");
                listModel = value;
                this.DidChangeValue ("listModel");
            }
        }

        /// <summary>
        /// Marks the choice as a new backup so OnBeforeOKClick keeps BackupName. It then enables
        /// OK, even with no row selected, and clicks it to go through the normal OK path.
        /// </summary>
        [Action ("butCreate_Click:")]
        void butCreate_Click (NSObject sender)
        {
            newBackup = true;
            DialogHost.OKButton.Enabled = true;
            DialogHost.OKButton.PerformClick (this);
        }

        /// <summary>
        /// hasSelection is computed from the array controller, so it must be announced by hand for
        /// the OK button to update.
        /// </summary>
        [Action ("tvList_SelectionIndexesChanged:")]
        void tvList_SelectionIndexesChanged (NSObject sender)
        {
            WillChangeValue ("hasSelection");
            DidChangeValue ("hasSelection");
        }

        string backupName;
        DataTableModel listModel;
        bool newBackup = false;

        public override void AwakeFromNib ()
        {
            DialogHost.OKButton.Title = UIResources.lblSelect;
            DialogHost.OKButton.Bind ("enabled".ToNSString (), this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            headerView.Title = StaticResources.DaldevelOnlineBackup;
            headerView.Image = ImageResources.RibbonRDMOBackupLarge;
            // Binds the table's only column to the "Name" property.
            ModelBinder.BindColumn (tvList, acList, new ColumnBinding () { Name = "colName", HeaderText = UIResources.lblName, DataPropertyName = "Name", Width = 500});
        }

        /// <summary>
        /// Sets ListModel to a table with a single "Name" column and no rows, which raises the
        /// listModel change notification.
        /// </summary>
        public void LoadDataSources ()
        {
            var backupFiles = new Core.DataTable ();

            backupFiles.Columns.Add (new Core.DataColumn ("Name"));

            ListModel = new DataTableModel (backupFiles);
        }

        public override bool OnBeforeOKClick ()
        {
            // Unless Create was clicked, clearing BackupName makes SelectedDataSource fall back to
            // the table selection.
            if (!newBackup)
            {
                this.BackupName = string.Empty;
            }
            return base.OnBeforeOKClick ();
        }
    }
}

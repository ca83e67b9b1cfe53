/*
 * Drives a dialog that diagnoses a SQLite database: either the offline cache of a data source or
 * the data source's own SQLite file. Each button handler resolves ConnectionString, does nothing
 * when it is blank, and hands the work to SQLiteHelper or ActionManager with a callback that
 * writes progress into Output. Output raises key-value change notifications, so the bound scroll
 * view text updates whenever a callback runs. Cache and DataSource are plain properties that must
 * be set before the nib loads, because AwakeFromNib reads Cache for the title and immediately runs
 * the repair action.
 */
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using System.Windows.Forms;
using System.Data.SQLite;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DiagnoseSQLiteOfflineCacheView")]
    public class DiagnoseSQLiteOfflineCacheView : BaseView
    {
        public DiagnoseSQLiteOfflineCacheView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public DiagnoseSQLiteOfflineCacheView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("DiagnoseSQLiteOfflineCacheViewController")]
    public class DiagnoseSQLiteOfflineCacheViewController : BaseViewController
    {
        #region UI Elements

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        private NSScrollView svOutput { get; set; }
        
        [Action("butAnalyseClick:")]
        void butAnalyseClick(NSObject sender)
        {
            // Check if all required fields have been picked up
            if (string.IsNullOrWhiteSpace(ConnectionString))
                return;

            // Analysis receives the cache flag and the engine's security provider as well as the
            // connection string. Each callback call replaces Output rather than appending to it.
            SQLiteHelper.PerformCacheAnalysis(ConnectionString, Cache, strOutput => Output = strOutput, DataSource.Engine.SecurityProvider);
        }

        [Action("butClearOutputClick:")]
        void butClearOutputClick(NSObject sender)
        {
            Output = string.Empty;
        }

        [Action("butDeleteClick:")]
        void butDeleteClick(NSObject sender)
        {
            // Check if all required fields have been picked up
            if (string.IsNullOrWhiteSpace(ConnectionString))
                return;

            // The builder is used only to pull the database file path out of the connection string
            // for the confirmation text.
            var sb = new SQLiteConnectionStringBuilder(ConnectionString);

            if (Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDeleteTheCacheFile, sb.DataSource), false, MessageBoxIcon.Warning))
            {
                // Deletion is handed the data source itself rather than the resolved connection
                // string.
                ActionManager.ClearOfflineCache(DataSource, strOutput => Output = strOutput);
            }
        }

        [Action("butRepairClick:")]
        void butRepairClick(NSObject sender)
        {
            // Check if all required fields have been picked up
            if (string.IsNullOrWhiteSpace(ConnectionString))
                return;

            SQLiteHelper.IntegrityCheckAndReindex(ConnectionString, Cache, strOutput => Output = strOutput);
        }
        [Action("butVaccuumClick:")]
        void butVaccuumClick(NSObject sender)
        {
            // Check if all required fields have been picked up
            if (string.IsNullOrWhiteSpace(ConnectionString))
                return;

            // Vacuum takes no cache flag, unlike analysis and repair.
            SQLiteHelper.Vacuum(ConnectionString, strOutput => Output = strOutput);
        }

        void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
            
            if (svOutput != null)
            {
                svOutput.Dispose();
                svOutput = null;
            }
        }

        #endregion

        #region UI Bindings Properties

        bool _cache;
        [Export("cache")]
        public bool Cache
        {
            get { return _cache; }
            set { _cache = value; }
        }

        /// <summary>
        /// Always false; it is exported only so that nib bindings can read a constant value.
        /// </summary>
        [Export("editable")]
        public bool Editable => false;

        BaseConnectionDataSource _ds;
        public BaseConnectionDataSource DataSource
        {
            get => _ds;
            set => _ds = value;
        }

        string _output;
        [Export("output")]
        public string Output
        {
            get { return _output; }
            set
            {
                WillChangeValue("output");
                _output = value;
                DidChangeValue("output");
            }
        }
        
        /// <summary>
        /// Resolves which database to open. With Cache set, it asks OfflineManager for the offline
        /// cache of DataSource. Otherwise only a SQLiteConnectionDataSource yields a string, and
        /// any other source, or a null one, gives null, which makes every button handler return
        /// early.
        /// </summary>
        string ConnectionString
        {
            get
            {
                if (Cache)
                {
                    return OfflineManager.ConnectionString(DataSource);
                }

                switch (DataSource)
                {
                    case SQLiteConnectionDataSource s:
                        return s.ConnectionString;
                    default:
                        return null;
                }
            }
        }

        #endregion

        public DiagnoseSQLiteOfflineCacheViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public DiagnoseSQLiteOfflineCacheViewController(NSCoder coder) : base(coder) { }

        public DiagnoseSQLiteOfflineCacheViewController() : base("DiagnoseSQLiteOfflineCacheViewController", NSBundle.MainBundle) { }

        public new DiagnoseSQLiteOfflineCacheView View => (DiagnoseSQLiteOfflineCacheView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeader.Image = ImageResources.RibbonCleanUpLogsLarge;
            // The title distinguishes diagnosing the offline cache from diagnosing a SQLite data
            // source.
            hvHeader.Title = Cache ? UIResources.FrmDiagnoseSQLiteOfflineCache_WizardTitle : UIResources.FrmDiagnoseOfflineCache_WizardTitle_SQLite;
            if (DialogHost != null) 
            {
                // The host dialog is reduced to a single Close button.
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }
            // Runs the integrity check and reindex as soon as the view loads, passing null as the
            // sender because the handler never reads it.
            butRepairClick(null);
        }
    }
}

/*
 * Runs checks and maintenance on an SQLite database and shows their log lines in a bound text
 * output. `Cache` decides which file is targeted: the offline cache of `DataSource`, or the
 * database of an SQLite data source itself. Each button resolves the connection string and stops
 * silently when none is available. It then hands `AppendLine` to the helper so that progress
 * accumulates in `Output`. `DataSource` and `Cache` must be set before the nib wakes, because
 * `AwakeFromNib` uses them for the title and to run an immediate repair.
 */
using System;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.CacheService;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DiagnoseSQLiteOfflineCacheView")]
    public class DiagnoseSQLiteOfflineCacheView : BaseView
    {
        public DiagnoseSQLiteOfflineCacheView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DiagnoseSQLiteOfflineCacheView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("DiagnoseSQLiteOfflineCacheViewController")]
    public partial class DiagnoseSQLiteOfflineCacheViewController : BaseViewController
    {
        #region Fields
        
        /// <summary>
        /// Backing text for the bound output view; it grows one line per message.
        /// </summary>
        string output;
        /// <summary>
        /// Chooses between the offline cache file (true) and the data source's own SQLite file
        /// (false).
        /// </summary>
        bool cache;

        public DiagnoseSQLiteOfflineCacheViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DiagnoseSQLiteOfflineCacheViewController(NSCoder coder) : base(coder)
        {
        }

        #endregion

        public DiagnoseSQLiteOfflineCacheViewController() : base("DiagnoseSQLiteOfflineCacheViewController", NSBundle.MainBundle)
        {
        }

        #region Outlets

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        NSScrollView svOutput { get; set; }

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

        #region Actions

        [Action("butAnalyseClick:")]
        private void butAnalyseClick(NSObject sender)
        {
            var connectionString = ConnectionString;

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return;
            }

            // The data source's security provider is passed along with the connection string and
            // the cache flag.
            SQLiteHelper.PerformCacheAnalysis(connectionString, Cache, AppendLine, DataSource.Engine.SecurityProvider);
        }

        [Action("butClearOutputClick:")]
        private void butClearOutputClick(NSObject sender)
        {
            Output = string.Empty;
        }

        [Action("butDeleteClick:")]
        private void butDeleteClick(NSObject sender)
        {
            var connectionString = ConnectionString;

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return;
            }

            // The builder is used only to extract the file path (`DataSource`), which is shown in
            // the confirmation message.
            var parser = new System.Data.SQLite.SQLiteConnectionStringBuilder(connectionString);

            if (Kernel.UIService.ShowConfirmationMessage(
                string.Format(Properties.MsgResources.AreYouSureYouWantToDeleteTheCacheFile, parser.DataSource),
                false, System.Windows.Forms.MessageBoxIcon.Hand))
            {
                // Deletion goes through `ActionManager` with the data source, not the connection
                // string, and reports through `AppendLine`.
                ActionManager.ClearOfflineCache(DataSource, AppendLine);
            }
        }

        [Action("butRepairClick:")]
        private void butRepairClick(NSObject sender)
        {
            var connectionString = ConnectionString;

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return;
            }

            SQLiteHelper.IntegrityCheckAndReindex(connectionString, Cache, AppendLine);
        }

        [Action("butVaccuumClick:")]
        private void butVaccuumClick(NSObject sender)
        {
            var connectionString = ConnectionString;

            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return;
            }

            SQLiteHelper.Vacuum(connectionString, AppendLine);
        }

        #endregion

        #region  Properties

        [Export("output")]
        public string Output
        {
            get { return output; }
            set
            {
                this.WillChangeValue("output");
                output = value;
                this.DidChangeValue("output");
            }
        }

        [Export("cache")]
        public bool Cache
        {
            get { return cache; }
            // Unlike `Output`, this setter raises no change notification, so views bound to
            // `cache` are not refreshed when code changes it.
            set
            {
                cache = value;
            }
        }

        [Export("editable")]
        public bool Editable => false;

        /// <summary>
        /// The actions report one line at a time; each is added under the previous output.
        /// </summary>
        private void AppendLine(string line)
        {
            // For example, with output "A" and line "B" the result is "A" + newline + "B". When
            // the output is empty, the result is just "B". Each call raises a change notification,
            // so the view updates line by line.
            Output = string.IsNullOrEmpty(Output) ? line : Output + Environment.NewLine + line;
        }

        public BaseConnectionDataSource DataSource { get; set; }

        public new DiagnoseSQLiteOfflineCacheView View => (DiagnoseSQLiteOfflineCacheView)base.View;

        private string ConnectionString
        {
            get
            {
                if (Cache)
                {
                    // In cache mode the path comes from `OfflineManager` for any data source type.
                    return OfflineManager.ConnectionString(DataSource);
                }

                // Outside cache mode, only an SQLite data source yields a string. Any other type
                // gives null, and the actions do nothing.
                var sqlDataSource = DataSource as SQLiteConnectionDataSource;
                return sqlDataSource?.ConnectionString;
            }
        }
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeader.Image = ImageResources.RibbonCleanUpLogsLarge;
            hvHeader.Title = Cache
                ? Properties.UIResources.FrmDiagnoseSQLiteOfflineCache_WizardTitle
                : Properties.UIResources.FrmDiagnoseOfflineCache_WizardTitle_SQLite;

            // The dialog host may be absent. When present, it is turned into a single Close
            // button.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Properties.UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            // Passing null as the sender runs the integrity check and reindex as soon as the
            // dialog opens, filling the output immediately.
            butRepairClick(null);
        }
    }



}

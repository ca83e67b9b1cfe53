using System;
using System.Data.SQLite;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.DataSources
{
    /// <summary>
    /// Analyses, repairs, vacuums or deletes a SQLite database: the data source's offline cache
    /// when Cache is set, else the SQLite data source's own file. Each helper replaces the output
    /// with its report. DataSource and Cache must be set before a button is used.
    /// </summary>
    public class DiagnoseSQLiteOfflineCacheWindow : BaseModalDialog
    {
        [Builder.Object] private readonly TextView txtOutput = null;

        public DiagnoseSQLiteOfflineCacheWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DiagnoseSQLiteOfflineCacheWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(DiagnoseSQLiteOfflineCacheWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.Shown += (sender, args) => this.Title = this.Cache ? UIResources.FrmDiagnoseSQLiteOfflineCache_WizardTitle : UIResources.FrmDiagnoseOfflineCache_WizardTitle_SQLite;
        }

        public bool Cache { get; set; }

        public BaseConnectionDataSource DataSource { get; set; }

        /// <summary>Null when the data source is not SQLite and Cache is not set: every button then does nothing.</summary>
        private string ConnectionString => this.Cache ? OfflineManager.ConnectionString(this.DataSource) : (this.DataSource as SQLiteConnectionDataSource)?.ConnectionString;

        private void SetOutput(string text)
        {
            this.txtOutput.Buffer.Text = text;
        }

        private void OnAnalyse(object sender, EventArgs args)
        {
            if (string.IsNullOrWhiteSpace(this.ConnectionString))
                return;

            SQLiteHelper.PerformCacheAnalysis(this.ConnectionString, this.Cache, this.SetOutput, this.DataSource.Engine.SecurityProvider);
        }

        private void OnClearOutput(object sender, EventArgs args)
        {
            this.SetOutput(string.Empty);
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (string.IsNullOrWhiteSpace(this.ConnectionString))
                return;

            var builder = new SQLiteConnectionStringBuilder(this.ConnectionString);
            if (UIManager.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDeleteTheCacheFile, builder.DataSource)))
            {
                ActionManager.ClearOfflineCache(this.DataSource, this.SetOutput);
            }
        }

        private void OnRepair(object sender, EventArgs args)
        {
            if (string.IsNullOrWhiteSpace(this.ConnectionString))
                return;

            SQLiteHelper.IntegrityCheckAndReindex(this.ConnectionString, this.Cache, this.SetOutput);
        }

        private void OnVacuum(object sender, EventArgs args)
        {
            if (string.IsNullOrWhiteSpace(this.ConnectionString))
                return;

            SQLiteHelper.Vacuum(this.ConnectionString, this.SetOutput);
        }
    }
}

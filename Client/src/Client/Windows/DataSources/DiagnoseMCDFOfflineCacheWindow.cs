using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.DataSources
{
    /// <summary>
    /// Analyses the data source's offline cache file, or deletes it; the results are appended to
    /// the output. DataSource must be set before a button is used.
    /// </summary>
    public class DiagnoseMCDFOfflineCacheWindow : BaseModalDialog
    {
        [Builder.Object] private readonly TextView txtOutput = null;

        public DiagnoseMCDFOfflineCacheWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DiagnoseMCDFOfflineCacheWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(DiagnoseMCDFOfflineCacheWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.Title = UIResources.FrmDiagnoseMCDFOfflineCache_WizardTitle;
        }

        public BaseConnectionDataSource DataSource { get; set; }

        private void WriteOutput(string text)
        {
            this.txtOutput.Buffer.Text += text + Environment.NewLine;
        }

        private void OnAnalyse(object sender, EventArgs args)
        {
            this.DataSource.OfflineEngine.PerformCacheAnalysis(this.WriteOutput);
        }

        private void OnClearOutput(object sender, EventArgs args)
        {
            this.txtOutput.Buffer.Text = string.Empty;
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (UIManager.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDeleteTheCacheFile, this.DataSource.OfflineEngine.OfflineFileName)))
            {
                ActionManager.ClearOfflineCache(this.DataSource, this.WriteOutput);
            }
        }
    }
}

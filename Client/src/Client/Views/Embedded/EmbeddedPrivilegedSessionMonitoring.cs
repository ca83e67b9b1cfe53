/*
 * Embeds a privileged session monitoring view for the engine's data source. It closes itself when
 * the active data source changes to a different one. The data source handler is attached in
 * OnShown and removed in Close, which also disposes the view.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Embedded;

public class EmbeddedPrivilegedSessionMonitoring : EmbeddedAvaloniaView<PrivilegedSessionMonitoringViewModel>
{
    public string CurrentDataSourceID { get; set; }
    public string OriginalDataSourceID { get; set; }

    public EmbeddedPrivilegedSessionMonitoring(ConnectionEngine engine, Connection connection) : base(
        engine,
        connection,
        new PrivilegedSessionMonitoringViewModel(engine))
    {
        // Both IDs start out equal. OnDataSourceChanged updates only the current one and closes
        // the view when the two differ.
        this.OriginalDataSourceID = engine.DataSource.IDString;
        this.CurrentDataSourceID = engine.DataSource.IDString;
        this.Title = UIResources.lblPrivilegedSessionMonitoring;
    }

    public override void Close()
    {
        base.Close();

        DataSourceManager.DataSourceChanged -= this.OnDataSourceChanged;

        this.Dispose();
    }

    void OnDataSourceChanged(object sender, DataSourceChangedEventArgs args)
    {
        this.CurrentDataSourceID = args.DataSource.IDString;

        if (this.OriginalDataSourceID != this.CurrentDataSourceID)
        {
            this.Close();
        }
    }

    protected override void OnShown()
    {
        DataSourceManager.DataSourceChanged += this.OnDataSourceChanged;

        base.OnShown();
    }
}

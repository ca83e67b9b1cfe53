/*
 * Abstract base for security management pages built on a native widget handle; it exposes the
 * engine's data source and lets subclasses ask listeners to reload by raising RefreshNeeded with
 * themselves as the argument.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Management
{
    public abstract class SecurityManagementView : BaseView
    {
        public event RefreshNeededEventHandler RefreshNeeded;

        protected SecurityManagementView(ConnectionEngine engine, nint raw) : base(engine, raw)
        {
        }

        public BaseConnectionDataSource DataSource => this.Engine.DataSource;

        public string PageName { get; set; }

        protected void OnRefreshNeeded()
        {
            this.RefreshNeeded?.Invoke(this);
        }

        public delegate void RefreshNeededEventHandler(SecurityManagementView view);
    }
}

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;

namespace Client.Views.Management
{
#nullable enable

    /// <summary>
    /// Base class for creating Security Management Dialogs.
    /// </summary>
    public class SecurityManagementView : Gtk.Container
    {
        /// <summary>
        /// Raised through OnRefreshNeeded so the containing dialog can reload its data.
        /// </summary>
        public delegate void RefreshNeededEventHandler(SecurityManagementView view);
        public event RefreshNeededEventHandler? RefreshNeeded;

        protected SecurityManagementView(System.IntPtr raw) : base(raw)
        {
        }

        /// <summary>
        /// DataSource stays null when the raw-only constructor is used, so derived views must allow
        /// for that.
        /// </summary>
        protected SecurityManagementView(BaseConnectionDataSource dataSource, System.IntPtr raw) : base(raw)
        {
            DataSource = dataSource;
        }

        public BaseConnectionDataSource? DataSource { get; set; }

        /// <summary>
        /// The engine form of the views built on an engine: the engine's data source is the view's.
        /// </summary>
        protected SecurityManagementView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, System.IntPtr raw) : this(engine?.DataSource, raw)
        {
        }

        public Daldevel.RemoteDesktopManager.Managers.ConnectionEngine? Engine => DataSource?.Engine;

        /// <summary>
        /// Name of the page.
        /// 
        /// This should be set by derived views and be unique accross descendant classes.
        /// </summary>
        public string? PageName { get; set; }

        /// <summary>
        /// Notify the container that refreshing is needed. This is mostly useful when the dialog is not modal and
        /// an action is done from within the view.
        /// </summary>
        protected void OnRefreshNeeded()
        {
            RefreshNeeded?.Invoke(this);
        }
    }

#nullable restore
}

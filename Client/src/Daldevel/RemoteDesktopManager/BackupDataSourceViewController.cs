using System;

using Foundation;

using Daldevel.RemoteDesktopManager.Business.DataSources;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The backup tab of the file data sources (XML, SQLite), over the "BackupDataSourceView" nib,
    /// whose bindings read the data source through ConnectionDataSource.
    /// </summary>
    [Register ("BackupDataSourceViewController")]
    public class BackupDataSourceViewController : BgalvoTecSourceViewController
    {
        public BackupDataSourceViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public BackupDataSourceViewController (NSCoder coder) : base (coder)
        {
        }

        public BackupDataSourceViewController (BaseConnectionDataSource dataSource)
            : base ("BackupDataSourceView", NSBundle.MainBundle, dataSource)
        {
        }

        /// <summary>
        /// The cast throws if the nib's root view is not a BackupDataSourceView.
        /// </summary>
        public new BackupDataSourceView View {
            get { return (BackupDataSourceView)base.View; }
        }
    }
}

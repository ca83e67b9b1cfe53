/*
 * Controller for the advanced tab of a DropBox connection, built with that connection's data
 * source, whose cache button passes the data source to the offline-cache diagnosis action.
 */
using System;

using Foundation;
using AppKit;
using MMTabBar;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DropBoxAdvancedTabViewController")]
    public class DropBoxAdvancedTabViewController : BgalvoTecSourceViewController
    {
        public DropBoxAdvancedTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public DropBoxAdvancedTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Gives the base class the registered view name, the main bundle and the data source
        /// together.
        /// </summary>
        public DropBoxAdvancedTabViewController(DropBoxConnectionDataSource dataSource)
            : base("DropBoxAdvancedTabView", NSBundle.MainBundle, dataSource)
        {
        }

        /// <summary>
        /// Runs for the butManageCacheClick: selector and ignores the sender.
        /// </summary>
        [Action("butManageCacheClick:")]
        private void ButManageCacheClick(NSObject sender)
        {
            Kernel.ActionService.DiagnoseOfflineCache(DataSource);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the loaded view is not a DropBoxAdvancedTabView.
        /// </summary>
        public new DropBoxAdvancedTabView View => (DropBoxAdvancedTabView)base.View;
    }
}

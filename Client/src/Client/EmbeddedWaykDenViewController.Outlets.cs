/*
 * Wires the view's nib outlets and the Launch and NewEntry actions, and releases the outlets. Both
 * actions build a Wayk connection from the machine selected in the tree through GetConnection.
 * Launch opens it directly; NewEntry passes it to AddSubConnection together with this view's
 * Connection.
 */
namespace Client
{
    using System;
    using AppKit;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Business.WaykDen;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.WaykDen.Credentials;
using Daldevel.WaykDen.Entities;
    using Foundation;
    using Client.Controls;

    public partial class EmbeddedWaykDenViewController
    {
        [Outlet]
        private ActionBar actionBar { get; set; }

        [Outlet]
        private NSOutlineView ovMachines { get; set; }

        [Outlet]
        private NSTreeController tcMachinesTree { get; set; }

        [Action("Launch:")]
        private void LaunchAction(NSObject sender) 
        {
            // Passing false asks GetConnection for a dynamic instance. Null means nothing is
            // selected or a group is selected, so nothing opens.
            var connection = this.GetConnection(false);
            if (connection == null) 
            { 
                return; 
            }

            ConnectionResult ignored = ConnectionManager.OpenConnection(connection);
        }

        [Action("NewEntry:")]
        private void NewEntryAction(NSObject sender)
        {
            // Passing true gives a regular connection instance, which AddSubConnection stores
            // instead of opening.
            var conn = this.GetConnection(true);

            if(conn == null)
            {
                return;
            }

            var ignored = Kernel.ActionService.AddSubConnection(this.Connection, conn, true);
        }

        /// <summary>
        /// Disposes each outlet that is set and then clears it, so a second call finds only nulls
        /// and does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.actionBar != null)
            {
                this.actionBar.Dispose();
                this.actionBar = null;
            }

            if (this.ovMachines != null)
            {
                this.ovMachines.Dispose();
                this.ovMachines = null;
            }

            if (this.tcMachinesTree != null)
            {
                this.tcMachinesTree.Dispose();
                this.tcMachinesTree = null;
            }
        }
    }
}

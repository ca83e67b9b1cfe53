/*
 * Snapshot of what a dashboard widget shows: arrays of access requests, connections, tasks and PAM
 * checkouts, each paired with a read-only count, plus two stored counts for vaults and the
 * personal checkout vault. Each count getter reads the length of its matching array, so those
 * counts always agree with the arrays. PersonalCheckoutCount and VaultCount are separate values
 * that must be set by whoever fills the object.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System.Diagnostics.CodeAnalysis;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardWidgetData
    {
        public AccessRequestEntity[] ApprovedAccessRequests { get; set; }

        public int ApprovedAccessRequestsCount
        {
            // A null array counts as 0 instead of throwing, so counts can be read before the
            // arrays are filled; every other count getter below follows the same pattern.
            get { return this.ApprovedAccessRequests?.Length ?? 0; }
        }

        public Connection[] BrokenConnections { get; set; }

        public int BrokenConnectionsCount
        {
            get { return this.BrokenConnections?.Length ?? 0; }
        }

        /// <summary>
        /// Connections has no count property, so any total must be taken from the array itself,
        /// allowing for null.
        /// </summary>
        public Connection[] Connections { get; set; }
        public ConnectionEngine Engine { get; set; }
        public Connection[] ExpiredConnections { get; set; }

        public int ExpiredConnectionsCount
        {
            get { return this.ExpiredConnections?.Length ?? 0; }
        }

        public Connection[] ExpiringConnections { get; set; }

        public int ExpiringConnectionsCount
        {
            get { return this.ExpiringConnections?.Length ?? 0; }
        }

        public DashboardTodoItem[] OverdueTasks { get; set; }

        public int OverdueTasksCount
        {
            get { return this.OverdueTasks?.Length ?? 0; }
        }

        public PamCheckout[] PAMCheckOuts { get; set; }

        public int PAMCheckOutsCount
        {
            get { return this.PAMCheckOuts?.Length ?? 0; }
        }

        public AccessRequestEntity[] PendingAccessRequests { get; set; }

        public int PendingAccessRequestsCount
        {
            get { return this.PendingAccessRequests?.Length ?? 0; }
        }

        /// <summary>
        /// Number of items in the Personal Checkout Vault
        /// </summary>
        public int PersonalCheckoutCount { get; set; }

        public DashboardTodoItem[] UpcomingTasks { get; set; }

        public int UpcomingTasksCount
        {
            get { return this.UpcomingTasks?.Length ?? 0; }
        }

        public RepositoryAccessRequestEntity[] VaultAccessRequests { get; set; }

        public int VaultAccessRequestsCount
        {
            get { return this.VaultAccessRequests?.Length ?? 0; }
        }

        /// <summary>
        /// Number of Vaults in the data source
        /// </summary>
        public int VaultCount { get; set; }
    }
}

/*
 * Modal dialog that lists one connection's pending PAM checkout requests that the current user may
 * approve, and lets the user process one. The constructor loads the list. Selecting a row enables
 * the detail button. Activating a row or pressing that button sends the selected checkout through
 * the request processing, which refreshes the vault UI and reloads the list. Each row keeps its
 * PamCheckout object in a hidden model column so the selection can be mapped back to it.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class PamConnectionPendingCheckoutsWindow : BaseModalDialog
    {
        /// <summary>
        /// The duration column index and the object column index must match the value order passed
        /// to AppendValues in RefreshData.
        /// </summary>
        private const int TREE_COLUMN_DURATION = 2;
        private const int MODEL_COLUMN_VALUE = 5;

        [UI] private readonly Label lblTitle;
        [UI] private readonly TreeView tvPendingCheckouts;
        [UI] private readonly TreeModelSort sortPendingCheckouts;
        [UI] private readonly ListStore storePendingCheckouts;
        [UI] private readonly Button butViewRequestDetail;

        private readonly Connection connection;
        private readonly PamConnection pamConnection;
        private readonly PamSubDataSource dataSource;

        public PamConnectionPendingCheckoutsWindow(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder(GetDialogPath()))
        {
        }

        private PamConnectionPendingCheckoutsWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject(nameof(PamConnectionPendingCheckoutsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            lblTitle.Text += $" '{connection.Name}'";
            // The duration column is sorted by the raw Duration in minutes, not by its formatted
            // text, and a row without a checkout counts as 0. For example, 90 compared with 120
            // gives a negative result, so 90 comes first in ascending order.
            sortPendingCheckouts.SetSortFunc(TREE_COLUMN_DURATION, (model, iter1, iter2) =>
            {
                var value1 = (model.GetValue(iter1, MODEL_COLUMN_VALUE) as PamCheckout)?.Duration ?? 0;
                var value2 = (model.GetValue(iter2, MODEL_COLUMN_VALUE) as PamCheckout)?.Duration ?? 0;
                return value1.CompareTo(value2);
            });
            pamConnection = connection.PAM;
            this.connection = connection;
            dataSource = EngineCurrencyManager.DataSourceEngine.DataSource.Pam;
            // This call must stay after the field assignments, because RefreshData reads
            // connection and dataSource.
            RefreshData();
        }

        private PamCheckout CurrentPamCheckout
        {
            get
            {
                // This returns null when no row is selected. The iter comes from the view's sorted
                // model, so the value is read through that same model.
                if (!tvPendingCheckouts.Selection.GetSelected(out var iter))
                {
                    return null;
                }

                return tvPendingCheckouts.Model.GetValue(iter, MODEL_COLUMN_VALUE) as PamCheckout;
            }
        }

        private void RefreshData()
        {
            // The store is cleared before the permission check, so a user who cannot approve sees
            // an empty list and repeated refreshes never duplicate rows.
            storePendingCheckouts.Clear();
            var checkoutManager = new PamCheckoutManager(EngineCurrencyManager.DataSourceEngine.DataSource.Pam);
            
            if (!connection.PAM.Permissions.CanApproveCheckoutRequest)
            {
                return;
            }
                
            // A checkout is listed only if it is pending and approvable, with the connection's
            // own-checkout permission deciding whether the user's own requests qualify.
            foreach (var pamCheckout in connection.PAM.Checkouts.Where(c => checkoutManager.CheckoutIsPending(c) && checkoutManager.CanApproveOthersOrOwnCheckout(c, connection.PAM.Permissions.CanApproveOwnCheckout)))
            {
                // Duration is stored in minutes, so 90 becomes a TimeSpan of 1 hour 30 minutes
                // before formatting. The start and end columns stay blank for fixed-duration
                // checkouts or when the data source lacks custom time frames.
                storePendingCheckouts.AppendValues(
                    pamCheckout.UserName,
                    pamCheckout.ApproverName,
                    FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(pamCheckout.Duration)),
                    pamCheckout.DurationMode == PamCheckoutDurationMode.FixedDuration || !dataSource.IsCheckoutCustomTimeFrameSupported ? string.Empty : pamCheckout.RequestDateTime.ToString(),
                    pamCheckout.DurationMode == PamCheckoutDurationMode.FixedDuration || !dataSource.IsCheckoutCustomTimeFrameSupported ? string.Empty : pamCheckout.RequestEndTime.ToString(),
                    pamCheckout
                );
            }
        }

        private void ProcessPamCheckout(PamCheckout currentCheckout)
        {
            if (currentCheckout == null)
            {
                return;
            }
            
            // Processing is refused while the connection already has an active checkout, which is
            // signalled by the first tuple item.
            if (PamCheckoutManager.HasActiveCheckout(pamConnection.Checkouts).Item1)
            {
                UIManager.ShowMessage(MsgResources.PamAlreadyCheckedOut);
                return;
            }

            // The connection's permissions are filled in only when the checkout has none, so
            // existing resolved permissions are kept.
            currentCheckout.ResolvedPermissions ??= pamConnection.Permissions;
            var shouldContinue = PAMManager.ProcessCheckoutRequest(currentCheckout, dataSource);
                
            // If processing reports false, nothing is refreshed.
            if (!shouldContinue)
            {
                return;
            }

            UIManager.ShowWaitProgress(UIResources.lblProcessing);
            PamVaultManager.RefreshUI(new PamAccountViewModel(connection));
            RefreshData();
            UIManager.HideWaitProgress();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // The detail button is usable only while a row is selected.
            butViewRequestDetail.Sensitive = CurrentPamCheckout != null;
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Row activation and the detail button take the same path.
            ProcessPamCheckout(CurrentPamCheckout);
        }

        private void OnViewRequestDetail(object sender, EventArgs args)
        {
            ProcessPamCheckout(CurrentPamCheckout);
        }
    }
}

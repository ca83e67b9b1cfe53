/*
 * Lists the pending checkout requests on a connection's PAM data that the current user may
 * approve, and lets the user process one. The constructor loads the dialog from a builder, adds
 * the connection name to the title, installs a numeric sort for the duration column, stores its
 * references and fills the list store through RefreshData. Activating a row or pressing the detail
 * button sends the selected checkout to ProcessPamCheckout. That method stops if an active
 * checkout already exists, hands the request to PAMManager, then refreshes the vault UI and
 * reloads the list.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.PamDashboard;
using Gtk;

namespace Client.Windows
{
    public class PamConnectionPendingCheckoutsWindow : BaseModalDialog
    {
        /// <summary>
        /// Sort column id for the duration column; the custom sort function below compares raw
        /// minutes instead of the displayed text.
        /// </summary>
        private const int TREE_COLUMN_DURATION = 2;
        /// <summary>
        /// Store index of the PamCheckout object itself; it is the sixth value appended in
        /// RefreshData, after five display strings.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 5;

        [UI] private readonly Label lblTitle;
        [UI] private readonly TreeView tvPendingCheckouts;
        [UI] private readonly TreeModelSort sortPendingCheckouts;
        [UI] private readonly ListStore storePendingCheckouts;
        [UI] private readonly Button butViewRequestDetail;
        
        private readonly Connection connection;
        private readonly Daldevel.RemoteDesktopManager.Business.PamConnection pamConnection;
        private readonly PamSubDataSource dataSource;

        /// <summary>
        /// Reads through the view's model, so the row comes from the sort model rather than
        /// directly from the store; yields null when no row is selected.
        /// </summary>
        private PamCheckout CurrentPamCheckout
        {
            get
            {
                if (tvPendingCheckouts.Selection.GetSelected(out TreeIter iter))
                {
                    return tvPendingCheckouts.Model.GetValue(iter, MODEL_COLUMN_VALUE) as PamCheckout;
                }

                return null;
            }
        }

        public PamConnectionPendingCheckoutsWindow(ConnectionEngine engine, Connection connection) : this(engine, connection, BuilderHelper.CreateBuilder()) { }

        private PamConnectionPendingCheckoutsWindow (ConnectionEngine engine, Connection connection, Builder builder) : base(engine, builder.GetRawOwnedObject("PamConnectionPendingCheckoutsWindow"))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
            lblTitle.Text += " '" + connection.Name + "'";

            // A missing checkout counts as 0, so a 90-minute request sorts after a 45-minute one
            // however the durations are formatted.
            sortPendingCheckouts.SetSortFunc(TREE_COLUMN_DURATION, (model, iter1, iter2) => 
            {
                var value1 = ((PamCheckout)model.GetValue(iter1, MODEL_COLUMN_VALUE))?.Duration ?? 0;
                var value2 = ((PamCheckout)model.GetValue(iter2, MODEL_COLUMN_VALUE))?.Duration ?? 0;

                return value1.CompareTo(value2);
            });

            pamConnection = connection.PAM;
            this.connection = connection;
            dataSource = Engine.DataSource.Pam;

            // Runs last because RefreshData reads connection and dataSource.
            RefreshData();
        }
        
        private void RefreshData()
        {
            // Clearing first keeps repeated refreshes from duplicating rows, and leaves the list
            // empty when the user cannot approve requests.
            storePendingCheckouts.Clear();
            
            var checkoutManager = new PamCheckoutManager(dataSource);

            if (!connection.PAM.Permissions.CanApproveCheckoutRequest)
            {
                return;
            }

            // Own requests are included only when CanApproveOwnCheckout allows it.
            foreach (var pamCheckout in connection.PAM.Checkouts.Where(c => checkoutManager.CheckoutIsPending(c) && checkoutManager.CanApproveOthersOrOwnCheckout(c, connection.PAM.Permissions.CanApproveOwnCheckout)))
            {
                // Start and end times stay blank when the checkout has no duration mode or the
                // data source lacks custom time frames.
                storePendingCheckouts.AppendValues(pamCheckout.UserName, pamCheckout.ApproverName, FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(pamCheckout.Duration)), (pamCheckout.DurationMode == PamCheckoutDurationMode.None || !dataSource.IsCheckoutCustomTimeFrameSupported) ? string.Empty : pamCheckout.RequestDateTime.ToString(), (pamCheckout.DurationMode == PamCheckoutDurationMode.None || !dataSource.IsCheckoutCustomTimeFrameSupported) ? string.Empty : pamCheckout.RequestEndTime.ToString(), pamCheckout);
            }
        }

        private void ProcessPamCheckout(PamCheckout currentCheckout)
        {
            if (currentCheckout is null)
            {
                return;
            }

            // Item1 of the returned tuple flags an existing active checkout.
            if (PamCheckoutManager.HasActiveCheckout(pamConnection.Checkouts).Item1)
            {
                UIManager.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.PamAlreadyCheckedOut);
                return;
            }

            // Falls back to the connection's permissions only when the checkout has none of its
            // own.
            currentCheckout.ResolvedPermissions ??= pamConnection.Permissions;

            // If the request is not processed, nothing is refreshed.
            if (!PAMManager.ProcessCheckoutRequest(currentCheckout, dataSource))
            {
                return;
            }

            UIManager.ShowWaitProgress(Daldevel.RemoteDesktopManager.Properties.UIResources.lblProcessing);
            PamVaultManager.RefreshUI(Engine, new PamAccountViewModel(connection));
            
            RefreshData();
            UIManager.HideWaitProgress();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // Enables the detail button only while a row is selected.
            butViewRequestDetail.Sensitive = CurrentPamCheckout is not null;
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            ProcessPamCheckout(CurrentPamCheckout);
        }

        private void OnViewRequestDetail(object sender, EventArgs args)
        {
            ProcessPamCheckout(CurrentPamCheckout);
        }
    }
}

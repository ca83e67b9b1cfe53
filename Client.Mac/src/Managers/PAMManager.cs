/*
 * Drives the privileged-access checkout flows of the Mac client: approving or denying a pending
 * checkout, checking one back in, and picking a brokered credential. Each flow shows a sheet
 * dialog and copies the user's choices onto the checkout object. UpdatePAMStatus then sends the
 * new status through the connected data source, but only when it is an RDMSConnectionDataSource.
 * The approve and check-in flows finish by reloading the embedded dashboard HTML.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Server = Daldevel.Server;
using Client;
using Daldevel.Server.ApiWrapper.Models.Pam.Dto;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PAMManager
    {
        #region public methods

        /// <summary>
        /// A null checkout or a non-administrator returns before any dialog is shown.
        /// </summary>
        public static void ApprovePAM(Server.Pam.Dto.PamCheckout pamCheckout)
        {
            // not an admin? do nothing
            if (pamCheckout == null || !SecurityManager.IsAdministrator)
            {
                return;
            }

            var c = new PromptPAMCheckoutApprovalViewController(pamCheckout, false);
            var result = DialogHelper.RunSheetForController(c);

            if (result == DialogResult.Cancel)
            {
                // Cancel leaves the checkout untouched and also skips the dashboard reload at the
                // end.
                return;
            }

            // The message and duration are copied before the switch so that both approval and
            // denial send them. A result other than OK or No still changes these fields but sends
            // nothing.
            pamCheckout.ApproverMessage = c.ApproverMessage;
            pamCheckout.Duration = c.Duration;

            switch (result)
            {
                case DialogResult.OK:
                    // Approval stamps the current UTC time, as check-in does.
                    pamCheckout.CheckInDateTime = DateTime.UtcNow;
                    UpdatePAMStatus(pamCheckout, Server.Managers.Pam.Enums.CheckoutStatus.Approved);
                    break;
                case DialogResult.No:
                    UpdatePAMStatus(pamCheckout, Server.Managers.Pam.Enums.CheckoutStatus.Denied);
                    break;
            }

            EmbeddedViewManager.FreEmbeddedDashboard.DashboardRootView.LoadHtml(false);
        }

        /// <summary>
        /// Unlike ApprovePAM, there is no null or administrator check here. The dashboard reloads
        /// whatever the dialog returns.
        /// </summary>
        public static void CheckInPAM(Server.Pam.Dto.PamCheckout pamCheckout)
        {
            var c = new PromptPAMCheckoutApprovalViewController(pamCheckout, true);
            var result = DialogHelper.RunSheetForController(c);

            if (result == DialogResult.OK)
            {
                pamCheckout.CheckInDateTime = DateTime.UtcNow;
                UpdatePAMStatus(pamCheckout, Server.Managers.Pam.Enums.CheckoutStatus.CheckedIn);
            }

            EmbeddedViewManager.FreEmbeddedDashboard.DashboardRootView.LoadHtml(false);
        }

        /// <summary>
        /// Returns an (id, name) pair. Both are empty when there is no data source, the tree has no
        /// children, or the user does not confirm.
        /// </summary>
        public static ( string entryId, string entryName) SelectPAMCredentialFromPrompt()
        {
            if (ConnectionManager.DataSource == null)
            {
                return (string.Empty, string.Empty);
            }

            var pamDataSource = ConnectionManager.DataSource as RDMSConnectionDataSource;

            BrokeringTreeItem brokeringTreeItem;

            // The finally block hides the progress indicator even if fetching the tree throws.
            try
            {
                UIHelper.ShowProgress(MsgResources.GettingCredentialsFromDaldevelPasswordServer);
                // A data source of another type makes the tree null, which leads to the
                // no-passwords alert below.
                brokeringTreeItem = pamDataSource?.GetPamBrokeringTree();
            }
            finally
            {
                UIHelper.HideProgress();
            }

            if (brokeringTreeItem?.Children != null && brokeringTreeItem.Children.Count > 0)
            {
                using (SelectPAMEntryViewController model = new SelectPAMEntryViewController(brokeringTreeItem))
                {
                    var result = DialogHelper.RunSheetForController(model);
                    if (result == DialogResult.OK)
                    {
                        return (model.EntryID, model.EntryName);
                    }
                }
            }
            else
            {
                UIHelper.ShowAlert(MsgResources.NoPasswordsFound, null, null);
            }

            return (string.Empty, string.Empty);
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Does nothing when the data source is not RDMS or the checkout is null. Otherwise it sets
        /// the status and then sends the whole checkout.
        /// </summary>
        private static void UpdatePAMStatus(Server.Pam.Dto.PamCheckout pamCheckout, Server.Managers.Pam.Enums.CheckoutStatus status)
        {
            if (!(ConnectionManager.DataSource is RDMSConnectionDataSource ds) || pamCheckout == null)
            {
                return;
            }
            pamCheckout.Status = status;
            ds.CheckoutPamCredential(pamCheckout);
        }

        #endregion private methods
    }
}

/*
 * Answers checkout questions about a PAM account for the current user and starts cancel, check-in,
 * approval and checkout actions. The queries scan an account's checkout array for the first entry
 * in a given status and compare its UserID with the data source's user ID. The action methods use
 * those queries to find the checkout to act on, then hand it to PAMManager together with the data
 * source. The data source given to the constructor is the only state, and all instance methods
 * share it.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers.PamDashboard
{
    public class PamCheckoutManager
    {
        /// <summary>
        /// Supplies the current user for ownership checks, plus the reads and writes of checkouts.
        /// </summary>
        private readonly PamSubDataSource dataSource;

        public PamCheckoutManager(PamSubDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        /// <summary>
        /// Null or empty arrays give (false, null); otherwise only the first Active checkout is
        /// returned.
        /// </summary>
        public static (bool, PamCheckout) HasActiveCheckout(PamCheckout[] checkouts)
        {
            if (checkouts.IsNullOrEmpty())
            {
                return (false, null);
            }

            PamCheckout check = checkouts.FirstOrDefault(c => c.Status == PamCheckoutStatus.Active);

            return (check != null, check);
        }

        /// <summary>
        /// Same scan as HasActiveCheckout but for Revoking status, returning only the flag.
        /// </summary>
        public static bool HasCheckoutInRekovingState(PamCheckout[] checkouts)
        {
            if (checkouts.IsNullOrEmpty())
            {
                return false;
            }

            PamCheckout check = checkouts.FirstOrDefault(c => c.Status == PamCheckoutStatus.Revoking);

            return (check != null);
        }

        /// <summary>
        /// If the data source or its user is null, UserID is compared with null, so the checkout
        /// counts as another user's unless its UserID is itself null.
        /// </summary>
        public bool CanApproveOthersOrOwnCheckout(PamCheckout c, bool canApproveOwnCheckout)
        {
            return canApproveOwnCheckout || c.UserID != dataSource?.User?.ID;
        }

        public void CancelRequest(IPamAccountViewModel pa)
        {
            if (pa == null)
            {
                return;
            }

            (bool hasCheckoutPending, Guid? pendingCheckoutID) = CurrentUserHasPendingCheckout(pa.Checkouts);

            // Only a PendingApproval checkout whose UserID matches the current user is found, so
            // other users' requests are never cancelled here.
            if (hasCheckoutPending && pendingCheckoutID.HasValue)
            {
                PAMManager.CancelCheckout(pendingCheckoutID.Value, pa.FolderId, dataSource);
            }
        }

        public bool CanCheckIn(IPamAccountViewModel pa)
        {
            if(pa == null)
            {
                return false;
            }

            // Either the active checkout belongs to the current user, or some checkout is active
            // and the account's permissions allow a forced check-in.
            return IsCheckedOutByMe(pa.Checkouts) || (HasActiveCheckout(pa.Checkouts).Item1 && pa.Permissions.CanForceCheckin);
        }

        public void CheckIn(IPamAccountViewModel pa)
        {
            if(pa == null)
            {
                return;
            }

            (bool hasCheckout, PamCheckout check) = HasActiveCheckout(pa.Checkouts);

            if(!hasCheckout || check?.ID == null)
            {
                return;
            }

            // The checkout is fetched again by ID and folder, rather than passing the array entry,
            // before CheckInPAM receives it.
            PAMManager.CheckInPAM(dataSource.GetPamCheckoutById(check.ID, pa.FolderId), dataSource);
        }

        public bool CheckoutIsPending(PamCheckout checkout)
        {
            return checkout.Status == PamCheckoutStatus.PendingApproval;
        }

        public (bool, Guid?) CurrentUserHasPendingCheckout(PamCheckout[] checkouts)
        {
            if (checkouts.IsNullOrEmpty())
            {
                return (false, null);
            }

            // Returns the ID of the first checkout that is both PendingApproval and owned by the
            // current user.
            PamCheckout check = checkouts.FirstOrDefault(c => c.Status == PamCheckoutStatus.PendingApproval && c.UserID == dataSource?.User?.ID);

            return (check != null, check?.ID);
        }

        public PamCheckout GetActiveCheckoutByMe(PamCheckout[] checkouts)
        {
            if (checkouts.IsNullOrEmpty())
            {
                return null;
            }

            (bool hasCheck, PamCheckout check) = HasActiveCheckout(checkouts);

            // With no active checkout, or with one held by another user, the result is null.
            if (hasCheck && check.UserID == dataSource?.User?.ID)
            {
                return check;
            }

            return null;
        }

        public (bool, PamCheckout) HasCheckoutPendingUserCanApprove(IPamAccountViewModel pa)
        {
            if (pa == null || pa.Checkouts.IsNullOrEmpty())
            {
                return (false, null);
            }

            // Users without approval permission get (false, null) even when requests are pending.
            if (!pa.Permissions.CanApproveCheckoutRequest)
            {
                return (false, null);
            }

            // Picks the first pending checkout the user may approve. For example, if the first
            // pending one is the user's own and CanApproveOwnCheckout is false, it is skipped and
            // a later pending one from another user is returned.
            PamCheckout check = pa.Checkouts.FirstOrDefault(c => CheckoutIsPending(c) && CanApproveOthersOrOwnCheckout(c, pa.Permissions.CanApproveOwnCheckout));

            return (check != null, check);
        }

        public bool IsCheckedOutByMe(PamCheckout[] checkouts)
        {
            if (checkouts.IsNullOrEmpty())
            {
                return false;
            }

            (bool hasCheck, PamCheckout check) = HasActiveCheckout(checkouts);

            if (hasCheck)
            {
                return check.UserID == dataSource?.User?.ID;
            }

            return false;
        }

        public void StartApprovalProcess(IPamAccountViewModel pa)
        {
            if(pa == null)
            {
                return;
            }

            (bool hasCheckout, PamCheckout check) = HasCheckoutPendingUserCanApprove(pa);

            if(!hasCheckout || check?.ID == null)
            {
                return;
            }

            // As in CheckIn, the checkout is fetched again by ID and folder before
            // ProcessCheckoutRequest receives it.
            PAMManager.ProcessCheckoutRequest(dataSource?.GetPamCheckoutById(check.ID, pa.FolderId), dataSource);
        }

        /// <summary>
        /// Returns the next action only on the BRAROVAN path; the other path creates the request itself
        /// and always returns null.
        /// </summary>
        public PamEntryNextAction StartCheckoutProcess(IPamAccountViewModel pa, Guid? userID, DataSourceSettings settings, bool isForGrantCheckout = false)
        {
            // pa.Id is required because it becomes the checkout's CredentialID and the BRAROVAN
            // account ID.
            if(pa == null || pa.Id == null)
            {
                return null;
            }

            try
            {
                if (dataSource.IsBRAROVAN)
                {
                    // BRAROVAN drives the whole flow itself and calls back into GetNextAction and
                    // Create.
                    return PAMManager.HandleCheckoutProcess((Guid)pa.Id, GetNextAction, Create, userID, settings, dataSource, isForGrantCheckout);
                }

                // Missing folder or account IDs fall back to their default values for this check.
                if (dataSource.IsPamAccountCheckedOutByAnotherUser(pa.FolderId.GetValueOrDefault(), pa.Id.GetValueOrDefault()) == true)
                {
                    UIManager.ShowMessage(MsgResources.ThisAccountIsAlreadyCheckedOutByAnotherUser);
                    return null;
                }

                // The next action for this view model is turned into a checkout by PAMManager. The
                // assignments below then tie it to this account and vault, with PendingApproval
                // status, before it is sent.
                PamCheckout check = PAMManager.GetPamCheckoutFromForm(GetNextAction(pa), userID, settings, dataSource);

                check.CredentialID = pa.Id ?? Guid.Empty;
                check.CredentialName = pa.Label;
                check.VaultId = pa.FolderId ?? Guid.Empty;
                check.Status = PamCheckoutStatus.PendingApproval;
                check.ResetPasswordOnCheckin = pa.ResetPasswordOnCheckin;
                // The returned object replaces the local one, so the data source's result is what
                // gets appended below.
                check = dataSource.CheckoutPamCredential(check);

                // Builds a new array from the existing checkouts (none when Checkouts is null)
                // plus the new one.
                pa.SetCheckouts([.. pa.Checkouts ?? Array.Empty<PamCheckout>(), check]);
                return null;
            }
            catch (UserCancelConnectionException)
            {
                // A user cancelling gives null with no message; any other exception shows its
                // message and also gives null.
                return null;
            }
            catch (Exception ex)
            {
                UIManager.ShowMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Callback passed to HandleCheckoutProcess to create the checkout; it returns null when
        /// there is no data source.
        /// </summary>
        private PamCheckout Create(PamCheckout checkout)
        {
            return dataSource?.CheckoutPamCredential(checkout);
        }

        /// <summary>
        /// Overload with the signature used as the BRAROVAN callback; the view-model overload below
        /// serves the other path.
        /// </summary>
        private PamEntryNextAction GetNextAction(Guid pamAccountId, bool isForGrantCheckout = false)
        {
            return dataSource?.GetPamNextAction(pamAccountId, isForGrantCheckout);
        }
        private PamEntryNextAction GetNextAction(IPamAccountViewModel pam)
        {
            return dataSource?.GetPamNextAction(pam);
        }
    }
}

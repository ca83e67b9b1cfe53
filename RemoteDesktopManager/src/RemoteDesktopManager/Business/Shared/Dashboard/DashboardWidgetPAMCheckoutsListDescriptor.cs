/*
 * Builds the dashboard card of PAM checkouts that are pending or approved, with one item for each
 * checkout the current user may see. GenerateList walks data.PAMCheckOuts in order and skips
 * entries without resolved permissions. It filters the rest through CanViewCheckout and gives each
 * kept entry a status block with an icon, dates and the requester. Only the requester of a pending
 * checkout gets a cancel button. IsSupported limits the widget to connection engines whose data
 * source PAMManager accepts.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPAMCheckoutsListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetPAMCheckoutsListDescriptor()
        {
            Definition = new DashboardWidgetPAMCheckoutsListDefinition();
        }

        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            PamCheckout[] checkouts = data.PAMCheckOuts;

            // A null array and a count that CanShowWidget rejects both yield no card at all, which
            // is not the same as a card with zero items.
            if (checkouts == null || !CanShowWidget(checkouts.Length))
            {
                return null;
            }

            List<DashboardEntryItem> items = new List<DashboardEntryItem>();

            foreach (var x in checkouts)
            {
                // CanViewCheckout reads ResolvedPermissions without checking it, so this skip must
                // come before that call.
                if (x.ResolvedPermissions is null)
                {
                    continue;
                }

                // Checkouts with any status other than Pending or Approved fall through both
                // branches and are left out of the card.
                if (x.Status == PamCheckoutStatus.Pending && CanViewCheckout(x))
                {
                    // The cancel button is attached only when the checkout's user ID equals the
                    // signed-in PAM user's ID; for any other viewer ActionButtons is null.
                    items.Add(new DashboardEntryItem
                    {
                        Title = x.CredentialName,
                        Url = ProtocolHandlerManager.GeneratePamCheckoutUri(x, ProtocolHandlerAction.PamCheckoutsShowInRDM),
                        Status = new DashboardEntryItemStatus
                        {
                            Name = UIResources.lblPending,
                            Tooltip = UIResources.lblPending,
                            ClassName = StatusType_IsPending,
                            SVGData = ImageResources.GetSvgRaw(SvgNames.Hourglass, DefaultCounterColor),
                            Date = HtmlExportManager.GetRowValueDate(x.CheckoutDateTime, true),
                            DateAgo = HtmlExportManager.GetRowValueDateAgo(x.CheckoutDateTime, false, true),
                            ByLabel = UIResources.lblRequestedBy,
                            ByUser = x.UserName
                        },
                        ActionButtons = x.UserID == ConnectionManager.DataSource.Pam.User?.ID ? new[] { GetCancelActionButton(ProtocolHandlerManager.GeneratePamCheckoutUri(x, ProtocolHandlerAction.IgnoreRequestCheckout)) } : null,
                    });
                    continue;
                }

                // Approved checkouts link to the checked-out view. The tooltip reads the
                // approved-by label followed by the approver's name, or falls back to the plain
                // approved label when that name is null, empty or whitespace.
                if (x.Status == PamCheckoutStatus.Approved && CanViewCheckout(x))
                {
                    items.Add(new DashboardEntryItem
                    {
                        Title = x.CredentialName,
                        Url = ProtocolHandlerManager.GeneratePamCheckoutUri(x, ProtocolHandlerAction.PamCheckoutsShowCheckedOutInRDM),
                        Status = new DashboardEntryItemStatus
                        {
                            Name = UIResources.lblCheckedOut,
                            Tooltip = string.IsNullOrWhiteSpace(x.ApproverName) ? UIResources.lblApproved : $"{UIResources.lblApprovedBy} {x.ApproverName}",
                            ClassName = StatusType_HasCkeckout,
                            SVGData = ImageResources.GetSvgRaw(SvgNames.Checked, DefaultCounterColor),
                            Date = HtmlExportManager.GetRowValueDate(x.CheckoutDateTime, true),
                            DateAgo = HtmlExportManager.GetRowValueDateAgo(x.CheckoutDateTime, false, true),
                            ByLabel = UIResources.lblRequestedBy,
                            ByUser = x.UserName
                        }
                    });
                    continue;
                }
            }

            // Items keep the order of data.PAMCheckOuts, and the card is still returned when every
            // checkout was filtered out.
            return CreateDashboardEntryCard(items.ToArray());
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine ce && PAMManager.IsSupported(ce.DataSource);
        }

        /// <summary>
        /// Grants view when the user can list the account or owns the checkout. Otherwise the
        /// permission needed depends on the status: approving requests for a pending checkout,
        /// forcing check-in for an approved one. Any other status returns false.
        /// </summary>
        private static bool CanViewCheckout(PamCheckout checkout)
        {
            if (checkout.ResolvedPermissions.CanListAccount || checkout.UserID == ConnectionManager.DataSource.Pam.User?.ID)
            {
                return true;
            }

            if (checkout.Status == PamCheckoutStatus.Pending && checkout.ResolvedPermissions.CanApproveCheckoutRequest)
            {
                return true;
            }

            if (checkout.Status == PamCheckoutStatus.Approved && checkout.ResolvedPermissions.CanForceCheckin)
            {
                return true;
            }

            return false;
        }
    }
}

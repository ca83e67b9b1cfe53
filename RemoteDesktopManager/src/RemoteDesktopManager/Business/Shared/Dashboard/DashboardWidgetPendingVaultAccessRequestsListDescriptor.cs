/*
 * Builds the dashboard card of pending vault access requests from data.VaultAccessRequests, with
 * one item per request in input order. Each item shows the vault name, the request type text, an
 * icon chosen by vault type and the request date. Accept and reject buttons call the repository
 * access-request protocol actions. IsSupported requires a connection engine whose data source
 * reports support for vault access requests.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetPendingVaultAccessRequestsListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetPendingVaultAccessRequestsListDescriptor()
        {
            Definition = new DashboardWidgetPendingVaultAccessRequestsListDefinition();
        }

        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            RepositoryAccessRequestEntity[] requests = data.VaultAccessRequests;

            // No card is produced for a null array or for a count that CanShowWidget rejects.
            if (requests == null || !CanShowWidget(requests.Length))
            {
                return null;
            }

            List<DashboardEntryItem> items = new List<DashboardEntryItem>();

            foreach (var x in requests)
            { 
                // When the current user made the request, the item shows the waiting label instead
                // of a requester and gets an empty button array rather than accept and reject.
                bool isRequestedByCurrentUser = RepositoryAccessRequestManager.IsRequestedByCurrentUser(x, data.Engine);

                // Password-access vault requests get the PAM vault icon; every other vault type
                // gets the general vault-access icon.
                items.Add(new DashboardEntryItem
                {
                    Title = x.VaultName,
                    Details = x.AccessRequestType.GetEnumText(),
                    SVGData = ImageResources.GetSvgRaw(x.AccessRequestVaultType == RepositoryAccessRequestVaultType.PasswordAccess ? SvgNames.PAMVault : SvgNames.VaultAccessRequest, ImagePaletteType.RequestAccess),
                    Status = new DashboardEntryItemStatus
                    {
                        Date = HtmlExportManager.GetRowValueDate(x.RequestedDate, true),
                        DateAgo = HtmlExportManager.GetRowValueDateAgo(x.RequestedDate, true, true),
                        ByLabel = isRequestedByCurrentUser ? string.Empty : UIResources.lblRequestedBy,
                        ByUser = isRequestedByCurrentUser ? UIResources.lblWaitingProcess : x.RequestedLoggedUserName
                    },
                    ActionButtons = isRequestedByCurrentUser ? Array.Empty<ActionButton>() :
                    new[]
                    {
                        GetAcceptActionButton(ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.RepositoryAccessRequestsAccept, x.ID)),
                        GetRejectActionButton(ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.RepositoryAccessRequestsReject, x.ID))
                    },
                });
            }

            return CreateDashboardEntryCard(items.ToArray());
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine ce && ce.DataSource.IsVaultAccessRequestSupported;
        }
    }
}

/*
 * Builds the dashboard card of pending temporary-access requests on entries, with one item per
 * request in data.PendingAccessRequests. Each item shows the entry name and image, the requested
 * duration and the vault name. It also gets accept and reject buttons unless the current user made
 * the request. Administrators receive a card holding two child cards, one for all vaults and one
 * for the current vault only, filtered on each item's IsCurrentVault; other users get a flat list.
 * IsSupported defers to TemporaryAccessManager for connection engines.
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
    public class DashboardWidgetPendingAccessRequestsListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetPendingAccessRequestsListDescriptor()
        {
            Definition = new DashboardWidgetPendingAccessRequestsListDefinition();
        }

        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            AccessRequestEntity[] requests = data.PendingAccessRequests;

            // No card is produced for a null array or for a count that CanShowWidget rejects.
            if (requests == null || !CanShowWidget(requests.Length))
            {
                return null;
            }

            List<DashboardEntryItem> items = new List<DashboardEntryItem>();

            foreach (var x in requests)
            {
                // Computed once per request because it decides three things: the by-label, the
                // by-user text, and whether the item gets buttons.
                bool isRequestedByCurrentUser = TemporaryAccessManager.IsRequestedByCurrentUser(x, data.Engine.DataSource);

                // On a hub data source Details is left empty, so the requested permission is not
                // shown. A request the current user made shows the waiting label in place of a
                // requester and gets an empty button array.
                items.Add(new DashboardEntryItem
                {
                    Title = x.ConnectionName,
                    Details = data.Engine.DataSource.IsHub ? string.Empty : x.RequestedPermissionDisplayName,
                    IsCurrentVault = TemporaryAccessManager.IsRequestForCurrentVault(x, data.Engine),
                    ImageData = HtmlExportManager.ImageToBase64WithHtmlTag(ImageManager.GetImageByConnectionID(x.ConnectionID)),
                    Status = new DashboardEntryItemStatus
                    {
                        Name = UIResources.lblAccessDuration,
                        Date = HtmlExportManager.GetRowValueDate(x.RequestedDate, true),
                        DateAgo = x.RequestedDurationDisplay,
                        ByLabel = isRequestedByCurrentUser ? string.Empty : UIResources.lblRequestedBy,
                        ByUser = isRequestedByCurrentUser ? UIResources.lblWaitingProcess : x.RequestedLoggedUserName,
                        OnLabel = UIResources.lblVaultName,
                        OnValue = RepositoryManager.GetRepositoryName(x.RepositoryID, data.Engine)
                    },
                    ActionButtons = isRequestedByCurrentUser ? Array.Empty<ActionButton>() :
                    new[]
                    {
                        GetAcceptActionButton(ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.AccessRequestsAccept, x.ID)),
                        GetRejectActionButton(ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.AccessRequestsReject, x.ID))
                    },
                });
            }

            // Non-administrators get only the flat list, with no split by vault.
            if (!data.Engine.Context.IsAdministrator)
            {
                return new DashboardEntryCard
                {
                    DashboardWidgetID = ID,
                    Title = Definition.Title,
                    Items = items.ToArray()
                };
            }

            // Both child cards are built from the same item list. For example, five requests of
            // which two target the current vault give five items under all vaults and two under
            // current vault. The child cards carry no widget ID of their own.
            return new DashboardEntryCard
            {
                DashboardWidgetID = ID,
                Title = Definition.Title,
                ChildCards = new[]
                {
                    new DashboardEntryCard
                    {
                        Title = UIResources.butAllVaults,
                        Items = items.ToArray()
                    },
                    new DashboardEntryCard
                    {
                        Title = UIResources.butCurrentVault,
                        Items = items.FindAll(i => i.IsCurrentVault).ToArray()
                    },
                }
            };
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            return engine is ConnectionEngine ce && TemporaryAccessManager.IsSupported(ce);
        }
    }
}

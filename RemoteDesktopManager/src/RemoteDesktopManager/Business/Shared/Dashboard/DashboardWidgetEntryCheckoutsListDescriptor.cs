/*
 * Builds the dashboard card that lists checked-out entries, with one item per entry showing how
 * long the access lasts and who holds it. GenerateList stops early when the connection list is
 * missing, when the engine fails IsSupported, or when registration is not ready. It then filters
 * the connections through ConnectionStateManager and lets CanShowWidget veto the card based on how
 * many match. Each item's status starts as an unlimited access duration and is refined from the
 * entry's check-out state when one is found.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetEntryCheckoutsListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetEntryCheckoutsListDescriptor()
        {
            // Definition supplies the title that GenerateList puts on the card.
            Definition = new DashboardWidgetEntryCheckoutsListDefinition();
        }

        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            var connections = data.Connections;

            if (connections == null || !IsSupported(data.Engine) || !RegistrationManager.IsReady(data.Engine))
            {
                return null;
            }

            // ToArray materialises the filter once, so the count passed to CanShowWidget and the
            // items built below come from the same set.
            var checkedOut = connections.Where(c => ConnectionStateManager.IsCheckedOut(c, true, true, data.Engine)).ToArray();

            if (!CanShowWidget(checkedOut.Length))
            {
                return null;
            }

            return new DashboardEntryCard()
            {
                DashboardWidgetID = ID,
                Title = Definition.Title,
                Items = checkedOut.Select(x =>
                {
                    // These defaults stay when no check-out state is found or the state has no
                    // expiration: the duration reads as unlimited and no user is named.
                    var status = new DashboardEntryItemStatus()
                    {
                        Name = UIResources.lblAccessDuration,
                        DateAgo = UIResources.lblUnlimited
                    };

                    var result = ConnectionStateManager.FindCheckOutState(x, null, false, data.Engine);

                    if (result != null)
                    {
                        if (result.ExpirationDate.HasValue)
                        {
                            status.Date = HtmlExportManager.GetRowValueDate(result.ExpirationDate);
                            status.DateAgo = HtmlExportManager.GetRowValueDateAgo(result.ExpirationDate, true);
                        }

                        var userProfileName = data.Engine?.Context.User.GetUserName(result.UserID);
                        // When the holder's name cannot be resolved, including when Engine is null
                        // through the null-conditional, the item is returned without the by-label
                        // and user, so the card never shows the by-label next to an empty name.
                        if (string.IsNullOrWhiteSpace(userProfileName))
                        {
                            return new DashboardEntryItem()
                            {
                                Title = x.GetNameExpanded(),
                                Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.Open),
                                ImageData = HtmlExportManager.GetImageFromConnection(x),
                                Status = status
                            };
                        }

                        status.ByLabel = UIResources.lblBy;
                        status.ByUser = userProfileName;
                    }
                    return new DashboardEntryItem()
                    {
                        Title = x.GetNameExpanded(),
                        Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.Open),
                        ImageData = HtmlExportManager.GetImageFromConnection(x),
                        Status = status
                    };
                }).ToArray()
            };
        }

        public override bool IsSupported(IConnectionEngine engine)
        {
            var engineManager = engine as ConnectionEngine;
            // Check-outs are only listed for a ConnectionEngine that reports state-manager
            // support; any other engine type, or null, makes the widget unsupported.
            return engineManager != null && engineManager.IsConnectionStateManagerSupported;
        }
    }
}

/*
 * Builds the dashboard list of expired entries from the precomputed ExpiredConnections array. It
 * returns null when that array is missing, registration is not ready, or CanShowWidget rejects the
 * array's length. At most the first 50 entries become items, while ItemsLength comes from GetXOfY
 * over the full array. Each item carries an expired status with the expiration icon, the entry's
 * ExpirationAny date, and its main group in the ByUser slot.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public class DashboardWidgetExpiredEntriesListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetExpiredEntriesListDescriptor()
        {
            Definition = new DashboardWidgetExpiredEntriesListDefinition();
        }

        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            var expiredConnections = data.ExpiredConnections;
            if (expiredConnections == null || !RegistrationManager.IsReady(data.Engine) || !CanShowWidget(expiredConnections.Length))
            {
                return null;
            }

            return new DashboardEntryCard()
            {
                DashboardWidgetID = ID,
                Title = this.Definition.Title,
                ItemsLength = GetXOfY(expiredConnections),
                Items = expiredConnections.Take(50).Select(x =>
                {
                    return new DashboardEntryItem()
                    {
                        Title = x.GetNameExpanded(),
                        Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.Open),
                        Status = new DashboardEntryItemStatus()
                        {
                            Name = UIResources.lblExpired,
                            ClassName = StatusType_IsExpired,
                            SVGData = ImageResources.GetSvgRaw(SvgNames.ExpirationNotification, DefaultCounterColor, ""),
                            Date = HtmlExportManager.GetRowValueDate(x.ExpirationAny, true),
                            DateAgo = HtmlExportManager.GetRowValueDateAgo(x.ExpirationAny, false, true),
                            ByUser = x.GroupMain
                        },
                        ImageData = HtmlExportManager.GetImageFromConnection(x)
                    };
                }).ToArray()
            };
        }
    }
}

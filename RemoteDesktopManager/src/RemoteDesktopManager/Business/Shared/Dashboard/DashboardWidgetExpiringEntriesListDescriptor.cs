/*
 * Builds the expiring-entries dashboard card from the expiring array in the widget data.
 * GenerateList returns null on an empty array, sorts by ExpirationAny and checks registration and
 * widget visibility. It then turns the first 50 entries into items showing the main group, open
 * link, an expiring status with its date, and the image. The card title carries the number of
 * notification days from the option service.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// Lists entries expiring soon, soonest first, capped at 50.
    /// </summary>
    public class DashboardWidgetExpiringEntriesListDescriptor : DashboardWidgetListDescriptor
    {
        public DashboardWidgetExpiringEntriesListDescriptor()
        {
            Definition = new DashboardWidgetExpiringEntriesListDefinition();
        }

        /// <summary>
        /// The expiring array is read without a null check, unlike the other lists.
        /// </summary>
        public override DashboardEntryCard GenerateList(DashboardWidgetData data)
        {
            // An empty array leaves here, before the sort and the registration check.
            if (data.ExpiringConnections.Length == 0)
            {
                return null;
            }

            // Sorting happens before the 50-item cap, so the cap keeps the earliest expirations.
            var expiringConnections = data.ExpiringConnections.OrderBy(c => c.ExpirationAny).ToArray();
            
            // Visibility is judged on the full sorted count, not on the 50 items kept.
            if (!RegistrationManager.IsReady(data.Engine) || !CanShowWidget(expiringConnections.Length))
            {
                return null;
            }

            // ItemsLength comes from all expiring entries. The title joins the definition title, a
            // dash, the configured day count and the lowercase days label, so a setting of 7 gives
            // the title followed by " - 7" and the label.
            return new DashboardEntryCard()
            {
                DashboardWidgetID = ID,
                Title = $"{Definition.Title} - {BusinessManager.OptionService.NotificationExpiringDays} {UIResources.lblDaysLowercase}",
                ItemsLength = GetXOfY(expiringConnections),
                Items = expiringConnections.Take(50).Select(x =>
                {
                    return new DashboardEntryItem()
                    {
                        Title = x.GetNameExpanded(),
                        Details = x.GroupMain,
                        Url = ProtocolHandlerManager.GenerateUri(x, ProtocolHandlerAction.Open),
                        Status = new DashboardEntryItemStatus()
                        {
                            Name = UIResources.lblExpiringIn,
                            ClassName = StatusType_IsExpiring,
                            SVGData = ImageResources.GetSvgRaw(SvgNames.Expiring, DefaultCounterColor, ""),
                            Date = HtmlExportManager.GetRowValueDate(x.ExpirationAny, true),
                            DateAgo = HtmlExportManager.GetRowValueDateAgo(x.ExpirationAny, false, false),
                        },
                        ImageData = HtmlExportManager.GetImageFromConnection(x)
                    };
                }).ToArray()
            };
        }
    }
}

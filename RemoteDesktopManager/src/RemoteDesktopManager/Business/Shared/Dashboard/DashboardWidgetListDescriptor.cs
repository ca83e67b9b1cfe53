/*
 * Base for dashboard list widgets. Each subclass turns one part of DashboardWidgetData into a
 * DashboardEntryCard through GenerateList, and these protected helpers build the pieces they
 * share. The three button helpers pair a protocol-handler URL with a localized label and a fixed
 * inline 24x24 SVG icon. CreateDashboardEntryCard stamps the card with this widget's ID and its
 * definition's title.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public abstract class DashboardWidgetListDescriptor : DashboardWidgetCoreDescriptor
    {
        /// <summary>
        /// Subclasses in this document return null when there is nothing to show, so callers must
        /// be ready for a null card.
        /// </summary>
        public abstract DashboardEntryCard GenerateList(DashboardWidgetData data);

        /// <summary>
        /// The label falls back to the localized accept text only when acceptText is null; an empty
        /// string is kept as given.
        /// </summary>
        protected static ActionButton GetAcceptActionButton(string url, string acceptText = null)
        {
            return new ActionButton { Url = url, LinkMessage = acceptText ?? UIResources.lblAccept,  SVGData = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" viewBox=\"0 0 24 24\"><path fill=\"#008000\" d=\"M18.653,5l-8.071,11.204l-5.652,-4.204l-1.166,1.611l7.235,5.389l9.237,-12.814l-1.583,-1.186Z\"/></svg>" };
        }

        /// <summary>
        /// Unlike the accept and reject helpers, this one takes no label argument: the text is
        /// always the localized cancel-request string.
        /// </summary>
        protected static ActionButton GetCancelActionButton(string url)
        {
            return new ActionButton { Url = url, LinkMessage = UIResources.lblCancelRequest, SVGData = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" viewBox=\"0 0 24 24\"><path fill=\"#FF8200\" d=\"M 12 1.5 C 6.226562 1.5 1.5 6.226562 1.5 12 C 1.5 17.773438 6.226562 22.5 12 22.5 C 17.773438 22.5 22.5 17.773438 22.5 12 C 22.5 6.226562 17.773438 1.5 12 1.5 Z M 4.5 12 C 4.5 7.875 7.875 4.5 12 4.5 C 13.5 4.5 14.925781 4.949219 16.125 5.773438 L 5.773438 16.125 C 4.949219 14.925781 4.5 13.5 4.5 12 Z M 12 19.5 C 10.5 19.5 9.074219 19.050781 7.875 18.226562 L 18.300781 7.800781 C 19.050781 9 19.574219 10.425781 19.574219 11.925781 C 19.5 16.125 16.125 19.5 12 19.5 Z M 12 19.5\"/></svg>" };
        }

        protected static ActionButton GetRejectActionButton(string url, string rejectText = null)
        {
            return new ActionButton { Url = url, LinkMessage = rejectText ?? UIResources.lblReject, SVGData = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" viewBox=\"0 0 24 24\"><path fill=\"#b30000\" d=\"M19,6.41l-1.41,-1.41l-5.59,5.59l-5.59,-5.59l-1.41,1.41l5.59,5.59l-5.59,5.59l1.41,1.41l5.59,-5.59l5.59,5.59l1.41,-1.41l-5.59,-5.59l5.59,-5.59Z\"/></svg>" };
        }

        /// <summary>
        /// Returns a suffix with a leading space only when the array holds more than x items. For
        /// example, 75 connections with the default x of 50 give a space plus XofY formatted with
        /// 50 and 75. A null or empty array, or one of at most x items, gives an empty string.
        /// </summary>
        protected static string GetXOfY(Connection[] items, int x = 50)
        {
            if (ArrayUtils.IsNullOrEmpty(items))
            {
                return string.Empty;
            }

            int y = items.Length;

            if (y > x)
            {
                return " " + string.Format(MsgResources.XofY, x, y);
            }

            return string.Empty;
        }

        /// <summary>
        /// ID and Definition come from the base descriptor, so Definition must already be set, as
        /// the subclass constructors do, before this is called.
        /// </summary>
        protected DashboardEntryCard CreateDashboardEntryCard(DashboardEntryItem[] items)
        {
            return new DashboardEntryCard { DashboardWidgetID = ID, Title = Definition.Title, Items = items };
        }
    }
}

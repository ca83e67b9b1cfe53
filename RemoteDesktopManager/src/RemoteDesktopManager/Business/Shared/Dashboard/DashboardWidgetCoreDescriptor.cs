/*
 * Shared base for dashboard widget descriptors, holding the status class names that derived
 * counters attach to their cards and the default icon color. The color string is computed once,
 * when the type is first used, from the RGB triple 31, 133, 235. It is then reused by every card
 * that does not override its icon. CanShowWidget passes this widget's ID and a count to the widget
 * manager, which decides visibility.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public abstract class DashboardWidgetCoreDescriptor : DashboardWidgetDescriptor
    {
        /// <summary>
        /// These strings become the card's ClassName, so changing a value changes the class of
        /// every card that uses that key.
        /// </summary>
        protected const string StatusType_HasBroken = "has-broken";
        protected const string StatusType_HasCkeckout = "has-checkout";
        protected const string StatusType_HasExpired = "has-expired";
        protected const string StatusType_HasExpiring = "has-expiring";
        protected const string StatusType_HasOverdueTasks = "has-expired";
        protected const string StatusType_HasUpcomingTasks = "has-broken";
        protected const string StatusType_IsApproved = "is-approved";
        protected const string StatusType_IsCheckout = "is-checkout";
        protected const string StatusType_IsCorrupted = "is-corrupted";
        protected const string StatusType_IsExpired = "is-expired";
        protected const string StatusType_IsExpiring = "is-expiring";
        protected const string StatusType_IsLocked = "is-locked";
        protected const string StatusType_IsOpened = "is-opened";
        protected const string StatusType_IsPending = "is-pending";

        protected static readonly string DefaultCounterColor = ImagePaletteManager.ToHexColor(Daldevel.Drawing.Color.FromArgb(31, 133, 235));
        
        protected bool CanShowWidget(int count)
        {
            return DashboardWidgetManager.CanShowWidget(this.ID, count);
        }
    }
}

/*
 * Notification urgency levels, numbered from Low 0 to Critical 2.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum NotificationUrgency
    {
        Low = 0,
        Normal = 1,
        Critical = 2
    }
}

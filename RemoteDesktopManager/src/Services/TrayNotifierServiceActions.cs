using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The action a clicked tray notification carries (its NotificationActionKey).
    /// </summary>
    public static class TrayNotifierServiceActions
    {
        extension(ITrayNotifierService service)
        {
            public void ExecuteNotificationAction(NotificationAction action)
            {
                if (action == NotificationAction.OpenBuyWebSite)
                {
                    Kernel.RegistrationService.Buy();
                }
            }
        }
    }
}

using System;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Status bar notices that go away by themselves: pushed through the UI service and removed
    /// after the given number of seconds.
    /// </summary>
    public static class StatusNotificationManager
    {
        public static void ShowTimedStatusNotification(string message, int seconds = 5)
        {
            var (contextID, notificationID) = Kernel.UIService.PushStatusNotification(message);
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => ThreadManager.Invoke(() => Kernel.UIService.RemoveStatusNotification(contextID, notificationID)));
        }
    }
}

using System.Collections.Generic;
using Client.Windows;
using RemoteDesktopManager.Business.Shared.UserFeedback;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK status bar's feedback dialog, as a static extension member of the core UIManager
    /// (moved from the GTK UIManager copies).
    /// </summary>
    internal static class UIManagerFeedback
    {
        extension(UIManager)
        {
            public static int ShowFeedbackNotification(List<FeedbackEntity> feedbackEntities)
            {
                var window = new UserFeedbackNotificationWindow(feedbackEntities);
                try
                {
                    return window.Run();
                }
                finally
                {
                    window.Dispose();
                }
            }
        }
    }
}

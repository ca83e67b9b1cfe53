/*
 * Thin static wrapper that shows and hides the wait indicator through UIService.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class WaitProgressManager
    {
        #region methods

        public static void HideWaitProgress()
        {
            UIService.HideWaitProgress();
        }

        public static void ShowWaitProgress(string text, int delay = 0)
        {
            // A delay of zero uses the overload without a delay; any other value, negative
            // included, is passed on unchanged.
            if (delay == 0)
            {
                UIService.ShowWaitProgress(text);
            }
            else
            {
                UIService.ShowWaitProgress(text, delay);
            }
        }

        #endregion
    }
}

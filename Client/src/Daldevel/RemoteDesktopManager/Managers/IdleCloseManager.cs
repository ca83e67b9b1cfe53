/*
 * Turns idle monitoring on or off based on policy and user options, and quits the application
 * through the UI service when the idle timeout is reached.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class IdleCloseManager
    {
        public static void Refresh()
        {
            var policyTimeout = PolicyManager.Policy.ForceCloseOnIdle;

            if (policyTimeout <= 0 && !((BaseOption)OptionManager.Options).AutoCloseOnIdle)
            {
                IdleMonitorManager.Stop();
                return;
            }

            // A positive policy value wins over the user option: a policy of 30 gives 30 even if
            // the user set 15, while a policy of 0 with auto close turned on uses the user's
            // timeout.
            var timeout = policyTimeout > 0 ? policyTimeout : ((BaseOption)OptionManager.Options).AutoCloseTimeOut;
            IdleMonitorManager.Start(timeout, OnIdleReached);
        }

        private static void OnIdleReached()
        {
            UIService.Invoke(() =>
            {
                ActionManager.QuitApplication(true, true);
            });
        }
    }
}

/*
 * Runs the registration check for an engine, but only in Remote Desktop Manager and never while a
 * check is already in progress. When the UI is ready, an expired trial shows a warning and opens
 * registration. An enterprise data source without an enterprise registration first triggers a
 * cache reset, a settings refresh and one more check. If that second check still fails,
 * registration opens. The static flag is cleared in finally, so an exception does not block later
 * checks.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class MainFormManager
    {
        public static void CheckRegistration(ConnectionEngine engine, bool reloadSettings = true)
        {
            if (!ApplicationManager.IsRemoteDesktopManager || isCheckingRegistration)
                return;

            try
            {
                isCheckingRegistration = true;

                RegistrationManager.CheckRegistration(engine);

                // Before the UI is ready, only the registration state is updated and no message or
                // dialog appears.
                if (!UIManager.Ready)
                    return;

                if (RegistrationManager.IsTrialExpired)
                {
                    UIManager.ShowWarningMessage(MsgResources.TrialIsExpired);
                    ActionManager.RegisterVersion(engine);
                    return;
                }

                if (DataSourceManager.IsEnterpriseDataSource(engine) && !RegistrationManager.IsRegisteredEnterprise(engine))
                {
                    if(reloadSettings)
                    {
                        ConnectionManager.ResetCache(engine.Context);
                        ConnectionManager.RefreshDataSourceSettings(engine);
                        // The flag is cleared so the recursive call is not stopped by the guard;
                        // passing false means it cannot reload again, limiting recursion to one
                        // level.
                        isCheckingRegistration = false;
                        CheckRegistration(engine, false);
                    }
                    else
                        ActionManager.RegisterVersion(engine);
                }
            }
            finally
            {
                isCheckingRegistration = false;
            }
        }

        /// <summary>
        /// Set for the duration of a check and shared across every call, it blocks nested calls
        /// made during registration handling.
        /// </summary>
        private static bool isCheckingRegistration = false;
    }
}

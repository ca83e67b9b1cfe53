/*
 * Checks the product registration and reacts to two cases: an expired trial, or an enterprise data
 * source without an enterprise registration. The first shows a warning and starts version
 * registration. The second reloads the data source settings once and rechecks, then starts version
 * registration if it is still unregistered.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class MainFormManager
    {
        #region Properties

        /// <summary>
        /// Re-entry guard, so a call made while a check is running returns at once; the finally
        /// block always resets it.
        /// </summary>
        private static bool isCheckingRegistration = false;

        #endregion

        #region Static Methods

        public static void CheckRegistration(bool reloadSettings = true)
        {
            if (!ApplicationManager.IsRemoteDesktopManager ||
                isCheckingRegistration)
                return;

            try
            {
                isCheckingRegistration = true;

                RegistrationManager.CheckRegistration();

                // The registration check still runs before the UI is ready, but no message or
                // prompt is shown until then.
                if (!UIManager.Ready)
                    return;

                if (RegistrationManager.IsTrialExpired)
                {
                    UIManager.ShowWarningMessage(Properties.MsgResources.TrialIsExpired);
                    ActionManager.RegisterVersion();
                    return;
                }

                if (DataSourceManager.IsEnterpriseDataSource(null) && !RegistrationManager.IsRegisteredEnterprise(null))
                {
                    if (reloadSettings)
                    {
                        ConnectionManager.ResetCache(null);
                        ConnectionManager.RefreshDataSourceSettings(null);
                        // Cleared so the guard does not block the recursive call; passing false
                        // means a second failure goes to RegisterVersion instead of reloading
                        // again.
                        isCheckingRegistration = false;

                        CheckRegistration(false);
	                    return;
                    }

                    ActionManager.RegisterVersion();
                    return;
                }
            }
            finally
            {
                isCheckingRegistration = false;
            }
        }

        #endregion
    }
}

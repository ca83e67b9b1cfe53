using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// UIManager's prompts as the GTK views call them (static extension members of the core
    /// UIManager), handed on to the UI service.
    /// </summary>
    internal static class UIManagerPrompts
    {
        extension(UIManager)
        {
            /// <summary>
            /// A free port picked by the user, or -1 when cancelled. The service's port generator
            /// takes no engine, so the engine is not handed on.
            /// </summary>
            public static int GeneratePort(ConnectionEngine engine, params int[] excludedPorts)
            {
                return Kernel.UIService.GeneratePort(excludedPorts);
            }

            public static int GeneratePort(params int[] excludedPorts)
            {
                return Kernel.UIService.GeneratePort(excludedPorts);
            }

            public static string ShowLoginPassword(string title = null, Image icon = null, string passwordLabel = null, string host = null, bool isHideResponse = true, bool isMasterPassword = false, bool silentOnStartup = false, bool promptForSecurityToken = false, bool enableDontAskAgain = false)
            {
                return Kernel.UIService.ShowLoginPassword(title, icon, passwordLabel, host, isHideResponse, isMasterPassword, silentOnStartup, promptForSecurityToken, enableDontAskAgain);
            }

            public static bool ShowChangePassword(Business.DataSources.SecuritySubDataSource securitySubDataSource, Business.Entities.UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
            {
                return Kernel.UIService.ShowChangePassword(securitySubDataSource, user, isCustomUser, canCancel);
            }

            public static void ShowKeyAgentManager()
            {
                Kernel.UIService.ShowKeyAgentManager();
            }

            /// <summary>The text telling why a save was refused (null for a save allowed).</summary>
            public static string GetAccessDeniedMessage(Business.CanSaveResult result, bool includeMissingGroups = true)
            {
                return Kernel.UIService.GetAccessDeniedMessage(result, includeMissingGroups);
            }
        }
    }
}

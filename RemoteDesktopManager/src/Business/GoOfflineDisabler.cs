/*
 * Suppresses the go-offline prompt for the life of a using block: construction sets the shared
 * UIService flag and Dispose clears it.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoOfflineDisabler : System.IDisposable
    {
        public GoOfflineDisabler()
        {
            Kernel.UIService.DisablePromptGoOffline = true;
        }

        public void Dispose()
        {
            Kernel.UIService.DisablePromptGoOffline = false;
        }
    }
}

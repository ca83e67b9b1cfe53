using Client.Helpers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The check for updates, through the updater library (Sparkle), whose feed AppDelegate sets: asked for by the
    /// user, the updater's check and its window in front; the start's silent check is the updater's own scheduled
    /// one.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        public string ServiceName => "UpdateService";

        public void CheckForUpdate() => CheckForUpdateAsync(false, false);

        public void CheckForUpdateAsync(bool isAutoUpdate, bool silent)
        {
            if (!silent)
            {
                SparkleHelpers.ShowOrFocusSparkleUpdateUI();
            }
        }
    }
}

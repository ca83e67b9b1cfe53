using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    public static class UpdateServiceBackground
    {
        extension(IUpdateService service)
        {
            /// <summary>
            /// The start's check: an automatic check that stays silent unless an update is found.
            /// </summary>
            public void CheckForUpdateInBackground() => service.CheckForUpdateAsync(true, true);
        }
    }
}

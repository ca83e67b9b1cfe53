using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The application service's Linux pieces (the shared part is the macOS program's ApplicationService.cs): GTK's
    /// event pump, and the application's end through the client that started it (its Shutdown ends GTK's loop).
    /// </summary>
    public partial class ApplicationService
    {
        public void DoEvents()
        {
            while (Gtk.Application.EventsPending())
            {
                Gtk.Application.RunIteration();
            }
        }

        /// <summary>
        /// The Linux start takes the application lock itself once the client runs (BaseLinuxClient.Initialize).
        /// </summary>
        public void InitializePhaseTwo(string[] args, bool firstlaunch = false)
        {
            Kernel.LockService.EnsureLockedIfNeeded();
        }

        private void Terminate() => Daldevel.RemoteDesktopManager.Services.Application.Shutdown();
    }
}

using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The application service's macOS pieces: the system's sleep and the application's end from AppKit, the event
    /// pump, and the second launch phase AppDelegate runs.
    /// </summary>
    public partial class ApplicationService
    {
        public ApplicationService()
        {
            var center = NSWorkspace.SharedWorkspace.NotificationCenter;
            center.AddObserver(new NSString("NSWorkspaceWillSleepNotification"), _ => IsSleeping = true);
            center.AddObserver(new NSString("NSWorkspaceDidWakeNotification"), _ => IsSleeping = false);
            NSNotificationCenter.DefaultCenter.AddObserver(NSApplication.WillTerminateNotification, _ => OnClosing());
        }

        public void DoEvents() => global::RemoteDesktopManager.Client.DoEvents(false);

        /// <summary>
        /// The menus, after which GlobalManager.MainForm creates the main window on its first read; then the
        /// application lock, as the Linux start takes it, so the window opens on its login view when locked. The
        /// window asks for the data source and checks the registration on its first load.
        /// </summary>
        public void InitializePhaseTwo(string[] args, bool firstlaunch = false)
        {
            GlobalManager.InitialiseMainMenu();
            Kernel.LockService.EnsureLockedIfNeeded();
        }

        private void Terminate() => NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
    }
}

using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK main form's members that GTK code reaches through UIManager.FrmMain, which the core types as
    /// IMainForm.
    /// </summary>
    public static class MainFormLinuxExtensions
    {
        /// <summary>The GTK main form's window; null when the main form is not the GTK one.</summary>
        public static Gdk.Window GetMainWindow(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.GetMainWindow();

        // The GTK main window's layout and refresh commands (menus, shortcuts, preferences); nothing when the main form is not the GTK one.

        public static void ToggleNavigation(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.ToggleNavigation();

        public static void ToggleMenu(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.ToggleMenu();

        public static void ToggleStatusBar(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.ToggleStatusBar();

        public static void UpdateLayoutVisibility(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.UpdateLayoutVisibility();

        public static void Translate(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.Translate();

        public static void RefreshSectionVisibility(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.RefreshSectionVisibility();

        public static void SaveLayout(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.SaveLayout();

        public static void SaveColumns(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.SaveColumns();

        public static void ResetFirstLoadedConnections(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.ResetFirstLoadedConnections();

        public static void RefreshUserFeedbackButton(this IMainForm mainForm) => (mainForm as ILinuxMainForm)?.RefreshUserFeedbackButton();
    }
}

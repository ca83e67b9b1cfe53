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
    }
}

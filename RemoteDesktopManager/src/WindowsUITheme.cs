namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The light or dark colour set the windows are drawn with. Black and VisualStudioDark are other names of Dark.
    /// </summary>
    public enum WindowsUITheme
    {
        Light,
        Dark,
        Black = Dark,
        VisualStudioDark = Dark,
    }
}

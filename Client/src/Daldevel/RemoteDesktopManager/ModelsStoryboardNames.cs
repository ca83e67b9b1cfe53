namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The names of the editor pages' nibs, as their controllers load them.
    /// </summary>
    public static class ModelsStoryboardNames
    {
        public const string WebBrowserConnectionLoginTabView = "WebBrowserConnectionLoginTabView";
    }
}

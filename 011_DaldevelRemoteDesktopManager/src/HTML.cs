namespace Daldevel.RemoteDesktopManager
{
    public enum HtmlExportAppearance
    {
        Light,
        Dark
    }

    /// <summary>
    /// Default is 0 and stands apart from the two named layouts.
    /// </summary>
    public enum HtmlExportMode
    {
        Default,
        Classic,
        Overview
    }
}

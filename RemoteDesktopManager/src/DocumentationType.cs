namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a folder's documentation is kept; Inherit (Inherited) takes the parent folder's.
    /// </summary>
    public enum DocumentationType
    {
        Inherit,
        None,
        EmbeddedRDM,
        External,
        Form,
        Html,
        LegacyMarkdown,
        Markdown,
        Password,
        PlainText,
        Inherited = Inherit,
    }
}

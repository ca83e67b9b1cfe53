namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where an entry's external documentation (DocumentationType.External) is kept: Confluence, the one the
    /// entry's documentation settings link to (ConfluenceDocumentationUrl).
    /// </summary>
    public enum DocumentationExternalType
    {
        Confluence,
    }
}

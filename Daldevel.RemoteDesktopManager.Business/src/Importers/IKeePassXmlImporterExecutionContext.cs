namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Host services the KeePass XML importer uses: creating entries, the import folder, document kinds of
    /// attachments and error reporting.
    /// </summary>
    public interface IKeePassXmlImporterExecutionContext
    {
        Connection CreateConnectionInstance(ConnectionType connectionType);

        /// <summary>The folder imported entries go under; empty for the root.</summary>
        string GetBaseGroup();

        /// <summary>The document kind a file name maps to, or null when none.</summary>
        (DocumentConnectionType documentConnectionType, string connectionSubType, bool isEmbeddedAsMarkdown)? GetDocumentConnectionTypeBasedOnFilename(string fileName);

        void LogSilentError(System.Exception exception);

        void ShowErrorMessage(string message);
    }
}

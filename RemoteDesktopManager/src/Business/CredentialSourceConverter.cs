namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Converts between a tool's or gateway's credential source (the Hub's ToolCredentialSource) and an entry's
    /// CredentialSourceMode. Sources named alike map by name; the custom credentials of a tool are the embedded
    /// ones of an entry, and a repository credential is a linked credential entry.
    /// </summary>
    public static class CredentialSourceConverter
    {
        public static CredentialSourceMode ToCredentialSource(this ToolCredentialSource source)
        {
            switch (source)
            {
                case ToolCredentialSource.Custom:
                    return CredentialSourceMode.Embedded;
                case ToolCredentialSource.CredentialRepository:
                    return CredentialSourceMode.CredentialEntry;
                default:
                    return System.Enum.TryParse(source.ToString(), out CredentialSourceMode mode) ? mode : CredentialSourceMode.None;
            }
        }

        public static ToolCredentialSource ToToolCredentialSource(this CredentialSourceMode source)
        {
            switch (source)
            {
                case CredentialSourceMode.Embedded:
                case CredentialSourceMode.SessionSpecific:
                    return ToolCredentialSource.Custom;
                case CredentialSourceMode.CredentialEntry:
                    return ToolCredentialSource.CredentialRepository;
                case CredentialSourceMode.Parent:
                    return ToolCredentialSource.Inherited;
                default:
                    return System.Enum.TryParse(source.ToString(), out ToolCredentialSource tool) ? tool : ToolCredentialSource.None;
            }
        }
    }
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    /// <summary>
    /// What resolving an entry's credentials handed back to the opening code: a clone of the
    /// credential entry used (or of the entry itself), with its prompt parameters cleared.
    /// </summary>
    public class CredentialsResult
    {
        public Connection CredentialsConnection { get; set; }
    }
}

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Result of a select centify entry
    /// </summary>
    public interface ISelectCentrifyPasswordEntryResult
    {
        /// <summary>
        /// True if the forms was canceled.
        /// </summary>
        bool Canceled { get; }

        /// <summary>
        /// Identifier and name of the chosen Centrify credential, alongside the full credential
        /// object.
        /// </summary>
        string CredentialID { get; }

        string CredentialName { get; }
        CentrifyCredential CentrifyCredential { get; }
    }
}

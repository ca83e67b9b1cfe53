using Azure.Security.KeyVault.Secrets;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Result of a selection of a azure key vault entry
    /// </summary>
    public interface ISelectAzureKeyVaultResult
    {
        /// <summary>
        /// True if the forms was canceled.
        /// </summary>
        bool Canceled { get; set; }

        /// <summary>
        /// Client for the chosen vault, kept with the selection so the secret can be read later.
        /// </summary>
        SecretClient Client { get; set; }

        /// <summary>
        /// Instance populated if <see cref="Canceled"/> is False
        /// </summary>
        SecretProperties SelectedItem { get; set; }
    }
}

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Result of a select RdmBitwarden entry
    /// </summary>
    public interface ISelectBitwardenPasswordEntryResult
    {
        /// <summary>
        /// True if the forms was canceled.
        /// </summary>
        bool Canceled { get; }

        /// <summary>
        /// Instance populated if <see cref="Canceled"/> is False
        /// </summary>
        PasswordManagerAccess.Bitwarden.Account SelectedAccount { get; }
    }
}

/*
 * Result of picking a Kaspersky Password Manager entry: the selected account and its credentials,
 * plus a cancel flag.
 */
using PasswordManagerAccess.Kaspersky;

namespace Core
{
    public interface ISelectKasperskyPasswordManagerEntryResult
    {
        bool Canceled { get; }
        Account SelectedAccount { get; }
        Credentials SelectedCredentials { get; }
    }
}

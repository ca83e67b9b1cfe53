/*
 * Result of picking a OnePassword web account, with its vault ID and a cancel flag.
 */
using PasswordManagerAccess.OnePassword;

namespace Core
{
    public interface ISelectOnePasswordWebEntryResult
    {
        Account Account { get; }
        string VaultID { get; }
        bool Canceled { get; }
    }
}

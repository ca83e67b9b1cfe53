/*
 * Result of picking a True Key account, with a cancel flag.
 */
using PasswordManagerAccess.TrueKey;

namespace Core
{
    public interface ISelectTrueKeyEntryResult
    {
        bool Canceled { get; }
        Account SelectedAccount { get; }
    }
}

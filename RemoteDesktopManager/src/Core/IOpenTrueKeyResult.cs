/*
 * Result of opening a True Key vault: the Vault and a cancel flag.
 */
using PasswordManagerAccess.TrueKey;

namespace Core
{
    public interface IOpenTrueKeyResult
    {
        bool Canceled { get; }
        Vault Vault { get; }
    }
}

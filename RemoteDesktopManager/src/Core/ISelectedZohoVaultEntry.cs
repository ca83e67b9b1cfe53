/*
 * Result of picking a Zoho Vault account, with a cancel flag.
 */
using PasswordManagerAccess.ZohoVault;

namespace Core
{
    public interface ISelectedZohoVaultEntry
    {
        bool Canceled { get; }
        Account Account { get; }
    }
}

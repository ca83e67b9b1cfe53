/*
 * Result of picking a Sticky Password entry: account ID and name, credential username and a cancel
 * flag.
 */
namespace Core
{
    public interface ISelectStickyPasswordEntryResult
    {
        long AccountId { get; }
        string AccountName { get; }
        bool Canceled { get; }
        string CredentialUsername { get; }
    }
}

/*
 * Result of picking a PassPortal credential: its ID, username, description and credential name, a
 * client ID and client name, plus a cancel flag.
 */
namespace Core
{
    public interface ISelectPassPortalEntryResult
    {
        bool Canceled { get; }

        string ID { get; }
        string Username { get; }
        string Description { get; }
        string ClientID { get;  }
        string ClientName { get; }
        string CredentialName { get; }
    }
}

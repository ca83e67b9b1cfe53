/*
 * Read-write string id, name, username and password of a credential for the RoyalTSV3 importer.
 */
namespace Daldevel.RemoteDesktopManager.Business.Importers.RoyalTSV3;

public interface ICredential
{
    string CredentialId { get; set; }
    string CredentialName { get; set; }
    string CredentialPassword { get; set; }
    string CredentialUsername { get; set; }
}

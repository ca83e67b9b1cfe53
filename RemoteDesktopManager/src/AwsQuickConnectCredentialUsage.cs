/*
 * AWS quick-connect credential choices, numbered from AskOnQuickConnect (0) to Direct (3).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum AwsQuickConnectCredentialUsage
    {
        AskOnQuickConnect,
        StoredCredentials,
        Custom,
        Direct,
    }
}

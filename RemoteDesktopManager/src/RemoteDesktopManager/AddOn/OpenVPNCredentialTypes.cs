/*
 * Names the two kinds of OpenVPN credential: authentication or key.
 */
namespace RemoteDesktopManager.AddOn
{
    public enum OpenVPNCredentialTypes
    {
        Authentication,

        Key
    }
}

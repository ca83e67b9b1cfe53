namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of a passkey (WebAuthn) credential.
    /// </summary>
    public enum PublicKeyCredentialType
    {
        PublicKey,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The public key encodings the key generator offers; Default is the key converter's own text.
    /// </summary>
    public enum SSHPublicKeyFormat
    {
        Default,
        OpenSSH,
        PKCS1,
        PKCS8,
    }
}

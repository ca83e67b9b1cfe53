namespace Daldevel.RemoteDesktopManager
{
    /// <summary>How the client proves itself to the server: not at all, with a certificate the system picks or one the user picks, with a user name and password, or with the certificate of a given thumbprint.</summary>
    public enum ClientCertificateAuthentication
    {
        Disabled,
        Automatic,
        Manual,
        UsernamePassword,
        CertificateThumbprint,
    }
}

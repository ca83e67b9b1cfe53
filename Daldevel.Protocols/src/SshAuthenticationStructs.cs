using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Protocols
{
    /// <summary>
    /// Why the host key needs the user's decision.
    /// </summary>
    public enum SshServerAuthenticationCode
    {
        SSH_SERVER_AUTHENTICATION_KEY_CHANGED = 1,
        SSH_SERVER_AUTHENTICATION_KEY_FOUND_OTHER = 2,
        SSH_SERVER_AUTHENTICATION_NOT_KNOWN = 3
    }

    /// <summary>
    /// Each verb is given two names sharing one value; 4, 5 and 6 mean abort, once and remember.
    /// </summary>
    public enum SshServerAuthenticationResponse
    {
        SSH_SERVER_AUTHENTICATION_ABORT = 4,
        SSH_SERVER_AUTHENTICATION_ONE_TIME = 5,
        SSH_SERVER_AUTHENTICATION_REMEMBER = 6,
        AuthorizeOneTime = 5,
        AuthorizeAndRemember = 6,
        CancelConnection = 4,
        // The names the clients answer with when no handler is attached: all abort.
        SSH_SERVER_AUTHENTICATION_NO = 4,
        REJECT_HOST = 4,
        NO = 4,
        DENY = 4,
        // The names of the core's data sources' host key prompts.
        Accept = 5,
        AcceptOnce = 5,
        Resume = 5,
        Remember = 6,
        AcceptAndRemember = 6,
        ResumeAndSave = 6,
        Cancel = 4,
        Exit = 4,
        RefuseOnceAndClose = 4,
        // The names of the GTK terminals' host key prompts.
        Abort = 4,
        Disconnect = 4,
        Retry = 5,
        RetryAndRegister = 6,
        // The names of the macOS SSH terminal's host key prompt.
        Error = 4,
        AcceptAndSave = 6
    }

    /// <summary>
    /// Called with the key fingerprint; the answer decides whether the connection goes on.
    /// </summary>
    public delegate SshServerAuthenticationResponse SshServerAuthenticationHandler(object sender, SshServerAuthenticationCode code, string fingerprint);

    /// <summary>
    /// Values are not contiguous, so the number is not an index.
    /// </summary>
    public enum SslCertificateVerifyCode
    {
        SSL_CERTIFICATE_HOST_CHANGED = 1,
        SSL_CERTIFICATE_NOT_KNOWN = 2,
        SSL_CERTIFICATE_REVOCATION_ERROR = 7,
        SSL_CERTIFICATE_SELF_SIGNED = 8,
        // The names of the core's WebDAV data source's certificate prompt.
        ChangedFailedValidation = SSL_CERTIFICATE_HOST_CHANGED,
        FailedValidation = SSL_CERTIFICATE_NOT_KNOWN,
        RevocationError = SSL_CERTIFICATE_REVOCATION_ERROR,
        SelfSigned = SSL_CERTIFICATE_SELF_SIGNED
    }

    /// <summary>
    /// Uses the same values 4, 5 and 6 as the host key responses.
    /// </summary>
    public enum SslCertificateVerifyResponse
    {
        SSL_CERTIFICATE_ABORT = 4,
        SSL_CERTIFICATE_ONE_TIME = 5,
        SSL_CERTIFICATE_REMEMBER = 6,
        // The names the clients answer with when no handler is attached: all abort.
        DENY_ONCE = 4,
        REJECT = 4,
        NO = 4,
        DENY = 4,
        // The names of the core's WebDAV data source's certificate prompt.
        Exit = 4,
        Resume = 5,
        ResumeAndSave = 6
    }

    public delegate SslCertificateVerifyResponse SslCertificateVerifyHandler(object sender, SslCertificateVerifyCode code, X509Certificate certificate);

    public enum CertificateVerify
    {
        KNOWN = 0,
        KNOWN_HOST_CHANGED = 1,
        NOT_KNOWN = 2
    }

    /// <summary>
    /// Answer to a known-host lookup for host, port and key.
    /// </summary>
    public enum SshIsServerKnownResponse
    {
        NOT_KNOWN = 0,
        ACCEPTED = 1,
        DENIED = 2
    }

    public delegate SshIsServerKnownResponse SshIsServerKnownHandler(object sender, string host, int port, string key);
}

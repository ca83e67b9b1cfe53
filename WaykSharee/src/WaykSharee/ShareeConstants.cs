/*
 * Delegate signatures for the sharee events: buffer handle changes, display list and display
 * changes, cursor changes, certificate checks and credential prompts.
 */
using System;

namespace WaykSharee
{
    public delegate void BufferHandleChangedEventHandler(IntPtr handle);
    public delegate void DisplaysUpdatedEventHandler(IDisplaySharee sharee, System.Collections.Generic.IEnumerable<ShareeDisplay> displays);
    public delegate void DisplayChangedEventHandler(IDisplaySharee sharee, ShareeDisplay display);
    public delegate void CursorChangedEventHandler(ICursorSharee sharee, ShareeCursor cursor);
    /// <summary>
    /// Both certificate handlers return a bool, so the subscriber gives the answer: one gets
    /// subject, issuer and fingerprint strings, the other the whole X509Certificate.
    /// </summary>
    public delegate bool VerifyCertificateEventHandler(ICertificateSharee sharee, string subject, string issuer, string fingerprint);
    public delegate bool VerifyX509CertificateEventHandler(ICertificateSharee sharee, System.Security.Cryptography.X509Certificates.X509Certificate certificate);
    /// <summary>
    /// The credentials are passed by ref, so a subscriber can write back a password, username or
    /// domain and return a bool.
    /// </summary>
    public delegate bool PasswordAuthenticateEventHandler(IBasicAuthenticateSharee sharee, ref string password);
    public delegate bool PasswordUsernameAuthenticateEventHandler(IBasicAuthenticateSharee sharee, ref string password, ref string username);
    public delegate bool PasswordUsernameDomainAuthenticateEventHandler(IBasicAuthenticateSharee sharee, ref string password, ref string username, ref string domain);
}

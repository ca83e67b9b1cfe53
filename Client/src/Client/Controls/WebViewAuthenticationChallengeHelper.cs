/*
 * Wires the web view's authentication challenge handler to application services. Server
 * certificate trust is checked through ApplicationManager, and a certificate prompt is shown on
 * the current UI engine. Client certificates are chosen by SelectClientCertificate, and handler
 * messages go to the debug log. SelectClientCertificate gathers candidate identities for the
 * protection space and picks one either automatically or through a picker. CreateCredential turns
 * the chosen identity into a session-scoped URL credential.
 */
using System.Security.Cryptography.X509Certificates;
using Daldevel.NativeHelper;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using Security;

namespace Client.Controls;

public static class WebViewAuthenticationChallengeHelper
{
    public static void Initialize()
    {
        WebViewAuthenticationChallengeHandler.Configure(
            (hostname, certificate) => ApplicationManager.IsCertificateTrusted(hostname, certificate),
            (hostname, certificate) => ApplicationManager.ShowCertificatePrompt(
                                           EngineCurrencyManager.CurrentUIEngine,
                                           certificate: certificate,
                                           hostname: hostname),
            SelectClientCertificate,
            message => IServiceExtensions.Instance.LogDebug(message, DebugLevel.Debug));
    }

    /// <summary>
    /// Returns None for a zero handle, for an identity whose certificate cannot be loaded from the
    /// keychain, for an identity that cannot be wrapped, or when the credential comes back null. A
    /// successful result also records whether the private key is unavailable.
    /// </summary>
    private static WebViewClientCertificateSelection CreateCredential(NativeHandle identityHandle)
    {
        if (identityHandle == NativeHandle.Zero)
        {
            return WebViewClientCertificateSelection.None;
        }

        var keychainCertificate = KeychainCertificate.FromIdentity(identityHandle);
        if (keychainCertificate?.Certificate == null)
        {
            IServiceExtensions.Instance.LogDebug(
                "WebViewAuthenticationChallengeHelper: the selected client certificate could not be loaded from the keychain",
                DebugLevel.Debug);
            return WebViewClientCertificateSelection.None;
        }

        // The false argument means the managed wrapper does not take ownership of the native
        // handle.
        var identity = Runtime.GetINativeObject<SecIdentity>(identityHandle, false);
        if (identity == null)
        {
            return WebViewClientCertificateSelection.None;
        }

        var credential = NSUrlCredential.FromIdentityCertificatesPersistance(
            identity,
            new[]
            {
                keychainCertificate.Certificate
            },
            NSUrlCredentialPersistence.ForSession);

        return credential == null
            ? WebViewClientCertificateSelection.None
            : new WebViewClientCertificateSelection(credential, keychainCertificate.IsPrivateKeyUnavailable);
    }

    /// <summary>
    /// With issuer filters and exactly one candidate, that identity is used without asking. In
    /// every other case, including a single candidate without filters, the picker is shown. A zero
    /// handle from the picker is reported as PromptDismissed, which keeps a dismissed prompt
    /// distinct from having no candidates at all.
    /// </summary>
    private static WebViewClientCertificateSelection SelectClientCertificate(NSUrlProtectionSpace protectionSpace)
    {
        var candidates = IServiceExtensions.Instance.GetClientCertificateCandidates(protectionSpace);
        if (candidates.IdentityHandles.Length == 0)
        {
            return WebViewClientCertificateSelection.None;
        }

        if (candidates.HasIssuerFilters && candidates.IdentityHandles.Length == 1)
        {
            return CreateCredential(candidates.IdentityHandles[0]);
        }

        var selectedIdentity = IServiceExtensions.Instance.PickIdentity(UIResources.lblSelectCertificate, candidates.IdentityHandles);
        if (selectedIdentity == NativeHandle.Zero)
        {
            return WebViewClientCertificateSelection.PromptDismissed;
        }

        return CreateCredential(selectedIdentity);
    }
}

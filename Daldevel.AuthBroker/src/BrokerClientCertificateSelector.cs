/*
 * Answers a TLS client-certificate challenge on macOS by choosing a keychain identity and wrapping
 * it as a session credential. TrySelectCredential tries, in order, the challenge's proposed
 * credential, a credential cached for the same protection space, and the shared storage's default
 * credential. Only then does it filter keychain identities by the issuer names the server
 * advertised, and it either takes a single match or shows the system identity panel through raw
 * Objective-C messaging. Two static collections guarded by one lock are shared by every call:
 * credentials cached per protection-space key, and keys whose picker was dismissed. Failures are
 * logged and return null with default handling instead of throwing.
 */
using System.Runtime.InteropServices;
using Daldevel.AuthBroker.Sdk;
using Foundation;
using ObjCRuntime;
using Security;

namespace Daldevel.AuthBroker;

internal static class BrokerClientCertificateSelector
{
    private const string LibObjc = "/usr/lib/libobjc.dylib";
    /// <summary>
    /// Cap passed to the keychain query, so at most 100 identities are ever considered as
    /// candidates.
    /// </summary>
    private const int MaxIdentities = 100;
    /// <summary>
    /// Value the identity panel's modal run must return for its OK button; any other response is
    /// treated as a cancel.
    /// </summary>
    private const int ModalResponseOk = 1;
    private const string SecurityFramework = "/System/Library/Frameworks/Security.framework/Security";
    private const string SecurityInterfaceFramework = "/System/Library/Frameworks/SecurityInterface.framework/SecurityInterface";
    /// <summary>
    /// Protection-space keys whose picker returned nothing; nothing in this class removes an entry,
    /// so such a space is not prompted again while the process runs.
    /// </summary>
    private static readonly HashSet<string> dismissedPrompts = new(StringComparer.Ordinal);
    /// <summary>
    /// Credential chosen per protection-space key; later challenges for the same key reuse it
    /// without consulting storage, the keychain or the user.
    /// </summary>
    private static readonly Dictionary<string, NSUrlCredential> sessionCredentials = new(StringComparer.Ordinal);
    private static readonly object stateLock = new();

    /// <summary>
    /// objc_msgSend is bound several times, each with the argument and return types of the selector
    /// it is used to send.
    /// </summary>
    [DllImport(LibObjc, EntryPoint = "objc_msgSend")]
    private static extern IntPtr MsgSend(IntPtr receiver, IntPtr selector);

    /// <summary>
    /// Used only for runModalForIdentities:message:, which takes two object pointers and returns an
    /// integer response code.
    /// </summary>
    [DllImport(LibObjc, EntryPoint = "objc_msgSend")]
    private static extern nint MsgSendRunModal(IntPtr receiver, IntPtr selector, nint identities, nint message);

    [DllImport(LibObjc, EntryPoint = "objc_msgSend")]
    private static extern void MsgSendSetArg(IntPtr receiver, IntPtr selector, IntPtr arg);

    [DllImport(LibObjc, EntryPoint = "objc_getClass")]
    private static extern IntPtr ObjcGetClass(string name);

    /// <summary>
    /// Returns status 0 on success; under the Copy naming rule the caller owns the returned
    /// certificate reference.
    /// </summary>
    [DllImport(SecurityFramework, EntryPoint = "SecIdentityCopyCertificate")]
    private static extern int SecIdentityCopyCertificate(nint identity, out nint certificate);

    /// <summary>
    /// Disposition starts as PerformDefaultHandling and becomes UseCredential on exactly those
    /// paths that return a non-null credential.
    /// </summary>
    public static NSUrlCredential? TrySelectCredential(
        NSUrlAuthenticationChallenge challenge,
        NSUrlProtectionSpace space,
        string? configuredHost,
        out NSUrlSessionAuthChallengeDisposition disposition)
    {
        disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;
        if (space is null)
        {
            // Fall back to default handling rather than throwing from the
            // native completion path.
            return null;
        }

        if (!space.ReceivesCredentialSecurely)
        {
            return null;
        }

        // Key joins protocol, host, port, realm and authentication method with "|"; for example
        // https, example.org, 443 and no realm give "https|example.org|443||" followed by the
        // method.
        var key = GetProtectionSpaceKey(space);
        if (challenge.ProposedCredential is not null)
        {
            // Caching the proposed credential lets the next challenge for this space be answered
            // from the cache.
            StoreSessionCredential(key, challenge.ProposedCredential);
            disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
            return challenge.ProposedCredential;
        }

        // The lock is released before the storage lookup, keychain query and modal picker, so a
        // visible panel never blocks other threads updating the cache.
        lock (stateLock)
        {
            if (sessionCredentials.TryGetValue(key, out var sessionCredential))
            {
                disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
                return sessionCredential;
            }
        }

        // Use the shared storage's default credential when one exists instead
        // of prompting.
        var defaultCredential = NSUrlCredentialStorage.SharedCredentialStorage.GetDefaultCredential(space);
        if (defaultCredential is not null)
        {
            StoreSessionCredential(key, defaultCredential);
            disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
            return defaultCredential;
        }

        // The dismissal check follows the cache and default lookups, so a dismissed space can
        // still use those credentials but is never prompted again.
        lock (stateLock)
        {
            if (dismissedPrompts.Contains(key))
            {
                return null;
            }
        }

        // Only names that parse as DER distinguished names are kept; an empty list lets every
        // keychain identity through the filter.
        var acceptedIssuers = GetDistinguishedNames(space);
        Log($"client-cert challenge for {key}: {acceptedIssuers.Length} accepted issuer(s) advertised");
        var candidates = GetCandidates(acceptedIssuers);
        Log($"client-cert challenge for {key}: {candidates.Count} keychain candidate(s) matched");
        // No match is not recorded as a dismissal, so the keychain is queried again on the next
        // challenge.
        if (candidates.Count == 0)
        {
            return null;
        }

        SecIdentity? selectedIdentity;
        if (candidates.Count == 1 && CanSelectWithoutConsent(acceptedIssuers, space, configuredHost))
        {
            // A single match is taken directly when the server advertised
            // accepted issuers, or when the challenge comes from the
            // configured host.
            selectedIdentity = candidates[0];
        }
        else
        {
            // A zero handle comes from a cancel and also from any failure to load or run the
            // panel; both are remembered as a dismissal.
            nint selectedHandle = ShowIdentityPicker(candidates.Select(candidate => candidate.Handle).ToArray());
            if (selectedHandle == IntPtr.Zero)
            {
                RememberPromptDismissal(key);
                return null;
            }

            // The chosen handle is mapped back to the enumerated wrapper; if the panel returns a
            // different object, it is wrapped without taking ownership.
            selectedIdentity = candidates.FirstOrDefault(candidate => candidate.Handle == selectedHandle)
                ?? ObjCRuntime.Runtime.GetINativeObject<SecIdentity>(selectedHandle, owns: false);
        }

        if (selectedIdentity is null)
        {
            return null;
        }

        // A credential that cannot be built is neither cached nor recorded as dismissed.
        var credential = BuildCredential(selectedIdentity);
        if (credential is null)
        {
            Log($"client-cert challenge for {key}: selected identity failed to build a credential");
            return null;
        }

        StoreSessionCredential(key, credential);
        disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
        Log($"client-cert challenge for {key}: credential selected, using it");
        return credential;
    }

    private static NSUrlCredential? BuildCredential(SecIdentity identity)
    {
        var certificate = CopyCertificate(identity);
        if (certificate is null)
        {
            return null;
        }

        try
        {
            // The certificate array holds only the identity's own certificate, and persistence is
            // limited to the session.
            return NSUrlCredential.FromIdentityCertificatesPersistance(identity, [certificate], NSUrlCredentialPersistence.ForSession);
        }
        catch (Exception exn)
        {
            // Log and fall back to default handling.
            Log($"could not build a client-certificate credential: {exn.Message}");
            return null;
        }
    }

    /// <summary>
    /// For example, with no advertised issuers, a space host and configured host that are equal
    /// ignoring case after NormalizeHost give true; an empty normalized space host gives false.
    /// </summary>
    private static bool CanSelectWithoutConsent(byte[][] acceptedIssuers, NSUrlProtectionSpace space, string? configuredHost)
    {
        if (acceptedIssuers.Length != 0)
        {
            return true;
        }

        var reportedHost = Daldevel.AuthBroker.Sdk.AuthBrokerHookScope.NormalizeHost(space.Host);
        return reportedHost.Length > 0
            && string.Equals(reportedHost, Daldevel.AuthBroker.Sdk.AuthBrokerHookScope.NormalizeHost(configuredHost), StringComparison.OrdinalIgnoreCase);
    }

    private static SecCertificate? CopyCertificate(SecIdentity identity)
    {
        try
        {
            if (SecIdentityCopyCertificate(identity.Handle, out var certificateHandle) != 0 || certificateHandle == IntPtr.Zero)
            {
                return null;
            }

            // owns: true takes over the reference that SecIdentityCopyCertificate returned instead
            // of retaining it again.
            return ObjCRuntime.Runtime.GetINativeObject<SecCertificate>(certificateHandle, owns: true);
        }
        catch (Exception exn)
        {
            Log($"could not read the certificate for an identity: {exn.Message}");
            return null;
        }
    }

    private static List<SecIdentity> EnumerateIdentities()
    {
        var identities = new List<SecIdentity>();
        try
        {
            var records = SecKeyChain.QueryAsReference(new SecRecord(SecKind.Identity), MaxIdentities, out var resultCode);
            // A failed query yields an empty list, which leaves no candidates and so default
            // handling.
            if (resultCode != SecStatusCode.Success || records is null)
            {
                return identities;
            }

            foreach (var record in records)
            {
                // Records that are not identities are skipped.
                if (record is SecIdentity identity)
                {
                    identities.Add(identity);
                }
            }
        }
        catch (Exception exn)
        {
            Log($"keychain identity enumeration failed: {exn.Message}");
        }

        return identities;
    }

    private static List<SecIdentity> GetCandidates(byte[][] acceptedIssuers)
    {
        var candidates = new List<SecIdentity>();
        foreach (var identity in EnumerateIdentities())
        {
            var certificate = CopyCertificate(identity);
            if (certificate is null)
            {
                continue;
            }

            System.Security.Cryptography.X509Certificates.X509Certificate2 x509;
            try
            {
                // The DER bytes are loaded into a .NET certificate so its issuer and chain can be
                // compared with the advertised names; identities that fail to read or parse are
                // dropped.
                x509 = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(certificate.DerData.ToArray());
            }
            catch (Exception exn)
            {
                Log($"skipping an identity whose certificate could not be parsed: {exn.Message}");
                continue;
            }

            using (x509)
            {
                if (IsCertificateAcceptedByIssuers(x509, acceptedIssuers))
                {
                    candidates.Add(identity);
                }
            }
        }

        return candidates;
    }

    private static byte[][] GetDistinguishedNames(NSUrlProtectionSpace space)
    {
        if (space.DistinguishedNames is null || space.DistinguishedNames.Length == 0)
        {
            return [];
        }

        var result = new List<byte[]>();
        foreach (var data in space.DistinguishedNames)
        {
            // Entries are DER-encoded distinguished names; unparsable ones are skipped.
            if (data is null || data.Length == 0)
            {
                continue;
            }

            var bytes = data.ToArray();
            try
            {
                // Reading Name forces the bytes to be decoded; entries that throw are dropped
                // silently.
                _ = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(bytes).Name;
                result.Add(bytes);
            }
            catch (Exception)
            {
            }
        }

        return result.ToArray();
    }

    private static string GetProtectionSpaceKey(NSUrlProtectionSpace space) =>
        string.Join("|", [
            space.Protocol ?? string.Empty,
            space.Host ?? string.Empty,
            space.Port.ToString(),
            space.Realm ?? string.Empty,
            space.AuthenticationMethod ?? string.Empty,
        ]);

    private static bool IsCertificateAcceptedByIssuers(
        System.Security.Cryptography.X509Certificates.X509Certificate2 certificate,
        byte[][] distinguishedNames)
    {
        if (distinguishedNames.Length == 0)
        {
            // When no issuers were advertised, every identity counts as accepted.
            return true;
        }

        // A certificate is accepted when its issuer, or the subject of any
        // certificate in its chain, is one of the accepted CA names.
        if (MatchesDistinguishedName(certificate.IssuerName, distinguishedNames))
        {
            return true;
        }

        using var chain = new System.Security.Cryptography.X509Certificates.X509Chain();
        // The Build result is not checked; the subject of each element it produced is compared,
        // covering intermediates and a root.
        chain.Build(certificate);
        foreach (var element in chain.ChainElements)
        {
            if (MatchesDistinguishedName(element.Certificate.SubjectName, distinguishedNames))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Exceptions from emitting the event are swallowed so logging cannot break challenge handling.
    /// </summary>
    private static void Log(string message)
    {
        try
        {
            Program.EmitEventStatic(new AuthBrokerEvent { Event = "log", Message = message });
        }
        catch
        {
        }
    }

    /// <summary>
    /// Names match only when their DER encodings are byte-for-byte identical; no normalization is
    /// applied.
    /// </summary>
    private static bool MatchesDistinguishedName(
        System.Security.Cryptography.X509Certificates.X500DistinguishedName distinguishedName,
        byte[][] acceptableDistinguishedNames) =>
        distinguishedName?.RawData is not null
        && acceptableDistinguishedNames.Any(acceptable => acceptable.SequenceEqual(distinguishedName.RawData));

    private static void RememberPromptDismissal(string key)
    {
        lock (stateLock)
        {
            dismissedPrompts.Add(key);
        }
    }

    private static nint ShowIdentityPicker(NativeHandle[] identityHandles)
    {
        try
        {
            // SecurityInterface is loaded at runtime so that the panel class can be found by name.
            if (ObjCRuntime.Dlfcn.dlopen(SecurityInterfaceFramework, 0) == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            var panelClass = ObjcGetClass("SFChooseIdentityPanel");
            if (panelClass == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            // The panel is the shared instance returned by sharedChooseIdentityPanel, not a new
            // one per call.
            var panel = MsgSend(panelClass, ObjCRuntime.Selector.GetHandle("sharedChooseIdentityPanel"));
            if (panel == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            using (var alternate = new NSString("Cancel"))
            {
                MsgSendSetArg(panel, ObjCRuntime.Selector.GetHandle("setAlternateButtonTitle:"), alternate.Handle);
            }

            using var identities = NSArray.FromIntPtrs(identityHandles);
            using var message = new NSString("Select a certificate to authenticate.");
            var response = MsgSendRunModal(
                panel,
                ObjCRuntime.Selector.GetHandle("runModalForIdentities:message:"),
                identities.Handle,
                message.Handle);
            if (response != ModalResponseOk)
            {
                return IntPtr.Zero;
            }

            // The identity getter is read only after an OK response; zero is returned on every
            // other path.
            return MsgSend(panel, ObjCRuntime.Selector.GetHandle("identity"));
        }
        catch (Exception exn)
        {
            // Fall back to default handling rather than throwing from the
            // native completion path.
            Log($"identity picker failed: {exn.Message}");
            return IntPtr.Zero;
        }
    }

    private static void StoreSessionCredential(string key, NSUrlCredential credential)
    {
        lock (stateLock)
        {
            // A later credential for the same key replaces the earlier one.
            sessionCredentials[key] = credential;
        }
    }
}

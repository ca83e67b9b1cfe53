using System;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// Main FIDO2 interface.
/// </summary>
class Fido2
{
    /// <summary>
    /// The application ID from the <see cref="LogonInfo">challenge logon info</see>.
    /// </summary>
    public required string ApplicationId { get; init; }
    
    /// <summary>
    /// The key handle bytes from the <see cref="LogonInfo">challenge logon info</see>.
    /// </summary>
    public required byte[] KeyHandle { get; init; }

    /// <summary>
    /// The user entered FIDO2 device PIN, if applicable.
    /// </summary>
    public string Pin { get; set; }

    /// <summary>
    /// Underlying <see cref="CredentialSsp"/> provider.
    /// </summary>
    public required Upper Upper { get; init; }
    
    /// <summary>
    /// User presence required from the device, if true.
    /// </summary>
    public required bool UserPresence { get; init; }

    /// <summary>
    /// User verification required from the device, if true. This can be either via
    /// <see cref="Pin">PIN entry</see> or fingerprint, depending on device capability.
    /// </summary>
    public required bool UserVerification { get; init; }

    /// <summary>
    /// Signs the given data using a FIDO2 device or WebAuthn.
    /// </summary>
    /// <param name="data">The raw data to sign.</param>
    /// <returns>The signature response.</returns>
    /// <exception cref="AuthenticationException">EXceptions in case of errors in the signing process.</exception>
    public async Task<(byte[] Signature, int Counter, byte Flags)> SignAsync(ReadOnlyMemory<byte> data)
    {
        // On Windows, the platform WebAuthn service handles device choice, PIN and touch itself,
        // and receives the raw data unhashed.
        if (OperatingSystem.IsWindows() && WebAuthn.IsSupported())
        {
            if (Upper.VerboseLevel > 1)
            {
                Upper.LogVerbose("Using WebAuthn for signing.");
            }

            var webauthn = new WebAuthn
            {
                ApplicationId = ApplicationId,
                KeyHandle = KeyHandle,
                UserPresence = UserPresence,
                UserVerification = UserVerification,
                Upper = Upper,
            };

            return await webauthn.SignAsync(data, Upper.Combined.Token)
                .ConfigureAwait(false);
        }

        if (Upper.VerboseLevel > 1)
        {
            Upper.LogVerbose("Using CTAP2/FIDO2 for signing.");
        }

        // The direct device path signs this hash of the data, not the raw bytes.
        var dataHash = new Sha256();
        var signData = dataHash.Compute(data.Span);
        var devices = Ctap2Client.DiscoverDevices();

        if (devices.Count == 0)
        {
            throw new AuthenticationException("No FIDO2 device found");
        }

        // With a single device there is no probe. A missing credential surfaces as a GetAssertion
        // error.
        if (devices.Count == 1)
        {
            var single = await Ctap2Client.OpenAsync(devices[0], Upper).ConfigureAwait(false);

            using (single)
            {
                return await SignAsync(single, signData, Upper.Combined.Token).ConfigureAwait(false);
            }
        }

        // With several devices, each is asked for a silent assertion with no presence, no
        // verification and no PIN, over a dummy 32-byte hash. The first device that does not
        // answer NoCredentials is used, even if it answered some other error.
        var cred = new PublicKeyCredentialDescriptor("public-key", KeyHandle);
        var testData = new byte[32];

        foreach (var dev in devices)
        {
            var cln = await Ctap2Client.OpenAsync(dev, Upper).ConfigureAwait(false);

            // The client is disposed when the block exits, including after signing on it.
            using (cln)
            {
                var options = new AuthenticatorOptions
                {
                    UserPresence = false,
                    UserVerification = null
                };

                var (testResult, _) = await cln.GetAssertionAsync(ApplicationId, testData, [cred], options, null, null,
                    Upper.Combined.Token).ConfigureAwait(false);

                if (testResult != CtapErrorCode.NoCredentials)
                {
                    return await SignAsync(cln, signData, Upper.Combined.Token).ConfigureAwait(false);
                }
            }
        }

        var message = "No FIDO2 device resognized the credential";

        // This note is added only when UserVerification is set.
        if (UserVerification)
        {
            message += "\r\nUser verification may interfere with device selection. Unplug other FIDO2 devices and try again.";
        }

        throw new AuthenticationException(message);
    }

    private async Task<(byte[] Signature, int Counter, byte Flags)> SignAsync(Ctap2Client client,
        ReadOnlyMemory<byte> data, System.Threading.CancellationToken cancel)
    {
        if (Upper.VerboseLevel > 1 && UserVerification) {
            Upper.LogVerbose("FIDO2 user verification required.");
        }

        var cred = new PublicKeyCredentialDescriptor("public-key", KeyHandle);
        // Verification is never requested as an option. It is proven instead by authParam,
        // computed from a PIN token.
        var options = new AuthenticatorOptions
        {
            UserPresence = UserPresence,
            UserVerification = false
        };
        
        // Handle PIN if required
        byte[] authParam = null;

        while (true) {
            if (UserVerification) {
                // When UserVerification is set, the user is prompted on every pass, so a rejected
                // PIN leads to a fresh prompt.
                Pin = await Upper.InteractiveStringAsync(55, "Pin: ", Interactive.Type.ECHO_OFF, "FIDO2 device");
            }

            if (Pin != null)
            {
                var (pinResult, pinToken) = await client.GetPinTokenAsync(Pin, 0x02, ApplicationId, cancel)
                    .ConfigureAwait(false);

                if (pinResult == CtapErrorCode.Success && pinToken != null)
                {
                    authParam = Ctap2Client.ComputePinUvAuthParam(pinToken, data.ToArray());
                    break;
                }
                
                if (pinResult != CtapErrorCode.PinInvalid)
                {
                    // An incorrect, but holistic PIN check, otherwise we could lock the authenticator.
                    throw new Exception($"FIDO2 PIN validation failed: {pinResult}");
                }
                
                Upper.LogMessage("FIDO2 PIN validation failed.");
                Upper.ResetString(55, 0);

                if (!UserVerification)
                {
                    // Without a prompt the same PIN would be sent again on the next pass.
                    throw new Exception($"FIDO2 PIN validation failed: {pinResult}");
                }
            }
            else {
                // Without a PIN, the assertion is sent with no authParam.
                break;
            }
        };

        if (UserPresence)
        {
            // Shown before the call because GetAssertion does not return until the key is touched.
            Upper.Banner("Please touch your authenticator...", "FIDO2 device");
        }

        var (result, response) = await client.GetAssertionAsync(ApplicationId, data, [cred], options, authParam, 0x02, cancel).ConfigureAwait(false);

        if (result == CtapErrorCode.Success && response != null)
        {
            return (response.Signature, response.Counter, response.Flags);
        }

        throw new Exception($"FIDO2 GetAssertion error {result}");
    }
}

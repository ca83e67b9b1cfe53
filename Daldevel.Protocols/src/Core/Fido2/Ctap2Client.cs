/*
 * Opens and drives a CTAP2 session with a FIDO HID authenticator. DiscoverDevices finds candidate
 * devices, and OpenAsync initializes a CtapHidTransport and wraps it. Every request then goes
 * through SendCborAsync, which frames a command byte plus a CBOR body and separates the status
 * byte from the reply. GetPinTokenAsync chains a key agreement exchange, PIN encryption and a
 * token request on one PinUvAuthProtocol2 instance. Disposing the client disposes the transport.
 */
using HidSharp;
using HidSharp.Reports;
using HidSharp.Reports.Encodings;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// CTAP2 client for communicating with authenticators.
/// </summary>
internal class Ctap2Client : IDisposable
{
    private readonly Upper _upper;
    private readonly CtapHidTransport _transport;
    /// <summary>
    /// Set on the first Dispose so that later calls return immediately and the transport is
    /// disposed only once.
    /// </summary>
    private bool _disposed;

    private Ctap2Client(CtapHidTransport transport, Upper upper)
    {
        _transport = transport;
        _upper = upper;
    }

    /// <summary>
    /// Computes an HMAC-SHA256 over data, keyed with the first 32 bytes of secret, giving a 32-byte
    /// MAC. Bytes beyond the 32nd are ignored, and a secret shorter than 32 bytes makes the range
    /// slice throw.
    /// </summary>
    public static byte[] ComputePinUvAuthParam(byte[] secret, byte[] data)
    {
        var key = secret[..32];
        var hmac = new HMac(new Sha256Digest());
        hmac.Init(new KeyParameter(key));
        hmac.BlockUpdate(data, 0, data.Length);

        var mac = new byte[hmac.GetMacSize()];
        hmac.DoFinal(mac, 0);
        return mac;
    }

    /// <summary>
    /// Discover FIDO2 devices.
    /// </summary>
    public static IReadOnlyList<HidDevice> DiscoverDevices()
    {
        // Keeps devices that expose a feature or output report, then only those whose report
        // descriptor declares the FIDO usage.
        var deviceList = DeviceList.Local;
        var devices = deviceList.GetHidDevices()
            .Where(d => d.GetMaxFeatureReportLength() > 0 || d.GetMaxOutputReportLength() > 0)
            .Where(IsFido2Device)
            .ToList();

        return devices;
    }

    public void Dispose()
    {
        if (_disposed) return;

        _disposed = true;
        _transport?.Dispose();
    }

    /// <summary>
    /// Sends authenticatorGetAssertion (0x02). A non-success status returns that code with a null
    /// response, and the body is decoded only on success.
    /// </summary>
    public async Task<(CtapErrorCode errorCode, GetAssertionResponse? response)> GetAssertionAsync(string rpId, ReadOnlyMemory<byte> clientDataHash, PublicKeyCredentialDescriptor[]? allowList = null, AuthenticatorOptions? options = null, byte[]? pinUvAuthParam = null, int? pinUvAuthProtocol = null, CancellationToken cancellationToken = default)
    {
        var request = CborHelper.EncodeGetAssertionRequest(rpId, clientDataHash, allowList, options, pinUvAuthParam, pinUvAuthProtocol);

        var (errorCode, response) = await SendCborAsync(0x02, request, cancellationToken).ConfigureAwait(false);

        if (errorCode != CtapErrorCode.Success)
        {
            return (errorCode, null);
        }

        var assertionResponse = CborHelper.DecodeGetAssertionResponse(response);
        return (CtapErrorCode.Success, assertionResponse);
    }

    /// <summary>
    /// Sends clientPIN (0x06) with subcommand 0x02, getKeyAgreement, using protocol 2 by default.
    /// </summary>
    public async Task<(CtapErrorCode errorCode, KeyAgreementResponse? response)> GetKeyAgreementAsync(int pinUvAuthProtocol = 2, CancellationToken cancellationToken = default)
    {
        var request = CborHelper.EncodeClientPinRequest(0x02, pinUvAuthProtocol);

        var (errorCode, response) = await SendCborAsync(0x06, request, cancellationToken).ConfigureAwait(false);
        if (errorCode != CtapErrorCode.Success)
        {
            return (errorCode, null);
        }

        var keyAgreementResponse = CborHelper.DecodeKeyAgreementResponse(response);
        return (CtapErrorCode.Success, keyAgreementResponse);
    }

    public async Task<(CtapErrorCode errorCode, byte[]? pinToken)> GetPinTokenAsync(string pin, byte permissions, string rpId, CancellationToken cancellationToken = default)
    {
        var (errorCode, keyAgreementResponse) = await GetKeyAgreementAsync(cancellationToken: cancellationToken).ConfigureAwait(false);
        if (errorCode != CtapErrorCode.Success || keyAgreementResponse == null)
        {
            return (errorCode, null);
        }

        // The same instance has to be used for Encrypt and Decrypt below, because it holds the
        // shared secret derived from the authenticator's key.
        var pinuv = new PinUvAuthProtocol2();
        pinuv.EstablishSharedSecret(keyAgreementResponse.KeyAgreement);

        var pinHash = PinUvAuthProtocol2.HashPin(pin);
        var pinHashEnc = pinuv.Encrypt(pinHash);

        // Subcommand 0x09 requests a token carrying the given permissions for rpId. It sends the
        // client's own COSE public key and the encrypted PIN hash. Protocol 2 is fixed here to
        // match the key agreement obtained above with the default protocol.
        var request = CborHelper.EncodeClientPinRequest(0x09, 2, pinuv.GetPublicKeyCose(), pinHashEnc, permissions, rpId);

        var (resultErrorCode, resultResponse) = await SendCborAsync(0x06, request, cancellationToken).ConfigureAwait(false);
        if (resultErrorCode != CtapErrorCode.Success)
        {
            return (resultErrorCode, null);
        }

        var pinTokenResponse = CborHelper.DecodeGetPinTokenResponse(resultResponse);
        var pinToken = pinuv.Decrypt(pinTokenResponse.PinToken);

        return (CtapErrorCode.Success, pinToken);
    }

    private static bool IsFido2Device(HidDevice device)
    {
        try
        {
            // A usage value packs the page in its upper 16 bits and the id in its lower 16 bits;
            // the test matches page 0xF1D0 with usage id 1.
            return device.GetReportDescriptor().DeviceItems.Any(item => item.Usages.GetAllValues().Any(usage => usage >> 16 == 0xf1d0 && (usage & 0xffff) == 1));
        }
        catch
        {
            // Some devices might not support report descriptor enumeration
            return false;
        }
    }

    /// <summary>
    /// Open a CTAP2 client on a HID device.
    /// </summary>
    public static async Task<Ctap2Client> OpenAsync(HidDevice device, Upper upper)
    {
        var transport = new CtapHidTransport(device, upper);

        try
        {
            // If initialization fails or is cancelled, the transport is disposed before the
            // exception is rethrown, so callers only ever receive an initialized client.
            await transport.InitializeAsync(upper.Combined.Token).ConfigureAwait(false);
            return new Ctap2Client(transport, upper);
        }
        catch
        {
            transport.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Sends the CTAP command byte followed by the CBOR body as a single CBOR HID message; a
    /// 10-byte request, for example, becomes an 11-byte payload. The reply's first byte is the
    /// status, and the rest, which may be empty, is returned as the body.
    /// </summary>
    public async Task<(CtapErrorCode errorCode, byte[] response)> SendCborAsync(byte command, ReadOnlyMemory<byte> requestCbor, CancellationToken cancellationToken = default)
    {
        // First write the command byte, then the CBOR
        var data = new byte[1 + requestCbor.Length];
        data[0] = command;
        requestCbor.CopyTo(data.AsMemory(1));

        var response = await _transport.SendCommandAsync(CtapHidCommand.CborCommand, data, 30000, cancellationToken).ConfigureAwait(false);

        // First byte is the status code
        if (response.Length == 0)
        {
            throw new Exception("Empty response from authenticator");
        }

        // The cast does no validation, so an unrecognised status byte produces a value that is not
        // a named member of the enum.
        var errorCode = (CtapErrorCode)response[0];
        var cborResponse = response.Length > 1 ? response[1..] : [];

        return (errorCode, cborResponse);
    }
}

/// <summary>
/// Authenticator options for getAssertion.
/// </summary>
public class AuthenticatorOptions
{
    /// <summary>
    /// Filter for discoverable credentials (resident keys).
    /// </summary>
    public bool? ResidentKey { get; set; }

    /// <summary>
    /// Require user verification.
    /// </summary>
    public bool? UserVerification { get; set; }

    /// <summary>
    /// Require user presence (touch).
    /// </summary>
    public bool? UserPresence { get; set; }
}

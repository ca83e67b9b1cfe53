// Stand-in for Daldevel.IronVnc (not served by NuGet): the RFB client handshake (RFC 6143 sections
// 7.1 to 7.3) as a state machine that reads frames and writes replies through the caller.
// Security types: None and VNC authentication (DES challenge-response). The others the server may
// offer (RSA-AES, VeNCrypt, Tight, UltraVNC, Apple's) are refused as not implemented.
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.IronVnc;

public enum ClientConnectorStateEnum
{
    InProgress,
    CredentialsRequired,
    TransportUpgradeRequired,
    Connected,
    Failed,
}

public enum ProtocolVersionConst
{
    Rfb33,
    Rfb37,
    Rfb38,
    Rfb3889,
}

public sealed class ProtocolVersion
{
    internal ProtocolVersion(ProtocolVersionConst value) => VersionConst = value;

    public ProtocolVersionConst VersionConst { get; }
}

/// <summary>An RFB security type number as sent on the wire.</summary>
public sealed class SecurityType
{
    internal SecurityType(byte value) => Value = value;

    public byte Value { get; }

    internal const byte None = 1;
    internal const byte VncAuthentication = 2;
}

/// <summary>The server's ServerInit message.</summary>
public sealed class ServerInit
{
    internal ServerInit(int width, int height, RfbPixelFormat pixelFormat, string name)
    {
        Width = width;
        Height = height;
        PixelFormat = pixelFormat;
        Name = name;
    }

    public int Width { get; }

    public int Height { get; }

    public string Name { get; }

    internal RfbPixelFormat PixelFormat { get; }
}

/// <summary>Session keys from an Apple authentication; the security types here produce none.</summary>
public sealed class AuthenticatedData
{
    private AuthenticatedData()
    {
    }
}

public sealed class ServerRsaKey
{
    private readonly byte[] _modulus;
    private readonly byte[] _exponent;

    internal ServerRsaKey(byte[] modulus, byte[] exponent)
    {
        _modulus = modulus;
        _exponent = exponent;
    }

    public ByteSlice Modulus() => new(_modulus);

    public ByteSlice PublicExponent() => new(_exponent);
}

/// <summary>The cipher of an RSA-AES security type; this replacement negotiates none.</summary>
public sealed class Ra2Cipher
{
    private Ra2Cipher()
    {
    }
}

/// <summary>The stream of an RSA-AES security type, which this replacement does not implement.</summary>
public sealed class Ra2Stream : Stream
{
    public Ra2Stream(Stream inner, Ra2Cipher cipher) => throw new NotSupportedException("RSA-AES security is not implemented.");

    public override bool CanRead => false;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override void Flush() => throw new NotSupportedException();
    public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
}

/// <summary>Chooses one of the security types the server offers, or none (null).</summary>
public sealed class SecurityPicker
{
    private readonly Func<byte[], byte?> _choose;

    private SecurityPicker(Func<byte[], byte?> choose) => _choose = choose;

    public static SecurityPicker New(Func<byte[], byte?> choose) => new(choose ?? throw new ArgumentNullException(nameof(choose)));

    internal byte? Choose(byte[] offered) => _choose(offered);
}

public sealed class SecuritySelector
{
    private SecuritySelector(SecurityPicker picker) => Picker = picker;

    internal SecurityPicker Picker { get; }

    /// <param name="approvesServerKeys">Whether the caller approves server RSA keys, which only the
    /// RSA-AES types present; they are not implemented here.</param>
    public static SecuritySelector NewIronSecuritySelector(bool approvesServerKeys, SecurityPicker picker) => new(picker);

    public static SecuritySelector NewIronSecuritySelectorWithDsmPlugin(bool approvesServerKeys, SecurityPicker picker)
        => throw new NotSupportedException("UltraVNC DSM plugin security is not implemented.");
}

public sealed class ClientInitConfig
{
    private ClientInitConfig()
    {
    }

    public static ClientInitConfig New() => new();

    /// <summary>ClientInit's shared-flag: leave other viewers connected.</summary>
    public bool Shared { get; set; } = true;

    public void SetArdSessionTarget(ArdSessionSelectionTarget target)
        => throw new NotSupportedException("Apple Remote Desktop sessions are not implemented.");
}

/// <summary>
/// A preconnection blob (the RDP_PRECONNECTION_PDU_V2 layout) sent before the RFB version, for
/// hosts that route the connection by it.
/// </summary>
public sealed class PreconnectionBlobV2
{
    private PreconnectionBlobV2(uint id, string blob)
    {
        Id = id;
        Blob = blob;
    }

    internal uint Id { get; }

    internal string Blob { get; }

    public static PreconnectionBlobV2 New(uint id, string blob) => new(id, blob ?? string.Empty);

    internal void Write(WriteBuf buf)
    {
        var text = Encoding.Unicode.GetBytes(Blob + '\0');
        Span<byte> header = stackalloc byte[18];
        BitConverter.TryWriteBytes(header, (uint)(18 + text.Length));
        BitConverter.TryWriteBytes(header[8..], 2u);
        BitConverter.TryWriteBytes(header[12..], Id);
        BitConverter.TryWriteBytes(header[16..], (ushort)(text.Length / 2));
        buf.Write(header);
        buf.Write(text);
    }
}

public sealed class ClientConnectorStateConnected : IDisposable
{
    internal ClientConnectorStateConnected(ServerInit serverInit, ProtocolVersion version, SecurityType security)
    {
        ServerInit = serverInit;
        Version = version;
        Security = security;
    }

    public ServerInit ServerInit { get; }

    public ProtocolVersion Version { get; }

    public SecurityType Security { get; }

    public AuthenticatedData AuthenticatedData => null;

    public void Dispose()
    {
    }
}

public sealed class ClientConnectorState
{
    internal ClientConnectorState(ClientConnectorStateEnum enumType, ClientConnectorStateConnected connected = null)
    {
        EnumType = enumType;
        Connected = connected;
    }

    public ClientConnectorStateEnum EnumType { get; }

    public ClientConnectorStateConnected Connected { get; }
}

/// <summary>
/// Drives the handshake from the server's ProtocolVersion to its ServerInit. Each step takes the
/// frame that <see cref="NextFrameInfo"/> asked for (or none) and writes the client's reply.
/// </summary>
public sealed class ClientConnector : IDisposable
{
    private enum Stage
    {
        Preconnection,
        Version,
        SecurityTypes,
        SecurityType33,
        VncChallenge,
        Credentials,
        VncResponse,
        SecurityResult,
        ServerInit,
        Connected,
        Failed,
    }

    private readonly SecuritySelector _selector;
    private readonly PreconnectionBlobV2 _preconnectionBlob;
    private readonly ClientInitConfig _clientInit;
    private Stage _stage;
    private int _minor;
    private ProtocolVersion _version;
    private byte[] _challenge;
    private string _password;
    private ClientConnectorStateConnected _connected;

    private ClientConnector(SecuritySelector selector, PreconnectionBlobV2 preconnectionBlob, ClientInitConfig clientInit)
    {
        _selector = selector ?? throw new ArgumentNullException(nameof(selector));
        _preconnectionBlob = preconnectionBlob;
        _clientInit = clientInit ?? ClientInitConfig.New();
        _stage = preconnectionBlob is null ? Stage.Version : Stage.Preconnection;
    }

    public static ClientConnector NewWithClientInitOptions(SecuritySelector selector, PreconnectionBlobV2 preconnectionBlob, ClientInitConfig clientInit)
        => new(selector, preconnectionBlob, clientInit);

    /// <summary>The security type in use once one is chosen.</summary>
    public SecurityType SecurityType { get; private set; }

    /// <summary>A key presented by an RSA-AES security type; those are not implemented, so never set.</summary>
    public ServerRsaKey PendingServerRsaKey => null;

    public ClientConnectorState State => _stage switch
    {
        Stage.Credentials => new ClientConnectorState(ClientConnectorStateEnum.CredentialsRequired),
        Stage.Connected => new ClientConnectorState(ClientConnectorStateEnum.Connected, _connected),
        Stage.Failed => new ClientConnectorState(ClientConnectorStateEnum.Failed),
        _ => new ClientConnectorState(ClientConnectorStateEnum.InProgress),
    };

    public FrameInfo NextFrameInfo() => _stage switch
    {
        Stage.Version => FrameInfo.Fixed(12),
        Stage.SecurityTypes => new FrameInfo(b => b.Length < 1 ? OptionalUsize.None
            : b[0] != 0 ? OptionalUsize.Some(1 + b[0])
            : WithReason(b, 1)),
        Stage.SecurityType33 => new FrameInfo(b => b.Length < 4 ? OptionalUsize.None
            : ReadU32(b, 0) != 0 ? OptionalUsize.Some(4)
            : WithReason(b, 4)),
        Stage.VncChallenge => FrameInfo.Fixed(16),
        Stage.SecurityResult => new FrameInfo(b => b.Length < 4 ? OptionalUsize.None
            : ReadU32(b, 0) == 0 || _minor < 8 ? OptionalUsize.Some(4)
            : WithReason(b, 4)),
        Stage.ServerInit => new FrameInfo(b => b.Length < 24 ? OptionalUsize.None : OptionalUsize.Some(24 + ReadU32(b, 20))),
        _ => null,
    };

    public void StepNoInput(WriteBuf output)
    {
        switch (_stage)
        {
            case Stage.Preconnection:
                _preconnectionBlob.Write(output);
                _stage = Stage.Version;
                break;
            case Stage.VncResponse:
                output.Write(VncAuthResponse(_challenge, _password));
                _stage = Stage.SecurityResult;
                break;
            default:
                throw new InvalidOperationException($"The handshake is waiting for server input ({_stage}).");
        }
    }

    public void Step(byte[] input, WriteBuf output)
    {
        switch (_stage)
        {
            case Stage.Version:
                ReadVersion(input, output);
                break;

            case Stage.SecurityTypes:
                if (input[0] == 0)
                {
                    _stage = Stage.Failed;
                    break;
                }

                var offered = input[1..];
                var chosen = _selector.Picker.Choose(offered)
                    ?? throw new IronVncException(IronVncErrorKind.ServerSecurityNegotiationFailed,
                        $"No usable security type among those the server offers ({string.Join(", ", offered)}).");
                if (Array.IndexOf(offered, chosen) < 0)
                {
                    throw new IronVncException(IronVncErrorKind.ServerSecurityNegotiationFailed, $"The server does not offer security type {chosen}.");
                }

                output.U8(chosen);
                BeginSecurity(chosen, output);
                break;

            case Stage.SecurityType33:
                var type = ReadU32(input, 0);
                if (type == 0)
                {
                    _stage = Stage.Failed;
                    break;
                }

                BeginSecurity(type > 255 ? (byte)0 : (byte)type, output);
                break;

            case Stage.VncChallenge:
                _challenge = input;
                _stage = _password is null ? Stage.Credentials : Stage.VncResponse;
                if (_password is not null)
                {
                    StepNoInput(output);
                }

                break;

            case Stage.SecurityResult:
                if (ReadU32(input, 0) != 0)
                {
                    _stage = Stage.Failed;
                    break;
                }

                WriteClientInit(output);
                break;

            case Stage.ServerInit:
                var nameLength = (int)ReadU32(input, 20);
                var serverInit = new ServerInit(
                    (input[0] << 8) | input[1],
                    (input[2] << 8) | input[3],
                    RfbPixelFormat.Read(input.AsSpan(4, 16)),
                    Encoding.UTF8.GetString(input, 24, nameLength));
                _connected = new ClientConnectorStateConnected(serverInit, _version, SecurityType);
                _stage = Stage.Connected;
                break;

            default:
                throw new InvalidOperationException($"The handshake expects no server input now ({_stage}).");
        }
    }

    /// <summary>Gives the password (and user name, unused by VNC authentication) the handshake asked for.</summary>
    public void ProvideCredentials(string username, string password)
    {
        _password = password ?? throw new ArgumentNullException(nameof(password));
        if (_stage == Stage.Credentials)
        {
            _stage = Stage.VncResponse;
        }
    }

    public void ApproveServerKey() => throw new InvalidOperationException("No server key is waiting for approval.");

    public void MarkTransportAsUpgraded() => throw new InvalidOperationException("No transport upgrade was requested.");

    public Ra2Cipher GetRa2Cipher() => null;

    public void Dispose()
    {
    }

    private void ReadVersion(byte[] input, WriteBuf output)
    {
        var text = Encoding.ASCII.GetString(input);
        if (!text.StartsWith("RFB ", StringComparison.Ordinal) || text[11] != '\n'
            || !int.TryParse(text.AsSpan(4, 3), out var major) || !int.TryParse(text.AsSpan(8, 3), out var minor))
        {
            throw new IronVncException(IronVncErrorKind.UnexpectedServerResponse, "The server did not answer with an RFB protocol version.");
        }

        if (major != 3)
        {
            throw new IronVncException(IronVncErrorKind.WrongAuthenticationMode, $"Unsupported RFB protocol version {major}.{minor}.");
        }

        // Versions between the published ones count as the one below them (RFC 6143 7.1.1); Apple's
        // 3.889 is answered as 3.8.
        _minor = minor >= 8 ? 8 : minor == 7 ? 7 : 3;
        _version = new ProtocolVersion(minor == 889 ? ProtocolVersionConst.Rfb3889
            : _minor == 8 ? ProtocolVersionConst.Rfb38 : _minor == 7 ? ProtocolVersionConst.Rfb37 : ProtocolVersionConst.Rfb33);
        output.Write(Encoding.ASCII.GetBytes($"RFB 003.00{_minor}\n"));
        _stage = _minor >= 7 ? Stage.SecurityTypes : Stage.SecurityType33;
    }

    private void BeginSecurity(byte type, WriteBuf output)
    {
        SecurityType = new SecurityType(type);
        switch (type)
        {
            case SecurityType.None:
                // RFB 3.8 reports a SecurityResult even for None; the older versions go on at once.
                if (_minor >= 8)
                {
                    _stage = Stage.SecurityResult;
                }
                else
                {
                    WriteClientInit(output);
                }

                break;
            case SecurityType.VncAuthentication:
                _stage = Stage.VncChallenge;
                break;
            default:
                throw new IronVncException(IronVncErrorKind.ServerSecurityNegotiationFailed, $"Security type {type} is not implemented.");
        }
    }

    private void WriteClientInit(WriteBuf output)
    {
        output.U8(_clientInit.Shared ? 1 : 0);
        _stage = Stage.ServerInit;
    }

    /// <summary>The VNC authentication response: the challenge DES-encrypted with the password's first
    /// eight bytes, each bit-reversed, as the key.</summary>
    internal static byte[] VncAuthResponse(byte[] challenge, string password)
    {
        var key = new byte[8];
        var bytes = Encoding.Latin1.GetBytes(password);
        for (var i = 0; i < Math.Min(8, bytes.Length); i++)
        {
            key[i] = (byte)((bytes[i] * 0x0202020202UL & 0x010884422010UL) % 1023);
        }

        try
        {
            using var des = DES.Create();
            des.Key = key;
            return des.EncryptEcb(challenge, PaddingMode.None);
        }
        catch (CryptographicException exception)
        {
            throw new IronVncException(IronVncErrorKind.InvalidArgument, "The password cannot be used as a VNC key: " + exception.Message);
        }
    }

    private static OptionalUsize WithReason(byte[] b, int offset)
        => b.Length < offset + 4 ? OptionalUsize.None : OptionalUsize.Some(offset + 4 + ReadU32(b, offset));

    internal static uint ReadU32(byte[] b, int offset) => ((uint)b[offset] << 24) | ((uint)b[offset + 1] << 16) | ((uint)b[offset + 2] << 8) | b[offset + 3];
}

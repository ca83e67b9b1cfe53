/*
 * Implements the Gssapi contract on Windows through the SSPI functions in secur32.dll, always with
 * the Kerberos package. SetupMechanisms reports the single Kerberos v5 OID. ProcessResponse
 * acquires outbound credentials, reads Kerberos's maximum token size and makes the first
 * InitializeSecurityContext call with no input, leaving the first token in Token. Each
 * ProcessToken call feeds a server token into the same context, replaces Token and returns SUCCESS
 * or NEEDS_MORE. GetMic signs data with the established context, and Close frees the context and
 * credentials. ProcessResponse must run first, since it sets the handles, flags and token size the
 * other methods use.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Daldevel.Protocols.Core;

[SupportedOSPlatform("windows")]
internal class GssapiSspi : Gssapi
{
    /// <summary>
    /// cbBuffer works both ways: on input it gives the buffer's capacity, and after the call the
    /// provider sets it to the bytes actually written, which is why results are sliced by it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SecBuffer
    {
        public uint cbBuffer;
        public uint BufferType;
        public unsafe byte* pvBuffer;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SecBufferDesc
    {
        public uint ulVersion;
        public uint cBuffers;
        public unsafe SecBuffer* pBuffers;
    }

    /// <summary>
    /// A handle with both halves zero is treated as not allocated, which is how Close decides
    /// whether to free it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SecHandle
    {
        public nint dwLower;
        public nint dwUpper;
    }

    /// <summary>
    /// Only cbMaxToken is read; it sizes every token buffer this class allocates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SecPkgInfo
    {
        public uint fCapabilities;
        public ushort wVersion;
        public ushort wRPCID;
        public uint cbMaxToken;
        public nint NamePtr;
        public nint CommentPtr;
    }

    /// <summary>
    /// Only cbMaxSignature is read, to size the MIC output buffer in GetMic.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct SecPkgContext_Sizes
    {
        public uint cbMaxToken;
        public uint cbMaxSignature;
        public uint cbBlockSize;
        public uint cbSecurityTrailer;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TimeStamp
    {
        public uint LowPart;
        public int HighPart;
    }

    [DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern int AcquireCredentialsHandle(
        string? pszPrincipal,
        string pszPackage,
        uint fCredentialUse,
        IntPtr pvLogonId,
        IntPtr pAuthData,
        IntPtr pGetKeyFn,
        IntPtr pvGetKeyArgument,
        out SecHandle phCredential,
        out TimeStamp ptsExpiry);

    [DllImport("secur32.dll")]
    public static extern int DeleteSecurityContext(ref SecHandle phContext);

    [DllImport("Secur32.dll", SetLastError = false)]
    public static extern int FreeContextBuffer(nint pvContextBuffer);

    [DllImport("secur32.dll")]
    public static extern int FreeCredentialsHandle(ref SecHandle phCredential);

    /// <summary>
    /// Used for continuation calls, where an existing context and an input token are passed by
    /// reference.
    /// </summary>
    [DllImport("Secur32.dll", CharSet = CharSet.Unicode)]
    public static extern int InitializeSecurityContext(
        ref SecHandle phCredential,
        ref SecHandle phContext,
        string? pszTargetName,
        uint fContextReq,
        uint Reserved1,
        uint TargetDataRep,
        ref SecBufferDesc pInput,
        uint Reserved2,
        ref SecHandle phNewContext,
        ref SecBufferDesc pOutput,
        out uint pfContextAttr,
        out TimeStamp ptsExpiry);

    /// <summary>
    /// Used for the first call, where the context and input are passed as IntPtr.Zero because none
    /// exist yet.
    /// </summary>
    [DllImport("Secur32.dll", CharSet = CharSet.Unicode)]
    public static extern int InitializeSecurityContext(
        ref SecHandle phCredential,
        nint phContext,
        string pszTargetName,
        uint fContextReq,
        uint Reserved1,
        uint TargetDataRep,
        nint pInput,
        uint Reserved2,
        ref SecHandle phNewContext,
        ref SecBufferDesc pOutput,
        out uint pfContextAttr,
        out TimeStamp ptsExpiry);

    [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
    public static extern int MakeSignature(
        ref SecHandle phContext,
        uint fQOP,
        ref SecBufferDesc pMessage,
        uint MessageSeqNo);

    [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
    internal static extern int QueryContextAttributes(
        ref SecHandle phContext,
        uint ulAttribute,
        out SecPkgContext_Sizes pBuffer);

    [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
    public unsafe static extern int QuerySecurityPackageInfo(
        string pszPackageName,
        out SecPkgInfo* ppPackageInfo);

    /// <summary>
    /// ProcessResponse combines these flags as 4 | 16 | 2 = 22, and ProcessToken reuses the same
    /// value.
    /// </summary>
    private const int ISC_REQ_CONFIDENTIALITY = 16;

    private const int ISC_REQ_MUTUAL_AUTH = 2;
    private const int ISC_REQ_REPLAY_DETECT = 4;

    private const uint SECBUFFER_DATA = 1;
    private const uint SECBUFFER_TOKEN = 2;
    private const uint SECBUFFER_VERSION = 0;
    private const int SEC_E_OK = 0;
    /// <summary>
    /// Mapped to NEEDS_MORE, meaning the server must send another token; SEC_E_OK maps to SUCCESS,
    /// and any other code throws.
    /// </summary>
    private const int SEC_I_CONTINUE_NEEDED = 0x00090312;
    private const uint SECPKG_ATTR_SIZES = 0;
    private const uint SECPKG_CRED_OUTBOUND = 2;
    private const int SECURITY_NATIVE_DREP = 0x10;

    /// <summary>
    /// The only mechanism this class offers, given in dotted form.
    /// </summary>
    private const string krb5MechanismOid = "1.2.840.113554.1.2.2";

    private SecHandle credHandle;

    private uint flags;
    /// <summary>
    /// Zero until ProcessResponse reads it from the package info; ProcessToken sizes its output
    /// buffer with it.
    /// </summary>
    private uint maxTokenSize;

    private SecHandle sspiContext;

    private TimeStamp timeStamp;

    public GssapiSspi(Upper upper, string qualifiedServerName)
        : base(upper, qualifiedServerName)
    {
    }

    /// <inheritdoc />
    public override void Close()
    {
        // Treats the handle as set if either half is non-zero. It is reset to default after
        // deletion, so a second Close skips it.
        if (sspiContext.dwLower != IntPtr.Zero || sspiContext.dwUpper != IntPtr.Zero)
        {
            DeleteSecurityContext(ref sspiContext);
            sspiContext = default;
        }

        if (credHandle.dwLower != IntPtr.Zero || credHandle.dwUpper != IntPtr.Zero)
        {
            FreeCredentialsHandle(ref credHandle);
            credHandle = default;
        }

        // Clears the token and the per-context values so that a later ProcessResponse starts from
        // a blank state.
        token = [];

        maxTokenSize = 0;
        flags = 0;
        timeStamp = default;
    }

    /// <inheritdoc />
    public override unsafe byte[] GetMic(Span<byte> mic)
    {
        // Reads the signature size for this context. On failure, as with MakeSignature below, it
        // logs and returns an empty array instead of throwing.
        int status = QueryContextAttributes(ref sspiContext, SECPKG_ATTR_SIZES, out SecPkgContext_Sizes sizes);
        if (status != 0)
        {
            string errorString = Win32.GetError(status);
            upper.LogMessage($"Error getting MIC context: {errorString}");
            return [];
        }

        byte[] micToken = new byte[(int)sizes.cbMaxSignature];

        SecBuffer[] secBuffers = new SecBuffer[2];

        // Pins the input data, the output array and the buffer array, because the descriptor holds
        // raw pointers to all three while MakeSignature runs.
        fixed (byte* micPtr = &mic.GetPinnableReference())
        fixed (byte* micTokenPtr = micToken)
        fixed (SecBuffer* secBufferPtr = secBuffers)
        {
            secBuffers[0].BufferType = SECBUFFER_DATA;
            secBuffers[0].cbBuffer = (uint)mic.Length;
            secBuffers[0].pvBuffer = micPtr;

            secBuffers[1].BufferType = SECBUFFER_TOKEN;
            secBuffers[1].cbBuffer = sizes.cbMaxSignature;
            secBuffers[1].pvBuffer = micTokenPtr;

            SecBufferDesc secBufferDesc = new()
            {
                ulVersion = SECBUFFER_VERSION,
                cBuffers = 2,
                pBuffers = secBufferPtr
            };

            // Writes the signature into buffer 1 and lowers its cbBuffer to the real length;
            // because secBuffers is an array, that update can still be read after the fixed block.
            status = MakeSignature(ref sspiContext, 0, ref secBufferDesc, 0);
            if (status != 0)
            {
                string errorString = Win32.GetError(status);
                upper.LogMessage($"Error calculating MIC: {errorString}");
                return [];
            }
        }

        // Trims the result to the written length, e.g. a cbMaxSignature of 64 with 28 bytes
        // written gives a 28-byte MIC.
        return micToken.AsSpan()[..(int)secBuffers[1].cbBuffer].ToArray();
    }

    /// <inheritdoc />
    public unsafe override void ProcessResponse(Span<byte> mechanism)
    {
        // The principal comes from the DOMAIN string of upper; SECPKG_CRED_OUTBOUND asks for
        // client-side credentials.
        int status = AcquireCredentialsHandle(
            upper.String(Upper.UppserStringID.DOMAIN, 0),
            "Kerberos",
            SECPKG_CRED_OUTBOUND,
            IntPtr.Zero,
            IntPtr.Zero,
            IntPtr.Zero,
            IntPtr.Zero,
            out credHandle,
            out timeStamp);

        if (status != 0)
        {
            string errorString = Win32.GetError(status);
            throw new Exception($"Unable to acquire credentials: {errorString}");
        }

        SecPkgInfo* packageInfo = null;

        try
        {
            status = QuerySecurityPackageInfo("Kerberos", out packageInfo);
            if (status != 0)
            {
                throw new Win32Exception(status);
            }

            // Every token buffer is sized from this value, so zero would leave nowhere for the
            // provider to write.
            if (packageInfo->cbMaxToken == 0)
            {
                throw new Exception(
                    "SSPI authentication failed due to an unexpected response from the Windows security provider");
            }

            maxTokenSize = packageInfo->cbMaxToken;
        }
        finally
        {
            // The package info is allocated by the provider, so it is released with
            // FreeContextBuffer even when the checks above throw.
            if (packageInfo != null)
            {
                FreeContextBuffer((nint)packageInfo);
            }
        }

        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose($"Using host principal name: host/{qualifiedServerName}");
        }

        // Sized to the package maximum; the token actually produced is usually shorter and is
        // trimmed below.
        byte[] tokenBytes = new byte[(int)maxTokenSize];

        fixed (byte* tokenBytesPtr = tokenBytes)
        {
            flags = ISC_REQ_REPLAY_DETECT | ISC_REQ_CONFIDENTIALITY | ISC_REQ_MUTUAL_AUTH;

            SecBuffer secBuffer = new()
            {
                BufferType = SECBUFFER_TOKEN,
                cbBuffer = maxTokenSize,
                pvBuffer = tokenBytesPtr
            };

            SecBufferDesc secBufferDesc = new()
            {
                ulVersion = SECBUFFER_VERSION,
                cBuffers = 1,
                pBuffers = &secBuffer
            };

            // The first call has no prior context and no server input, so the IntPtr overload
            // passes zero for both. The new context is written to sspiContext, and the target is
            // the host service principal for the server name.
            status = InitializeSecurityContext(ref credHandle,
                IntPtr.Zero,
                $"host/{qualifiedServerName}",
                flags,
                0,
                SECURITY_NATIVE_DREP,
                IntPtr.Zero,
                0,
                ref sspiContext,
                ref secBufferDesc,
                out uint _,
                out TimeStamp _);

            if (status == SEC_E_OK)
            {
                status = SUCCESS;
            }
            else if (status == SEC_I_CONTINUE_NEEDED)
            {
                status = NEEDS_MORE;
            }
            else
            {
                string errorString = Win32.GetError(status);
                throw new Exception($"SSPI: {errorString}");
            }

            // Keeps only the bytes the provider wrote, e.g. a 12000-byte buffer with cbBuffer set
            // to 1500 leaves a 1500-byte Token.
            token = tokenBytes.AsSpan()[..(int)secBuffer.cbBuffer].ToArray();
        }
    }

    /// <inheritdoc />
    public unsafe override int ProcessToken(Span<byte> token)
    {
        // Relies on maxTokenSize from ProcessResponse; if it is still zero, the output buffer has
        // no room.
        byte[] responseToken = new byte[(int)maxTokenSize];

        fixed (byte* tokenBytesPtr = &token.GetPinnableReference())
        fixed (byte* responseTokenPtr = responseToken)
        {
            SecBuffer inputSecBuffer = new()
            {
                BufferType = SECBUFFER_TOKEN,
                cbBuffer = (uint)token.Length,
                pvBuffer = tokenBytesPtr
            };

            SecBufferDesc inputSecBufferDesc = new()
            {
                ulVersion = SECBUFFER_VERSION,
                cBuffers = 1,
                pBuffers = &inputSecBuffer
            };

            SecBuffer outputSecBuffer = new()
            {
                BufferType = SECBUFFER_TOKEN,
                cbBuffer = maxTokenSize,
                pvBuffer = responseTokenPtr
            };

            SecBufferDesc outputSecBufferDesc = new()
            {
                ulVersion = SECBUFFER_VERSION,
                cBuffers = 1,
                pBuffers = &outputSecBuffer
            };

            // The same sspiContext is passed as both the existing and the new context, so the
            // provider updates the handle in place across rounds.
            int status = InitializeSecurityContext(ref credHandle,
                ref sspiContext,
                $"host/{qualifiedServerName}",
                flags,
                0,
                SECURITY_NATIVE_DREP,
                ref inputSecBufferDesc,
                0,
                ref sspiContext,
                ref outputSecBufferDesc,
                out uint _,
                out TimeStamp _);

            if (status == SEC_E_OK)
            {
                status = SUCCESS;
            }
            else if (status == SEC_I_CONTINUE_NEEDED)
            {
                status = NEEDS_MORE;
            }
            else
            {
                string errorString = Win32.GetError(status);
                throw new Exception($"SSPI token: {errorString}");
            }

            // this.token is needed because the parameter named token hides the field; the field
            // receives the trimmed reply to send next.
            this.token = responseToken.AsSpan()[..(int)outputSecBuffer.cbBuffer].ToArray();

            return status;
        }
    }

    /// <inheritdoc />
    public override void SetupMechanisms()
    {
        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose($"Available mechanisms for SSPI: Kerberos 5 {krb5MechanismOid}");
        }

        // Replaces the list rather than clearing it, so any earlier contents are dropped.
        oids = [krb5MechanismOid];
    }
}

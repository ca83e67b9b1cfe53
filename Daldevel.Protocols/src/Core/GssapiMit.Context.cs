using System.Text;

namespace Daldevel.Protocols.Core;

internal partial class GssapiMit
{
    private const uint GSS_S_CONTINUE_NEEDED = 1;

    /// <summary>
    /// GSS_C_NT_HOSTBASED_SERVICE, 1.2.840.113554.1.2.1.4, without tag and length.
    /// </summary>
    private static readonly byte[] HostBasedServiceOid = [0x2a, 0x86, 0x48, 0x86, 0xf7, 0x12, 0x01, 0x02, 0x01, 0x04];

    /// <summary>
    /// mechanism is the OID the server chose, with its DER tag and length. The server's name is
    /// imported as host@name and the first context token is made.
    /// </summary>
    public override unsafe void ProcessResponse(Span<byte> mechanism)
    {
        selectedOid = mechanism.ToArray();
        flags = GSS_C_MUTUAL_FLAG | GSS_C_INTEG_FLAG;
        if (upper.Value(ValueId.GSSAPI_FORWARDING) != 0)
        {
            flags |= GSS_C_DELEG_FLAG;
        }

        byte[] name = Encoding.UTF8.GetBytes("host@" + qualifiedServerName);
        fixed (byte* nameBytes = name)
        fixed (byte* oidBytes = HostBasedServiceOid)
        {
            gss_buffer_desc nameBuffer = new() { length = name.Length, value = nameBytes };
            gss_OID nameType = new() { length = HostBasedServiceOid.Length, elements = oidBytes };
            uint status = import_name(out uint minorStatus, &nameBuffer, &nameType, out serverName);
            if (GSS_ERROR(status))
            {
                throw new Exception(LogStatus("Unable to import GSSAPI server name", status, minorStatus));
            }
        }

        if (upper.VerboseLevel > 0)
        {
            upper.LogVerbose($"Using host principal name: host@{qualifiedServerName}");
        }

        InitContext(Span<byte>.Empty);
    }

    public override int ProcessToken(Span<byte> token)
    {
        return InitContext(token);
    }

    /// <summary>
    /// One step of gss_init_sec_context: the server's token in, the next token to send kept in
    /// Token.
    /// </summary>
    private unsafe int InitContext(Span<byte> input)
    {
        fixed (byte* oidBytes = selectedOid)
        fixed (byte* inputBytes = input)
        {
            gss_OID mech = new() { length = selectedOid.Length - 2, elements = oidBytes + 2 };
            gss_buffer_desc inputBuffer = new() { length = input.Length, value = inputBytes };
            gss_buffer_desc output = default;
            nint context = gssContext;
            try
            {
                uint status = init_sec_context(out uint minorStatus, IntPtr.Zero, &context, serverName, &mech, flags, 0, null,
                    input.Length > 0 ? &inputBuffer : null, null, &output, out uint _, out uint _);
                gssContext = context;
                if (GSS_ERROR(status))
                {
                    throw new Exception(LogStatus("GSSAPI context failed", status, minorStatus));
                }

                token = new byte[output.length];
                SafeCopy((nint)output.value, token, 0, (int)output.length);
                return (status & GSS_S_CONTINUE_NEEDED) != 0 ? NEEDS_MORE : SUCCESS;
            }
            finally
            {
                release_buffer(out uint _, &output);
            }
        }
    }
}

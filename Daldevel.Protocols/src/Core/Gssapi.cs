namespace Daldevel.Protocols.Core;

/// <summary>
/// Base for the native security back ends. Callers run SetupMechanisms, then ProcessResponse, then
/// ProcessToken until it returns SUCCESS, then GetMic, and finally Close.
/// </summary>
internal abstract class Gssapi
{
    /// <summary>
    /// Returned by ProcessToken while the peer still has to send another token.
    /// </summary>
    public const int NEEDS_MORE = 1;

    public const int SUCCESS = 0;

    /// <summary>
    /// ASN.1 tag byte for an OBJECT IDENTIFIER.
    /// </summary>
    protected const byte OID_TAG = 6;

    /// <summary>
    /// Gets the OIDs supported by the instance.
    /// </summary>
    public List<string> Oids => oids;

    /// <summary>
    /// Gets the current token.
    /// </summary>
    public byte[] Token => token;

    protected string qualifiedServerName;

    protected List<string> oids = new();

    protected byte[] token = [];

    protected Upper upper;

    protected Gssapi(Upper upper, string qualifiedServerName)
    {
        this.qualifiedServerName = qualifiedServerName;
        this.upper = upper;
    }

    /// <summary>
    /// Clears up the context.
    /// </summary>
    public abstract void Close();

    /// <summary>
    /// Gets the Message Integrity Code for the context for the MechListMIC portion of NEGO.
    /// </summary>
    /// <param name="mic">The binary representation of the OID list.</param>
    public abstract byte[] GetMic(Span<byte> mic);

    /// <summary>
    /// Sets up the token avaialble with <see cref="Token"/> for the required mechanism.
    /// <para>This step is required before <see cref="ProcessToken(Span{byte})"/> can be called.</para>
    /// </summary>
    /// <param name="mechanism">The name of the mechanism to prepare for.</param>
    public abstract void ProcessResponse(Span<byte> mechanism);

    /// <summary>
    /// Processes the response using the token avaialble with <see cref="Token"/> and returns a status report:
    /// <see cref="SUCCESS"/> or <see cref="NEEDS_MORE"/>.
    /// </summary>
    /// <param name="token">The current token to be processed.</param>
    public abstract int ProcessToken(Span<byte> token);

    /// <summary>
    /// Gets all mechanisms and updates <see cref="Oids"/> with their IDs.
    /// </summary>
    public abstract void SetupMechanisms();
}

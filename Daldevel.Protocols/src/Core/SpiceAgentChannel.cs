using System.Buffers.Binary;

using Daldevel.Protocols.Spice.Structs;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Manages the SPICE agent channel logic: token-based flow control,
/// capability announcements, and generic agent message dispatch.
/// The Spice session owns the channel connection and routes agent messages here.
/// </summary>
internal class SpiceAgentChannel
{
    private readonly Spice spice;
    private bool connected;
    private volatile uint tokens;
    private uint initialTokens;
    private uint guestCaps;
    private bool guestSupportsSelection;

    // Reassembly buffer for agent messages split across multiple SPICE_MSG_DATA
    private byte[]? _reassemblyBuffer;
    private int _reassemblyOffset;

    /// <summary>
    /// Maximum allowed agent message size. Messages claiming a larger size are
    /// rejected to prevent memory exhaustion from a malicious VM guest agent.
    /// </summary>
    private const int MAX_AGENT_MESSAGE_SIZE = 16 * 1024 * 1024; // 16 MB

    internal SpiceAgentChannel( Spice spice )
    {
        this.spice = spice;
    }

    /// <summary>
    /// Stores the initial token count.
    /// Does NOT activate the agent.
    /// </summary>
    internal void SetInitialTokens( uint tokensFromInit )
    {
        initialTokens = tokensFromInit;
    }

    /// <summary>
    /// Called when the agent is confirmed connected.
    /// </summary>
    internal void OnAgentConnected( uint initialTokens )
    {
        connected = true;
        tokens = initialTokens;
        spice.LogImportant( "[Agent] Connecté ({0} jetons)", initialTokens );
        Start();
    }

    /// <summary>
    /// Called when the server sends SPICE_MAIN_AGENT_CONNECTED.
    /// Uses the stored initial token count unless already connected.
    /// </summary>
    internal void OnAgentConnectedNotification()
    {
        if ( connected )
        {
            spice.LogImportant( "[Agent] AGENT_CONNECTED ignoré — déjà connecté (jetons={0})", tokens );
            return;
        }

        connected = true;
        tokens = initialTokens;
        spice.LogImportant( "[Agent] Connecté via notification ({0} jetons depuis init)", tokens );
        Start();
    }

    /// <summary>
    /// Called when the agent disconnects.
    /// </summary>
    internal void OnAgentDisconnected()
    {
        connected = false;
        guestCaps = 0;
        guestSupportsSelection = false;
        spice.LogImportant( "[Agent] Déconnecté" );
    }

    /// <summary>
    /// Called when tokens are received from the guest.
    /// </summary>
    internal void OnTokensReceived( ReadOnlySpan<byte> data )
    {
        if ( data.Length >= 4 )
        {
            uint count = BinaryPrimitives.ReadUInt32LittleEndian( data );
            tokens = tokens + count;
            spice.LogImportant( "[Agent] {0} jetons reçus (total: {1})", count, tokens );
        }
    }

    /// <summary>
    /// Processes an incoming agent message from the guest. Handles fragmented messages
    /// by reassembling payloads that exceed the SPICE_MSGC_MAIN_AGENT_DATA size limit.
    /// </summary>
    internal void ProcessAgentMessage( ReadOnlySpan<byte> data )
    {
        // If we're in reassembly mode, append this chunk directly
        if ( _reassemblyBuffer is not null )
        {
            // A continuation chunk carries no header, so it is appended as raw bytes; anything
            // past the declared total is dropped.
            int remaining = _reassemblyBuffer.Length - _reassemblyOffset;
            int toCopy = Math.Min( data.Length, remaining );
            data[ ..toCopy ].CopyTo( _reassemblyBuffer.AsSpan( _reassemblyOffset ) );
            _reassemblyOffset += toCopy;

            // Dispatch waits until exactly header plus declared size has been gathered, e.g. a
            // 5000-byte payload needs 5020 bytes.
            if ( _reassemblyOffset < _reassemblyBuffer.Length )
                return; // Still need more data

            // Reassembly complete — dispatch the full message
            byte[] complete = _reassemblyBuffer;
            // The buffer is cleared before dispatch so that the next chunk is parsed as a fresh
            // header.
            _reassemblyBuffer = null;
            _reassemblyOffset = 0;
            DispatchAgentMessage( complete );
            return;
        }

        // Parse the message header to check if the payload is complete
        if ( data.Length < 20 )
        {
            spice.Log( "[Agent] Message trop court : {0} octets", data.Length );
            return;
        }

        // data[0..4] is protocol (not needed here)
        uint agentType = BinaryPrimitives.ReadUInt32LittleEndian( data[ 4.. ] );
        // The header is 20 bytes: protocol (4), type (4), an 8-byte opaque field, then the payload
        // size (4) at offset 16.
        uint expectedSize = BinaryPrimitives.ReadUInt32LittleEndian( data[ 16.. ] );
        // The cast from uint can wrap for sizes above int.MaxValue; such sizes are turned away by
        // the MAX_AGENT_MESSAGE_SIZE check only when the chunk is shorter than this total.
        int expectedTotal = 20 + (int)expectedSize;

        if ( data.Length < expectedTotal )
        {
            // Guard against unbounded allocation from a malicious VM guest agent.
            if ( expectedSize > MAX_AGENT_MESSAGE_SIZE )
            {
                spice.LogImportant( "[Agent] Message agent trop grand : {0} octets (limite {1})",
                    expectedSize, MAX_AGENT_MESSAGE_SIZE );
                return;
            }

            // Incomplete message — start reassembly
            _reassemblyBuffer = new byte[expectedTotal];
            data.CopyTo( _reassemblyBuffer );
            _reassemblyOffset = data.Length;
            spice.Log( "[Agent] Début réassemblage : {0}/{1} octets", data.Length, expectedTotal );
            return;
        }

        // The payload slice may run longer than size; the handlers below choose whether to trust
        // size or the span length.
        DispatchAgentMessage( agentType, expectedSize, data[ 20.. ] );
    }

    /// <summary>
    /// Dispatches a complete agent message from a byte array.
    /// </summary>
    private void DispatchAgentMessage( byte[] buffer )
    {
        // Reassembled buffers keep the original 20-byte header, so type and size are read back
        // from the same offsets.
        uint type = BinaryPrimitives.ReadUInt32LittleEndian( buffer.AsSpan( 4 ) );
        uint size = BinaryPrimitives.ReadUInt32LittleEndian( buffer.AsSpan( 16 ) );
        DispatchAgentMessage( type, size, buffer.AsSpan( 20 ) );
    }

    /// <summary>
    /// Dispatches a parsed agent message by type.
    /// </summary>
    private void DispatchAgentMessage( uint type, uint size, ReadOnlySpan<byte> payload )
    {
        switch ( type )
        {
            case VD_AGENT_ANNOUNCE_CAPABILITIES:
                ProcessAnnounceCapabilities( payload, size );
                break;

            case VD_AGENT_CLIPBOARD_GRAB:
                ProcessClipboardGrab( payload, size );
                break;

            case VD_AGENT_CLIPBOARD_REQUEST:
                ProcessClipboardRequest( payload, size );
                break;

            case VD_AGENT_CLIPBOARD:
                ProcessClipboardData( payload, size );
                break;

            case VD_AGENT_CLIPBOARD_RELEASE:
                ProcessClipboardRelease( payload, size );
                break;

            case VD_AGENT_REPLY:
                ProcessReply( payload );
                break;

            case VD_AGENT_MOUSE_STATE:
                ProcessMouseState( payload );
                break;

            default:
                string typeName = type switch
                {
                    VD_AGENT_MONITORS_CONFIG => "MONITORS_CONFIG",
                    VD_AGENT_DISPLAY_CONFIG => "DISPLAY_CONFIG",
                    VD_AGENT_MAX_CLIPBOARD => "MAX_CLIPBOARD",
                    _ => $"INCONNU({type})"
                };
                spice.Log( "[Agent] Message non géré : type={0}, taille={1}", typeName, size );
                break;
        }
    }

    /// <summary>
    /// Processes VD_AGENT_ANNOUNCE_CAPABILITIES from the guest.
    /// </summary>
    private void ProcessAnnounceCapabilities( ReadOnlySpan<byte> payload, uint size )
    {
        if ( payload.Length < 4 )
            return;

        uint request = BinaryPrimitives.ReadUInt32LittleEndian( payload );

        // Read guest capability bits (follows the 4-byte request field)
        guestCaps = 0;
        // A 4-byte payload carries only the request field, so guest caps stay zero and selection
        // encoding is turned off.
        if ( payload.Length >= 8 )
            guestCaps = BinaryPrimitives.ReadUInt32LittleEndian( payload[ 4.. ] );

        // Use per-selection clipboard encoding only when the guest advertises the capability.
        guestSupportsSelection = ( guestCaps & ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_CLIPBOARD_SELECTION ) ) != 0;

        spice.LogImportant( "[Agent] Capacités reçues (request={0}, caps=0x{1:X}, selection={2})", request,
            guestCaps, guestSupportsSelection );

        // A nonzero request means the guest wants our capabilities in return; answering a zero
        // request would send an announcement nobody asked for.
        if ( request != 0 )
            AnnounceCapabilities();

        // If the guest supports MOUSE_STATE and we're not in CLIENT mode,
        // request CLIENT mode.
        if ( ( guestCaps & ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_MOUSE_STATE ) ) != 0 &&
             spice.MouseMode != SPICE_MOUSE_MODE.SPICE_MOUSE_MODE_CLIENT )
        {
            spice.Log( "[Agent] Invité supporte MOUSE_STATE — demande du mode souris client" );
            spice.MainChannel?.RequestMouseMode( SPICE_MOUSE_MODE.SPICE_MOUSE_MODE_CLIENT );
        }
    }

    /// <summary>
    /// Processes VD_AGENT_CLIPBOARD_GRAB from the guest.
    /// </summary>
    private void ProcessClipboardGrab( ReadOnlySpan<byte> payload, uint size )
    {
        int typesOffset = 0;
        uint selection = 0;

        // With selection support the first byte names the selection and the next three are
        // padding, so the type list starts at offset 4.
        if ( guestSupportsSelection && payload.Length >= 4 )
        {
            selection = payload[ 0 ];
            typesOffset = 4;
        }

        // The smaller of the declared size and the bytes actually present is used, so a short
        // payload cannot push reads past the span.
        int typesDataSize = (int)Math.Min( size, (uint)payload.Length ) - typesOffset;
        if ( typesDataSize < 4 ) // At least one type
            return;

        // Trailing bytes that do not make a whole uint32 are ignored, e.g. 10 type bytes give two
        // types.
        int typeCount = typesDataSize / 4; // uint32_t per type
        var types = new uint[ typeCount ];
        for ( int i = 0; i < typeCount; i++ )
        {
            types[ i ] = BinaryPrimitives.ReadUInt32LittleEndian( payload[ (typesOffset + i * 4).. ] );
        }

        var typeNames = new string[ typeCount ];
        for ( int i = 0; i < typeCount; i++ )
        {
            typeNames[ i ] = types[ i ] switch
            {
                VD_AGENT_CLIPBOARD_NONE => "NONE(0)",
                VD_AGENT_CLIPBOARD_UTF8_TEXT => "UTF8_TEXT(1)",
                VD_AGENT_CLIPBOARD_IMAGE_PNG => "PNG(2)",
                VD_AGENT_CLIPBOARD_IMAGE_BMP => "BMP(3)",
                _ => $"?({types[ i ]})"
            };
        }

        spice.LogImportant( "[Agent] CLIPBOARD_GRAB : selection={0}, types=[{1}]", selection,
            string.Join( ", ", typeNames ) );

        // Notify the Spice session so it can request the data from the guest
        spice.OnClipboardGrab( selection, types );
    }

    /// <summary>
    /// Processes VD_AGENT_CLIPBOARD_REQUEST from the guest (guest wants our clipboard data).
    /// </summary>
    private void ProcessClipboardRequest( ReadOnlySpan<byte> payload, uint size )
    {
        int typeOffset = 0;
        uint selection = 0;

        if ( guestSupportsSelection && payload.Length >= 4 )
        {
            selection = payload[ 0 ];
            typeOffset = 4;
        }

        // Without a full 4-byte type after any selection prefix, the request is dropped silently.
        if ( payload.Length < typeOffset + 4 )
            return;

        uint clipType = BinaryPrimitives.ReadUInt32LittleEndian( payload[ typeOffset.. ] );
        spice.LogImportant( "[Agent] CLIPBOARD_REQUEST : selection={0}, type={1}", selection, clipType );

        spice.OnClipboardRequest( selection, clipType );
    }

    /// <summary>
    /// Processes VD_AGENT_CLIPBOARD from the guest (clipboard data).
    /// </summary>
    private void ProcessClipboardData( ReadOnlySpan<byte> payload, uint size )
    {
        int dataOffset = 0;
        uint selection = 0;

        if ( guestSupportsSelection && payload.Length >= 4 )
        {
            selection = payload[ 0 ];
            dataOffset = 4;
        }

        if ( payload.Length < dataOffset + 4 )
            return;

        uint dataType = BinaryPrimitives.ReadUInt32LittleEndian( payload[ dataOffset.. ] );
        dataOffset += 4;

        byte[] data;
        // An empty payload after the type is still forwarded as a zero-length array rather than
        // dropped.
        if ( payload.Length > dataOffset )
            data = payload[ dataOffset.. ].ToArray();
        else
            data = [];

        spice.LogImportant( "[Agent] CLIPBOARD_DATA : selection={0}, type={1}, taille={2}", selection, dataType,
            data.Length );

        spice.OnClipboardData( selection, dataType, data );
    }

    /// <summary>
    /// Processes VD_AGENT_CLIPBOARD_RELEASE from the guest (clipboard no longer available).
    /// </summary>
    private void ProcessClipboardRelease( ReadOnlySpan<byte> payload, uint size )
    {
        uint selection = 0;

        // A release with selection support but an empty payload falls back to selection 0.
        if ( guestSupportsSelection && payload.Length >= 1 )
        {
            selection = payload[ 0 ];
        }

        spice.Log( "[Agent] CLIPBOARD_RELEASE : selection={0}", selection );

        spice.OnClipboardRelease( selection );
    }

    /// <summary>
    /// Processes VD_AGENT_REPLY from the guest.
    /// </summary>
    private void ProcessReply( ReadOnlySpan<byte> payload )
    {
        if ( payload.Length < 8 )
            return;

        uint replyType = BinaryPrimitives.ReadUInt32LittleEndian( payload );
        uint replyError = BinaryPrimitives.ReadUInt32LittleEndian( payload[ 4.. ] );

        string typeName = replyType switch
        {
            VD_AGENT_MONITORS_CONFIG => "MONITORS_CONFIG",
            VD_AGENT_CLIPBOARD_GRAB => "CLIPBOARD_GRAB",
            VD_AGENT_ANNOUNCE_CAPABILITIES => "ANNOUNCE_CAPABILITIES",
            _ => $"{replyType}"
        };

        if ( replyError == 0 )
            spice.Log( "[Agent] REPLY : type={0}, succès", typeName );
        else
            spice.Log( "[Agent] REPLY : type={0}, erreur={1}", typeName, replyError );
    }

    /// <summary>
    /// Processes VD_AGENT_MOUSE_STATE from the guest (cursor position and buttons).
    /// </summary>
    private void ProcessMouseState( ReadOnlySpan<byte> payload )
    {
        // Four uint32 fields are needed; shorter payloads are ignored.
        if ( payload.Length < 16 )
            return;

        uint x = BinaryPrimitives.ReadUInt32LittleEndian( payload[ 0.. ] );
        uint y = BinaryPrimitives.ReadUInt32LittleEndian( payload[ 4.. ] );
        uint buttons = BinaryPrimitives.ReadUInt32LittleEndian( payload[ 8.. ] );
        uint display = BinaryPrimitives.ReadUInt32LittleEndian( payload[ 12.. ] );

        if ( Spice.VerboseTrace )
            spice.Log( "[Agent] MOUSE_STATE : x={0}, y={1}, boutons=0x{2:X}, écran={3}", x, y, buttons, display );
    }

    /// <summary>
    /// Sends SPICE_MSGC_MAIN_AGENT_START with a token count of UINT_MAX to activate
    /// the agent on the guest side, then announces the client capabilities.
    /// </summary>
    internal void Start()
    {
        spice.LogImportant( "[Agent] Envoi de MSGC_MAIN_AGENT_START (jetons serveur→client=max, jetons envoi={0})...",
            tokens );

        // The server-to-client window is set to uint.MaxValue so that the client never has to hand
        // tokens back to the server.
        Span<byte> buf = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian( buf, uint.MaxValue );
        spice.SendMainMessage( SPICE_MSGC.SPICE_MSGC_MAIN_AGENT_START, buf );

        // Capabilities go out right after AGENT_START, since the guest may otherwise pick plain
        // clipboard encoding.
        AnnounceCapabilities();
    }

    /// <summary>
    /// Sends VD_AGENT_ANNOUNCE_CAPABILITIES to the guest.
    /// </summary>
    internal void AnnounceCapabilities()
    {
        spice.Log( "[Agent] Envoi de VD_AGENT_ANNOUNCE_CAPABILITIES..." );

        uint caps = ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_MOUSE_STATE )
                    | ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_MONITORS_CONFIG )
                    | ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_REPLY )
                    | ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_CLIPBOARD )
                    | ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_CLIPBOARD_BY_DEMAND )
                    | ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_CLIPBOARD_SELECTION )
                    | ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_GUEST_LINEEND_LF )
                    | ( 1u << (int)VDAGENT_CAP.VD_AGENT_CAP_MAX_CLIPBOARD );

        Span<byte> agentData = stackalloc byte[8];

        // Request is set to 1 so the guest answers with its own capabilities, which fills in
        // guestCaps.
        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 0.. ], 1u ); // request
        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 4.. ], caps );

        SendAgentMessage( VD_AGENT_ANNOUNCE_CAPABILITIES, agentData );
        spice.LogImportant( "[Agent] ANNOUNCE_CAPABILITIES envoyé (caps=0x{0:X})", caps );
    }

    /// <summary>
    /// Sends VD_AGENT_CLIPBOARD_GRAB to the guest, announcing that we have
    /// clipboard data in the given formats.
    /// </summary>
    internal void SendClipboardGrab( uint[] types )
    {
        if ( !CanSend() ) return;

        // The size depends on guestSupportsSelection, which has to agree with the guest's
        // announced caps or the guest misreads the type list.
        Span<byte> agentData = new byte[( guestSupportsSelection ? 4 : 0 ) + types.Length * 4];
        int off = 0;

        if ( guestSupportsSelection )
        {
            agentData[ 0 ] = 0; // VD_AGENT_CLIPBOARD_SELECTION_CLIPBOARD
            off = 4;
        }

        for ( int i = 0; i < types.Length; i++ )
            BinaryPrimitives.WriteUInt32LittleEndian( agentData[ (off + i * 4).. ], types[ i ] );

        SendAgentMessage( VD_AGENT_CLIPBOARD_GRAB, agentData );
        spice.Log( "[Agent] CLIPBOARD_GRAB envoyé : {0} type(s)", types.Length );
    }

    /// <summary>
    /// Sends VD_AGENT_CLIPBOARD_REQUEST to the guest, asking for clipboard data
    /// of the given type.
    /// </summary>
    internal void SendClipboardRequest( uint clipboardType )
    {
        if ( !CanSend() ) return;

        // Without selection support the type sits at offset 0; with it, at offset 4 after the
        // selection byte and padding.
        Span<byte> agentData = new byte[( guestSupportsSelection ? 4 : 0 ) + 4];

        if ( guestSupportsSelection )
        {
            agentData[ 0 ] = 0; // VD_AGENT_CLIPBOARD_SELECTION_CLIPBOARD
            BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 4.. ], clipboardType );
        }
        else
        {
            BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 0.. ], clipboardType );
        }

        SendAgentMessage( VD_AGENT_CLIPBOARD_REQUEST, agentData );
        spice.LogImportant( "[Agent] CLIPBOARD_REQUEST envoyé : type={0}", clipboardType );
    }

    /// <summary>
    /// Sends VD_AGENT_CLIPBOARD to the guest with the given data.
    /// </summary>
    internal void SendClipboardData( uint type, byte[] data )
    {
        if ( !CanSend() ) return;

        Span<byte> agentData = new byte[( guestSupportsSelection ? 4 : 0 ) + 4 + data.Length];

        int off = 0;

        if ( guestSupportsSelection )
        {
            agentData[ 0 ] = 0; // VD_AGENT_CLIPBOARD_SELECTION_CLIPBOARD
            off = 4;
        }

        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ off.. ], type );
        off += 4;

        // Copy data.
        if ( data.Length > 0 )
            data.AsSpan().CopyTo( agentData[ off.. ] );

        SendAgentMessage( VD_AGENT_CLIPBOARD, agentData );
        spice.LogImportant( "[Agent] CLIPBOARD_DATA envoyé : type={0}, taille={1}", type, data.Length );
    }

    /// <summary>
    /// Sends VD_AGENT_CLIPBOARD_RELEASE to the guest (clipboard is no longer available).
    /// </summary>
    internal void SendClipboardRelease()
    {
        if ( !CanSend() ) return;

        if ( guestSupportsSelection )
        {
            Span<byte> agentData = new byte[4];
            agentData[ 0 ] = 0; // VD_AGENT_CLIPBOARD_SELECTION_CLIPBOARD
            SendAgentMessage( VD_AGENT_CLIPBOARD_RELEASE, agentData );
        }
        else
        {
            // With no selection support the release carries no payload.
            SendAgentMessage( VD_AGENT_CLIPBOARD_RELEASE, ReadOnlySpan<byte>.Empty );
        }

        spice.Log( "[Agent] CLIPBOARD_RELEASE envoyé" );
    }

    /// <summary>
    /// Sends VD_AGENT_MONITORS_CONFIG to the guest, configuring the primary display resolution.
    /// </summary>
    internal void SendMonitorsConfig( int width, int height )
    {
        // The flags field is set to 1 and depth to 32; each monitor entry is 20 bytes: height,
        // width, depth, x and y as uint32 each, in that order.
        if ( !CanSend() )
            return;

        // Layout: num_of_monitors(4) + flags(4) + one monitor (20 bytes)
        Span<byte> agentData = new byte[4 + 4 + ( 20 * 1 )];

        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 0.. ], 1u ); // num_of_monitors
        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 4.. ], 1u ); // flags

        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 8.. ], (uint)height ); // height
        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 12.. ], (uint)width ); // width
        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 16.. ], 32u ); // depth
        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 20.. ], 0u ); // x
        BinaryPrimitives.WriteUInt32LittleEndian( agentData[ 24.. ], 0u ); // y

        SendAgentMessage( VD_AGENT_MONITORS_CONFIG, agentData );
        spice.Log( "[Agent] MONITORS_CONFIG envoyé : {0}x{1}", width, height );
    }

    private bool CanSend()
    {
        // Sends are refused until AGENT_START has been sent from one of the two connect paths.
        if ( !connected )
        {
            spice.LogImportant( "[Agent] Envoi impossible : agent non connecté" );
            return false;
        }

        if ( tokens == 0 )
        {
            spice.LogImportant( "[Agent] Envoi impossible : aucun jeton disponible" );
            return false;
        }

        return true;
    }

    /// <summary>
    /// Wraps agent data in a VDAgentMessage header and sends as SPICE_MSGC_MAIN_AGENT_DATA.
    /// Messages exceeding SPICE_AGENT_MAX_DATA_SIZE (2048 bytes) are automatically
    /// split into multiple fragments — the receiving side reassembles them.
    /// </summary>
    private void SendAgentMessage( uint agentMessageType, ReadOnlySpan<byte> agentData )
    {
        // The size counts the 20-byte header, so fragmentation begins once the payload exceeds
        // SPICE_AGENT_MAX_DATA_SIZE minus 20.
        int messageSize = 20 + agentData.Length;

        // ANNOUNCE_CAPABILITIES does not consume a token
        if ( agentMessageType != VD_AGENT_ANNOUNCE_CAPABILITIES )
        {
            // One token is spent per logical message even when it goes out as several fragments;
            // the guard keeps the count from wrapping below zero.
            if ( tokens > 0 )
                tokens--;
        }

        if ( messageSize <= SPICE_AGENT_MAX_DATA_SIZE )
        {
            // Single message, no fragmentation needed
            byte[] buffer = new byte[messageSize];
            WriteAgentHeader( buffer, agentMessageType, (uint)agentData.Length );

            if ( agentData.Length > 0 )
                agentData.CopyTo( buffer.AsSpan( 20 ) );

            spice.SendMainMessage( SPICE_MSGC.SPICE_MSGC_MAIN_AGENT_DATA, buffer );
            return;
        }

        // Fragmented: first fragment includes full VDAgentMessage header,
        // subsequent fragments are raw continuation data.
        int maxPayloadFirst = SPICE_AGENT_MAX_DATA_SIZE - 20; // First fragment has header overhead
        // Continuation fragments carry no header, so each may hold a full
        // SPICE_AGENT_MAX_DATA_SIZE of payload.
        int maxPayloadContinuation = SPICE_AGENT_MAX_DATA_SIZE;

        // First fragment: header + as much payload as fits
        byte[] firstBuf = new byte[SPICE_AGENT_MAX_DATA_SIZE];
        WriteAgentHeader( firstBuf, agentMessageType, (uint)agentData.Length );
        // For a 5000-byte payload with a 2048 limit: 2028 bytes go in the first fragment, then
        // 2048 and 924.
        agentData[ ..maxPayloadFirst ].CopyTo( firstBuf.AsSpan( 20 ) );
        spice.SendMainMessage( SPICE_MSGC.SPICE_MSGC_MAIN_AGENT_DATA, firstBuf );

        // Continuation fragments: raw data without headers
        int offset = maxPayloadFirst;
        // The fragments must be sent back to back in order, since the receiver joins raw
        // continuation bytes purely by position.
        while ( offset < agentData.Length )
        {
            int chunkSize = Math.Min( maxPayloadContinuation, agentData.Length - offset );
            byte[] chunk = new byte[chunkSize];
            agentData.Slice( offset, chunkSize ).CopyTo( chunk );
            spice.SendMainMessage( SPICE_MSGC.SPICE_MSGC_MAIN_AGENT_DATA, chunk );
            offset += chunkSize;
        }

        // Ceiling division over what is left after the first fragment; 5000 bytes gives 1 + 2 = 3
        // fragments.
        spice.Log( "[Agent] Message fragmenté : {0} octets en {1} fragments",
            messageSize, 1 + ( agentData.Length - maxPayloadFirst + maxPayloadContinuation - 1 ) /
                         maxPayloadContinuation );
    }

    /// <summary>
    /// Writes a VDAgentMessage header into the given buffer.
    /// </summary>
    private static void WriteAgentHeader( Span<byte> buffer, uint messageType, uint dataSize )
    {
        // The size written is the whole payload length, not the fragment length, so the receiver
        // knows the total to gather.
        BinaryPrimitives.WriteUInt32LittleEndian( buffer, VD_AGENT_PROTOCOL ); // protocol
        BinaryPrimitives.WriteUInt32LittleEndian( buffer[ 4.. ], messageType ); // type
        // The opaque field is always zero on outgoing messages.
        BinaryPrimitives.WriteUInt64LittleEndian( buffer[ 8.. ], 0 ); // opaque
        BinaryPrimitives.WriteUInt32LittleEndian( buffer[ 16.. ], dataSize ); // size
    }
}

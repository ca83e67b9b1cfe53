/*
 * Decodes session command messages: each message is checked against the fixed header length, split
 * by IrcCommand.Parse into command code, flags and payload, then dispatched on the code.
 * Notification codes raise events on the caller's thread before ProcessAsync returns. Seize and
 * Share build peer info from the payload, ask an optional async decider and send a four-byte
 * reply. Ping gets a two-byte reply. Codes without a case, AckNotification among them, raise
 * OnUnhandledIrc. Every reply goes out through the send delegate supplied at construction.
 */
using System.Buffers.Binary;
using System.Text;

namespace PririLix.ILo.Decoder
{
    /// <summary>
    /// Decodes session command messages and raises the matching events.
    /// </summary>
    internal class CmdDecoder
    {
        /// <summary>
        /// Reply sink for Seize, Share and Ping; it is awaited, so ProcessAsync completes only
        /// after the reply has been handed over.
        /// </summary>
        private readonly Func<byte[], CancellationToken, Task> send;

        /// <inheritdoc cref="ILoSession.OnPostComplete"/>
        public event EventHandler? OnPostComplete;
        /// <inheritdoc cref="ILoSession.OnPowerState"/>
        public event EventHandler<bool>? OnPowerState;
        /// <inheritdoc cref="ILoSession.OnHealthState"/>
        public event EventHandler<ILoHealthState>? OnHealthState;
        /// <inheritdoc cref="ILoSession.OnPostCode"/>
        public event EventHandler<string>? OnPostCode;
        /// <inheritdoc cref="ILoSession.OnFirmwareUpdate"/>
        public event EventHandler? OnFirmwareUpdate;
        /// <inheritdoc cref="ILoSession.OnLicenseViolation"/>
        public event EventHandler? OnLicenseViolation;
        /// <inheritdoc cref="ILoSession.OnUnauthorized"/>
        public event EventHandler<ushort>? OnUnauthorized;
        /// <inheritdoc cref="ILoSession.OnReset"/>
        public event EventHandler? OnReset;
        /// <inheritdoc cref="ILoSession.OnUnhandledIrc"/>
        public event EventHandler<uint>? OnUnhandledIrc;

        /// <inheritdoc cref="ILoSession.SeizeDecider"/>
        public Func<ILoPeerInfo, CancellationToken, Task<bool>>? SeizeDecider { get; set; }

        /// <inheritdoc cref="ILoSession.ShareDecider"/>
        public Func<ILoPeerInfo, CancellationToken, Task<bool>>? ShareDecider { get; set; }

        public CmdDecoder(Func<byte[], CancellationToken, Task> send)
        {
            this.send = send;
        }

        /// <summary>
        /// Messages shorter than the header are dropped without any event. Exceptions from a
        /// decider, from send or from cancellation propagate to the caller.
        /// </summary>
        internal async Task ProcessAsync(ReadOnlyMemory<byte> message, CancellationToken cancellationToken = default)
        {
            // HeaderLength is 12 bytes, and Parse reads fields up to offset 11, so this guard is
            // its precondition.
            if (message.Length < IrcCommand.HeaderLength)
            {
                return;
            }

            var cmd = IrcCommand.Parse(message.Span);

            // Codes not declared in Command, and declared codes without a case, reach the default
            // branch.
            switch ((Command)cmd.Cmd)
            {
                case Command.PostComplete:
                    {
                        OnPostComplete?.Invoke(this, EventArgs.Empty);
                        break;
                    }

                case Command.PowerState:
                    {
                        // An empty payload raises nothing. The state is true only when the first
                        // byte is exactly 1; any other value reports false.
                        if (cmd.Buffer.Length >= 1)
                        {
                            OnPowerState?.Invoke(this, cmd.Buffer[0] == 1);
                        }
                        break;
                    }

                case Command.HealthState:
                    {
                        if (cmd.Buffer.Length >= 1)
                        {
                            // Only 0, 1 and 2 have a meaning here; every other byte becomes
                            // Unknown.
                            ILoHealthState state = cmd.Buffer[0] switch
                            {
                                0 => ILoHealthState.Ok,
                                1 => ILoHealthState.Warning,
                                2 => ILoHealthState.Critical,
                                _ => ILoHealthState.Unknown
                            };

                            OnHealthState?.Invoke(this, state);
                        }
                        break;
                    }

                case Command.PostCode:
                    {
                        if (cmd.Buffer.Length >= 2)
                        {
                            // The two bytes are printed in decimal, second byte first, each padded
                            // to two digits. For payload {0x05, 0x1A} this gives "26" then "05",
                            // so "2605". A byte of 100 or more prints three digits, so the string
                            // length can vary.
                            OnPostCode?.Invoke(this, $"{cmd.Buffer[1]:D2}{cmd.Buffer[0]:D2}");
                        }
                        break;
                    }

                case Command.Seize:
                    {
                        var peer = ParsePeer(cmd.Buffer);
                        // With no decider the request is allowed. WaitAsync ends the wait on
                        // cancellation even if the decider ignores the token; the exception then
                        // skips the reply.
                        var allow = SeizeDecider is not null
                            ? await SeizeDecider(peer, cancellationToken).WaitAsync(cancellationToken).ConfigureAwait(false)
                            : true;

                        // The reply is byte 4 when allowed and byte 3 when denied, followed by
                        // three zero bytes.
                        var cmdResp = new byte[] { allow ? (byte)4 : (byte)3, 0, 0, 0 };
                        await send(cmdResp, cancellationToken).ConfigureAwait(false);
                        break;
                    }

                case Command.Share:
                    {
                        var peer = ParsePeer(cmd.Buffer);
                        var allow = ShareDecider is not null
                            ? await ShareDecider(peer, cancellationToken).WaitAsync(cancellationToken).ConfigureAwait(false)
                            : true;

                        // Same reply rule as for Seize.
                        var cmdResp = new byte[] { allow ? (byte)4 : (byte)3, 0, 0, 0 };
                        await send(cmdResp, cancellationToken).ConfigureAwait(false);
                        break;
                    }

                case Command.FirmwareUpdate:
                    OnFirmwareUpdate?.Invoke(this, EventArgs.Empty);
                    break;

                case Command.LicenseViolation:
                    OnLicenseViolation?.Invoke(this, EventArgs.Empty);
                    break;

                case Command.Reset:
                    OnReset?.Invoke(this, EventArgs.Empty);
                    break;

                case Command.Unauthorized:
                    OnUnauthorized?.Invoke(this, cmd.Flags);
                    break;

                case Command.Ping:
                    // The fixed reply to a keep-alive Ping.
                    var cmdResp2 = new byte[] { 12, 0 };
                    await send(cmdResp2, cancellationToken).ConfigureAwait(false);
                    break;

                default:
                    OnUnhandledIrc?.Invoke(this, cmd.Cmd);
                    break;
            }
        }

        enum Command : uint
        {
            /// <summary>
            /// The login user has completed Pre-OS presence requirements (for example, password authentication).
            /// </summary>
            PostComplete = 0x0000_0002,

            /// <summary>
            /// Host power state is changed (off/on).
            /// </summary>
            PowerState = 0x0000_0003,
            /// <summary>
            /// Server health state (OK/Warning/Critical).
            /// </summary>
            HealthState = 0x0000_0004,

            /// <summary>
            /// OS boot position changed or Post completion code.
            /// </summary>
            PostCode = 0x0000_0005,

            /// <summary>
            /// A peer (by ID) is requesting to take over the session.
            /// </summary>
            Seize = 0x0000_0006,

            /// <summary>
            /// Acknowledgement notification.
            /// </summary>
            AckNotification = 0x0000_0007,

            /// <summary>
            /// A peer (by ID) is requesting to share the session.
            /// </summary>
            Share = 0x0000_0009,

            /// <summary>
            /// Firmware (ROM) update notification.
            /// </summary>
            FirmwareUpdate = 0x0000_000A,

            /// <summary>
            /// A disconnect alert when a peer sends a malformed request, login fails or the
            /// session is invalid.
            /// </summary>
            Unauthorized = 0x0000_000B,

            /// <summary>
            /// Disconnect alert sent on a license violation.
            /// </summary>
            LicenseViolation = 0x0000_000E,

            /// <summary>
            /// Disconnect alert. Forces all sessions to reset/disconnect.
            /// </summary>
            Reset = 0x0000_000F,

            /// <summary>
            /// Used for keep-alive signals during a session. 
            /// </summary>
            Ping = 0x0000_0010,
        }

        /// <summary>
        /// Header layout, all little-endian: command uint at offset 0, payload size uint at 4, two
        /// bytes at 8 that are not read, flags ushort at 10, then the payload.
        /// </summary>
        readonly struct IrcCommand
        {
            internal const int HeaderLength = sizeof(uint) /* cmd */
                + sizeof(uint) /* size */
                + sizeof(ushort) /* flags */
                + sizeof(ushort) /* unknown */;

            const int CMD_POS = 0;
            const int SIZE_POS = 4;
            const int FLAGS_POS = SIZE_POS
                + sizeof(uint) /* size */
                + 2 /* unknown */;

            public uint Cmd { get; private init; }
            public ushort Flags { get; private init; }
            public byte[] Buffer { get; private init; }

            public static IrcCommand Parse(ReadOnlySpan<byte> data)
            {
                // The declared size is capped at the bytes actually present after the header. For
                // example, a 20-byte message declaring 100 bytes yields size 8, which also keeps
                // the int cast in range.
                var size = (int)Math.Min(BinaryPrimitives.ReadUInt32LittleEndian(data[SIZE_POS..]),
                    (uint)(data.Length - HeaderLength));

                return new IrcCommand
                {
                    Cmd = BinaryPrimitives.ReadUInt32LittleEndian(data[CMD_POS..]),
                    Flags = BinaryPrimitives.ReadUInt16LittleEndian(data[FLAGS_POS..]),
                    Buffer = data.Slice(HeaderLength, size).ToArray()
                };
            }
        }


        /// <summary>
        /// The peer ID comes from payload bytes 0 to 63 and the firmware version from bytes 64 to
        /// 127. A shorter payload yields truncated or empty strings instead of an error.
        /// </summary>
        private static ILoPeerInfo ParsePeer(byte[] buffer)
        {
            var peerId = GetStringFromData(buffer, 0, 64);
            var firmwareVersion = GetStringFromData(buffer, 64, 64);

            return new ILoPeerInfo(peerId, firmwareVersion);
        }

        private static string GetStringFromData(byte[] buf, int begin, int len)
        {
            // A field that starts past the end of the buffer reads as empty.
            if (begin >= buf.Length)
            {
                return string.Empty;
            }

            // The read is clipped to the buffer and stops at the first zero byte. For example,
            // with a 70-byte buffer, begin 64 and len 64, end becomes 70, so at most 6 bytes are
            // decoded.
            var end = Math.Min(begin + len, buf.Length);
            var nulIndex = Array.IndexOf(buf, (byte)0, begin, end - begin);

            if (nulIndex >= 0)
            {
                end = nulIndex;
            }

            return Encoding.UTF8.GetString(buf, begin, end - begin);
        }
    }
}

/*
 * Opens a two-channel session to an Avocent appliance and returns it ready for video decoding.
 * Each channel gets a fresh transport, a timed connect, a clear-text APCP setup exchange and an
 * optional TLS upgrade. On the primary channel, a single PrimaryHandshake instance runs inventory,
 * login, optional shared-login retry and metadata reads. It then authenticates the secondary
 * channel for video and reads resolution and DVC mode, with two state machines enforcing the order
 * of steps. Every wait races a TimeProvider delay, and abandoned tasks get continuations that
 * observe or dispose their late results.
 */
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using PririLix.Avocent.Protocol;
using PririLix.Avocent.Protocol.Apcp;
using PririLix.Avocent.Protocol.Avsp;
using PririLix.Avocent.Video;
using PririLix.Core;

namespace PririLix.Avocent.Connection;

/// <summary>Establishes one Avocent APCP/AVSP session.</summary>
internal static class AvocentConnector
{
    /// <summary>
    /// Opens the secondary channel only after RunAsync returns, because the video channel
    /// authentication uses the client and appliance randoms from the login. The video reader is
    /// built on the secondary channel and started before ConfigureVideoAsync, which waits on it for
    /// the video connect status. On success the returned connection holds the primary channel, the
    /// reader and a decoder configured with the negotiated DVC mode.
    /// </summary>
    internal static async Task<AvocentEstablishedConnection> ConnectAsync(
        AvocentConnectionOptions options,
        CancellationToken cancellationToken = default
    )
    {
        // Runs outside the try block, so bad options throw ArgumentException before any transport
        // is created and before any cleanup runs.
        ValidateOptions(options);

        // Stays null until its step succeeds, so the catch block disposes only what was actually
        // created.
        AvocentFramedChannel? primary = null;
        AvocentFramedChannel? secondary = null;
        AvocentVideoReader? reader = null;

        try
        {
            // One instance carries the primary and video state machines and the session id from
            // RunAsync into ConfigureVideoAsync. Both calls must use this same instance in that
            // order, or the state checks throw OutOfOrderMessage.
            var handshake = new PrimaryHandshake(options);
            primary = await OpenChannelAsync(
                    options,
                    ApcpChannel.Primary,
                    cancellationToken
                )
                .ConfigureAwait(false);
            var primaryResult = await handshake
                .RunAsync(primary, cancellationToken)
                .ConfigureAwait(false);

            secondary = await OpenChannelAsync(
                    options,
                    ApcpChannel.Secondary,
                    cancellationToken
                )
                .ConfigureAwait(false);
            // Must start before ConfigureVideoAsync, because that method writes the video auth
            // through reader.Channel and then waits on the reader for the connect status.
            reader = new AvocentVideoReader(secondary, options);
            reader.Start(cancellationToken);

            var videoResult = await handshake
                .ConfigureVideoAsync(primary, reader, primaryResult, cancellationToken)
                .ConfigureAwait(false);
            var decoder = new AvocentVideoDecoder();
            // The mode comes from the DVC mode response, the last message read during video
            // configuration.
            decoder.Configure(videoResult.Mode);

            // The `with` copy blanks Username and Password, so the established connection never
            // holds the credentials; the caller's options instance is left as it was.
            return new AvocentEstablishedConnection(
                options with
                {
                    Username = string.Empty,
                    Password = string.Empty,
                },
                primary,
                reader,
                primaryResult.Capabilities,
                primaryResult.SessionId,
                primaryResult.ClientRandom,
                primaryResult.ApplianceRandom,
                primaryResult.MouseAcceleration,
                primaryResult.VideoFlags,
                videoResult.Resolution,
                videoResult.Mode,
                decoder
            );
        }
        catch
        {
            // Cancels the reader first so its loop can stop. Disposing the secondary channel next
            // can end a read the loop is blocked on, and only then is the loop awaited and the
            // reader disposed.
            reader?.Cancel();
            if (secondary is not null)
                await secondary.DisposeAsync().ConfigureAwait(false);
            if (reader is not null)
            {
                try
                {
                    // Waiting for the loop to end before Dispose keeps the reader from being torn
                    // down while its loop is still running; any error from the loop is dropped.
                    await reader.LoopTask.ConfigureAwait(false);
                }
                catch
                {
                    // The original connection failure owns this channel.
                }
                finally
                {
                    reader.Dispose();
                }
            }
            // The primary channel is disposed last, after everything opened on top of it.
            if (primary is not null)
                await primary.DisposeAsync().ConfigureAwait(false);
            // A bare throw rethrows the first failure with its stack trace, not any error raised
            // during cleanup.
            throw;
        }
    }

    /// <summary>
    /// Runs the primary-channel login and video setup as strict linear state machines. Both state
    /// fields start at their enum default, so the first transitions, which expect Disconnected,
    /// work only because Disconnected is that default value.
    /// </summary>
    private sealed class PrimaryHandshake
    {
        private readonly AvocentConnectionOptions options;
        private AvocentPrimaryState primaryState;
        private AvocentVideoState videoState;
        /// <summary>
        /// Zero means not yet received. Set either by the explicit read at the end of RunAsync or
        /// by HandleInterleavedAsync when a session id response arrives early.
        /// </summary>
        private uint sessionId;
        /// <summary>
        /// Becomes true once the session id request has been written; before that, a session id
        /// response is treated as out of order.
        /// </summary>
        private bool sessionIdRequested;

        internal PrimaryHandshake(AvocentConnectionOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Writes the inventory request and the first login request back to back, then reads the
        /// inventory response and the login response in that order. On success it requests the
        /// session id and reads the available servers, mouse acceleration and shared users
        /// responses. Any frame that arrives out of that order goes through HandleInterleavedAsync
        /// inside ReadExpectedAsync.
        /// </summary>
        internal async Task<PrimaryResult> RunAsync(
            AvocentFramedChannel primary,
            CancellationToken cancellationToken
        )
        {
            TransitionPrimary(AvocentPrimaryState.Disconnected, AvocentPrimaryState.SetupComplete);
            // Generated once and reused by the shared retry, then returned so ConfigureVideoAsync
            // can send it in the video channel authentication.
            var clientRandom = GenerateClientRandom();
            // These UTF-8 byte copies of the credentials are cleared in the finally block below,
            // even if a write or read throws.
            var username = Encoding.UTF8.GetBytes(options.Username);
            var password = Encoding.UTF8.GetBytes(options.Password);
            AvspLoginResponse login;
            try
            {
                await primary
                    .WriteAsync(ApcpInventoryCodec.BuildRequest(), cancellationToken)
                    .ConfigureAwait(false);
                await WriteLoginRequestAsync(
                        primary,
                        username,
                        password,
                        clientRandom,
                        AvspSharingMode.None,
                        cancellationToken
                    )
                    .ConfigureAwait(false);

                var inventoryFrame = await ReadExpectedAsync(
                        primary,
                        AvocentProtocolFamily.Apcp,
                        ApcpMessageType.InventoryResponse,
                        cancellationToken
                    )
                    .ConfigureAwait(false);
                // Parsed only to validate the frame; its contents are discarded.
                _ = ApcpInventoryCodec.ParseResponse(inventoryFrame);
                TransitionPrimary(
                    AvocentPrimaryState.SetupComplete,
                    AvocentPrimaryState.InventoryComplete
                );

                var loginFrame = await ReadExpectedAsync(
                        primary,
                        AvocentProtocolFamily.Avsp,
                        AvspMessageType.LoginResponse,
                        cancellationToken
                    )
                    .ConfigureAwait(false);
                login = AvspLoginCodec.ParseResponse(loginFrame);

                // The retry runs only when the first login failed and the appliance marked it
                // retryable as shared. If no callback is set or it returns false, login stays
                // failed and the rejection below is thrown. A callback timeout is not caught here,
                // so it propagates as CallbackTimeout.
                if (!login.IsSuccess && login.CanRetryShared)
                {
                    var retry = false;
                    if (options.SharedSessionRetryCallback is not null)
                    {
                        retry = await RunCallbackAsync(
                                options.SharedSessionRetryCallback,
                                options.ShareCallbackTimeout,
                                options.TimeProvider,
                                cancellationToken
                            )
                            .ConfigureAwait(false);
                    }
                    if (retry)
                    {
                        // Sends the same credentials and the same client random, changing only the
                        // sharing mode to Shared, and replaces the first login result with the new
                        // one.
                        await WriteLoginRequestAsync(
                                primary,
                                username,
                                password,
                                clientRandom,
                                AvspSharingMode.Shared,
                                cancellationToken
                            )
                            .ConfigureAwait(false);
                        var sharedLoginFrame = await ReadExpectedAsync(
                                primary,
                                AvocentProtocolFamily.Avsp,
                                AvspMessageType.LoginResponse,
                                cancellationToken
                            )
                            .ConfigureAwait(false);
                        login = AvspLoginCodec.ParseResponse(sharedLoginFrame);
                    }
                }
            }
            finally
            {
                Array.Clear(username);
                Array.Clear(password);
            }

            // Carries the appliance's raw status both in the message and in rawLoginStatus, so
            // callers can tell rejection reasons apart.
            if (!login.IsSuccess)
            {
                throw new AvocentProtocolException(
                    AvocentProtocolError.LoginRejected,
                    $"Avocent login was rejected with status {login.RawStatus}",
                    rawLoginStatus: login.RawStatus
                );
            }
            // This connector carries video only on the secondary channel, so a login that asks for
            // video over the primary channel ends the handshake.
            if (login.VideoFlags.HasFlag(AvspLoginVideoFlags.VideoOverPrimary))
            {
                throw new AvocentProtocolException(
                    AvocentProtocolError.UnsupportedTransportMode,
                    "video over the primary AVSP channel is unsupported"
                );
            }
            TransitionPrimary(AvocentPrimaryState.InventoryComplete, AvocentPrimaryState.Authenticated);

            await primary
                .WriteAsync(ApcpSessionIdCodec.BuildRequest(), cancellationToken)
                .ConfigureAwait(false);
            // Set after the write completes. No read is pending during the write, so no session id
            // response can be missed before this point.
            sessionIdRequested = true;
            // These three responses must arrive in this fixed order. A session id response mixed
            // in among them is captured by HandleInterleavedAsync instead of causing an error.
            var serversFrame = await ReadExpectedAsync(
                    primary,
                    AvocentProtocolFamily.Avsp,
                    AvspMessageType.AvailableServers,
                    cancellationToken
                )
                .ConfigureAwait(false);
            _ = AvspAvailableServersCodec.ParseResponse(serversFrame);

            var mouseFrame = await ReadExpectedAsync(
                    primary,
                    AvocentProtocolFamily.Avsp,
                    AvspMessageType.MouseAccelerationResponse,
                    cancellationToken
                )
                .ConfigureAwait(false);
            var mouse = AvspMouseAccelerationCodec.ParseResponse(mouseFrame);

            var sharedUsersFrame = await ReadExpectedAsync(
                    primary,
                    AvocentProtocolFamily.Avsp,
                    AvspMessageType.SharedUsersResponse,
                    cancellationToken
                )
                .ConfigureAwait(false);
            _ = AvspSharedUsersCodec.ParseResponse(sharedUsersFrame);

            // Skips the explicit read when the id was already captured as an interleaved frame.
            // For example, if the session id response came before AvailableServers, sessionId is
            // already nonzero here.
            if (sessionId == 0)
            {
                var sessionFrame = await ReadExpectedAsync(
                        primary,
                        AvocentProtocolFamily.Apcp,
                        ApcpMessageType.SessionIdResponse,
                        cancellationToken
                    )
                    .ConfigureAwait(false);
                sessionId = ApcpSessionIdCodec.ParseResponse(sessionFrame).SessionId;
            }

            TransitionPrimary(
                AvocentPrimaryState.Authenticated,
                AvocentPrimaryState.MetadataComplete
            );
            // Capabilities were stored on the channel by OpenChannelAsync during setup;
            // GetValueOrDefault reads them from the nullable property.
            return new PrimaryResult(
                primary.Capabilities.GetValueOrDefault(),
                sessionId,
                clientRandom,
                login.ApplianceRandom,
                mouse,
                login.VideoFlags
            );
        }

        /// <summary>
        /// The built request contains the credentials, so the buffer is cleared after the write,
        /// and also when the write fails.
        /// </summary>
        private async Task WriteLoginRequestAsync(
            AvocentFramedChannel primary,
            byte[] username,
            byte[] password,
            uint clientRandom,
            AvspSharingMode sharingMode,
            CancellationToken cancellationToken
        )
        {
            var request = AvspLoginCodec.BuildRequest(
                username,
                password,
                clientRandom,
                sharingMode
            );
            try
            {
                await primary.WriteAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                Array.Clear(request);
            }
        }

        /// <summary>
        /// Requires RunAsync to have finished, so the primary state is MetadataComplete.
        /// Authenticates the video channel with both randoms, sends three control frames on the
        /// primary without waiting for replies, and reads the resolution from the primary. It then
        /// waits up to ResponseTimeout for the reader to report the video connect status and
        /// finally queries the DVC mode.
        /// </summary>
        internal async Task<VideoResult> ConfigureVideoAsync(
            AvocentFramedChannel primary,
            AvocentVideoReader videoReader,
            PrimaryResult primaryResult,
            CancellationToken cancellationToken
        )
        {
            TransitionVideo(AvocentVideoState.Disconnected, AvocentVideoState.SetupComplete);
            await videoReader
                .Channel.WriteAsync(
                    AvspControlCodec.BuildVideoChannelAuth(
                        primaryResult.ClientRandom,
                        primaryResult.ApplianceRandom
                    ),
                    cancellationToken
                )
                .ConfigureAwait(false);
            // The auth write finished before AuthSent is recorded, so a failed write leaves the
            // video state at SetupComplete.
            TransitionVideo(AvocentVideoState.SetupComplete, AvocentVideoState.AuthSent);

            await primary
                .WriteAsync(AvspControlCodec.BuildVideoEnable(false), cancellationToken)
                .ConfigureAwait(false);
            await primary
                .WriteAsync(AvspControlCodec.BuildSetScaleOneToOne(), cancellationToken)
                .ConfigureAwait(false);
            await primary
                .WriteAsync(AvspControlCodec.BuildVideoRefresh(), cancellationToken)
                .ConfigureAwait(false);

            var resolutionFrame = await ReadExpectedAsync(
                    primary,
                    AvocentProtocolFamily.Avsp,
                    AvspMessageType.ResolutionResponse,
                    cancellationToken
                )
                .ConfigureAwait(false);
            // The parsed resolution is returned in VideoResult. The later status wait uses
            // ResponseTimeout but is separate from the primary channel's read deadlines.
            var resolution = AvspControlCodec.ParseResolution(resolutionFrame);
            var status = await videoReader
                .AwaitVideoConnectStatusAsync(options.ResponseTimeout, cancellationToken)
                .ConfigureAwait(false);
            // A rejected video connect is reported with the appliance's raw status and ends setup;
            // the catch in ConnectAsync then tears down both channels.
            if (!status.IsConnected)
            {
                throw new AvocentProtocolException(
                    AvocentProtocolError.VideoConnectRejected,
                    $"Avocent video channel was rejected with status {status.Status}"
                );
            }
            TransitionVideo(AvocentVideoState.AuthSent, AvocentVideoState.Connected);
            // From this state on, HandleInterleavedAsync accepts and discards an extra resolution
            // response while the DVC mode response is awaited.
            TransitionPrimary(
                AvocentPrimaryState.MetadataComplete,
                AvocentPrimaryState.VideoConfigured
            );

            await primary
                .WriteAsync(AvspControlCodec.BuildDvcModeQuery(), cancellationToken)
                .ConfigureAwait(false);
            var modeFrame = await ReadExpectedAsync(
                    primary,
                    AvocentProtocolFamily.Avsp,
                    AvspMessageType.DvcModeResponse,
                    cancellationToken
                )
                .ConfigureAwait(false);
            var mode = AvspControlCodec.ParseDvcMode(modeFrame);
            TransitionPrimary(
                AvocentPrimaryState.VideoConfigured,
                AvocentPrimaryState.DecoderReady
            );
            TransitionVideo(AvocentVideoState.Connected, AvocentVideoState.DecoderReady);
            // Returns only the mode value from the DVC mode response, together with the resolution
            // read earlier.
            return new VideoResult(resolution, mode.Mode);
        }

        /// <summary>
        /// Waits for one frame of the given family and type, with a deadline fixed at entry, so
        /// interleaved frames never extend it. One read task stays pending across heartbeat
        /// wakeups, so no frame is lost when the delay wins the race. For example, with
        /// ResponseTimeout 30 s and the next heartbeat due in 10 s, it wakes at 10 s, sends a
        /// heartbeat, then keeps waiting on the same read until the frame arrives or 30 s pass.
        /// </summary>
        private async Task<byte[]> ReadExpectedAsync(
            AvocentFramedChannel channel,
            AvocentProtocolFamily family,
            ushort messageType,
            CancellationToken cancellationToken
        )
        {
            var deadline = options.TimeProvider.GetUtcNow() + options.ResponseTimeout;
            // A linked source lets a timeout cancel the pending read without cancelling the
            // caller's token.
            using var readCancellation = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken
            );
            var readTask = channel.ReadFrameAsync(readCancellation.Token).AsTask();
            while (true)
            {
                var now = options.TimeProvider.GetUtcNow();
                if (now >= deadline)
                {
                    readCancellation.Cancel();
                    // Closing the channel on timeout ends any blocked read; after a
                    // ResponseTimeout the channel is not used again.
                    channel.Close();
                    throw new AvocentProtocolException(
                        AvocentProtocolError.ResponseTimeout,
                        $"expected {family} message 0x{messageType:X4} exceeded {options.ResponseTimeout}"
                    );
                }
                // Sleeps until whichever comes first, the next heartbeat or the deadline. A
                // heartbeat time already in the past gives a zero delay.
                var wakeAt = channel.NextHeartbeat < deadline ? channel.NextHeartbeat : deadline;
                // Uses the caller's token, so if the caller cancels, awaiting this delay throws
                // OperationCanceledException instead of a protocol timeout.
                var delayTask = Task.Delay(
                    wakeAt <= now ? TimeSpan.Zero : wakeAt - now,
                    options.TimeProvider,
                    cancellationToken
                );
                if (await Task.WhenAny(readTask, delayTask).ConfigureAwait(false) != readTask)
                {
                    await delayTask.ConfigureAwait(false);
                    now = options.TimeProvider.GetUtcNow();
                    if (now >= deadline)
                    {
                        readCancellation.Cancel();
                        channel.Close();
                        // Attaches a continuation so an exception from the abandoned read is
                        // observed rather than left unobserved.
                        ObserveLateFailure(readTask);
                        throw new AvocentProtocolException(
                            AvocentProtocolError.ResponseTimeout,
                            $"expected {family} message 0x{messageType:X4} exceeded {options.ResponseTimeout}"
                        );
                    }
                    // Heartbeats are sent only from inside this wait loop. The next one is
                    // scheduled from the current time, so with a 15 s interval a heartbeat written
                    // at t=31 s schedules the next for t=46 s.
                    if (channel.NextHeartbeat <= now)
                    {
                        await channel
                            .WriteAsync(
                                ApcpHeartbeatCodec.BuildRequest(),
                                cancellationToken
                            )
                            .ConfigureAwait(false);
                        channel.NextHeartbeat = now + channel.HeartbeatInterval;
                    }
                    continue;
                }

                var message = await readTask.ConfigureAwait(false);
                now = options.TimeProvider.GetUtcNow();
                // A frame that arrives after the deadline still counts as a timeout, so a late
                // reply never passes.
                if (now >= deadline)
                {
                    channel.Close();
                    throw new AvocentProtocolException(
                        AvocentProtocolError.ResponseTimeout,
                        $"expected {family} message 0x{messageType:X4} exceeded {options.ResponseTimeout}"
                    );
                }
                // On a match the raw message bytes are returned, and the caller parses them with
                // the codec for that type.
                var frame = AvocentFrameCodec.ReadRequired(message);
                if (frame.Family == family && frame.MessageType == messageType)
                    return message;

                // Frames that HandleInterleavedAsync consumes start a new read under the same
                // deadline and linked token. Frames it rejects end the handshake as out of order.
                if (!await HandleInterleavedAsync(channel, frame, message, cancellationToken)
                        .ConfigureAwait(false))
                {
                    throw new AvocentProtocolException(
                        AvocentProtocolError.OutOfOrderMessage,
                        $"received known {frame.Family} message 0x{frame.MessageType:X4} while expecting {family} 0x{messageType:X4}"
                    );
                }
                readTask = channel.ReadFrameAsync(readCancellation.Token).AsTask();
            }
        }

        /// <summary>
        /// Returns true when it has consumed a frame that arrived while another was expected.
        /// Specific types are checked first, and any frame that is not a known handshake type goes
        /// to OpaqueFrameCallback. A known handshake type arriving out of sequence returns false:
        /// for example, a LoginResponse received while MouseAccelerationResponse is expected makes
        /// ReadExpectedAsync throw OutOfOrderMessage.
        /// </summary>
        private async Task<bool> HandleInterleavedAsync(
            AvocentFramedChannel channel,
            AvocentFrame frame,
            byte[] message,
            CancellationToken cancellationToken
        )
        {
            if (frame.Family == AvocentProtocolFamily.Apcp
                && frame.MessageType == ApcpMessageType.HeartbeatResponse)
            {
                // Parsed only to validate the heartbeat reply; the result is discarded.
                _ = ApcpHeartbeatCodec.ParseResponse(message);
                return true;
            }
            // Before sessionIdRequested is set, this check fails, and because the session id
            // response is a known handshake type, the frame falls through to return false.
            if (frame.Family == AvocentProtocolFamily.Apcp
                && frame.MessageType == ApcpMessageType.SessionIdResponse
                && sessionIdRequested)
            {
                sessionId = ApcpSessionIdCodec.ParseResponse(message).SessionId;
                return true;
            }
            if (frame.Family == AvocentProtocolFamily.Avsp
                && frame.MessageType is AvspMessageType.ShareRequestRfb or AvspMessageType.ShareInform)
            {
                // Answers on the same channel it was read from, before the wait for the expected
                // frame continues.
                await HandleShareRequestAsync(options, channel, message, cancellationToken).ConfigureAwait(false);
                return true;
            }
            if (frame.Family == AvocentProtocolFamily.Avsp
                && frame.MessageType == AvspMessageType.DisconnectStatusRfb)
            {
                // With the null-conditional call, the frame is parsed only when a callback is set;
                // otherwise it is dropped unparsed.
                options.DisconnectStatusCallback?.Invoke(AvspControlCodec.ParseDisconnectStatus(message));
                return true;
            }
            if (frame.Family == AvocentProtocolFamily.Avsp
                && frame.MessageType == AvspMessageType.VideoStoppedStatus)
            {
                options.VideoStoppedStatusCallback?.Invoke(AvspControlCodec.ParseVideoStopped(message));
                return true;
            }
            // Unlike the status callbacks above, this helper parses the LED status even when no
            // callback is registered.
            if (TryHandleKeyboardLed(options, frame, message))
                return true;
            // Accepted only in the VideoConfigured state, that is, while the DVC mode response is
            // awaited. During the resolution wait itself the resolution frame is the expected
            // frame and never reaches this point.
            if (frame.Family == AvocentProtocolFamily.Avsp
                && frame.MessageType == AvspMessageType.ResolutionResponse
                && primaryState == AvocentPrimaryState.VideoConfigured)
            {
                _ = AvspControlCodec.ParseResolution(message);
                return true;
            }
            // Frames of unknown types are forwarded with their raw bytes and never end the
            // handshake; without a callback they are dropped.
            if (!IsKnownHandshakeMessage(frame))
            {
                options.OpaqueFrameCallback?.Invoke(
                    new AvocentOpaqueFrame(frame.Family, frame.MessageType, message));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any family other than APCP is checked against the AVSP list, which also includes the
        /// video update types. A video update arriving on the primary channel during the handshake
        /// is therefore out of order rather than opaque.
        /// </summary>
        private static bool IsKnownHandshakeMessage(AvocentFrame frame)
        {
            if (frame.Family == AvocentProtocolFamily.Apcp)
            {
                return frame.MessageType is 0x8100
                    or ApcpMessageType.InventoryResponse
                    or 0x02FF
                    or ApcpMessageType.SessionIdResponse;
            }
            return frame.MessageType is AvspMessageType.LoginResponse
                or AvspMessageType.LogoutRequest
                or AvspMessageType.AvailableServers
                or AvspMessageType.MouseAccelerationResponse
                or AvspMessageType.SharedUsersResponse
                or AvspMessageType.ResolutionResponse
                or AvspMessageType.DvcModeResponse
                or AvspMessageType.VideoConnectStatus
                || IsVideoType(frame.MessageType);
        }

        /// <summary>
        /// Fills four bytes from the cryptographic random generator and reads them as a big-endian
        /// uint; any 32-bit value can result.
        /// </summary>
        private static uint GenerateClientRandom()
        {
            Span<byte> bytes = stackalloc byte[4];
            RandomNumberGenerator.Fill(bytes);
            return System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(bytes);
        }

        /// <summary>
        /// Enforces the primary sequence Disconnected, SetupComplete, InventoryComplete,
        /// Authenticated, MetadataComplete, VideoConfigured, DecoderReady. A mismatch throws
        /// OutOfOrderMessage and leaves the state unchanged.
        /// </summary>
        private void TransitionPrimary(AvocentPrimaryState expected, AvocentPrimaryState next)
        {
            if (primaryState != expected)
            {
                throw new AvocentProtocolException(
                    AvocentProtocolError.OutOfOrderMessage,
                    $"invalid primary state transition {primaryState} -> {next}"
                );
            }
            primaryState = next;
        }

        /// <summary>
        /// Enforces the video sequence Disconnected, SetupComplete, AuthSent, Connected,
        /// DecoderReady, and throws on any mismatch in the same way as the primary check.
        /// </summary>
        private void TransitionVideo(AvocentVideoState expected, AvocentVideoState next)
        {
            if (videoState != expected)
            {
                throw new AvocentProtocolException(
                    AvocentProtocolError.OutOfOrderMessage,
                    $"invalid video state transition {videoState} -> {next}"
                );
            }
            videoState = next;
        }
    }

    /// <summary>
    /// Carries the login and metadata results from RunAsync into ConfigureVideoAsync and into the
    /// established connection.
    /// </summary>
    private readonly record struct PrimaryResult(
        ApcpCapabilities Capabilities,
        uint SessionId,
        uint ClientRandom,
        uint ApplianceRandom,
        AvspMouseAccelerationResponse MouseAcceleration,
        AvspLoginVideoFlags VideoFlags
    );

    private readonly record struct VideoResult(
        AvspResolutionResponse Resolution,
        AvocentDvcMode Mode
    );

    /// <summary>
    /// Gets a new transport from the factory for each channel and connects it within
    /// ConnectTimeout. It runs the clear-text APCP setup exchange within ResponseTimeout, picks a
    /// connection type from the offered capabilities, checks that the selector was echoed back,
    /// upgrades to TLS if a TLS mode was chosen, and schedules the first heartbeat. On failure it
    /// disposes the channel if one was built, or else closes and disposes the transport itself.
    /// </summary>
    private static async Task<AvocentFramedChannel> OpenChannelAsync(
        AvocentConnectionOptions options,
        ApcpChannel selector,
        CancellationToken cancellationToken
    )
    {
        var transport = options.TransportFactory();
        Stream? stream = null;
        AvocentFramedChannel? channel = null;
        try
        {
            stream = await ConnectTransportAsync(
                    transport,
                    options.ConnectTimeout,
                    options.TimeProvider,
                    cancellationToken
                )
                .ConfigureAwait(false);
            // The label is "primary" for the primary selector and "video" for any other selector.
            channel = new AvocentFramedChannel(
                transport,
                stream,
                selector == ApcpChannel.Primary ? "primary" : "video"
            );

            var responseFrame = await ExchangeSetupAsync(
                    channel,
                    selector,
                    options.ResponseTimeout,
                    options.TimeProvider,
                    cancellationToken
                )
                .ConfigureAwait(false);

            var response = ApcpSessionSetupCodec.ParseResponse(responseFrame);
            // The choice depends on AllowUnencryptedTransport, so clear TCP can be chosen only
            // when the options allow it.
            var connectionType = ApcpSessionSetupCodec.SelectConnectionType(
                response.Capabilities,
                options.AllowUnencryptedTransport
            );
            // Checked before the transport mode, so a mismatched selector is reported even when no
            // usable mode was offered.
            if (response.Channel != selector)
            {
                throw new AvocentProtocolException(
                    AvocentProtocolError.SetupSelectorMismatch,
                    $"APCP setup response selector {response.Channel} does not match requested {selector}"
                );
            }
            if (connectionType == ApcpConnectionType.None)
            {
                // Tells apart an appliance that offered only clear TCP while clear TCP is
                // disallowed (UnencryptedTransportRejected) from one that offered nothing usable
                // at all (UnsupportedTransportMode).
                throw response.Capabilities.HasFlag(ApcpCapabilities.ClearTcp)
                    && !options.AllowUnencryptedTransport
                        ? new AvocentProtocolException(
                            AvocentProtocolError.UnencryptedTransportRejected,
                            "the appliance did not offer an encrypted APCP transport"
                        )
                        : new AvocentProtocolException(
                            AvocentProtocolError.UnsupportedTransportMode,
                            "the appliance did not offer a supported APCP transport mode"
                        );
            }
            if (connectionType is ApcpConnectionType.AnonymousTls
                or ApcpConnectionType.CertificateTls)
            {
                // TLS starts on the same stream after the clear-text setup, and the channel is
                // switched to the TLS stream for all later frames.
                stream = await UpgradeTlsAsync(options, stream, cancellationToken)
                    .ConfigureAwait(false);
                channel.ReplaceStream(stream);
            }

            // An explicit override wins; otherwise the interval comes from the keepalive timeout
            // in the setup response.
            var heartbeatInterval =
                options.HeartbeatIntervalOverride
                ?? GetHeartbeatInterval(response.KeepaliveTimeout);
            channel.Capabilities = response.Capabilities;
            channel.ConnectionType = connectionType;
            channel.HeartbeatInterval = heartbeatInterval;
            channel.NextHeartbeat = options.TimeProvider.GetUtcNow() + heartbeatInterval;
            return channel;
        }
        catch
        {
            if (channel is not null)
                await channel.DisposeAsync().ConfigureAwait(false);
            else
            {
                transport.Close();
                transport.Dispose();
            }
            throw;
        }
    }

    /// <summary>
    /// Races the transport connect against a ConnectTimeout delay. On timeout it cancels the
    /// connect, closes the transport and disposes any stream that arrives late. If the caller's
    /// token fired instead, the delay is cancelled and awaiting it throws
    /// OperationCanceledException rather than ConnectionTimeout.
    /// </summary>
    private static async Task<Stream> ConnectTransportAsync(
        ISessionTransport transport,
        TimeSpan timeout,
        TimeProvider timeProvider,
        CancellationToken cancellationToken
    )
    {
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var connectTask = transport.ConnectAsync(linked.Token);
        var timeoutTask = Task.Delay(timeout, timeProvider, cancellationToken);
        if (await Task.WhenAny(connectTask, timeoutTask).ConfigureAwait(false) == connectTask)
            return await connectTask.ConfigureAwait(false);

        linked.Cancel();
        transport.Close();
        ObserveLateConnect(connectTask, transport);
        await timeoutTask.ConfigureAwait(false);
        throw new AvocentProtocolException(
            AvocentProtocolError.ConnectionTimeout,
            $"Avocent transport connection exceeded {timeout}"
        );
    }

    /// <summary>
    /// Races the TLS upgrade against ConnectTimeout in the same way as the connect. Cancellation
    /// passes through unchanged, authentication and I/O errors become TlsHandshakeFailed, and other
    /// exceptions propagate as they are.
    /// </summary>
    private static async Task<Stream> UpgradeTlsAsync(
        AvocentConnectionOptions options,
        Stream stream,
        CancellationToken cancellationToken
    )
    {
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var upgradeTask = PerformTlsUpgradeAsync(options, stream, linked.Token);
        var timeoutTask = Task.Delay(options.ConnectTimeout, options.TimeProvider, cancellationToken);
        if (await Task.WhenAny(upgradeTask, timeoutTask).ConfigureAwait(false) != upgradeTask)
        {
            linked.Cancel();
            // Disposes a stream that completes after the timeout, but only if it is a new object
            // and not the raw transport stream.
            ObserveLateTlsCompletion(upgradeTask, stream);
            await timeoutTask.ConfigureAwait(false);
            throw new AvocentProtocolException(
                AvocentProtocolError.ConnectionTimeout,
                $"TLS authentication for {options.TargetHost} exceeded {options.ConnectTimeout}"
            );
        }

        try
        {
            return await upgradeTask.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception exception) when (exception is AuthenticationException or IOException)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.TlsHandshakeFailed,
                "TLS authentication failed for " + options.TargetHost,
                exception
            );
        }
    }

    /// <summary>
    /// Defaults the answer to Timeout and lets the share callback choose otherwise within
    /// ShareCallbackTimeout. A callback timeout becomes the Timeout action, but any other callback
    /// exception propagates and no response is sent. The response echoes the request's user id.
    /// </summary>
    internal static async Task HandleShareRequestAsync(AvocentConnectionOptions options, AvocentFramedChannel channel, ReadOnlyMemory<byte> message, CancellationToken cancellationToken)
    {
        var request = AvspControlCodec.ParseShareRequest(message.Span);
        var action = AvspShareAction.Timeout;
        if (options.ShareRequestCallback is not null)
        {
            try
            {
                action = await RunCallbackAsync(token => options.ShareRequestCallback(request, token), options.ShareCallbackTimeout, options.TimeProvider, cancellationToken).ConfigureAwait(false);
            }
            catch (AvocentProtocolException exception) when (exception.Error == AvocentProtocolError.CallbackTimeout)
            {
                action = AvspShareAction.Timeout;
            }
        }
        await channel.WriteAsync(AvspControlCodec.BuildShareResponse(action, request.UserId), cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Matches the four AVSP frame-update types; IsKnownHandshakeMessage uses it to treat these as
    /// known handshake types.
    /// </summary>
    internal static bool IsVideoType(ushort messageType) => messageType is AvspMessageType.CompressedUpdate or AvspMessageType.MonoUpdate or AvspMessageType.PaletteEmbeddedUpdate or AvspMessageType.RgbUpdate;

    /// <summary>
    /// Returns false for any frame that is not an AVSP keyboard LED status. For a matching frame it
    /// parses the status and returns true whether or not a callback is set.
    /// </summary>
    internal static bool TryHandleKeyboardLed(AvocentConnectionOptions options, AvocentFrame frame, ReadOnlySpan<byte> message)
    {
        if (frame.Family != AvocentProtocolFamily.Avsp || frame.MessageType != AvspMessageType.KeyboardLedStatus) return false;
        var status = AvspKeyboardCodec.ParseLedStatus(message);
        options.KeyboardLedCallback?.Invoke(status);
        return true;
    }

    private static async Task<byte[]> ReadWithTimeoutAsync(
        AvocentFramedChannel channel,
        TimeSpan timeout,
        TimeProvider timeProvider,
        CancellationToken cancellationToken
    )
    {
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var readTask = channel.ReadFrameAsync(linked.Token).AsTask();
        var timeoutTask = Task.Delay(timeout, timeProvider, cancellationToken);
        if (await Task.WhenAny(readTask, timeoutTask).ConfigureAwait(false) == readTask)
            return await readTask.ConfigureAwait(false);

        linked.Cancel();
        channel.Close();
        ObserveLateFailure(readTask);
        await timeoutTask.ConfigureAwait(false);
        throw new AvocentProtocolException(
            AvocentProtocolError.ResponseTimeout,
            $"expected Avocent protocol response exceeded {timeout}"
        );
    }

    /// <summary>
    /// Runs the setup write and the first read as one task raced against the timeout, so a stalled
    /// write counts toward the timeout too. On timeout the channel is closed and the abandoned
    /// task's failure is observed.
    /// </summary>
    private static async Task<byte[]> ExchangeSetupAsync(
        AvocentFramedChannel channel,
        ApcpChannel selector,
        TimeSpan timeout,
        TimeProvider timeProvider,
        CancellationToken cancellationToken
    )
    {
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var exchangeTask = WriteAndReadSetupAsync(channel, selector, linked.Token);
        var timeoutTask = Task.Delay(timeout, timeProvider, cancellationToken);
        if (await Task.WhenAny(exchangeTask, timeoutTask).ConfigureAwait(false) == exchangeTask)
            return await exchangeTask.ConfigureAwait(false);

        linked.Cancel();
        channel.Close();
        ObserveLateFailure(exchangeTask);
        await timeoutTask.ConfigureAwait(false);
        throw new AvocentProtocolException(
            AvocentProtocolError.ResponseTimeout,
            $"APCP setup exchange exceeded {timeout}"
        );
    }

    /// <summary>
    /// Returns the first frame received without checking its type;
    /// ApcpSessionSetupCodec.ParseResponse in the caller validates it.
    /// </summary>
    private static async Task<byte[]> WriteAndReadSetupAsync(
        AvocentFramedChannel channel,
        ApcpChannel selector,
        CancellationToken cancellationToken
    )
    {
        await channel
            .WriteAsync(
                ApcpSessionSetupCodec.BuildRequest(selector),
                cancellationToken
            )
            .ConfigureAwait(false);
        return await channel.ReadFrameAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// A TlsUpgrade delegate in the options takes priority and receives the host and validation
    /// callback. Otherwise an SslStream is used that owns the inner stream, checks revocation
    /// online and verifies the server against TargetHost. A failed handshake disposes the SslStream
    /// and with it the transport stream.
    /// </summary>
    private static async Task<Stream> PerformTlsUpgradeAsync(
        AvocentConnectionOptions options,
        Stream stream,
        CancellationToken cancellationToken
    )
    {
        if (options.TlsUpgrade is not null)
        {
            return await options
                .TlsUpgrade(
                    stream,
                    options.TargetHost,
                    options.CertificateValidationCallback,
                    cancellationToken
                )
                .ConfigureAwait(false);
        }

        RemoteCertificateValidationCallback? validationCallback = null;
        if (options.CertificateValidationCallback is not null)
        {
            // Rejects a missing certificate before the user callback is called. With no user
            // callback, SslStream applies its default certificate validation.
            validationCallback = (
                sender,
                certificate,
                chain,
                errors
            ) =>
                certificate is not null
                && options.CertificateValidationCallback(
                    sender,
                    certificate,
                    chain,
                    errors
                );
        }

        var sslStream = new SslStream(
            stream,
            leaveInnerStreamOpen: false,
            validationCallback
        );
        try
        {
            var authenticationOptions = new SslClientAuthenticationOptions
            {
                TargetHost = options.TargetHost,
                CertificateRevocationCheckMode = X509RevocationMode.Online,
            };
            await sslStream
                .AuthenticateAsClientAsync(authenticationOptions, cancellationToken)
                .ConfigureAwait(false);
            return sslStream;
        }
        catch
        {
            await sslStream.DisposeAsync().ConfigureAwait(false);
            throw;
        }
    }

    /// <summary>
    /// Takes a third of the keepalive value in whole seconds, with a floor of 15 s. For example, 30
    /// gives 10 and becomes 15 s, 90 gives 30 s, 47 gives 15 s, and 0 gives 15 s.
    /// </summary>
    private static TimeSpan GetHeartbeatInterval(ushort keepaliveTimeout)
    {
        return keepaliveTimeout / 3 <= 15
            ? TimeSpan.FromSeconds(15)
            : TimeSpan.FromSeconds(keepaliveTimeout / 3);
    }

    /// <summary>
    /// Races a caller-supplied callback against a timeout. If the callback finishes first, its
    /// result or exception is returned as is. Otherwise its linked token is cancelled, its late
    /// failure is observed and CallbackTimeout is thrown. If the caller cancels,
    /// OperationCanceledException surfaces from the delay instead.
    /// </summary>
    private static async ValueTask<T> RunCallbackAsync<T>(
        Func<CancellationToken, ValueTask<T>> callback,
        TimeSpan timeout,
        TimeProvider timeProvider,
        CancellationToken cancellationToken
    )
    {
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var callbackTask = callback(linked.Token).AsTask();
        var timeoutTask = Task.Delay(timeout, timeProvider, cancellationToken);
        if (await Task.WhenAny(callbackTask, timeoutTask).ConfigureAwait(false) == callbackTask)
            return await callbackTask.ConfigureAwait(false);
        linked.Cancel();
        ObserveLateFailure(callbackTask);
        await timeoutTask.ConfigureAwait(false);
        throw new AvocentProtocolException(AvocentProtocolError.CallbackTimeout, $"Avocent callback exceeded {timeout}");
    }

    /// <summary>
    /// Reading Exception on a faulted task marks it observed, so a task abandoned after a timeout
    /// does not raise an unobserved-exception event.
    /// </summary>
    private static void ObserveLateFailure(Task task)
    {
        _ = task.ContinueWith(
            completed => completed.Exception,
            CancellationToken.None,
            TaskContinuationOptions.OnlyOnFaulted
                | TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default
        );
    }

    /// <summary>
    /// If a connect completes after the timeout, disposes the stream it produced and closes the
    /// transport again; a cancelled connect triggers nothing.
    /// </summary>
    private static void ObserveLateConnect(
        Task<Stream> task,
        ISessionTransport transport
    )
    {
        _ = task.ContinueWith(
            completed =>
            {
                if (completed.IsFaulted)
                    _ = completed.Exception;
                else if (completed.IsCompletedSuccessfully)
                    completed.Result.Dispose();
                transport.Close();
            },
            CancellationToken.None,
            TaskContinuationOptions.NotOnCanceled
                | TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default
        );
    }

    private static void ObserveLateTlsCompletion(
        Task<Stream> task,
        Stream transportStream
    )
    {
        _ = task.ContinueWith(
            completed =>
            {
                if (completed.IsFaulted)
                    _ = completed.Exception;
                else if (
                    completed.IsCompletedSuccessfully
                    && !ReferenceEquals(completed.Result, transportStream)
                )
                    completed.Result.Dispose();
            },
            CancellationToken.None,
            TaskContinuationOptions.NotOnCanceled
                | TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default
        );
    }

    /// <summary>
    /// Requires a non-empty TargetHost and non-null credentials; empty strings are allowed for
    /// Username and Password. The four timeouts must be strictly positive.
    /// </summary>
    private static void ValidateOptions(AvocentConnectionOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(options.TransportFactory);
        ArgumentException.ThrowIfNullOrEmpty(options.TargetHost);
        ArgumentNullException.ThrowIfNull(options.Username);
        ArgumentNullException.ThrowIfNull(options.Password);
        if (
            options.ConnectTimeout <= TimeSpan.Zero
            || options.ResponseTimeout <= TimeSpan.Zero
            || options.ShareCallbackTimeout <= TimeSpan.Zero
            || options.VideoAcknowledgeInterval <= TimeSpan.Zero
        )
        {
            throw new ArgumentOutOfRangeException(
                nameof(options),
                "timeouts must be positive"
            );
        }
        // A null override compares as false and passes, so only a set value that is zero or
        // negative is rejected.
        if (options.HeartbeatIntervalOverride <= TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(
                nameof(options),
                "heartbeat interval must be positive"
            );
        }
    }
}

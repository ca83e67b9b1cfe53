/*
 * Exchanges CTAPHID messages with a HID device through HidSharp, splitting each message into one
 * initialization packet and zero or more continuation packets, and joining them again on receipt.
 * InitializeAsync must run first: it sends INIT on the broadcast channel and stores the channel ID
 * that the public SendCommandAsync requires. Each exchange holds a semaphore across its write and
 * its read, so two commands never interleave packets. The read skips KEEPALIVE packets, checks
 * channel and sequence numbers, and ends with a TimeoutException after the per-call timeout.
 */
#nullable enable

using System;
using System.Buffers.Binary;
using System.Threading;
using System.Threading.Tasks;

using HidSharp;

namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// CTAP HID transport
/// </summary>
internal class CtapHidTransport : IDisposable
{
    /// <summary>
    /// Used only for INIT, before the device has assigned a channel.
    /// </summary>
    private const uint BroadcastChannel = 0xFFFFFFFF;
    private const int DefaultTimeoutMs = 7500;
    private const int InitNonceLength = 8;

    private readonly HidDevice _device;
    private readonly SemaphoreSlim _lock = new(1, 1);
    private readonly HidStream _stream;
    private readonly Upper _upper;
    /// <summary>
    /// Zero means InitializeAsync has not yet stored a channel, and the public SendCommandAsync
    /// rejects the call.
    /// </summary>
    private uint _channelId;
    private bool _disposed;
    private readonly int _inFrameSize;
    private readonly int _inPacketSize;
    private readonly int _outFrameSize;
    private readonly int _outPacketSize;

    internal CtapHidTransport(HidDevice device, Upper upper)
    {
        _upper = upper;
        _device = device;
        try
        {
            _stream = _device.Open();
            _outFrameSize = _device.GetMaxOutputReportLength();
            // Clearing the low bit gives the even packet size inside the frame, e.g. a 65-byte
            // report gives a 64-byte packet placed after one leading frame byte.
            _outPacketSize = _outFrameSize & ~1;
            _inFrameSize = _device.GetMaxInputReportLength();
            _inPacketSize = _inFrameSize & ~1;
        }
        catch (Exception ex)
        {
            // Logs the cause and rethrows, so the caller still sees the original exception.
            _upper.LogMessage("Failed to open HID device: " + ex.Message);
            throw;
        }
    }

    public void Dispose()
    {
        // Dispose is idempotent; a second call returns here.
        if (_disposed) return;
        _disposed = true;
        _stream?.Dispose();
        _lock?.Dispose();
    }

    /// <summary>
    /// Initialize CTAPHID channel
    /// </summary>
    public async Task InitializeAsync(CancellationToken cancellationToken = default)
    {
        // Send INIT command with random nonce
        var nonce = new byte[InitNonceLength];
        Random.Shared.NextBytes(nonce);

        var response = await SendCommandAsync(BroadcastChannel, CtapHidCommand.INIT,
            nonce, DefaultTimeoutMs, cancellationToken).ConfigureAwait(false);

        // The check requires at least 17 bytes, though only the echoed 8-byte nonce and the 4-byte
        // channel ID after it are read here.
        if (response.Length < 17)
        {
            throw new Exception("INIT response too short");
        }

        // Parse response
        if (!response.AsSpan(0, InitNonceLength).SequenceEqual(nonce))
        {
            throw new Exception("INIT nonce mismatch");
        }

        // The assigned channel ID follows the nonce at offset 8, big-endian.
        _channelId = BinaryPrimitives.ReadUInt32BigEndian(response.AsSpan(InitNonceLength));
    }

    private async Task<(byte command, byte[] data)> ReadFramedDataAsync(uint expectedChannelId, CancellationToken cancellationToken)
    {
        var packet = await ReadPacketAsync(cancellationToken).ConfigureAwait(false);

        var receivedCid = BinaryPrimitives.ReadUInt32BigEndian(packet.Span);
        byte command = packet.Span[4];
        ushort totalLength = BinaryPrimitives.ReadUInt16BigEndian(packet.Span.Slice(5));

        // KEEPALIVE packets only signal that the device is still working, so they are dropped
        // until a real response header arrives.
        while (command == (byte)CtapHidCommand.KEEPALIVE)
        {
            // Keepalive, read next packet
            packet = await ReadPacketAsync(cancellationToken).ConfigureAwait(false);
            receivedCid = BinaryPrimitives.ReadUInt32BigEndian(packet.Span);
            command = packet.Span[4];
            totalLength = BinaryPrimitives.ReadUInt16BigEndian(packet.Span.Slice(5));
        }
        
        // The channel is checked only after keepalives are skipped, so a keepalive is never
        // rejected for its channel.
        if (receivedCid != expectedChannelId)
        {
            throw new Exception($"Channel ID mismatch: expected 0x{expectedChannelId:X8}, got 0x{receivedCid:X8}");
        }

        // With 64-byte packets the first packet carries 57 data bytes and each continuation 59, so
        // a 100-byte reply is 57 + 43 bytes over two packets.
        int dataSize = _inPacketSize - 7; // packet length - CID - CMD - BCNT
        int continuationDataSize = _inPacketSize - 5; // packet length - CID - SEQ
        var result = new byte[totalLength];
        
        // Copy data from initial packet
        int bytesToCopy = Math.Min(dataSize, totalLength);
        packet.Span.Slice(7, bytesToCopy).CopyTo(result);

        int received = bytesToCopy;
        // Continuations must arrive numbered 0, 1, 2 and so on; any gap or reordering throws.
        byte expectedSeq = 0;

        // Read continuation packets
        while (received < totalLength)
        {
            packet = await ReadPacketAsync(cancellationToken).ConfigureAwait(false);
            receivedCid = BinaryPrimitives.ReadUInt32BigEndian(packet.Span);
            var receivedSeq = packet.Span[4];

            if (receivedCid != expectedChannelId)
            {
                throw new Exception($"Channel ID mismatch in continuation");
            }

            if (receivedSeq != expectedSeq)
            {
                throw new Exception($"Sequence mismatch: expected {expectedSeq}, got {receivedSeq}");
            }

            bytesToCopy = Math.Min(continuationDataSize, totalLength - received);
            packet.Span.Slice(5, bytesToCopy).CopyTo(result.AsSpan(received));
            received += bytesToCopy;
            expectedSeq++;
        }

        return (command, result);
    }

    private async Task<Memory<byte>> ReadPacketAsync(CancellationToken cancellationToken)
    {
        var packet = new byte[_inFrameSize];
        
        await _stream
            .ReadExactlyAsync(packet, cancellationToken)
            .ConfigureAwait(false);

        // Drops the leading frame bytes so offset 0 of the returned packet is the channel ID.
        return packet.AsMemory(_inFrameSize - _inPacketSize);
    }

    /// <summary>
    /// Send a CTAPHID command and receive response
    /// </summary>
    public async Task<byte[]> SendCommandAsync(CtapHidCommand command, ReadOnlyMemory<byte> data,
        int timeoutMs = DefaultTimeoutMs, CancellationToken cancellationToken = default)
    {
        if (_channelId == 0)
        {
            throw new InvalidOperationException("Channel not initialized. Call InitializeAsync first.");
        }

        return await SendCommandAsync(_channelId, command, data, timeoutMs, cancellationToken).ConfigureAwait(false);
    }

    private async Task<byte[]> SendCommandAsync(uint channelId, CtapHidCommand command, ReadOnlyMemory<byte> data,
        int timeoutMs, CancellationToken cancellationToken)
    {
        // Held from the first write to the last read, so a concurrent caller cannot consume this
        // command's response.
        await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
        
        try
        {
            // Write packet(s)
            await WriteFramedDataAsync(channelId, (byte)command, data, cancellationToken).ConfigureAwait(false);

            // Read response
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The timeout starts after the request is written, so it covers only the wait for the
            // reply.
            cts.CancelAfter(timeoutMs);

            try
            {
                var (responseCmd, responseData) = await ReadFramedDataAsync(channelId, cts.Token).ConfigureAwait(false);

                // Check for error response
                if (responseCmd == (byte)CtapHidCommand.ERROR)
                {
                    // The first byte of an ERROR payload is the error code; an empty payload is
                    // reported as Other.
                    var errorCode = responseData.Length > 0 ? (CtapErrorCode)responseData[0] : CtapErrorCode.Other;
                    throw new Exception($"CTAPHID error: {errorCode}");
                }

                return responseData;
            }
            catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
            {
                // Reached only when the linked timer fired; cancellation by the caller's own token
                // passes through as OperationCanceledException.
                throw new TimeoutException($"Device operation timed out after {timeoutMs}ms");
            }
        }
        finally
        {
            // Released in finally so a failed or timed-out exchange does not block later commands.
            _lock.Release();
        }
    }

    private async Task WriteFramedDataAsync(uint channelId, byte command, ReadOnlyMemory<byte> data,
        CancellationToken cancellationToken)
    {
        // Send initial packet
        int totalLength = data.Length;
        // Same layout as on read: header of 7 bytes in the first packet, 5 bytes in each
        // continuation.
        int dataSize = _outPacketSize - 7; // packet length - CID -CMD - BCNT 
        int continuationDataSize = _outPacketSize - 5; // packet length - CID - SEQ
        
        var frame = new byte[_outFrameSize];
        var packet = frame.AsMemory(_outFrameSize - _outPacketSize);

        BinaryPrimitives.WriteUInt32BigEndian(packet.Span, channelId); // write CID
        // The high bit marks an initialization packet; continuations store a sequence number here
        // instead.
        packet.Span[4] = (byte)(command | 0x80); // command
        BinaryPrimitives.WriteUInt16BigEndian(packet.Span.Slice(5), (ushort)totalLength); // total length

        int bytesToCopy = Math.Min(dataSize, (int)totalLength);
        data.Span.Slice(0, bytesToCopy).CopyTo(packet.Span.Slice(7));

        await WritePacketAsync(frame, cancellationToken).ConfigureAwait(false);

        int sent = bytesToCopy;
        byte sequence = 0;

        // Send continuation packets
        while (sent < totalLength)
        {
            // Clearing the frame stops bytes from the previous packet remaining as padding after a
            // short final chunk.
            Array.Clear(frame);

            BinaryPrimitives.WriteUInt32BigEndian(packet.Span, channelId); // write CID
            // Continuation sequence numbers start at 0 and rise by one per packet, matching what
            // the read side expects.
            packet.Span[4] = sequence++; // write SEQ

            bytesToCopy = Math.Min(continuationDataSize, totalLength - sent);
            data.Span.Slice(sent, bytesToCopy).CopyTo(packet.Span.Slice(5));

            await WritePacketAsync(frame, cancellationToken).ConfigureAwait(false);
            sent += bytesToCopy;
        }
    }

    private async Task WritePacketAsync(byte[] packet, CancellationToken cancellationToken)
    {
        await _stream.WriteAsync(packet, cancellationToken).ConfigureAwait(false);
    }
}

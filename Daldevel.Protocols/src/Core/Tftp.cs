/*
 * Runs a TFTP client session over UDP. Connect starts a background session that reads the timeout,
 * host and port from upper, resolves the server and then runs queued transfers one at a time. Get,
 * Put, GetToMem and PutFromMem only create, queue and return a transfer, so callers follow its
 * progress and result through upper; Disconnect queues a plain Transfer that ends the processing
 * loop. Downloads send a read request and acknowledge each data block. Uploads send a write
 * request and send the next block after each matching acknowledgement.
 */
using System.Net.Sockets;

namespace Daldevel.Protocols.Core;

internal partial class Tftp
{
    public Tftp(Upper upper)
    {
        this.upper = upper;
    }

    /// <summary>
    /// A null transfer cancels the whole session's token; otherwise only that transfer's own token
    /// is cancelled.
    /// </summary>
    public void Abort(Transfer transfer)
    {
        if (transfer == null)
        {
            this.upper.Cancel.Cancel();
            return;
        }
        transfer.cancel.Cancel();
    }

    public void Connect()
    {
        _ = Task.Run(DoSessionAsync);
    }

    public void Disconnect()
    {
        // A plain Transfer matches no case in DoOperationAsync and falls to default, which ends
        // the loop.
        this.operationQueue.Enqueue(new Transfer());
    }

    public TransferGet Get(string[] sourcePaths, string destinationDir, TransferMode mode)
    {
        TransferGet transfer = new(sourcePaths, destinationDir, mode);
        if (mode == TransferMode.TRANSFER_MODE_DETECT_CONFLICTS)
        {
            transfer.isDetectingConflict = true;
        }
        this.operationQueue.Enqueue(transfer);
        return transfer;
    }

    public TransferMemGet GetToMem(Stream buffer, string path)
    {
        TransferMemGet transfer = new(buffer, path);
        this.operationQueue.Enqueue(transfer);
        return transfer;
    }

    public TransferPut Put(string[] sourcePaths, string destinationDir, TransferMode mode)
    {
        TransferPut transfer = new(sourcePaths, destinationDir, mode);
        this.operationQueue.Enqueue(transfer);
        return transfer;
    }

    public TransferMemPut PutFromMem(string path, byte[] buffer)
    {
        TransferMemPut transfer = new(path, buffer);
        this.operationQueue.Enqueue(transfer);
        return transfer;
    }

    private async Task DoOperationAsync(UdpClient connection)
    {
        while (true)
        {
            // This wait is outside the try, so an exception from it, such as one caused by
            // cancelling the session token, ends the loop and reaches DoSessionAsync's handler.
            Transfer transfer = await this.operationQueue.DequeueAsync(this.upper.Cancel.Token);

            try
            {
                switch (transfer)
                {
                    case TransferDelete:
                        // Deletion not supported by TFTP.
                        break;

                    case TransferGet get:
                        await GetAsync(get, connection);
                        break;

                    case TransferPut put:
                        await PutAsync(put, connection);
                        break;

                    case TransferCopy:
                    case TransferMove:
                        // Move and Copy not supported by TFTP.
                        break;

                    case TransferMemGet memGet:
                        await MemGetAsync(memGet, connection);
                        break;

                    case TransferMemPut memPut:
                        await MemPutAsync(memPut, connection);
                        break;

                    case null:
                        break;

                    // Ends the loop without reporting this transfer; DoSessionAsync then reports
                    // whatever is still queued.
                    default:
                        return;
                }
            }
            catch (OperationCanceledException)
            {
                // Failures end only this transfer; its result is set and it is still reported
                // below.
                transfer.result = CompletionCode.FAIL_ABORTED;
            }
            catch (Exception exception)
            {
                // The exception's HResult is used directly as the completion code.
                transfer.result = (CompletionCode)exception.HResult;
            }

            this.upper.TransferCompleted(transfer);
        }
    }

    private async Task DoSessionAsync()
    {
        try
        {
            if (this.upper.VerboseLevel > 0)
            {
                this.upper.LogVerbose($"Starting TFTP, verbose level: {this.upper.VerboseLevel}");
            }

            // A missing or zero timeout falls back to 2; the value is sent as the timeout option
            // in each request.
            this.timeout = (int)this.upper.Value(Upper.PacketField.FIELD_TFTP_TIMEOUT, 0);
            if (this.timeout == 0)
            {
                this.timeout = 2;
            }

            string? host = this.upper.String(Upper.PacketField.FIELD_CONNECTION_HOST, 0);
            if (host is null)
            {
                throw new ArgumentException("No host provided");
            }

            int port = (int)this.upper.Value(Upper.PacketField.FIELD_CONNECTION_PORT, 0);

            UdpClient connection = new();
            // The server answers each request from a port of its own, so the socket is connected
            // to that port once the first answer arrives (see SendRequestAsync).
            this.server = await ResolveAsync(host, port);

            // The loop is already running when upper hears Connected; the session then waits for
            // the loop to end.
            Task transferTask = DoOperationAsync(connection);

            this.upper.Connected();

            await transferTask;
            // Transfers still queued when the loop stops are reported as completed without being
            // run.
            foreach (var transfer in this.operationQueue.DequeAll())
            {
                this.upper.TransferCompleted(transfer);
            }
        }
        catch (Exception exception)
        {
            this.upper.LogMessage(exception.Message);
            this.upper.SendResult(exception);
        }

        // Reached on success and on failure alike, so Disconnected is reported once the session
        // ends.
        this.upper.Disconnected();
    }

    private async Task GetAsync(TransferGet transfer, UdpClient channel)
    {
        int i = 0;
        while (i < transfer.items.Count)
        {
            Transfer.Item item = transfer.items[i];
            try
            {
                if (item.isDirectory)
                {
                    _ = Directory.CreateDirectory(item.destPath);
                }
                else
                {
                    // A null from FileNew sends the item through LocalFileExist. A true answer
                    // skips the item, or stops the whole list if the transfer's result has become
                    // FAIL_ABORTED; otherwise the file is reopened with overwrite forced.
                    using var file = Helper.FileNew(item.destPath, transfer.isOverwrite);
                    if (file is null)
                    {
                        bool exist = await transfer.LocalFileExist(item, this.upper);
                        if (exist)
                        {
                            if (transfer.result == CompletionCode.FAIL_ABORTED)
                            {
                                break;
                            }

                            ++i;
                            continue;
                        }

                        using var fileExisting = Helper.FileNew(item.destPath, true);
                        if (fileExisting is null)
                        {
                            throw new Exception();
                        }

                        await GetItemAsync(transfer, item, fileExisting, channel);
                    }
                    else
                    {
                        await GetItemAsync(transfer, item, file, channel);
                    }
                }

                item.isCompleted = true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation marks the item and rethrows, so the remaining items are not tried
                // and DoOperationAsync marks the whole transfer aborted.
                item.result = CompletionCode.FAIL_ABORTED;
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Other failures are stored on this item as its completion code.
                item.result = (CompletionCode)exception.HResult;
                // Continue with other file transfers.
            }
            ++i;
        }
        SignalProgress(transfer, true);
    }

    private async Task GetItemAsync(TransferResumable transfer, Transfer.Item item, Stream stream, UdpClient connection)
    {
        WorkBuffer data = new();
        // The read request holds the opcode, source path, transfer mode and option name/value
        // pairs, each string NUL-terminated; tsize 0 asks the server to report the file size.
        data.WriteSshInt16(RRQ); // Request type = RRQ.
        data.AppendUtf8(item.sourcePath);
        data.AppendByte(0);
        data.AppendUtf8("octet");
        data.AppendByte(0);
        data.AppendUtf8("blksize");
        data.AppendByte(0);
        data.AppendUtf8("1468");
        data.AppendByte(0);
        data.AppendUtf8("timeout");
        data.AppendByte(0);
        data.AppendUtf8(this.timeout.ToString());
        data.AppendByte(0);
        data.AppendUtf8("tsize");
        data.AppendByte(0);
        data.AppendUtf8("0");
        data.AppendByte(0);

        // From here on, the connection used is the one SendRequestAsync returns.
        connection = await this.SendRequestAsync(data.Memory);

        // The requested block size is assumed until an option acknowledgement says otherwise.
        int blockSize = 1468;
        int expectedBlockNumber = 1;

        while (true)
        {
            var receiveResult = await connection.ReceiveAsync(this.upper.Cancel.Token);
            ConnectToTransferPort(connection, receiveResult);

            Span<byte> response = receiveResult.Buffer;
            // Datagrams too short to hold an opcode are ignored.
            if (response.Length < 2)
            {
                continue;
            }
            int type = response.Unpack16(0);
            if (type == OACK)
            {
                var parsedOptions = ParseOptionsAck(response[2..]);

                // Options come as name/value pairs, and the Count - 1 bound ignores a trailing
                // name with no value. The timeout value is parsed but not kept, so a non-numeric
                // one still throws.
                for (int i = 0; i < parsedOptions.Count - 1; i += 2)
                {
                    switch (parsedOptions[i].ToLower())
                    {
                        case "blksize":
                            blockSize = ParseBlockSize(parsedOptions[i + 1]);
                            break;

                        case "timeout":
                            int _ = int.Parse(parsedOptions[i + 1]);
                            break;

                        case "tsize":
                            // The tsize answer feeds item.size and the transfer total that
                            // progress reports are measured against.
                            item.size = int.Parse(parsedOptions[i + 1]) * 1000;
                            transfer.size += item.size;
                            break;
                    }
                }

                // Acknowledging block 0 confirms the options, and the server answers with block 1.
                await SendAckAsync(connection, 0);
            }
            else if (type == DATA)
            {
                if (response.Length < 4)
                {
                    continue;
                }
                int blockNumber = response.Unpack16(2);
                // A repeated or out-of-order block is dropped without an acknowledgement.
                if (blockNumber != expectedBlockNumber)
                {
                    // Unexpected block number, try again. :-)
                    continue;
                }

                // The block is acknowledged before its payload is written to the stream.
                await SendAckAsync(connection, blockNumber);
                ++expectedBlockNumber;

                var mem = receiveResult.Buffer.AsMemory(4);
                await stream.WriteAsync(mem);

                transfer.progress += mem.Length;
                item.progress += mem.Length;
                SignalProgress(transfer, false);

                // A short block ends the download: with blksize 1468, a 3000-byte file arrives as
                // 1468, 1468 and 64 bytes, and a 2936-byte file ends with an empty third block.
                if (mem.Length < blockSize)
                {
                    // File was completely received. :-)
                    break;
                }
            }
        }
    }

    private async Task MemGetAsync(TransferMemGet transfer, UdpClient connection)
    {
        // Uses only the first item, with the caller's stream as the destination; the item is
        // flagged complete after the final progress report.
        await GetItemAsync(transfer, transfer.items[0], transfer.stream, connection);
        SignalProgress(transfer, true);
        transfer.items[0].isCompleted = true;
    }

    private async Task MemPutAsync(TransferMemPut transfer, UdpClient connection)
    {
        // The caller's byte array is wrapped as the upload source.
        MemoryStream stream = new(transfer.buffer);
        await PutItemAsync(transfer, transfer.items[0], transfer.items[0].destPath, stream, connection);
        SignalProgress(transfer, true);
        transfer.items[0].isCompleted = true;
    }

    private List<string> ParseOptionsAck(ReadOnlySpan<byte> data)
    {
        List<string> options = new();
        int offset = 0;
        int i = 0;

        // Splits on NUL bytes: blksize NUL 1468 NUL gives [blksize, 1468], and text after the last
        // NUL is added as a final entry.
        for (; i < data.Length; ++i)
        {
            if (data[i] == 0) // NUL-terminated string.
            {
                options.Add(System.Text.Encoding.UTF8.GetString(data[offset..i]));
                offset = i + 1;
            }
        }

        if (i > offset)
        {
            options.Add(System.Text.Encoding.UTF8.GetString(data[offset..i]));
        }

        return options;
    }

    private async Task PutAsync(TransferPut transfer, UdpClient connection)
    {
        transfer.Evaluate();

        foreach (var item in transfer.items)
        {
            try
            {
                // Directories send nothing and are simply marked completed.
                if (!item.isDirectory)
                {
                    var stream = new FileStream(item.sourcePath, FileMode.Open, FileAccess.Read);
                    await PutItemAsync(transfer, item, item.destPath, stream, connection);
                    stream.Close();
                }
                item.isCompleted = true;
            }
            catch (OperationCanceledException)
            {
                item.result = CompletionCode.FAIL_ABORTED;
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception exception)
            {
                item.result = (CompletionCode)exception.HResult;
                // Continue with other file transfers.
            }
        }
        SignalProgress(transfer, true);
    }

    private async Task PutItemAsync(TransferResumable transfer, Transfer.Item item, string targetPath, Stream stream, UdpClient connection)
    {
        (string _, string targetName) = StringExtensions.SplitLastComponent(targetPath, true);
        // Only the last component of targetPath is sent as the file name; otherwise the request
        // mirrors the read request, but it announces item.size as tsize.
        WorkBuffer data = new();
        data.WriteSshInt16(WRQ); // Request type = WRQ.
        data.AppendUtf8(targetName);
        data.AppendByte(0);
        data.AppendUtf8("octet");
        data.AppendByte(0);
        data.AppendUtf8("blksize");
        data.AppendByte(0);
        data.AppendUtf8("1468");
        data.AppendByte(0);
        data.AppendUtf8("timeout");
        data.AppendByte(0);
        data.AppendUtf8(this.timeout.ToString());
        data.AppendByte(0);
        data.AppendUtf8("tsize");
        data.AppendByte(0);
        data.AppendUtf8(item.size.ToString());
        data.AppendByte(0);

        connection = await this.SendRequestAsync(data.Memory);

        int blockSize = 1468;
        // blockNumber is the number of the next DATA block; it starts at 0, so either an OACK or a
        // plain ACK of block 0 advances it to 1.
        short blockNumber = 0;
        byte[] buffer = new byte[blockSize + 4];

        while (true)
        {
            var result = await connection.ReceiveAsync(this.upper.Cancel.Token);
            ConnectToTransferPort(connection, result);

            Span<byte> response = result.Buffer;
            if (response.Length < 2)
            {
                continue;
            }
            int type = response.Unpack16(0);
            if (type == OACK)
            {
                var parsedOptions = ParseOptionsAck(response[2..]);

                for (int j = 0; j < parsedOptions.Count - 1; j += 2)
                {
                    switch (parsedOptions[j].ToLower())
                    {
                        case "blksize":
                            blockSize = ParseBlockSize(parsedOptions[j + 1]);
                            // The send buffer is resized to the negotiated block size plus the
                            // 4-byte header.
                            buffer = new byte[blockSize + 4];
                            break;

                        case "timeout":
                            int _ = int.Parse(parsedOptions[j + 1]);
                            break;

                        case "windowsize":
                            break;
                    }
                }
                ++blockNumber;
            }
            else if (type == ACK)
            {
                if (response.Length < 4)
                {
                    continue;
                }
                int receivedBlockNumber = response.Unpack16(2);
                // An acknowledgement for any other block is ignored and nothing is resent.
                if (receivedBlockNumber != blockNumber)
                {
                    // Unexpected block number, try again. :-)
                    continue;
                }
                ++blockNumber;
            }

            // Each DATA packet holds the opcode, the block number, then up to blockSize bytes read
            // from the stream.
            var packet = buffer.AsSpan();
            packet.Pack16(0, DATA); // Data type = DATA.
            packet.Pack16(2, blockNumber);
            int readCount = await stream.ReadAsync(buffer.AsMemory().Slice(4));
            await connection.SendAsync(buffer.AsMemory(0, 4 + readCount));

            transfer.progress += readCount;
            item.progress += readCount;
            SignalProgress(transfer, false);

            // The loop ends after the block that brings item.progress to item.size: at blksize
            // 1468, a 3000-byte file is sent as 1468, 1468 and 64 bytes.
            if (item.progress >= item.size)
            {
                // All the file data was sent. :-)
                break;
            }
        }
    }

    private static int ParseBlockSize(string value)
    {
        // RFC 2348: valid block sizes range from 8 to 65464 octets.
        int size = int.Parse(value);
        // int.Parse throws on non-numeric text, and a value such as 70000 fails the range check.
        if (size < 8 || size > 65464)
        {
            throw new InvalidDataException($"Invalid TFTP block size: {size}");
        }
        return size;
    }

    private async Task SendAckAsync(UdpClient connection, int blockNumber)
    {
        WorkBuffer data = new();
        data.WriteSshInt16(ACK);
        // An ACK is 4 bytes: the opcode, then the block number as a 16-bit value.
        data.WriteSshInt16((short)blockNumber);

        await connection.SendAsync(data.Memory, this.upper.Cancel.Token);
    }

    private void SignalProgress(TransferResumable transfer, bool isLast)
    {
        // The final report also passes progress as the total, so it reads as complete.
        if (isLast)
        {
            this.upper.SendProgress(transfer, transfer.progress, transfer.progress, isLast);
        }
        else
        {
            long tick = Environment.TickCount64;
            // Intermediate reports are throttled to one per PROGRESS_INTERVAL: with the last
            // report at tick 1000, a call at 1200 is skipped and a call at 1300 is sent.
            if (tick - this.lastTransferProgress > PROGRESS_INTERVAL)
            {
                this.upper.SendProgress(transfer, transfer.progress, transfer.size, isLast);
                this.lastTransferProgress = tick;
            }
        }
    }

    /// <summary>
    /// Shared by every transfer in this session and never reset per transfer.
    /// </summary>
    private long lastTransferProgress;

    /// <summary>
    /// Opcodes of the TFTP packet header (RFC 1350), with 6 for the option acknowledgement (RFC
    /// 2347).
    /// </summary>
    private const short RRQ = 1;
    private const short WRQ = 2;
    private const short DATA = 3;
    private const short ACK = 4;
    private const short ERROR = 5;
    private const short OACK = 6;
    private const int PROGRESS_INTERVAL = 250; // ms

    /// <summary>
    /// Value sent as the timeout option, set when the session starts.
    /// </summary>
    private int timeout;

    private readonly Upper upper;
    /// <summary>
    /// Filled by the public request methods and drained in order by DoOperationAsync.
    /// </summary>
    private readonly AsyncFifo<Transfer> operationQueue = new();
}

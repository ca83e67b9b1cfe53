/*
 * Runs an FTP session as two background loops fed by two queues. The request methods wrap their
 * arguments in a Transfer subtype, enqueue it and return it at once, and each outcome later
 * reaches upper.TransferCompleted. Listings, new folders, renames and connection checks go to the
 * main queue and run over the control connection that DoSessionAsync opens. File and memory
 * transfers, deletes and moves go to the operation queue and run over a second channel. Connect
 * must come first, Disconnect posts a stop marker to both queues, and Abort cancels one transfer
 * or the whole session.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

/// <summary>
/// DoSessionAsync overwrites the host, port, SSL and proxy fields from upper's settings when the
/// session starts, so values set on them before Connect do not survive.
/// </summary>
class Ftp
{
    public bool isControlSecure = false;
    public bool isEprtDisabled = false;
    public bool isEpsvDisabled = false;
    public bool isExplicitSsl = false;
    public readonly bool isPassive;
    public bool isSecureData = false;
    public bool isSizeSupport = false;
    public bool isUtf8Support = false;
    public bool logCommandReply = false;
    /// <summary>
    /// Feeds DoMainAsync, which awaits each request before dequeuing the next, so requests sharing
    /// the control connection never overlap.
    /// </summary>
    private readonly AsyncFifo<Transfer> mainQueue = new AsyncFifo<Transfer>();
    /// <summary>
    /// Feeds DoOperationAsync, which also finishes each transfer before taking the next, so a long
    /// download delays deletes and moves queued behind it.
    /// </summary>
    private readonly AsyncFifo<Transfer> operationQueue = new AsyncFifo<Transfer>();
    public int port;
    public ProxySsh proxySsh;
    public ProxyType proxyType;
    public bool useSsl = false;
    private readonly Upper upper;
    public string homeDir = string.Empty;
    public string host = string.Empty;
    public bool isHiddenSupported = true;
    public int transferBufferSize = 65536;

    public Ftp(Upper upper, bool isPassive)
    {
        this.isPassive = isPassive;
        this.upper = upper;
    }

    /// <summary>
    /// A null transfer cancels upper's session-wide token, which both loops and both channels use,
    /// so the whole session ends; otherwise only that transfer's own token is cancelled.
    /// </summary>
    public void Abort(Transfer transfer)
    {
        if (transfer == null)
        {
            upper.Cancel.Cancel();
        }
        else
        {
            transfer.cancel.Cancel();
        }
    }

    /// <summary>
    /// A request that is cancelled or fails inside its handler is still reported, with its result
    /// taken from the exception. An exception from DequeueAsync is outside the try, so it ends the
    /// loop and surfaces through Task.WhenAll in DoSessionAsync.
    /// </summary>
    private async Task DoMainAsync(FtpChannel channel, Connection connection)
    {
        while (true)
        {
            Transfer transfer = await mainQueue.DequeueAsync(upper.Cancel.Token);

            try
            {
                switch (transfer)
                {
                    case TransferList list:
                        await channel.ListAsync(list, connection);
                        break;

                    case TransferNewDir newDir:
                        await channel.NewDirAsync(newDir, connection);
                        break;

                    case TransferRename rename:
                        await channel.RenameAsync(rename, connection);
                        break;

                    case TransferIsConnected check:
                        await channel.IsConnectedAsync(check, connection);
                        break;

                    // A null entry is skipped but still passed to TransferCompleted as null.
                    case null:
                        break;

                    // Any other type, including the plain Transfer that Disconnect enqueues, ends
                    // the loop without a completion report.
                    default:
                        return;
                }
            }
            catch (OperationCanceledException)
            {
                transfer.result = CompletionCode.FAIL_ABORTED;
            }
            catch (Exception e)
            {
                // The exception's HResult is cast directly to a CompletionCode.
                transfer.result = (CompletionCode)e.HResult;
            }

            upper.TransferCompleted(transfer);
        }
    }

    /// <summary>
    /// Serves the operation queue on a connection taken from the operation channel once, before the
    /// loop. Dispatch, error mapping and the stop marker work as in DoMainAsync, but the finally
    /// block closes that connection after every request, null ones included.
    /// </summary>
    private async Task DoOperationAsync(FtpChannel channel)
    {
        Connection connection = channel.GetConnection();

        while (true)
        {
            Transfer transfer = await operationQueue.DequeueAsync(upper.Cancel.Token);

            try
            {
                switch (transfer)
                {
                    case TransferGet get:
                        await channel.GetAsync(get, connection);
                        break;

                    case TransferMemGet memget:
                        await channel.MemGetAsync(memget, connection);
                        break;

                    case TransferPut put:
                        await channel.PutAsync(put, connection);
                        break;

                    case TransferMemPut memput:
                        await channel.MemPutAsync(memput, connection);
                        break;

                    case TransferDelete delete:
                        await channel.DeleteAsync(delete, connection);
                        break;

                    case TransferMove move:
                        await channel.MoveAsync(move, connection);
                        break;

                    case null:
                        break;

                    default:
                        return;
                }
            }
            catch (OperationCanceledException)
            {
                transfer.result = CompletionCode.FAIL_ABORTED;
            }
            catch (Exception e)
            {
                transfer.result = (CompletionCode)e.HResult;
            }
            finally
            {
                connection.Close();
            }

            upper.TransferCompleted(transfer);
        }
    }

    /// <summary>
    /// Reads and checks the settings, opens the control connection, then runs both loops until each
    /// returns. Any exception, whether from bad settings, connecting or a faulted loop, is logged
    /// and passed to SendResult. Disconnected is reported on both paths, while Connected is
    /// reported only once the connection has succeeded.
    /// </summary>
    private async Task DoSessionAsync()
    {
        try
        {
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Starting FTP, verbose level: {upper.VerboseLevel}");
            }

            // A missing host throws here, so it is reported through the catch below before any
            // connection attempt.
            host = upper.String(2) ?? throw new ArgumentException("No host provided");
            port = (int)upper.Value(1);
            useSsl = upper.Value(5) != 0;
            if (useSsl)
            {
                // A zero setting selects explicit SSL; for the other three flags, nonzero means
                // on.
                isExplicitSsl = upper.Value(6) == 0;
                isSecureData = upper.Value(8) != 0;
                isControlSecure = upper.Value(7) != 0;

                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"Using SSL: {(isExplicitSsl ? "explicit" : "implicit")}, control {(isControlSecure ? "secure" : "clear")}, data {(isSecureData ? "secure" : "clear")}");
                }
            }
            else
            {
                isExplicitSsl = false;
                isSecureData = false;
                isControlSecure = false;
            }
            proxyType = DaldevelProtocolsHelper.GetProxyType(upper);

            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Using proxy type: {proxyType}");
            }

            // Active mode combined with any proxy is rejected before connecting.
            if (proxyType != ProxyType.PROXY_NONE && !isPassive)
            {
                throw new InvalidOperationException("Active mode not possible with proxy");
            }
            logCommandReply = upper.Value(12) == 0;

            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Initiating FTP control connection");
            }

            FtpChannel mainChannel = new FtpChannel(this, 0, upper) { CancellationToken = upper.Cancel.Token };
            FtpChannel operationChannel = new FtpChannel(this, 1, upper) { CancellationToken = upper.Cancel.Token};
            Connection connection = await mainChannel.ConnectMainAsync();

            // Both loops are started before Connected is reported, so requests queued from then on
            // are picked up immediately.
            Task[] tasks = { DoMainAsync(mainChannel, connection), DoOperationAsync(operationChannel) };

            upper.Connected();

            try
            {
                await Task.WhenAll(tasks);
            }
            finally
            {
                // The control connection is closed only after both loops have ended, so a
                // main-queue request still in progress keeps its connection.
                connection.Close();
            }
        }
        catch (Exception e)
        {
            upper.LogMessage(e.Message);
            upper.SendResult(e);
        }

        upper.Disconnected();
    }

    public bool IsPauseSupported { get => false; }

    /// <summary>
    /// Fire-and-forget: DoSessionAsync catches its own exceptions and reports through upper, so
    /// nothing is lost by discarding the task.
    /// </summary>
    public void Connect()
    {
        _ = Task.Run(DoSessionAsync);
    }

    public Transfer Delete(string[] paths)
    {
        TransferDelete ret = new TransferDelete(paths);
        _ = operationQueue.Enqueue(ret);
        return ret;
    }

    /// <summary>
    /// A plain Transfer matches none of the handled subtypes, so each loop stops once it dequeues
    /// this marker.
    /// </summary>
    public void Disconnect()
    {
        _ = mainQueue.Enqueue(new Transfer());
        _ = operationQueue.Enqueue(new Transfer());
    }

    public Transfer QueryList(string path, bool isShowHiddenFiles)
    {
        TransferList ret = new TransferList(path, true) { isShowHidden = isShowHiddenFiles};
        _ = mainQueue.Enqueue(ret);
        return ret;
    }

    public Transfer Get(string destinationDir, string[] sourcePaths, TransferMode mode, bool isAscii)
    {
        TransferGet ret = new TransferGet(sourcePaths, destinationDir, mode);
        _ = operationQueue.Enqueue(ret);
        return ret;
    }

    /// <summary>
    /// The caller's array backs a MemoryStream that cannot grow, so the download can hold at most
    /// buffer.Length bytes.
    /// </summary>
    public Transfer GetToMem(byte[] buffer, string sourcePath)
    {
        TransferMemGet ret = new TransferMemGet(new MemoryStream(buffer), sourcePath);
        _ = operationQueue.Enqueue(ret);
        return ret;
    }

    public string GetHomeDir()
    {
        return homeDir;
    }

    public Transfer IsConnected(string path)
    {
        TransferIsConnected ret = new TransferIsConnected(path);
        _ = mainQueue.Enqueue(ret);
        return ret;
    }

    public Transfer NewDir(string path)
    {
        TransferNewDir ret = new TransferNewDir(path);
        _ = mainQueue.Enqueue(ret);
        return ret;
    }

    public Transfer Move(string destinationDir, string[] sourcePaths, TransferMode mode)
    {
        TransferMove ret = new TransferMove(sourcePaths, destinationDir, mode);
        _ = operationQueue.Enqueue(ret);
        return ret;
    }

    public Transfer Put(string destinationDir, string[] sourcePaths, TransferMode mode, bool isAscii)
    {
        TransferPut ret = new TransferPut(sourcePaths, destinationDir, mode);
        _ = operationQueue.Enqueue(ret);
        return ret;
    }

    public Transfer PutFromMem(byte[] buffer, string destPath)
    {
        TransferMemPut ret = new TransferMemPut(destPath, buffer);
        _ = operationQueue.Enqueue(ret);
        return ret;
    }

    public Transfer Rename(string oldPath, string newName, TransferMode mode)
    {
        TransferRename ret = new TransferRename(oldPath, newName, mode);
        _ = mainQueue.Enqueue(ret);
        return ret;
    }

    /// <summary>
    /// Only the main loop handles renames, so a resumed rename goes back to the main queue and
    /// every other resumable type goes to the operation queue.
    /// </summary>
    public TransferResumable Resume(TransferResumable transfer, bool isOverwrite, string[] overwritePaths)
    {
        transfer.Resume(isOverwrite, overwritePaths);
        
        if (transfer is TransferRename)
        {
            _ = mainQueue.Enqueue(transfer);
        }
        else
        {
            _ = operationQueue.Enqueue(transfer);
        }
        
        return transfer;
    }

    public void SetTransferBufferSize(int size)
    {
        transferBufferSize = size;
    }
}

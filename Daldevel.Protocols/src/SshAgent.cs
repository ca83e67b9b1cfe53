/*
 * Serves SSH agent requests from a keychain of locally added keys. Open clears the log and starts
 * a background accept loop: a named pipe on Windows, a Unix domain socket elsewhere. Each accepted
 * client gets its own task that reads length-prefixed requests, passes the body to the keychain
 * and writes back the reply. Close cancels the graceful token, which the loops check before each
 * accept or request. Core log messages reach the shared log through the callback, which runs
 * concurrently for several clients.
 */
using System.IO.Pipes;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols;

public class SshAgent
{
    /// <summary>
    /// 256 KiB, or 262144 bytes. A length prefix above this, or a negative one, ends that client's
    /// connection through the general exception handler.
    /// </summary>
    private const int MaxRequestLength = 256 * 1024;

    private readonly SshKeyChain keyChain;
    private readonly Upper upper;
    private string connectionName = string.Empty;
    private readonly StringBuilder log = new StringBuilder();

    public int VerboseLevel
    {
        // Levels above 1 also log accepted connections and client disconnects.
        get => upper.VerboseLevel;
        set => upper.VerboseLevel = value;
    }
        
    public SshAgent()
    {
        upper = new Upper(OnCallback);
        keyChain = new SshKeyChain(upper);
    }

    public void AddKey( string keyText, string? certificateText, SecretString? password )
    {
        if (string.IsNullOrEmpty(keyText))
            throw new ArgumentException( "A key text string is mandatory" );

        // A null parse result is reported as a missing password. When a certificate is supplied,
        // it is parsed against this key and combined with it before being stored.
        var key = PublicKey.ParsePrivate(keyText, password?.ToString(), upper, false);
        if (key is null)
            throw new ArgumentException( "A password is required to read the key text" );

        if (!string.IsNullOrEmpty(certificateText))
        {
            var certificate = Certificate.FromCertText(certificateText, key, upper);
            key = PublicKey.From(key, certificate);
        }

        keyChain.AddLocal(key);
    }

    public void ClearLog()
    {
        lock (log)
            log.Clear();
    }

    public void Close()
    {
        upper.Graceful.Cancel();
    }

    [SupportedOSPlatform("windows")]
    private async Task DoPipeLoopAsync(PipeStream pipe)
    {
        // Each client gets its own buffer, reused for every request after Clear.
        var request = new WorkBuffer(100);

        try
        {
            while( !upper.Graceful.IsCancellationRequested )
            {
                request.Clear();

                var mem = request.AllocMemory(0, 4);
                await pipe.ReadExactlyAsync(mem, upper.Combined.Token);
            
                var uni = 0;
                // The 4-byte prefix is an SSH big-endian integer. Example: bytes 00 00 00 05 give
                // len 5, and the next 5 bytes are read into offset 4.
                var len = request.Span.ReadSshInt32(ref uni);
                if (len < 0 || len > MaxRequestLength)
                    throw new InvalidDataException("Request length out of range: " + len);

                mem = request.AllocMemory(4, len);
                await pipe.ReadExactlyAsync(mem, upper.Combined.Token);

                // Only the body, without its length prefix, goes to the keychain. On a null reply
                // nothing is written, and the loop waits for the next request.
                var reply = await keyChain.ReplyFromRequestAsync(mem);
                if (reply is null)
                {
                    upper.LogMessage("Error processing request");
                    continue;
                }

                await pipe.WriteAsync(reply);
            }
        }
        catch (EndOfStreamException)
        {
            // ReadExactlyAsync throws this when the client closes the stream, which is the normal
            // end of a session, so it is logged only at verbose level.
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Client closed connection");
        }
        catch (Exception ex)
        {
            if (ex is not OperationCanceledException)
                upper.LogMessage("IO error on: " + connectionName + " " + ex.Message);
        }
        finally
        {
            // The pipe is disposed on every exit path, including cancellation.
            pipe.Dispose();
        }
    }

    [SupportedOSPlatform("windows")]
    private async Task DoWindowsLoopAsync()
    {
        while (!upper.Graceful.IsCancellationRequested)
        {
            try
            {
                // A fresh server instance per client, up to the system maximum, lets several
                // clients be served at once while this loop waits for the next.
                var serverPipe = new NamedPipeServerStream(connectionName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous);

                await serverPipe.WaitForConnectionAsync(upper.Combined.Token);

                if (upper.VerboseLevel > 1)
                    upper.LogVerbose("Accepted a connection on: " + connectionName);

                // Not awaited: the client task runs on its own and reports failures only through
                // the log.
                _ = Task.Run(() => DoPipeLoopAsync(serverPipe));
            }
            catch (Exception ex)
            {
                // Failures are logged and the loop retries; cancellation from Close ends it
                // quietly.
                if (ex is not OperationCanceledException)
                    upper.LogMessage("Error waiting for connection on: " + connectionName + " " + ex.Message);
            }
        }
    }

    private async Task DoSocketLoopAsync(Connection connection)
    {
        var request = new WorkBuffer(100);

        try
        {
            while (!upper.Graceful.IsCancellationRequested)
            {
                request.Clear();

                var mem = request.AllocMemory(0, 4);
                await connection.Stream.ReadExactlyAsync(mem, upper.Combined.Token);
            
                var uni = 0;
                var len = request.Span.ReadSshInt32(ref uni);
                if (len < 0 || len > MaxRequestLength)
                    throw new InvalidDataException("Request length out of range: " + len);

                mem = request.AllocMemory(4, len);
                await connection.Stream.ReadExactlyAsync(mem, upper.Combined.Token);

                var reply = await keyChain.ReplyFromRequestAsync(mem);
                if (reply is null)
                {
                    upper.LogMessage("Error processing request");
                    continue;
                }

                await connection.Stream.WriteAsync(reply);
            }
        }
        catch (EndOfStreamException)
        {
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Client closed connection");
        }
        catch (Exception ex)
        {
            if (ex is not OperationCanceledException)
                upper.LogMessage("IO error on: " + connectionName + " " + ex.Message);
        }
        finally
        {
            connection.Close();
        }
    }

    private async Task DoUnixLoopAsync()
    {
        var listener = new Core.TcpListener();
        // On non-Windows systems the connection name is used as the socket path.
        var endpoint = new UnixDomainSocketEndPoint(connectionName);
        listener.Listen(endpoint);

        while (!upper.Graceful.IsCancellationRequested)
        {
            try
            {
                var connection = await listener.AcceptAsync(upper.Combined.Token);

                if (upper.VerboseLevel > 1)
                    upper.LogVerbose("Accepted a connection on: " + connectionName);

                _ = Task.Run(() => DoSocketLoopAsync(connection));
            }
            catch (Exception ex)
            {
                if (ex is not OperationCanceledException)
                    upper.LogMessage("Error waiting for connection on: " + connectionName + " " + ex.Message);
            }
        }

        // Reached once cancellation is requested and the accept loop exits.
        listener.Close();
    }

    public string GetLog()
    {
        lock (log)
            return log.ToString();
    }

    private void OnCallback(Callback args)
    {
        switch ((Callback.Method)args.MethodId)
        {
            case Callback.Method.LOG when args is CallbackLog log:

                // Every entry ends with a newline, whether or not the core's text already had one. Without a UI
                // context the callbacks run on the thread pool, several at once (one per client): the log is locked.
                lock (this.log)
                {
                    if (log.Text.EndsWith('\n'))
                        this.log.Append(log.Text);
                    else
                        this.log.AppendLine(log.Text);
                }
                break;
        }
    }
    
    /// <summary>
    /// Returns as soon as the loop is queued; listen and accept failures appear only in the log.
    /// </summary>
    public void Open(string connectionName)
    {
        ArgumentNullException.ThrowIfNull(connectionName);

        lock (log)
            log.Clear();
        this.connectionName = connectionName;

        if (OperatingSystem.IsWindows())
            _ = Task.Run(DoWindowsLoopAsync);
        else
            _ = Task.Run(DoUnixLoopAsync);
    }
}

using System.IO.Pipes;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

/// <summary>
/// Relays a dynamic channel to a local named pipe: the proxy serves the pipe, every block read
/// from the connected client is written to the channel, and every block the channel receives is
/// written to the client.
/// </summary>
internal sealed class DvcPipeProxy : IDisposable
{
    private const string Tag = "Daldevel.Rdp.DvcPipeProxy";

    private readonly NamedPipeServerStream pipe;
    private readonly IDvcRxChannel channel;
    private readonly CancellationTokenSource cancellation = new();

    private DvcPipeProxy(NamedPipeServerStream pipe, IDvcRxChannel channel)
    {
        this.pipe = pipe;
        this.channel = channel;
    }

    /// <summary>
    /// Fails when there is no pipe name or the pipe cannot be created, for example when its name
    /// is already served.
    /// </summary>
    public static bool TryCreate(string pipeName, IDvcRxChannel channel, out DvcPipeProxy proxy)
    {
        proxy = null;

        if (string.IsNullOrEmpty(pipeName) || channel is null)
        {
            return false;
        }

        try
        {
            var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            proxy = new DvcPipeProxy(pipe, channel);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    /// <summary>
    /// Waits for the pipe's client in the background and then relays until Stop or until the
    /// client leaves.
    /// </summary>
    public void Start()
    {
        channel.OnRead += OnChannelRead;
        _ = Task.Run(RelayPipeToChannelAsync);
    }

    public void Stop()
    {
        channel.OnRead -= OnChannelRead;
        cancellation.Cancel();
    }

    public void Dispose()
    {
        Stop();
        pipe.Dispose();
        cancellation.Dispose();
    }

    private async Task RelayPipeToChannelAsync()
    {
        var buffer = new byte[64 * 1024];
        var token = cancellation.Token;

        try
        {
            await pipe.WaitForConnectionAsync(token);

            int read;
            while ((read = await pipe.ReadAsync(buffer, token)) > 0)
            {
                var data = Marshal.AllocHGlobal(read);
                try
                {
                    Marshal.Copy(buffer, 0, data, read);
                    channel.Write(data, read);
                }
                finally
                {
                    Marshal.FreeHGlobal(data);
                }
            }
        }
        catch (Exception e) when (e is OperationCanceledException or ObjectDisposedException)
        {
        }
        catch (Exception e)
        {
            NativeRdp.WLog_WARN(Tag, $"dvc pipe relay stopped: {e.Message}");
        }
    }

    private async Task<ChannelError> OnChannelRead(object sender, nint data, nuint size)
    {
        if (!pipe.IsConnected)
        {
            return ChannelError.NotConnected;
        }

        var bytes = new byte[(int)size];
        Marshal.Copy(data, bytes, 0, bytes.Length);

        try
        {
            await pipe.WriteAsync(bytes, cancellation.Token);
            return ChannelError.Ok;
        }
        catch (Exception e) when (e is IOException or OperationCanceledException or ObjectDisposedException)
        {
            return ChannelError.NotOpen;
        }
    }
}

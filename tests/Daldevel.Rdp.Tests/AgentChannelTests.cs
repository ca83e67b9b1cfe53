using System.IO.Pipes;
using System.Runtime.InteropServices;
using Daldevel.Rdp.Native;

namespace Daldevel.Rdp.Tests;

/// <summary>
/// The agent's dynamic channel relayed to a local pipe, with the channel's function table in the
/// engine's place.
/// </summary>
public class AgentChannelTests
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate uint Transfer(nint context, nint data, nuint size);

    [Fact]
    public async Task PipeAndChannelExchangeData()
    {
        using var table = new FunctionTable(4);
        var written = new TaskCompletionSource<string>();
        table.Set<Transfer>(2, (_, data, size) =>
        {
            written.TrySetResult(Marshal.PtrToStringUTF8(data, (int)size));
            return 0;
        });

        var channel = new NowProto(table.Handle);
        var pipeName = "daldevel-rdp-test-" + Guid.NewGuid().ToString("N");
        Assert.True(DvcPipeProxy.TryCreate(pipeName, channel, out var proxy));
        Assert.False(DvcPipeProxy.TryCreate(pipeName, channel, out _));
        proxy.Start();

        using var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        await client.ConnectAsync(5000);

        await client.WriteAsync("ping"u8.ToArray());
        Assert.Equal("ping", await written.Task.WaitAsync(TimeSpan.FromSeconds(5)));

        var pong = Marshal.StringToCoTaskMemUTF8("pong");
        Assert.Equal((uint)ChannelError.Ok, Read(table, pong, 4));
        Marshal.FreeCoTaskMem(pong);

        var buffer = new byte[4];
        await client.ReadExactlyAsync(buffer).AsTask().WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal("pong"u8.ToArray(), buffer);

        proxy.Dispose();
    }

    private static unsafe uint Read(FunctionTable table, nint data, nuint size)
    {
        var read = (delegate* unmanaged[Cdecl]<nint, nint, nuint, uint>)Marshal.ReadIntPtr(table.Handle, 3 * nint.Size);
        return read(table.Handle, data, size);
    }
}

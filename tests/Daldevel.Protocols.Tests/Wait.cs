namespace Daldevel.Protocols.Tests;

/// <summary>
/// The clients that report through callbacks and transfer ids: waits for their connection and
/// for the result of a transfer.
/// </summary>
internal static class Wait
{
    /// <summary>
    /// The terminal's text: its lines, scrollback included, one per line.
    /// </summary>
    public static string Screen(Core.Terminal terminal)
    {
        var text = terminal.Buffer.Text;
        return text.GetData(0, text.Count).ToString();
    }

    public static async Task ConnectedAsync(IDaldevelProtocolsClient client, Func<CompletionCode> connect)
    {
        TaskCompletionSource connected = new(TaskCreationOptions.RunContinuationsAsynchronously);
        client.Connected += (_, _) => connected.TrySetResult();
        client.Disconnected += (_, _) => connected.TrySetException(client.DisconnectionCause ?? new InvalidOperationException("Disconnected"));
        client.SshServerAuthentication += (_, _, _) => SshServerAuthenticationResponse.AuthorizeOneTime;
        Assert.Equal(CompletionCode.SUCCESS, connect());
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(30));
    }

    public static async Task<IDaldevelProtocolsResult> ResultAsync(IDaldevelProtocolsClient client, nint id)
    {
        Assert.NotEqual(0, id);
        for (int i = 0; i < 600; i++)
        {
            IDaldevelProtocolsResult result = client.GetCompletedTransfer(id);
            if (result != null)
            {
                return result;
            }

            await Task.Delay(50);
        }

        throw new TimeoutException("No result for transfer " + id);
    }
}

namespace PririLix.ILo;

using PririLix.Core;
using PririLix.ILo.Protocol;
using PririLix.ILo.Transport;

/// <summary>
/// Connection: the Redfish login, then the video (DVC+DTC) and command channels, which both
/// present the Redfish session key.
/// </summary>
public partial class ILoSession
    {
    private const string VideoChannelPath = "/wss/ircport";
    private const string CommandChannelPath = "/wss/cmdport";

    private async Task ConnectCoreAsync(CancellationToken cancellationToken, CancellationToken sessionToken)
        {
        redfish = new RedfishSessionClient(settings);
        var sessionKey = await redfish.LoginAsync(settings.Username, settings.Password, cancellationToken).ConfigureAwait(false);

        var factory = TransportFactory ?? ((uri, key) => new ILoWebSocketTransport(uri, key, settings));
        dvcChannel = new ILoChannel(factory(ChannelUri(VideoChannelPath), sessionKey), settings.Log);
        commandChannel = new ILoChannel(factory(ChannelUri(CommandChannelPath), sessionKey), settings.Log);

        // The command channel logs in with the generation the video channel found, so the probe
        // runs once.
        var video = await ConnectChannelAsync(dvcChannel, settings.Generation, "video", cancellationToken).ConfigureAwait(false);
        await ConnectChannelAsync(commandChannel, video.Generation, "command", cancellationToken).ConfigureAwait(false);

        var cmdDecoder = CreateCmdDecoder(sessionToken);
        consoleEstablished = true;
        State = SessionState.Connected;

        // The loops take the session token: the caller's token only bounds the connect.
        StartPointerPump(sessionToken);
        var dvcLoop = dvcChannel.RunAsync(
            message =>
                {
                dvcDecoder.Process(message.Span);
                return Task.CompletedTask;
                },
            sessionToken);
        var cmdLoop = commandChannel.RunAsync(message => cmdDecoder.ProcessAsync(message, sessionToken), sessionToken);
        runTask = MonitorAsync(dvcLoop, cmdLoop);
        }

    private Uri ChannelUri(string path) => new UriBuilder("wss", settings.ServerAddress, settings.Port, path).Uri;
}

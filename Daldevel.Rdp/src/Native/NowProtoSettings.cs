namespace Daldevel.Rdp.Native;

/// <summary>
/// Whether the session opens the agent's dynamic channel, and the local pipe its data is relayed to.
/// </summary>
public class NowProtoSettings
{
    public const string ChannelName = "Daldevel::Now::Agent";

    public NowProtoSettings()
    {
    }

    public NowProtoSettings(bool enableChannel, string pipeName)
    {
        EnableChannel = enableChannel;
        PipeName = pipeName;
    }

    public bool EnableChannel { get; set; }

    public string PipeName { get; set; }

    /// <summary>
    /// The arguments the engine's dynamic channel is added with.
    /// </summary>
    public string[] Config => new[] { ChannelName };
}

namespace Daldevel.Rdp.Native;

/// <summary>
/// Audio redirection as SetAudioSettings applies it; a format of 0 or an empty subsystem keeps the
/// engine's default.
/// </summary>
public class AudioSettings
{
    public NativeRdp.AudioMode AudioMode { get; set; }

    public NativeRdp.AudioQuality AudioQuality { get; set; }

    public ushort AudioFormat { get; set; }

    public string AudioSubSystem { get; set; }

    public bool RedirectCapture { get; set; }
}

internal partial class MediaPlayer2
{
    /// <summary>
    /// Class handle looked up once by name and passed to the base constructor in the other half of
    /// this partial class.
    /// </summary>
    private static readonly IntPtr Class = NativeClassLookup.GetClass("AVPlayer");
    private static readonly IntPtr SelectCurrentItem = MarshalInterop.sel_registerName("currentItem");
    private static readonly IntPtr SelectVolume = MarshalInterop.sel_registerName("volume");
    private static readonly IntPtr SelectSetVolume = MarshalInterop.sel_registerName("setVolume:");
    /// <summary>
    /// The getter selector for the muted flag is isMuted, not muted, so the read and write
    /// selectors differ in form.
    /// </summary>
    private static readonly IntPtr SelectMuted = MarshalInterop.sel_registerName("isMuted");
    private static readonly IntPtr SelectSetMuted = MarshalInterop.sel_registerName("setMuted:");
    private static readonly IntPtr SelectStatus = MarshalInterop.sel_registerName("status");
    private static readonly IntPtr SelectPlay = MarshalInterop.sel_registerName("play");
    private static readonly IntPtr SelectPause = MarshalInterop.sel_registerName("pause");
    private static readonly IntPtr SelectReplaceCurrentItem = MarshalInterop.sel_registerName("replaceCurrentItemWithPlayerItem:");
    private static readonly IntPtr SelectSeekToTime = MarshalInterop.sel_registerName("seekToTime:");
    /// <summary>
    /// Each colon marks one argument: the target time, the tolerance before, the tolerance after
    /// and a completion handler.
    /// </summary>
    private static readonly IntPtr SelectSeekToTimeTolerance = MarshalInterop.sel_registerName("seekToTime:toleranceBefore:toleranceAfter:completionHandler:");
    private static readonly IntPtr SelectRate = MarshalInterop.sel_registerName("rate");
    private static readonly IntPtr SelectSetRate = MarshalInterop.sel_registerName("setRate:");
}

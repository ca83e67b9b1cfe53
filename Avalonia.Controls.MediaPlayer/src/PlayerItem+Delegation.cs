internal partial class PlayerItem
{
    /// <summary>
    /// AVPlayerItem class handle, the receiver for the two factory selectors below.
    /// </summary>
    private static readonly IntPtr Class = NativeClassLookup.GetClass("AVPlayerItem");
    /// <summary>
    /// Class factory selectors that build an item from an asset or from a URL.
    /// </summary>
    private static readonly IntPtr SelectPlayerItemWithAsset = MarshalInterop.sel_registerName("playerItemWithAsset:");
    private static readonly IntPtr SelectPlayerItemWithUrl = MarshalInterop.sel_registerName("playerItemWithURL:");
    private static readonly IntPtr SelectAsset = MarshalInterop.sel_registerName("asset");
    private static readonly IntPtr SelectTracks = MarshalInterop.sel_registerName("tracks");
    /// <summary>
    /// Read into NativeArray wrappers by the matching properties.
    /// </summary>
    private static readonly IntPtr SelectSeekableTimeRanges = MarshalInterop.sel_registerName("seekableTimeRanges");
    private static readonly IntPtr SelectLoadedTimeRanges = MarshalInterop.sel_registerName("loadedTimeRanges");
    private static readonly IntPtr SelectPresentationSize = MarshalInterop.sel_registerName("presentationSize");
    /// <summary>
    /// Each partial class registers its own status selector, and both resolve to the same native
    /// selector.
    /// </summary>
    private static readonly IntPtr SelectStatus = MarshalInterop.sel_registerName("status");
    private static readonly IntPtr SelectError = MarshalInterop.sel_registerName("error");
    /// <summary>
    /// Output selectors take a single video output handle.
    /// </summary>
    private static readonly IntPtr SelectAddOutput = MarshalInterop.sel_registerName("addOutput:");
    private static readonly IntPtr SelectRemoveOutput = MarshalInterop.sel_registerName("removeOutput:");
}

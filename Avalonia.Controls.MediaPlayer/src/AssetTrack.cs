/// <summary>
/// Wraps a native asset track and reads its integer track identifier and its media type string by
/// sending two selectors that are registered once in static fields.
/// </summary>
internal sealed class AssetTrack : NativeObject
{
    private static readonly IntPtr SelectTrackId = MarshalInterop.sel_registerName("trackID");
    private static readonly IntPtr SelectMediaType = MarshalInterop.sel_registerName("mediaType");

    public AssetTrack(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    public int TrackId => MarshalInterop.objc_msgSend_int(Handle, SelectTrackId);

    public string? MediaType => NativeString.ReadString(MarshalInterop.objc_msgSend(Handle, SelectMediaType));
}

/// <summary>
/// Wraps an NSURL built with URLWithString: from a native or a managed string, both marked as not
/// owned. AbsoluteString reads the URL back as text, or gives null when no string comes back.
/// </summary>
internal class NativeUrl : NativeObject
{
    private static readonly IntPtr NSUrlClass = NativeClassLookup.GetClass("NSURL");
    private static readonly IntPtr SelectUrlWithString = MarshalInterop.sel_registerName("URLWithString:");
    private static readonly IntPtr SelectAbsoluteString = MarshalInterop.sel_registerName("absoluteString");

    public NativeUrl(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    public NativeUrl(NativeString url)
        : this(MarshalInterop.objc_msgSend_ptr(NSUrlClass, SelectUrlWithString, url.Handle), false)
    {
    }

    /// <summary>
    /// A null url makes FromString return null, so reading Handle throws NullReferenceException.
    /// </summary>
    public NativeUrl(string url)
        : this(MarshalInterop.objc_msgSend_ptr(NSUrlClass, SelectUrlWithString, NativeString.FromString(url).Handle), false)
    {
    }

    public string? AbsoluteString => NativeString.ReadString(MarshalInterop.objc_msgSend(Handle, SelectAbsoluteString));
}

using System;

/// <summary>
/// A Foundation NSError.
/// </summary>
internal sealed class ErrorInfo : NativeObject
{
    private static readonly IntPtr SelectLocalizedDescription = MarshalInterop.sel_registerName("localizedDescription");
    private static readonly IntPtr SelectDomain = MarshalInterop.sel_registerName("domain");
    private static readonly IntPtr SelectCode = MarshalInterop.sel_registerName("code");

    public ErrorInfo(IntPtr instance)
        : base(instance, false)
    {
    }

    /// <summary>
    /// The error as an exception: its description is the message; its domain and code go in Data.
    /// </summary>
    public static Exception ToException(IntPtr handle)
    {
        var exception = new NativeException(NativeString.ReadString(MarshalInterop.objc_msgSend(handle, SelectLocalizedDescription)));
        exception.Data["Domain"] = NativeString.ReadString(MarshalInterop.objc_msgSend(handle, SelectDomain));
        exception.Data["Code"] = (long)MarshalInterop.objc_msgSend(handle, SelectCode);
        return exception;
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#if NET8_0_OR_GREATER

internal sealed class MediaDataWillChangeObserver : NativeObjectBase
{
    private readonly Action _onMediaDataWillChange;
    private static readonly nint _class;
    private static readonly unsafe delegate* unmanaged[Cdecl]<nint, nint, nint, void> _mediaDataWillChangeCallback;

    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
    private static void OnMediaDataWillChange(nint self, nint _, nint __)
    {
        var observer = GetInstance<MediaDataWillChangeObserver>(self);
        observer?._onMediaDataWillChange();
    }

    static unsafe MediaDataWillChangeObserver()
    {
        // The video output's delegate: the class answers outputMediaDataWillChange:.
        _mediaDataWillChangeCallback = &OnMediaDataWillChange;
        _class = RegisterClass("AvaloniaMediaDataWillChangeObserver", MarshalInterop.sel_registerName("outputMediaDataWillChange:"), (nint)_mediaDataWillChangeCallback, "v@:@");
    }

    public MediaDataWillChangeObserver(Action onMediaDataWillChange) : base(_class)
    {
        _onMediaDataWillChange = onMediaDataWillChange ?? throw new ArgumentNullException(nameof(onMediaDataWillChange));
        Initialize();
    }
}

#endif

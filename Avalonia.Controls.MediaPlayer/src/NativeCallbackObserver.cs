/*
 * Registers a native observer class whose key-value callback leads back into managed code. The
 * static callback maps the native self pointer to its managed instance, then either runs the
 * stored callback or defers to the superclass.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class NativeCallbackObserver : NativeObjectBase
{
    private readonly NativeString _keyPath;
    private readonly Action<TimeChangedArgs> _callback;

    private static readonly nint ObserverClass;
    private static readonly unsafe delegate* unmanaged[Cdecl]<nint, nint, nint, nint, nint, nint, void> ObserveValueFunction;

    static unsafe NativeCallbackObserver()
    {
        // The key-value observer: the class answers observeValueForKeyPath:ofObject:change:context:.
        ObserveValueFunction = &ObserveValueCallback;
        // The type encoding describes a void method that takes self, the selector, three object
        // arguments and a void pointer context.
        ObserverClass = RegisterClass("AvaloniaMediaValueObserver", MarshalInterop.sel_registerName("observeValueForKeyPath:ofObject:change:context:"), (nint)ObserveValueFunction, "v@:@@@^v");
    }

    public NativeCallbackObserver(NativeString keyPath, Action<TimeChangedArgs> callback)
        : base(ObserverClass)
    {
        _keyPath = keyPath;
        _callback = callback;
        Init();
    }

    [UnmanagedCallersOnly(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
    private static void ObserveValueCallback(
        IntPtr self,
        IntPtr selector,
        IntPtr keyPath,
        IntPtr target,
        IntPtr change,
        IntPtr context)
    {
        var observer = GetInstance<NativeCallbackObserver>(self);
        if (observer is null)
        {
            return;
        }
        // Key paths are compared by pointer, so only the exact NSString handle held here matches,
        // and the context must be this observer's own handle.
        if (keyPath == observer?._keyPath.Handle
            && context == observer.Handle)
        {
            observer._callback(new TimeChangedArgs(change, false));
            return;
        }

        // Notifications that fail either check go on to the superclass implementation.
        MarshalInterop.objc_msgSendSuper(observer.GetSuperPointer(), selector, keyPath, target, change, context);
    }
}

/*
 * Lets managed code observe NSNotificationCenter notifications. AddObserver creates a
 * NotificationObserver, an instance of a runtime-registered Objective-C class with one
 * callNativeSignal: method. That method reaches an unmanaged-callable static, which finds the
 * managed instance and invokes its Action with a NotificationData wrapper. The returned
 * IDisposable removes the observer from the center and then disposes it. NotificationData reads
 * the notification's object and name through message sends.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class ObjCInterop
{
    private const string FOUNDATION_LIBRARY = "/System/Library/Frameworks/Foundation.framework/Foundation";

    /// <summary>
    /// Takes a null-terminated class name.
    /// </summary>
    [DllImport(FOUNDATION_LIBRARY, EntryPoint = "objc_getClass", ExactSpelling = true)]
    internal static extern unsafe nint ObjcGetClass(byte* className);

    [DllImport(FOUNDATION_LIBRARY, EntryPoint = "objc_getProtocol", ExactSpelling = true)]
    internal static extern unsafe nint ObjcGetProtocol(byte* name);

    public sealed class NotificationData : NativeObject
    {
        public NotificationData(nint handle, bool owned) : base(handle, owned)
        {
        }
        /// <summary>
        /// The raw pointer of the notification's object.
        /// </summary>
        public nint Sender => ObjCRuntime.objc_msgSend(Handle, s_objectCacheSel);
        public string Name => NativeString.ReadString(ObjCRuntime.objc_msgSend(Handle, s_nameCacheSel))!;

        private static readonly nint s_objectCacheSel = ObjCRuntime.RegisterName("object");
        private static readonly nint s_nameCacheSel = ObjCRuntime.RegisterName("name");
    }

    internal sealed class NotificationCenter : NativeObject
    {
        private NotificationCenter(nint handle, bool owned) : base(handle, owned)
        {
        }
        /// <summary>
        /// Each access creates a new non-owning wrapper around the shared default center.
        /// </summary>
        public static NotificationCenter Default => new(ObjCRuntime.objc_msgSend(s_class, s_defaultCache), false);

        static readonly nint s_class = ObjCRuntime.GetClass("NSNotificationCenter");
        static readonly nint s_defaultCache = ObjCRuntime.RegisterName("defaultCenter");
        static readonly nint s_addObserverName = ObjCRuntime.RegisterName("addObserver:selector:name:object:");
        static readonly nint s_removeObserver = ObjCRuntime.RegisterName("removeObserver:");

        public IDisposable AddObserver(NSString? name, NativeObject? obj, Action<NotificationData> callback)
        {
            if (name is null)
                throw new System.ArgumentNullException(nameof(name));
            if (callback == null)
                throw new System.ArgumentNullException(nameof(callback));

            NotificationObserver observer = new NotificationObserver(callback);
            // A zero object pointer registers for the named notification from any sender.
            ObjCRuntime.objc_msgSend_void_ptr4(
                Handle,
                s_addObserverName,
                observer.Handle,
                NotificationObserver.callbackPointer,
                name.Handle,
                obj is not null ? obj.Handle : nint.Zero);

            return DelegateDisposable.CreateDisposable(() =>
            {
                // Removal comes before disposal so that the center no longer targets the observer
                // once it is released.
                ObjCRuntime.objc_msgSend_void_ptr(Handle, s_removeObserver, observer.Handle);
                observer.Dispose();
            });
        }
    }

    internal sealed class NotificationObserver : NativeObjectBase
    {
        readonly Action<NotificationData> callback;

        static unsafe NotificationObserver()
        {
            // The observer class has one method, under the selector the notification center is given.
            callNativeSignalPtr = &callNativeSignal;
            callbackPointer = ObjCRuntime.RegisterName("callNativeSignal:");
            // Type encoding for a void method taking self, a selector and one object argument.
            native_class = RegisterClass("AvaloniaMediaNotificationObserver", callbackPointer, (nint)callNativeSignalPtr, "v@:@");
        }

        public NotificationObserver(Action<NotificationData> callback) : base(native_class)
        {
            this.callback = callback ?? throw new ArgumentNullException(nameof(callback));
            Init();
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        static void callNativeSignal(nint self, nint selector, nint notification)
        {
            // If no managed instance is found for self, the notification is ignored.
            var target = GetInstance<NotificationObserver>(self);
            // A new non-owning wrapper is created for each delivery.
            target?.callback(new NotificationData(notification, false));
        }
        private static readonly unsafe delegate* unmanaged[Cdecl]<nint, nint, nint, void> callNativeSignalPtr;

        static readonly nint native_class;
        internal static readonly nint callbackPointer;
    }
}

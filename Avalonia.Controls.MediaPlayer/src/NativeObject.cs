using System;

/// <summary>
/// An Objective-C object held by its handle. A wrapper that owns the object releases it on Dispose;
/// one made from a class allocates an instance of it, which Init then initializes.
/// </summary>
internal class NativeObject : IDisposable
{
    private static readonly IntPtr SelectAlloc = MarshalInterop.sel_registerName("alloc");
    private static readonly IntPtr SelectInit = MarshalInterop.sel_registerName("init");
    private static readonly IntPtr SelectRelease = MarshalInterop.sel_registerName("release");
    private static readonly IntPtr SelectRespondsToSelector = MarshalInterop.sel_registerName("respondsToSelector:");
    private static readonly IntPtr SelectAddObserver = MarshalInterop.sel_registerName("addObserver:forKeyPath:options:context:");
    private static readonly IntPtr SelectRemoveObserver = MarshalInterop.sel_registerName("removeObserver:forKeyPath:context:");

    private readonly bool ownsInstance;

    public NativeObject(IntPtr instance, bool ownsInstance)
    {
        Handle = instance;
        this.ownsInstance = ownsInstance;
    }

    /// <summary>
    /// Allocates an owned, not yet initialized instance of the class.
    /// </summary>
    public NativeObject(IntPtr classHandle)
        : this(MarshalInterop.objc_msgSend(classHandle, SelectAlloc), true)
    {
    }

    public IntPtr Handle { get; private set; }

    /// <summary>
    /// Sends init; the object it returns becomes the handle.
    /// </summary>
    protected void Init()
    {
        Handle = MarshalInterop.objc_msgSend(Handle, SelectInit);
        OnInitialized();
    }

    /// <summary>
    /// Init under the name some wrappers call it by.
    /// </summary>
    protected void Initialize() => Init();

    protected virtual void OnInitialized()
    {
    }

    public static bool RespondsToSelector(IntPtr handle, IntPtr selector)
    {
        return handle != IntPtr.Zero && MarshalInterop.objc_msgSend_bool_ptr(handle, SelectRespondsToSelector, selector) != 0;
    }

    /// <summary>
    /// Observes the key path with key-value observing until the returned object is disposed; each
    /// change reaches the callback.
    /// </summary>
    public IDisposable AddObserver(NativeString keyPath, ObjectFlags options, Action<TimeChangedArgs> callback)
    {
        var observer = new NativeCallbackObserver(keyPath, callback);
        MarshalInterop.objc_msgSend_void_ptr_ptr_ulong_ptr(Handle, SelectAddObserver, observer.Handle, keyPath.Handle, (ulong)options, observer.Handle);
        return DelegateDisposable.CreateDisposable(() =>
        {
            MarshalInterop.objc_msgSend_void_ptr_ptr_ptr(Handle, SelectRemoveObserver, observer.Handle, keyPath.Handle, observer.Handle);
            observer.Dispose();
        });
    }

    public virtual void Dispose()
    {
        if (ownsInstance && Handle != IntPtr.Zero)
        {
            MarshalInterop.objc_msgSend_void(Handle, SelectRelease);
        }

        Handle = IntPtr.Zero;
    }
}

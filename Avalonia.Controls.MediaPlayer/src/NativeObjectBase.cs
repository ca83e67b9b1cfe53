using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

/// <summary>
/// A managed object behind an instance of an Objective-C class made at run time: the class's methods
/// are managed callbacks, which find this object again from the native self pointer.
/// </summary>
internal abstract class NativeObjectBase : NativeObject
{
    private static readonly IntPtr NSObjectClass = MarshalInterop.objc_getClass("NSObject");
    private static readonly ConcurrentDictionary<IntPtr, NativeObjectBase> Instances = new();

    private IntPtr superPointer;

    protected NativeObjectBase(IntPtr classHandle)
        : base(classHandle)
    {
    }

    /// <summary>
    /// Makes an NSObject subclass with one method: the selector's implementation and its type
    /// encoding.
    /// </summary>
    protected static IntPtr RegisterClass(string name, IntPtr selector, IntPtr implementation, string types)
    {
        IntPtr cls = MarshalInterop.objc_getClass(name);
        if (cls != IntPtr.Zero)
            return cls;

        cls = MarshalInterop.objc_allocateClassPair(NSObjectClass, name, IntPtr.Zero);
        MarshalInterop.class_addMethod(cls, selector, implementation, types);
        MarshalInterop.objc_registerClassPair(cls);
        return cls;
    }

    /// <summary>
    /// Once init has run, the instance is found by its handle.
    /// </summary>
    protected override void OnInitialized()
    {
        Instances[Handle] = this;
    }

    protected static T? GetInstance<T>(IntPtr self) where T : NativeObjectBase
    {
        return Instances.TryGetValue(self, out var instance) ? instance as T : null;
    }

    /// <summary>
    /// An objc_super for this instance (the object, then its class's superclass), for sends to the
    /// superclass's methods.
    /// </summary>
    public IntPtr GetSuperPointer()
    {
        if (superPointer == IntPtr.Zero)
        {
            superPointer = Marshal.AllocHGlobal(2 * IntPtr.Size);
            Marshal.WriteIntPtr(superPointer, Handle);
            Marshal.WriteIntPtr(superPointer, IntPtr.Size, MarshalInterop.class_getSuperclass(MarshalInterop.object_getClass(Handle)));
        }

        return superPointer;
    }

    public override void Dispose()
    {
        Instances.TryRemove(Handle, out _);
        if (superPointer != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(superPointer);
            superPointer = IntPtr.Zero;
        }

        base.Dispose();
    }
}

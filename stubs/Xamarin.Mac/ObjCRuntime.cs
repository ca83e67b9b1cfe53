// Stand-in for macOS's ObjCRuntime namespace (the Objective-C runtime bridge). macOS can't run here:
// handles are plain numbers that NSObject keeps, and nothing is sent to a native runtime.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;
using Foundation;

namespace ObjCRuntime
{
	public interface INativeObject { IntPtr Handle { get; } }

	public readonly struct NativeHandle : IEquatable<NativeHandle>
	{
		readonly IntPtr handle;
		public static readonly NativeHandle Zero = default;
		public NativeHandle(IntPtr handle) { this.handle = handle; }
		public IntPtr Handle => handle;
		public static implicit operator IntPtr(NativeHandle value) => value.handle;
		public static implicit operator NativeHandle(IntPtr value) => new NativeHandle(value);
		public static bool operator ==(NativeHandle a, NativeHandle b) => a.handle == b.handle;
		public static bool operator !=(NativeHandle a, NativeHandle b) => a.handle != b.handle;
		public static bool operator ==(NativeHandle a, IntPtr b) => a.handle == b;
		public static bool operator !=(NativeHandle a, IntPtr b) => a.handle != b;
		public static bool operator ==(IntPtr a, NativeHandle b) => a == b.handle;
		public static bool operator !=(IntPtr a, NativeHandle b) => a != b.handle;
		public bool Equals(NativeHandle other) => handle == other.handle;
		public override bool Equals(object obj) => obj is NativeHandle h && Equals(h);
		public override int GetHashCode() => handle.GetHashCode();
		public override string ToString() => "0x" + handle.ToString("x");
	}

	/// <summary>An Objective-C selector: its name, and a handle that stands for that name.</summary>
	public class Selector : INativeObject
	{
		static readonly ConcurrentDictionary<string, IntPtr> handles = new();
		static readonly ConcurrentDictionary<IntPtr, string> names = new();
		public Selector(string name) { Name = name; Handle = GetHandle(name); }
		public Selector(NativeHandle handle) { Handle = handle; Name = names.TryGetValue(handle, out var n) ? n : null; }
		public IntPtr Handle { get; }
		public string Name { get; }
		public static IntPtr GetHandle(string name) => handles.GetOrAdd(name, n => { var h = (IntPtr)(handles.Count + 1); names[h] = n; return h; });
		public static Selector FromHandle(NativeHandle handle) => new Selector(handle);
		public override bool Equals(object obj) => obj is Selector s && s.Handle == Handle;
		public override int GetHashCode() => Handle.GetHashCode();
	}

	/// <summary>An Objective-C class: its registered name, found from the managed type's [Register].</summary>
	public class Class : INativeObject
	{
		static readonly ConcurrentDictionary<string, IntPtr> handles = new();
		public Class(string name) { Name = name; Handle = GetHandle(name); }
		public Class(Type type) : this(Lookup(type)) { }
		public Class(NativeHandle handle) { Handle = handle; }
		public IntPtr Handle { get; }
		public string Name { get; }
		public static IntPtr GetHandle(string name) => handles.GetOrAdd(name, n => (IntPtr)(handles.Count + 1));
		public static IntPtr GetHandle(Type type) => GetHandle(Lookup(type));
		public static IntPtr GetHandleIntrinsic(string name) => GetHandle(name);
		public static string Lookup(Type type) => type.GetCustomAttribute<RegisterAttribute>(false)?.Name ?? type.Name;
	}

	public static class Runtime
	{
		static readonly ConcurrentDictionary<IntPtr, WeakReference<NSObject>> objects = new();
		internal static void Register(NSObject obj) { if (obj.Handle != IntPtr.Zero) objects[obj.Handle] = new WeakReference<NSObject>(obj); }
		internal static void Unregister(NSObject obj) => objects.TryRemove(obj.Handle, out _);
		public static NSObject GetNSObject(IntPtr ptr) => ptr != IntPtr.Zero && objects.TryGetValue(ptr, out var w) && w.TryGetTarget(out var o) ? o : null;
		public static T GetNSObject<T>(IntPtr ptr) where T : NSObject => GetNSObject(ptr) as T;
		public static T GetNSObject<T>(IntPtr ptr, bool owns) where T : NSObject => GetNSObject(ptr) as T;
		public static T GetINativeObject<T>(IntPtr ptr, bool owns) where T : class, INativeObject => GetNSObject(ptr) as T;
		public static void RegisterAssembly(Assembly assembly) { }
	}

	/// <summary>dlopen and friends: no native library is loaded here, so lookups find nothing.</summary>
	public static class Dlfcn
	{
		public static IntPtr dlopen(string path, int mode) => IntPtr.Zero;
		public static int dlclose(IntPtr handle) => 0;
		public static IntPtr dlsym(IntPtr handle, string symbol) => IntPtr.Zero;
		public static NSString GetStringConstant(IntPtr handle, string symbol) => null;
	}

	public static class NativeObjectExtensions
	{
		public static IntPtr GetHandle(this INativeObject self) => self?.Handle ?? IntPtr.Zero;
		public static IntPtr GetNonNullHandle(this INativeObject self, string argumentName) => self?.Handle ?? throw new ArgumentNullException(argumentName);
	}

	public static class ThrowHelper
	{
		public static void ThrowArgumentNullException(string argumentName) => throw new ArgumentNullException(argumentName);
	}

	/// <summary>An Objective-C block: it keeps the managed delegate it was set up with as its Target.</summary>
	public struct BlockLiteral
	{
		GCHandle target;
		public object Target => target.IsAllocated ? target.Target : null;
		public void SetupBlockUnsafe(Delegate trampoline, Delegate target) { this.target = GCHandle.Alloc(target); }
		public void CleanupBlock() { if (target.IsAllocated) target.Free(); }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class BlockProxyAttribute : Attribute
	{
		public BlockProxyAttribute(Type type) { Type = type; }
		public Type Type { get; }
	}

	[Flags] public enum BindingImplOptions { GeneratedCode = 1, Optimizable = 2 }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class BindingImplAttribute : Attribute
	{
		public BindingImplAttribute(BindingImplOptions options) { Options = options; }
		public BindingImplOptions Options { get; }
	}
}

// Stand-in for macOS's Foundation.NSObject and the binding attributes (Register, Export, Outlet,
// Action, Connect). macOS can't run here: an NSObject keeps a handle (a fresh number when it is
// created from managed code) and nothing reaches an Objective-C runtime.
using System.Threading;
using ObjCRuntime;

namespace Foundation
{
	public enum NSObjectFlag { Empty }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute() { }
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, bool isWrapper) { Name = name; IsWrapper = isWrapper; }
		public string Name { get; set; }
		public bool IsWrapper { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Event)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string selector) { Selector = selector; }
		public ExportAttribute(string selector, ArgumentSemantic semantic) { Selector = selector; ArgumentSemantic = semantic; }
		public string Selector { get; set; }
		public ArgumentSemantic ArgumentSemantic { get; set; }
	}

	public enum ArgumentSemantic { None = -1, Assign = 0, Copy = 1, Retain = 2, Weak = 3, Strong = Retain, UnsafeUnretained = Assign }

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class OutletAttribute : ExportAttribute
	{
		public OutletAttribute() { }
		public OutletAttribute(string name) : base(name) { }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ActionAttribute : ExportAttribute
	{
		public ActionAttribute() { }
		public ActionAttribute(string selector) : base(selector) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ConnectAttribute : Attribute
	{
		public ConnectAttribute() { }
		public ConnectAttribute(string name) { Name = name; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}

	[AttributeUsage(AttributeTargets.Constructor)]
	public sealed class DesignatedInitializerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class ModelAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class ProtocolAttribute : Attribute
	{
		public string Name { get; set; }
	}

	[Flags]
	public enum NSKeyValueObservingOptions : ulong { None = 0, New = 1, Old = 2, OldNew = 3, Initial = 4, Prior = 8 }

	public enum NSKeyValueChange : ulong { Setting = 1, Insertion, Removal, Replacement }

	public class NSObject : INativeObject, IDisposable, IEquatable<NSObject>
	{
		static long lastHandle;
		IntPtr handle;

		public NSObject() { handle = NewHandle(); Runtime.Register(this); }
		internal static IntPtr NewHandle() => (IntPtr)Interlocked.Increment(ref lastHandle);
		public NSObject(IntPtr handle) { this.handle = handle; Runtime.Register(this); }
		public NSObject(NativeHandle handle) : this(handle.Handle) { }
		protected NSObject(IntPtr handle, bool alloced) : this(handle) { }
		protected NSObject(NSObjectFlag x) : this() { }
		public NSObject(NSCoder coder) : this() { }

		public IntPtr Handle { get => handle; set => handle = value; }
		public IntPtr SuperHandle => handle;
		public virtual IntPtr ClassHandle => Class.GetHandle(GetType());
		public Class Class => new Class(GetType());
		public virtual Class Superclass => new Class(GetType().BaseType ?? typeof(NSObject));
		protected bool IsDirectBinding { get; set; }
		protected void InitializeHandle(IntPtr handle) { if (handle != IntPtr.Zero) this.handle = handle; }
		protected void InitializeHandle(IntPtr handle, string initSelector) => InitializeHandle(handle);
		public virtual string Description => GetType().Name;
		public override string ToString() => Description;

		public virtual void AwakeFromNib() { }
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { Runtime.Unregister(this); }
		public void Release() { }
		public NSObject Retain() => this;
		public void DangerousRelease() { }
		public NSObject DangerousRetain() => this;
		public virtual NSObject Copy() => this;
		public virtual NSObject Copy(NSZone zone) => Copy();
		public NSObject DangerousAutorelease() => this;
		public virtual NSObject MutableCopy() => this;
		public virtual bool IsEqual(NSObject anObject) => Equals(anObject);
		public bool Equals(NSObject other) => Equals((object)other);
		public virtual bool RespondsToSelector(Selector sel) => sel != null && GetType().GetMethods().Any(m => m.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == sel.Name));

		// Key-value observing kept in memory: an observer added for a key path hears DidChangeValue of
		// its last key (at once too, with Initial), with the new value read through ValueForKeyPath.
		List<(NSObject observer, string keyPath, NSKeyValueObservingOptions options, IntPtr context)> observers;
		public virtual void WillChangeValue(string forKey) { }
		public virtual void DidChangeValue(string forKey)
		{
			foreach (var o in observers?.Where(o => o.keyPath == forKey || o.keyPath.EndsWith("." + forKey)).ToList() ?? new())
				Notify(o.observer, o.keyPath, o.options, o.context);
		}
		public void WillChange(NSKeyValueChange changeKind, NSIndexSet indexes, NSString forKey) => WillChangeValue(forKey);
		public void DidChange(NSKeyValueChange changeKind, NSIndexSet indexes, NSString forKey) => DidChangeValue(forKey);
		void Notify(NSObject observer, string keyPath, NSKeyValueObservingOptions options, IntPtr context)
		{
			var change = new NSDictionary();
			if (options.HasFlag(NSKeyValueObservingOptions.New)) change[ChangeNewKey] = ValueForKeyPath(new NSString(keyPath)) ?? NSNull.Null;
			observer.ObserveValue(new NSString(keyPath), this, change, context);
		}
		public virtual void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) { }
		public void AddObserver(NSObject observer, NSString keyPath, NSKeyValueObservingOptions options, IntPtr context) => AddObserver(observer, (string)keyPath, options, context);
		public void AddObserver(NSObject observer, string keyPath, NSKeyValueObservingOptions options, IntPtr context)
		{
			(observers ??= new()).Add((observer, keyPath, options, context));
			if (options.HasFlag(NSKeyValueObservingOptions.Initial)) Notify(observer, keyPath, options, context);
		}
		public IDisposable AddObserver(string key, NSKeyValueObservingOptions options, Action<NSObservedChange> observer) => new NSObject();
		public IDisposable AddObserver(NSString key, NSKeyValueObservingOptions options, Action<NSObservedChange> observer) => new NSObject();
		public void RemoveObserver(NSObject observer, NSString keyPath) => RemoveObserver(observer, (string)keyPath);
		public void RemoveObserver(NSObject observer, string keyPath) => observers?.RemoveAll(o => o.observer == observer && o.keyPath == keyPath);
		public void RemoveObserver(NSObject observer, NSString keyPath, IntPtr context) => RemoveObserver(observer, (string)keyPath, context);
		public void RemoveObserver(NSObject observer, string keyPath, IntPtr context) => observers?.RemoveAll(o => o.observer == observer && o.keyPath == keyPath && o.context == context);
		// Key-value coding over the properties: a key names the property's export or its own name.
		System.Reflection.PropertyInfo KeyProperty(string key)
		{
			var all = GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			return all.FirstOrDefault(p => p.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == key)) ?? all.FirstOrDefault(p => p.Name == key);
		}
		public virtual NSObject ValueForKey(NSString key) => KeyProperty(key) is { CanRead: true } p ? FromObject(p.GetValue(this)) is var v && v != NSNull.Null ? v : null : ValueForUndefinedKey(key);
		public virtual void SetValueForKey(NSObject value, NSString key)
		{
			if (KeyProperty(key) is not { CanWrite: true } p) { SetValueForUndefinedKey(value, key); return; }
			var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
			p.SetValue(this, value is null || value is NSNull ? null : type.IsInstanceOfType(value) ? value : value is ManagedValue m && type.IsInstanceOfType(m.Value) ? m.Value : value is NSNumber n ? Convert.ChangeType(n.DoubleValue, type) : type == typeof(string) ? value.ToString() : type.IsArray && value is NSArray a ? Managed(a, type.GetElementType()) : value);
		}
		// An array property takes an NSArray as the managed array of its element type, as the registrar converts it.
		static Array Managed(NSArray a, Type element) { var items = a.ToArray(); var r = Array.CreateInstance(element, items.Length); Array.Copy(items, r, items.Length); return r; }
		public virtual NSObject ValueForKeyPath(NSString keyPath)
		{
			var keys = ((string)keyPath).Split('.').SkipWhile(k => k == "self").ToArray();
			NSObject o = this;
			foreach (var k in keys) o = o?.ValueForKey(new NSString(k));
			return keys.Length == 0 ? this : o;
		}
		public virtual void SetValueForKeyPath(NSObject value, NSString keyPath)
		{
			var keys = ((string)keyPath).Split('.').SkipWhile(k => k == "self").ToArray();
			NSObject o = this;
			foreach (var k in keys.SkipLast(1)) o = o?.ValueForKey(new NSString(k));
			o?.SetValueForKey(value, new NSString(keys[^1]));
		}
		public virtual NSObject ValueForUndefinedKey(NSString key) => null;
		public virtual void SetValueForUndefinedKey(NSObject value, NSString undefinedKey) { }
		public void SetNullValueForKeyPath(NSString keyPath, bool value) => SetValueForKeyPath(null, keyPath);
		public void SetNullValueForKeyPath(string keyPath, bool value) => SetNullValueForKeyPath(new NSString(keyPath), value);
		// AppKit gives a bound key the observed value at once: a view controller's property exported under the binding's
		// name (as pages bind a child page's connectionModel to their own; as KVC finds its set<Key>: setter, the name's
		// first letter may be either case) takes that value when bound; later changes are not followed, and other
		// bindings do nothing here.
		public virtual void Bind(NSString binding, NSObject observable, string keyPath, NSDictionary options)
		{
			if (this is AppKit.NSViewController && observable != null && KeyProperty((string)binding) is { CanWrite: true } p && p.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => SetterKey(e.Selector) == SetterKey((string)binding)))
				SetValueForKey(observable.ValueForKeyPath(new NSString(keyPath)), binding);
		}
		public virtual void Bind(string binding, NSObject observable, string keyPath, NSDictionary options) => Bind((NSString)binding, observable, keyPath, options);
		static string SetterKey(string key) => string.IsNullOrEmpty(key) ? key : char.ToUpperInvariant(key[0]) + key[1..];
		public virtual void Unbind(NSString binding) { }
		public virtual void Unbind(string binding) => Unbind((NSString)binding);
		public virtual NSDictionary GetBindingInfo(NSString binding) => null;

		// What is sent to the main thread runs in its run loop (MainLoop) once NSApplication.Main turns it; at once before.
		public void InvokeOnMainThread(Action action) => MainLoop.Invoke(action);
		public void BeginInvokeOnMainThread(Action action) => MainLoop.BeginInvoke(action);
		public void InvokeOnMainThread(Selector sel, NSObject obj) => MainLoop.Invoke(() => PerformSelector(sel, obj, 0));
		public void BeginInvokeOnMainThread(Selector sel, NSObject obj) => MainLoop.BeginInvoke(() => PerformSelector(sel, obj, 0));
		public virtual void PerformSelector(Selector selector, NSObject withObject, double afterDelay)
		{
			var method = GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
				.FirstOrDefault(m => m.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == selector.Name));
			method?.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { withObject });
		}
		public void PerformSelector(Selector selector, NSObject withObject, double delay, NSString[] nsRunLoopModes) => PerformSelector(selector, withObject, delay);
		public NSObject PerformSelector(Selector selector) { PerformSelector(selector, null, 0); return null; }
		public NSObject PerformSelector(Selector selector, NSObject withObject) { PerformSelector(selector, withObject, 0); return null; }
		public NSObject PerformSelector(Selector selector, NSObject withObject, NSObject withObject2)
		{
			var method = GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
				.FirstOrDefault(m => m.GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Any(e => e.Selector == selector.Name));
			return method?.Invoke(this, new object[] { withObject, withObject2 }) as NSObject;
		}
		public void PerformSelector(Selector selector, NSThread onThread, NSObject withObject, bool waitUntilDone) => PerformSelector(selector, withObject, 0);
		public static NSObject FromObject(object obj) => obj switch
		{
			null => NSNull.Null,
			NSObject o => o,
			string s => new NSString(s),
			bool b => NSNumber.FromBoolean(b),
			int or long or short or byte or uint or ulong or ushort or sbyte or float or double or nint or nuint => new NSNumber(Convert.ToDouble(obj)),
			// An array of objects is handed over as an NSArray, as the registrar marshals it.
			NSObject[] a => NSArray.FromNSObjects(a),
			_ => new ManagedValue(obj),
		};
		// A value of another managed type (an exported property of a managed class) kept in a plain NSObject, which
		// key-value coding hands back to a property of that type.
		sealed class ManagedValue : NSObject { internal readonly object Value; internal ManagedValue(object value) { Value = value; } }
		public static bool AutomaticallyNotifiesObserversForKey(string key) => true;
		public static NSSet GetKeyPathsForValuesAffecting(NSString key) => new NSSet();
		public static readonly NSString ChangeNewKey = new NSString("new");
		public static readonly NSString ChangeOldKey = new NSString("old");
	}

	public class NSObservedChange
	{
		public NSObservedChange(NSObject source, NSString keyPath, NSDictionary change) { Change = change; }
		NSDictionary Change { get; }
		public NSObject NewValue => Change?[NSObject.ChangeNewKey];
		public NSObject OldValue => Change?[NSObject.ChangeOldKey];
	}
}

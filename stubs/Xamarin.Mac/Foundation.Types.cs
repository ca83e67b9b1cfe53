// Stand-in for macOS's Foundation framework (continued): bundles, user defaults, notifications, index
// sets, archiving, files, threads, URL loading, processes and interprocess connections. State lives
// in managed memory; no network request, Objective-C connection or other process is reached.
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using ObjCRuntime;

namespace Foundation
{
	/// <summary>The application's bundle is the folder the program runs from; no nib is loaded.</summary>
	public class NSBundle : NSObject
	{
		NSBundle(string path) { BundlePath = path; }
		public static NSBundle MainBundle { get; } = new NSBundle(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
		public static NSBundle FromPath(string path) => Directory.Exists(path) ? new NSBundle(path) : null;
		public virtual string BundlePath { get; }
		public virtual NSUrl BundleUrl => NSUrl.FromFilename(BundlePath);
		public virtual string ResourcePath => BundlePath;
		public virtual string ExecutablePath => Environment.ProcessPath;
		public virtual string BundleIdentifier => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;
		public virtual string[] Localizations => new[] { "en" };
		public virtual string PathForResource(string name, string ofType) { var p = Path.Combine(ResourcePath, string.IsNullOrEmpty(ofType) ? name : name + "." + ofType); return File.Exists(p) ? p : null; }
		public virtual string PathForResource(string name, string ofType, string subpath) => PathForResource(Path.Combine(subpath ?? "", name), ofType);
		public virtual string GetLocalizedString(NSString key, NSString value, NSString table) => string.IsNullOrEmpty(value) ? key : value;
		/// <summary>No nib file exists here: the owner's outlets are made from their declared types, as a controller's nib
		/// gives them (AppKit.NibStandIn), and no other top-level object is loaded.</summary>
		public virtual bool LoadNibNamed(string nibName, NSObject owner, out NSArray topLevelObjects)
		{
			topLevelObjects = new NSArray();
			if (owner == null) return false;
			AppKit.NibStandIn.ConnectOutlets(owner, null);
			return true;
		}
	}

	/// <summary>User defaults kept in memory for this run.</summary>
	public class NSUserDefaults : NSObject
	{
		readonly Dictionary<string, NSObject> values = new();
		public NSUserDefaults() { }
		public NSUserDefaults(string suiteName) { }
		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();
		public virtual NSObject this[string key] { get => ValueForKey(new NSString(key)); set => SetValueForKey(value, new NSString(key)); }
		public override NSObject ValueForKey(NSString key) { lock (values) return values.TryGetValue(key, out var v) ? v : null; }
		public override void SetValueForKey(NSObject value, NSString key) { lock (values) { if (value == null) values.Remove(key); else values[key] = value; } }
		public virtual NSObject ObjectForKey(string defaultName) => ValueForKey(new NSString(defaultName));
		public virtual void SetObjectForKey(NSObject value, string defaultName) => SetValueForKey(value, new NSString(defaultName));
		public virtual void RemoveObject(string defaultName) => SetValueForKey(null, new NSString(defaultName));
		public virtual string StringForKey(string defaultName) => ObjectForKey(defaultName)?.ToString();
		public virtual void SetString(string value, string defaultName) => SetObjectForKey(value == null ? null : new NSString(value), defaultName);
		public virtual void SetInt(nint value, string defaultName) => SetObjectForKey(NSNumber.FromNInt(value), defaultName);
		public virtual NSDictionary ToDictionary() { var d = new NSMutableDictionary(); lock (values) foreach (var kv in values) d.Add(new NSString(kv.Key), kv.Value); return d; }
		public virtual bool Synchronize() => true;
	}

	public class NSNotification : NSObject
	{
		public NSNotification(NSString name, NSObject obj, NSDictionary userInfo = null) { Name = name; Object = obj; UserInfo = userInfo; }
		public NSNotification(IntPtr handle) : base(handle) { }
		public virtual string Name { get; }
		public virtual NSObject Object { get; }
		public virtual NSDictionary UserInfo { get; }
		public static NSNotification FromName(string name, NSObject obj = null, NSDictionary userInfo = null) => new NSNotification(new NSString(name), obj, userInfo);
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs(NSNotification notification) { Notification = notification; }
		public NSNotification Notification { get; }
	}

	/// <summary>A notification centre in memory: posted notifications reach the observers that match them.</summary>
	public class NSNotificationCenter : NSObject
	{
		sealed class Observer : NSObject
		{
			public NSObject Target; public string Name; public NSObject Sender; public Action<NSNotification> Handler;
		}
		readonly List<Observer> observers = new();
		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();
		NSObject Add(NSObject target, string name, NSObject sender, Action<NSNotification> handler)
		{
			var o = new Observer { Target = target, Name = name, Sender = sender, Handler = handler };
			lock (observers) observers.Add(o);
			return o;
		}
		public virtual NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject) => Add(null, aName, fromObject, notify);
		public virtual NSObject AddObserver(NSString aName, Action<NSNotification> notify) => Add(null, aName, null, notify);
		public virtual NSObject AddObserver(string name, NSObject obj, NSOperationQueue queue, Action<NSNotification> handler) => Add(null, name, obj, handler);
		public virtual void AddObserver(NSObject observer, Selector aSelector, NSString aName, NSObject anObject) => Add(observer, aName, anObject, n => observer.PerformSelector(aSelector, n, 0));
		public virtual void RemoveObserver(NSObject observer) { lock (observers) observers.RemoveAll(o => o == observer || o.Target == observer); }
		public virtual void RemoveObserver(NSObject observer, string aName, NSObject anObject) { lock (observers) observers.RemoveAll(o => (o == observer || o.Target == observer) && (aName == null || o.Name == aName) && (anObject == null || o.Sender == anObject)); }
		public virtual void RemoveObserver(NSObject observer, string aName) => RemoveObserver(observer, aName, null);
		public virtual void RemoveObservers(IEnumerable<NSObject> keys) { foreach (var k in keys ?? Array.Empty<NSObject>()) RemoveObserver(k); }
		public virtual void PostNotification(NSNotification notification)
		{
			Observer[] matching;
			lock (observers) matching = observers.Where(o => (o.Name == null || o.Name == notification.Name) && (o.Sender == null || o.Sender == notification.Object)).ToArray();
			foreach (var o in matching) o.Handler(notification);
		}
		public virtual void PostNotificationName(string aName, NSObject anObject) => PostNotification(new NSNotification(new NSString(aName), anObject));
		public virtual void PostNotificationName(string aName, NSObject anObject, NSDictionary aUserInfo) => PostNotification(new NSNotification(new NSString(aName), anObject, aUserInfo));
	}

	public class NSIndexSet : NSObject, IEnumerable<nuint>
	{
		internal readonly SortedSet<nuint> indexes = new();
		public NSIndexSet() { }
		public NSIndexSet(IntPtr handle) : base(handle) { }
		public NSIndexSet(NativeHandle handle) : base(handle) { }
		public NSIndexSet(NSCoder coder) : base(coder) { }
		protected NSIndexSet(NSObjectFlag t) : base(t) { }
		public NSIndexSet(nuint value) { indexes.Add(value); }
		public NSIndexSet(int value) { indexes.Add((nuint)value); }
		public virtual nuint Count => (nuint)indexes.Count;
		public virtual nuint FirstIndex => indexes.Count == 0 ? nuint.MaxValue : indexes.Min;
		public virtual nuint LastIndex => indexes.Count == 0 ? nuint.MaxValue : indexes.Max;
		public virtual bool Contains(nuint index) => indexes.Contains(index);
		public virtual bool Contains(NSIndexSet indexes) => indexes.All(this.indexes.Contains);
		public nuint[] ToArray() => indexes.ToArray();
		public T[] ToArray<T>() => indexes.Select(i => (T)Convert.ChangeType((ulong)i, typeof(T))).ToArray();
		public HashSet<nuint> ToHashSet() => new(indexes);
		public IEnumerator<nuint> GetEnumerator() => indexes.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => indexes.GetEnumerator();
		public static NSIndexSet FromIndex(nint index) => new NSIndexSet((nuint)index);
		public static NSIndexSet FromNSRange(NSRange indexRange) { var s = new NSIndexSet(); for (nint i = 0; i < indexRange.Length; i++) s.indexes.Add((nuint)(indexRange.Location + i)); return s; }
		public static NSIndexSet FromArray(nint[] items) { var s = new NSIndexSet(); foreach (var i in items) s.indexes.Add((nuint)i); return s; }
		public static NSIndexSet FromArray(int[] items) { var s = new NSIndexSet(); foreach (var i in items) s.indexes.Add((nuint)i); return s; }
		public static NSIndexSet FromArray(uint[] items) { var s = new NSIndexSet(); foreach (var i in items) s.indexes.Add(i); return s; }
		public static NSIndexSet FromArray(nuint[] items) { var s = new NSIndexSet(); foreach (var i in items) s.indexes.Add(i); return s; }
	}

	public delegate void EnumerateIndexSetCallback(nuint idx, ref bool stop);

	public class NSMutableIndexSet : NSIndexSet
	{
		public NSMutableIndexSet() { }
		public NSMutableIndexSet(nuint index) : base(index) { }
		public NSMutableIndexSet(NSIndexSet other) { foreach (var i in other) indexes.Add(i); }
		public virtual void Add(nuint index) => indexes.Add(index);
		public virtual void Add(NSIndexSet other) { foreach (var i in other) indexes.Add(i); }
		public virtual void Remove(nuint index) => indexes.Remove(index);
		public virtual void Clear() => indexes.Clear();
	}

	public class NSIndexPath : NSObject
	{
		nuint[] indexes = Array.Empty<nuint>();
		public NSIndexPath() { }
		public NSIndexPath(IntPtr handle) : base(handle) { }
		public virtual nint Length => indexes.Length;
		public virtual nint Section => indexes.Length > 0 ? (nint)indexes[0] : 0;
		public virtual nint Item => indexes.Length > 1 ? (nint)indexes[1] : 0;
		public virtual nuint IndexAtPosition(nint position) => position >= 0 && position < indexes.Length ? indexes[position] : nuint.MaxValue;
		public virtual nint Compare(NSIndexPath otherIndexPath)
		{
			for (int i = 0; i < Math.Min(indexes.Length, otherIndexPath.indexes.Length); i++) if (indexes[i] != otherIndexPath.indexes[i]) return indexes[i] < otherIndexPath.indexes[i] ? -1 : 1;
			return indexes.Length.CompareTo(otherIndexPath.indexes.Length);
		}
		public override bool Equals(object obj) => obj is NSIndexPath p && p.indexes.SequenceEqual(indexes);
		public override int GetHashCode() => indexes.Aggregate(17, (h, i) => h * 31 + i.GetHashCode());
		public static NSIndexPath FromIndex(nuint index) => new NSIndexPath { indexes = new[] { index } };
		public static NSIndexPath Create(params nuint[] indexes) => new NSIndexPath { indexes = (nuint[])indexes.Clone() };
		public static NSIndexPath Create(params uint[] indexes) => new NSIndexPath { indexes = indexes.Select(i => (nuint)i).ToArray() };
		public static NSIndexPath Create(params int[] indexes) => new NSIndexPath { indexes = indexes.Select(i => (nuint)i).ToArray() };
		public static NSIndexPath Create(params nint[] indexes) => new NSIndexPath { indexes = indexes.Select(i => (nuint)i).ToArray() };
	}

	public class NSSortDescriptor : NSObject
	{
		public NSSortDescriptor(string key, bool ascending) { Key = key; Ascending = ascending; }
		public NSSortDescriptor(string key, bool ascending, Selector selector) : this(key, ascending) { Selector = selector; }
		public virtual string Key { get; }
		public virtual bool Ascending { get; }
		public virtual Selector Selector { get; }
	}

	public class NSPredicate : NSObject
	{
		NSPredicate(string format) { PredicateFormat = format; }
		public virtual string PredicateFormat { get; }
		public static NSPredicate FromFormat(string predicateFormat) => new NSPredicate(predicateFormat);
		public static NSPredicate FromFormat(string predicateFormat, params NSObject[] arguments) => new NSPredicate(predicateFormat);
	}

	public class NSCoder : NSObject
	{
		public NSCoder() { }
		public NSCoder(IntPtr handle) : base(handle) { }
		protected readonly Dictionary<string, NSObject> values = new();
		public virtual void Encode(NSObject obj, string key) => values[key] = obj;
		public virtual void Encode(bool value, string key) => values[key] = NSNumber.FromBoolean(value);
		public virtual void Encode(int value, string key) => values[key] = NSNumber.FromInt32(value);
		public virtual void Encode(long value, string key) => values[key] = NSNumber.FromInt64(value);
		public virtual void Encode(double value, string key) => values[key] = NSNumber.FromDouble(value);
		public virtual bool ContainsKey(string key) => values.ContainsKey(key);
	}

	/// <summary>Archives are kept in this process: the data carries a key to the archived object.</summary>
	public class NSKeyedArchiver : NSCoder
	{
		static readonly Dictionary<string, NSObject> archived = new();
		internal static NSObject Lookup(NSData data) { if (data == null) return null; lock (archived) return archived.TryGetValue(data.ToString(), out var o) ? o : null; }
		public static NSData ArchivedDataWithRootObject(NSObject root)
		{
			var key = "NSKeyedArchive:" + Guid.NewGuid().ToString("N");
			lock (archived) archived[key] = root;
			return NSData.FromString(key);
		}
		public static NSData GetArchivedData(NSObject obj, bool requiringSecureCoding, out NSError error) { error = null; return ArchivedDataWithRootObject(obj); }
		public static NSData GetArchivedData(NSObject obj) => ArchivedDataWithRootObject(obj);
	}

	public class NSKeyedUnarchiver : NSCoder
	{
		public static NSObject UnarchiveObject(NSData data) => NSKeyedArchiver.Lookup(data);
		public static NSObject UnarchiveObject(string file) => null;
		public static NSObject GetUnarchivedObject(Class cls, NSData data, out NSError error) { error = null; return NSKeyedArchiver.Lookup(data); }
		public static NSObject GetUnarchivedObject(NSSet<Class> classes, NSData data, out NSError error) { error = null; return NSKeyedArchiver.Lookup(data); }
	}

	public class NSFileAttributes
	{
		public NSFileAttributes() { }
		public ulong? Size { get; set; }
		public NSDate ModificationDate { get; set; }
		public NSDate CreationDate { get; set; }
		public short? PosixPermissions { get; set; }
		public string Type { get; set; }
		public bool? Immutable { get; set; }
	}

	/// <summary>File operations on this machine's file system.</summary>
	public class NSFileManager : NSObject
	{
		public static NSFileManager DefaultManager { get; } = new NSFileManager();
		public virtual bool FileExists(string path) => File.Exists(path) || Directory.Exists(path);
		public virtual bool FileExists(string path, ref bool isDirectory) { isDirectory = Directory.Exists(path); return isDirectory || File.Exists(path); }
		public virtual bool IsExecutableFile(string path) => File.Exists(path) && (OperatingSystem.IsWindows() || File.GetUnixFileMode(path).HasFlag(UnixFileMode.UserExecute));
		public virtual bool CreateDirectory(string path, bool createIntermediates, NSDictionary attributes, out NSError error) { error = null; Directory.CreateDirectory(path); return true; }
		public virtual bool CreateDirectory(string path, bool createIntermediates, NSDictionary attributes) => CreateDirectory(path, createIntermediates, attributes, out _);
		public virtual bool CreateFile(string path, NSData data, NSDictionary attr) { File.WriteAllBytes(path, data?.ToArray() ?? Array.Empty<byte>()); return true; }
		public virtual bool Remove(string path, out NSError error) => Do(() => { if (Directory.Exists(path)) Directory.Delete(path, true); else File.Delete(path); }, out error);
		public virtual bool Remove(NSUrl url, out NSError error) => Remove(url.Path, out error);
		public virtual bool Copy(string srcPath, string dstPath, out NSError error) => Do(() => File.Copy(srcPath, dstPath), out error);
		public virtual bool Copy(NSUrl srcUrl, NSUrl dstUrl, out NSError error) => Copy(srcUrl.Path, dstUrl.Path, out error);
		public virtual bool Move(string srcPath, string dstPath, out NSError error) => Do(() => { if (Directory.Exists(srcPath)) Directory.Move(srcPath, dstPath); else File.Move(srcPath, dstPath); }, out error);
		public virtual bool Move(NSUrl srcUrl, NSUrl dstUrl, out NSError error) => Move(srcUrl.Path, dstUrl.Path, out error);
		public virtual bool TrashItem(NSUrl url, out NSUrl resultingItemUrl, out NSError error) { resultingItemUrl = null; return Remove(url, out error); }
		public virtual NSFileAttributes GetAttributes(string path, out NSError error)
		{
			error = null;
			if (!FileExists(path)) { error = new NSError(NSError.CocoaErrorDomain, 260); return null; }
			var info = new FileInfo(path);
			return new NSFileAttributes { Size = File.Exists(path) ? (ulong)info.Length : 0, ModificationDate = (NSDate)info.LastWriteTimeUtc, CreationDate = (NSDate)info.CreationTimeUtc, PosixPermissions = OperatingSystem.IsWindows() ? null : (short)File.GetUnixFileMode(path) };
		}
		public virtual NSFileAttributes GetAttributes(string path) => GetAttributes(path, out _);
		public virtual bool SetAttributes(NSFileAttributes attributes, string path, out NSError error)
			=> Do(() => { if (attributes.PosixPermissions is short p && !OperatingSystem.IsWindows()) File.SetUnixFileMode(path, (UnixFileMode)p); }, out error);
		public virtual bool SetAttributes(NSFileAttributes attributes, string path) => SetAttributes(attributes, path, out _);
		public virtual NSUrl GetUrl(NSSearchPathDirectory directory, NSSearchPathDomain domain, NSUrl appropriateForUrl, bool shouldCreate, out NSError error)
		{
			error = null;
			var path = NSSearchPath.GetDirectories(directory, domain).FirstOrDefault();
			if (path != null && shouldCreate) Directory.CreateDirectory(path);
			return path == null ? null : NSUrl.FromFilename(path);
		}
		static bool Do(Action a, out NSError error)
		{
			try { a(); error = null; return true; }
			catch (Exception e) { error = new NSError(NSError.CocoaErrorDomain, e.HResult, NSDictionary.FromObjectAndKey(new NSString(e.Message), NSError.LocalizedDescriptionKey)); return false; }
		}
	}

	/// <summary>The user's folders, found under the home directory.</summary>
	public static class NSSearchPath
	{
		public static string[] GetDirectories(NSSearchPathDirectory directory, NSSearchPathDomain domainMask, bool expandTilde = true)
		{
			var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			var dir = directory switch
			{
				NSSearchPathDirectory.DocumentDirectory => Path.Combine(home, "Documents"),
				NSSearchPathDirectory.DesktopDirectory => Path.Combine(home, "Desktop"),
				NSSearchPathDirectory.DownloadsDirectory => Path.Combine(home, "Downloads"),
				NSSearchPathDirectory.MusicDirectory => Path.Combine(home, "Music"),
				NSSearchPathDirectory.PicturesDirectory => Path.Combine(home, "Pictures"),
				NSSearchPathDirectory.MoviesDirectory => Path.Combine(home, "Movies"),
				NSSearchPathDirectory.UserDirectory => Path.GetDirectoryName(home),
				NSSearchPathDirectory.ApplicationSupportDirectory => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				NSSearchPathDirectory.CachesDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Caches"),
				_ => home,
			};
			return new[] { dir };
		}
	}

	public class NSFileHandle : NSObject
	{
		readonly Stream stream;
		NSFileHandle(Stream stream) { this.stream = stream; }
		public NSFileHandle(IntPtr handle) : base(handle) { }
		public static readonly NSString ReadCompletionNotification = new NSString("NSFileHandleReadCompletionNotification");
		public static NSFileHandle OpenRead(string path) => File.Exists(path) ? new NSFileHandle(File.OpenRead(path)) : null;
		internal static NSFileHandle FromStream(Stream stream) => new NSFileHandle(stream);
		public virtual NSData ReadDataToEndOfFile() { if (stream == null) return new NSData(); using var ms = new MemoryStream(); stream.CopyTo(ms); return NSData.FromArray(ms.ToArray()); }
		public virtual NSData ReadDataOfLength(nuint length) { var b = new byte[(int)length]; int n = stream?.Read(b, 0, b.Length) ?? 0; return NSData.FromArray(b.Take(n).ToArray()); }
		public virtual NSData AvailableData() => ReadDataToEndOfFile();
		/// <summary>Reads what is there and posts ReadCompletionNotification with it, as the run loop would.</summary>
		public virtual void ReadInBackground()
		{
			var data = ReadDataToEndOfFile();
			NSNotificationCenter.DefaultCenter.PostNotification(new NSNotification(ReadCompletionNotification, this, NSDictionary.FromObjectAndKey(data, new NSString("NSFileHandleNotificationDataItem"))));
		}
		public virtual void Seek(ulong offset, out NSError error) { error = null; stream?.Seek((long)offset, SeekOrigin.Begin); }
		public virtual NSData Read(nuint length, ref NSError error) => ReadDataOfLength(length);
		protected override void Dispose(bool disposing) { if (disposing) stream?.Dispose(); base.Dispose(disposing); }
	}

	public class NSPipe : NSObject
	{
		readonly MemoryStream buffer = new();
		public static NSPipe Create() => new NSPipe();
		public virtual NSFileHandle ReadHandle => NSFileHandle.FromStream(new MemoryStream(buffer.ToArray(), false));
		internal Stream Buffer => buffer;
	}

	/// <summary>Runs a program of this machine, as Process does.</summary>
	public class NSTask : NSObject
	{
		Process process;
		public static readonly NSString DidTerminateNotification = new NSString("NSTaskDidTerminateNotification");
		public static readonly NSString NSTaskDidTerminateNotification = DidTerminateNotification;
		public virtual string LaunchPath { get; set; }
		public virtual string[] Arguments { get; set; } = Array.Empty<string>();
		public virtual NSDictionary Environment { get; set; }
		public virtual string CurrentDirectoryPath { get; set; }
		public virtual NSObject StandardInput { get; set; }
		public virtual NSObject StandardOutput { get; set; }
		public virtual NSObject StandardError { get; set; }
		public virtual int ProcessIdentifier => process?.Id ?? 0;
		public virtual bool IsRunning => process != null && !process.HasExited;
		public virtual void Launch()
		{
			var psi = new ProcessStartInfo(LaunchPath) { UseShellExecute = false, RedirectStandardOutput = StandardOutput is NSPipe, RedirectStandardError = StandardError is NSPipe, WorkingDirectory = CurrentDirectoryPath ?? "" };
			foreach (var a in Arguments) psi.ArgumentList.Add(a);
			if (Environment != null) foreach (var kv in Environment) psi.Environment[kv.Key.ToString()] = kv.Value?.ToString();
			process = new Process { StartInfo = psi, EnableRaisingEvents = true };
			process.Exited += (s, e) => NSNotificationCenter.DefaultCenter.PostNotification(new NSNotification(DidTerminateNotification, this));
			process.Start();
			if (StandardOutput is NSPipe o) process.StandardOutput.BaseStream.CopyToAsync(o.Buffer);
			if (StandardError is NSPipe r) process.StandardError.BaseStream.CopyToAsync(r.Buffer);
		}
		public virtual void Terminate() { try { process?.Kill(); } catch (InvalidOperationException) { } }
		public virtual void Interrupt() => Terminate();
	}

	public class NSProcessInfo : NSObject
	{
		public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();
		public virtual int ProcessIdentifier => System.Environment.ProcessId;
		public virtual string ProcessName => Process.GetCurrentProcess().ProcessName;
		public virtual string[] Arguments => System.Environment.GetCommandLineArgs();
		public virtual NSDictionary Environment { get { var d = new NSMutableDictionary(); foreach (DictionaryEntry e in System.Environment.GetEnvironmentVariables()) d.Add(new NSString((string)e.Key), new NSString((string)e.Value)); return d; } }
		public virtual string HostName => System.Environment.MachineName;
		public virtual nint ProcessorCount => System.Environment.ProcessorCount;
	}

	[Flags] public enum NSActivityOptions : ulong { IdleDisplaySleepDisabled = 1uL << 40, IdleSystemSleepDisabled = 1uL << 20, SuddenTerminationDisabled = 1uL << 14, UserInitiated = 0x00FFFFFF | IdleSystemSleepDisabled, Background = 0xFF }

	public class NSThread : NSObject
	{
		static readonly int mainThreadId = Environment.CurrentManagedThreadId;
		public static NSThread Current => new NSThread();
		public static NSThread MainThread => new NSThread();
		/// <summary>The thread that runs NSApplication.Main; before it runs, the thread that first used Foundation.</summary>
		public static bool IsMain => MainLoop.Started ? MainLoop.IsMainThread : Environment.CurrentManagedThreadId == mainThreadId;
		public virtual bool IsMainThread => IsMain;
		public virtual string Name { get; set; }
	}

	/// <summary>A timer scheduled on the main thread fires in its run loop (MainLoop) once NSApplication.Main has begun;
	/// one scheduled elsewhere or before, on the thread pool.</summary>
	public class NSTimer : NSObject
	{
		System.Threading.Timer timer;
		bool scheduled;
		NSTimer(TimeSpan interval, bool repeats, Action<NSTimer> block)
		{
			TimeInterval = interval.TotalSeconds;
			if (MainLoop.Started && MainLoop.IsMainThread)
			{
				scheduled = true;
				void Tick() { if (!scheduled) return; if (repeats) MainLoop.Post(Tick, interval); else Invalidate(); block(this); }
				MainLoop.Post(Tick, interval);
			}
			else
			{
				timer = new System.Threading.Timer(_ => { if (!repeats) Invalidate(); block(this); }, null, interval, repeats ? interval : Timeout.InfiniteTimeSpan);
			}
		}
		public virtual double TimeInterval { get; }
		public virtual double Tolerance { get; set; }
		public virtual bool IsValid => timer != null || scheduled;
		public virtual NSObject UserInfo { get; private set; }
		public virtual void Invalidate() { timer?.Dispose(); timer = null; scheduled = false; }
		public virtual void Fire() { }
		public static NSTimer CreateScheduledTimer(double seconds, NSObject target, Selector selector, NSObject userInfo, bool repeats)
			=> new NSTimer(TimeSpan.FromSeconds(seconds), repeats, t => target.PerformSelector(selector, t, 0)) { UserInfo = userInfo };
		public static NSTimer CreateScheduledTimer(double interval, bool repeats, Action<NSTimer> block) => new NSTimer(TimeSpan.FromSeconds(interval), repeats, block);
		public static NSTimer CreateScheduledTimer(TimeSpan when, Action<NSTimer> action) => new NSTimer(when, false, action);
		public static NSTimer CreateScheduledTimer(double seconds, Action<NSTimer> action) => new NSTimer(TimeSpan.FromSeconds(seconds), false, action);
		public static NSTimer CreateRepeatingScheduledTimer(double seconds, Action<NSTimer> action) => new NSTimer(TimeSpan.FromSeconds(seconds), true, action);
		public static NSTimer CreateRepeatingScheduledTimer(TimeSpan when, Action<NSTimer> action) => new NSTimer(when, true, action);
	}

	public class NSRunLoop : NSObject
	{
		public static NSRunLoop Main { get; } = new NSRunLoop();
		public static NSRunLoop Current => Main;
		/// <summary>No sources to run here: waits out the given time.</summary>
		public virtual void RunUntil(NSDate date) { var d = ((DateTime)date - DateTime.UtcNow).TotalMilliseconds; if (d > 0) Thread.Sleep((int)Math.Min(d, 100)); }
		public virtual bool RunUntil(NSRunLoopMode mode, NSDate limitDate) { RunUntil(limitDate); return false; }
		public virtual void Run() { }
	}

	public class NSOperationQueue : NSObject
	{
		public static NSOperationQueue MainQueue { get; } = new NSOperationQueue();
		public static NSOperationQueue CurrentQueue => MainQueue;
		public virtual string Name { get; set; }
	}

	public class NSAutoreleasePool : NSObject { }

	public class NSZone : NSObject { public NSZone(IntPtr handle) : base(handle) { } }

	public class NSAttributedString : NSObject
	{
		protected string text = "";
		readonly NSDictionary attributes;
		public NSAttributedString() { }
		public NSAttributedString(IntPtr handle) : base(handle) { }
		public NSAttributedString(NativeHandle handle) : base(handle) { }
		public NSAttributedString(NSCoder coder) : base(coder) { }
		protected NSAttributedString(NSObjectFlag t) : base(t) { }
		public NSAttributedString(string str) { text = str ?? ""; }
		public NSAttributedString(string str, NSDictionary attributes) : this(str) { this.attributes = attributes; }
		public NSAttributedString(string str, AppKit.NSStringAttributes attributes) : this(str, attributes?.Dictionary) { }
		public NSAttributedString(string str, CoreText.CTStringAttributes attributes) : this(str, attributes?.Dictionary) { }
		public NSAttributedString(string str, AppKit.NSFont font = null, AppKit.NSColor foregroundColor = null, AppKit.NSColor backgroundColor = null, AppKit.NSColor strokeColor = null, AppKit.NSColor underlineColor = null, AppKit.NSParagraphStyle paragraphStyle = null)
			: this(str, new AppKit.NSStringAttributes { Font = font, ForegroundColor = foregroundColor, BackgroundColor = backgroundColor, StrokeColor = strokeColor, ParagraphStyle = paragraphStyle }) { }
		public NSAttributedString(NSData data, NSAttributedStringDocumentAttributes options, out NSDictionary docAttributes, ref NSError error) { docAttributes = new NSDictionary(); text = data?.ToString() ?? ""; }
		public NSAttributedString(NSData data, out NSDictionary docAttributes) { docAttributes = new NSDictionary(); text = data?.ToString() ?? ""; }
		public virtual string Value => text;
		public virtual nint Length => Value.Length;
		public virtual NSDictionary GetAttributes(nint location, out NSRange effectiveRange) { effectiveRange = new NSRange(0, Length); return attributes ?? new NSDictionary(); }
		public virtual NSAttributedString Substring(nint start, nint len) => new NSAttributedString(Value.Substring((int)start, (int)len), attributes);
		/// <summary>No text layout here: a size is the text's length at the font's width.</summary>
		public virtual CoreGraphics.CGSize Size => TextSize(Value, attributes);
		public virtual CoreGraphics.CGRect BoundingRectWithSize(CoreGraphics.CGSize size, NSStringDrawingOptions options) => new CoreGraphics.CGRect(CoreGraphics.CGPoint.Empty, Size);
		public virtual void DrawString(CoreGraphics.CGPoint point) { }
		public virtual void DrawString(CoreGraphics.CGRect rect) { }
		public virtual void DrawString(CoreGraphics.CGRect rect, NSStringDrawingOptions options) { }
		public virtual NSData GetRtf(NSRange range, NSDictionary options) => NSData.FromString(Value);
		public NSData GetRtf(NSRange range, NSAttributedStringDocumentAttributes options) => GetRtf(range, options?.Dictionary);
		public virtual string ExportToString() => Value;
		public override string ToString() => Value;
		internal static CoreGraphics.CGSize TextSize(string text, NSDictionary attributes)
		{
			var size = (attributes?[AppKit.NSStringAttributeKey.Font] as AppKit.NSFont)?.PointSize ?? AppKit.NSFont.SystemFontSize;
			var lines = (text ?? "").Split('\n');
			return new CoreGraphics.CGSize(lines.Max(l => l.Length) * size * 0.6f, lines.Length * size * 1.2f);
		}
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString() { }
		public NSMutableAttributedString(IntPtr handle) : base(handle) { }
		public NSMutableAttributedString(string str) : base(str) { }
		public NSMutableAttributedString(string str, NSDictionary attributes) : base(str, attributes) { }
		public NSMutableAttributedString(NSAttributedString attrStr) : base(attrStr?.Value) { }
		public NSMutableAttributedString(string str, AppKit.NSStringAttributes attributes) : base(str, attributes) { }
		public virtual NSMutableString MutableString => new NSMutableString(Value);
		public virtual void Append(NSAttributedString attrString) => text += attrString?.Value;
		public virtual void Append(NSAttributedString attrString, params object[] attributes) => Append(attrString);
		public virtual void SetString(NSAttributedString attrString) => text = attrString?.Value ?? "";
		public virtual void Replace(NSRange range, string value) => text = text.Remove((int)range.Location, (int)range.Length).Insert((int)range.Location, value ?? "");
		public virtual void DeleteRange(NSRange range) => Replace(range, "");
		public virtual void AddAttribute(NSString attributeName, NSObject value, NSRange range) { }
		public virtual void SetAttributes(NSDictionary attrs, NSRange range) { }
		public virtual void RemoveAttribute(string name, NSRange range) { }
	}

	public class NSAttributedStringDocumentAttributes : DictionaryContainer
	{
		public NSAttributedStringDocumentAttributes() { }
		public NSAttributedStringDocumentAttributes(NSDictionary dictionary) : base(dictionary) { }
		public NSDocumentType DocumentType { get => (NSDocumentType)(Get<NSNumber>(new NSString("DocumentType"))?.Int64Value ?? 0); set => Set(new NSString("DocumentType"), new NSNumber((long)value)); }
	}

	/// <summary>A typed view over an NSDictionary.</summary>
	public abstract class DictionaryContainer
	{
		protected DictionaryContainer() { Dictionary = new NSMutableDictionary(); }
		protected DictionaryContainer(NSDictionary dictionary) { Dictionary = dictionary as NSMutableDictionary ?? NSMutableDictionary.FromDictionary(dictionary ?? new NSDictionary()); }
		public NSDictionary Dictionary { get; }
		protected T Get<T>(NSString key) where T : NSObject => Dictionary[key] as T;
		protected void Set(NSString key, NSObject value) { if (value == null) ((NSMutableDictionary)Dictionary).Remove(key); else ((NSMutableDictionary)Dictionary).Add(key, value); }
	}

	public class NSValueTransformer : NSObject
	{
		static readonly Dictionary<string, NSValueTransformer> named = new();
		public NSValueTransformer() { }
		public NSValueTransformer(IntPtr handle) : base(handle) { }
		public NSValueTransformer(NativeHandle handle) : base(handle) { }
		public NSValueTransformer(NSCoder coder) : base(coder) { }
		protected NSValueTransformer(NSObjectFlag t) : base(t) { }
		public virtual NSObject TransformedValue(NSObject value) => value;
		public virtual NSObject ReverseTransformedValue(NSObject value) => value;
		public static readonly NSString NegateBooleanTransformerName = new NSString("NSNegateBoolean");
	}

	public class NSFormatter : NSObject
	{
		public NSFormatter() { }
		public NSFormatter(IntPtr handle) : base(handle) { }
		public NSFormatter(NativeHandle handle) : base(handle) { }
		public NSFormatter(NSCoder coder) : base(coder) { }
		protected NSFormatter(NSObjectFlag t) : base(t) { }
		public virtual string StringFor(NSObject value) => value?.ToString();
		public virtual string EditingStringFor(NSObject value) => StringFor(value);
		public virtual bool GetObjectValue(out NSObject obj, string str, out NSString error) { obj = new NSString(str); error = null; return true; }
		public virtual bool IsPartialStringValid(string partialString, out string newString, out NSString error) { newString = null; error = null; return true; }
		public virtual bool IsPartialStringValid(ref string partialString, out NSRange proposedSelRange, string origString, NSRange origSelRange, out string error) { proposedSelRange = origSelRange; error = null; return true; }
	}

	public class NSNumberFormatter : NSFormatter
	{
		public NSNumberFormatter() { }
		public NSNumberFormatter(IntPtr handle) : base(handle) { }
		public NSNumberFormatter(NativeHandle handle) : base(handle) { }
		public NSNumberFormatter(NSCoder coder) : base(coder) { }
		protected NSNumberFormatter(NSObjectFlag t) : base(t) { }
		public virtual NSNumber Minimum { get; set; }
		public virtual NSNumber Maximum { get; set; }
		public virtual string StringFromNumber(NSNumber number) => number?.StringValue;
		public override string StringFor(NSObject value) => value is NSNumber n ? StringFromNumber(n) : value?.ToString();
		public override bool IsPartialStringValid(string partialString, out string newString, out NSString error)
		{
			newString = null; error = null;
			if (string.IsNullOrEmpty(partialString)) return true;
			if (!double.TryParse(partialString, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return false;
			return (Minimum == null || d >= Minimum.DoubleValue) && (Maximum == null || d <= Maximum.DoubleValue);
		}
	}

	public enum NSNumberFormatterStyle : ulong { None, Decimal, Currency, Percent, Scientific, SpellOut }

	/// <summary>No Objective-C distributed objects here: a connection keeps its settings, and a root proxy
	/// is found only for a name registered in this process.</summary>
	public class NSConnection : NSObject
	{
		static readonly Dictionary<string, NSConnection> registered = new();
		public NSConnection() { }
		public NSConnection(IntPtr handle) : base(handle) { }
		public virtual NSObject RootObject { get; set; }
		public virtual double RequestTimeout { get; set; }
		public virtual double ReplyTimeout { get; set; }
		public virtual bool IsValid { get; private set; } = true;
		public virtual bool RegisterName(string name) { lock (registered) { if (registered.ContainsKey(name)) return false; registered[name] = this; return true; } }
		public virtual void RunInNewThread() { }
		public virtual void Invalidate() { IsValid = false; lock (registered) foreach (var k in registered.Where(kv => kv.Value == this).Select(kv => kv.Key).ToArray()) registered.Remove(k); }
		public static NSConnection Create(NSPort receivePort, NSPort sendPort) => new NSConnection();
		public static NSConnection CreateService(string name, NSObject root) { var c = new NSConnection { RootObject = root }; return c.RegisterName(name) ? c : null; }
		public static NSConnection LookupService(string name) { lock (registered) return registered.TryGetValue(name, out var c) ? c : null; }
		public static TProxy GetRootProxy<TProxy>(string name, string hostName) where TProxy : NSObject => LookupService(name)?.RootObject as TProxy;
		public static TProxy GetRootProxy<TProxy>(string name, string hostName, NSPortNameServer server) where TProxy : NSObject => GetRootProxy<TProxy>(name, hostName);
		public static NSObject GetRootProxy(string name, string hostName) => LookupService(name)?.RootObject;
	}

	public class NSDistantObject : NSObject { internal NSDistantObject(NSObject target) { Target = target; } public NSObject Target { get; } }
	public class NSPortNameServer : NSObject { }

	public class NSPort : NSObject
	{
		public static NSPort Create() => new NSPort();
		public virtual void Invalidate() { }
	}

	public class NSAppleEventDescriptor : NSObject
	{
		readonly List<NSAppleEventDescriptor> items = new();
		readonly Dictionary<uint, NSAppleEventDescriptor> keywords = new();
		public NSAppleEventDescriptor() { }
		public NSAppleEventDescriptor(IntPtr handle) : base(handle) { }
		/// <summary>A list or record descriptor starts empty.</summary>
		public NSAppleEventDescriptor(NSAppleEventDescriptorType type) { }
		/// <summary>The value's bytes (its text as UTF-8); null for a descriptor that holds no value.</summary>
		public virtual NSData Data => StringValue == null ? null : NSData.FromString(StringValue);
		public virtual string StringValue { get; private set; }
		public virtual bool BooleanValue { get; private set; }
		public virtual int Int32Value { get; private set; }
		public virtual nint NumberOfItems => items.Count;
		public virtual NSAppleEventDescriptor DescriptorAtIndex(nint index) => index >= 1 && index <= items.Count ? items[(int)index - 1] : null;
		public virtual void InsertDescriptoratIndex(NSAppleEventDescriptor descriptor, nint index) => items.Insert((int)Math.Clamp(index - 1, 0, items.Count), descriptor);
		public virtual NSAppleEventDescriptor DescriptorForKeyword(uint keyword) => keywords.TryGetValue(keyword, out var d) ? d : null;
		public static NSAppleEventDescriptor DescriptorWithString(string str) => new NSAppleEventDescriptor { StringValue = str };
		public static NSAppleEventDescriptor DescriptorWithBoolean(bool boolean) => new NSAppleEventDescriptor { BooleanValue = boolean, StringValue = boolean ? "true" : "false" };
		public static NSAppleEventDescriptor DescriptorWithInt32(int signedInt) => new NSAppleEventDescriptor { Int32Value = signedInt, StringValue = signedInt.ToString(CultureInfo.InvariantCulture) };
	}

	public enum AEEventClass : uint { AppleEvent = 0x61657674, Internet = 0x4755524c }
	public enum AEEventID : uint { QuitApplication = 0x71756974, GetUrl = 0x4755524c, OpenApplication = 0x6f617070, ReopenApplication = 0x72617070 }

	public class NSAppleEventManager : NSObject
	{
		public static NSAppleEventManager SharedAppleEventManager { get; } = new NSAppleEventManager();
		public virtual void SetEventHandler(NSObject handler, Selector handleEventSelector, AEEventClass eventClass, AEEventID eventID) { }
	}

	/// <summary>
	/// No AppleScript engine or scripted application (the terminal application among them) is here: executing a
	/// script records its source in Executed, in order, and answers an empty reply, doing nothing else.
	/// </summary>
	public class NSAppleScript : NSObject
	{
		static readonly List<string> executed = new();
		public NSAppleScript(string source) { Source = source; }
		public virtual string Source { get; }
		/// <summary>The sources of the scripts executed so far.</summary>
		public static string[] Executed { get { lock (executed) return executed.ToArray(); } }
		public virtual NSAppleEventDescriptor ExecuteAndReturnError(out NSDictionary errorInfo)
		{
			lock (executed) executed.Add(Source);
			errorInfo = null;
			return new NSAppleEventDescriptor();
		}
	}

	public class NSUserNotificationCenter : NSObject
	{
		public static NSUserNotificationCenter DefaultUserNotificationCenter { get; } = new NSUserNotificationCenter();
		public event EventHandler<UNCDidActivateNotificationEventArgs> DidActivateNotification;
		public Func<NSUserNotificationCenter, NSUserNotification, bool> ShouldPresentNotification { get; set; }
		public virtual NSObject Delegate { get; set; }
		// No notification banner here: a delivered notification is kept in the delivered list.
		readonly List<NSUserNotification> delivered = new List<NSUserNotification>();
		public virtual NSUserNotification[] DeliveredNotifications => delivered.ToArray();
		public virtual void DeliverNotification(NSUserNotification notification) => delivered.Add(notification);
	}

	public class NSUserNotification : NSObject
	{
		public virtual string Title { get; set; }
		public virtual string Subtitle { get; set; }
		public virtual string InformativeText { get; set; }
		public virtual string Identifier { get; set; }
		public virtual NSDictionary UserInfo { get; set; }
	}

	public class UNCDidDeliverNotificationEventArgs : EventArgs { public UNCDidDeliverNotificationEventArgs(NSUserNotification notification) { Notification = notification; } public NSUserNotification Notification { get; } }
	public class UNCDidActivateNotificationEventArgs : EventArgs { public UNCDidActivateNotificationEventArgs(NSUserNotification notification) { Notification = notification; } public NSUserNotification Notification { get; } }

	public interface INSUrlSessionDelegate : INativeObject { }
	public interface INSUrlSessionTaskDelegate : INSUrlSessionDelegate { }
	public interface INSUrlSessionDataDelegate : INSUrlSessionTaskDelegate { }
	public interface INSUrlProtocolClient : INativeObject
	{
		void ReceivedResponse(NSUrlProtocol protocol, NSUrlResponse response, NSUrlCacheStoragePolicy policy);
		void DataLoaded(NSUrlProtocol protocol, NSData data);
		void FinishedLoading(NSUrlProtocol protocol);
		void FailedWithError(NSUrlProtocol protocol, NSError error);
	}
	public interface INSUrlAuthenticationChallengeSender : INativeObject
	{
		void UseCredential(NSUrlCredential credential, NSUrlAuthenticationChallenge challenge);
		void ContinueWithoutCredential(NSUrlAuthenticationChallenge challenge);
		void CancelAuthenticationChallenge(NSUrlAuthenticationChallenge challenge);
		void PerformDefaultHandling(NSUrlAuthenticationChallenge challenge);
		void RejectProtectionSpaceAndContinue(NSUrlAuthenticationChallenge challenge);
	}

	public enum NSSearchPathDirectory : ulong { ApplicationDirectory = 1, DemoApplicationDirectory, DeveloperApplicationDirectory, AdminApplicationDirectory, LibraryDirectory, DeveloperDirectory, UserDirectory, DocumentationDirectory, DocumentDirectory, CoreServiceDirectory, AutosavedInformationDirectory, DesktopDirectory, CachesDirectory, ApplicationSupportDirectory, DownloadsDirectory = 15, MoviesDirectory = 17, MusicDirectory, PicturesDirectory }
	[Flags] public enum NSSearchPathDomain : ulong { None = 0, User = 1, Local = 2, Network = 4, System = 8, All = 0xffff }
	public enum NSRunLoopMode : long { Default, Common, EventTracking, ModalPanel }
	public enum NSUrlCacheStoragePolicy : ulong { Allowed, AllowedInMemoryOnly, NotAllowed }
	public enum NSUrlCredentialPersistence : ulong { None, ForSession, Permanent, Synchronizable }
	public enum NSUrlRequestCachePolicy : ulong { UseProtocolCachePolicy = 0, ReloadIgnoringLocalCacheData = 1, ReloadIgnoringLocalAndRemoteCacheData = 4, ReturnCacheDataElseLoad = 2, ReturnCacheDataDoNotLoad = 3 }
	public enum NSUrlSessionAuthChallengeDisposition : long { UseCredential, PerformDefaultHandling, CancelAuthenticationChallenge, RejectProtectionSpace }
	public enum NSUrlSessionResponseDisposition : long { Cancel, Allow, BecomeDownload, BecomeStream }
	public enum NSUrlSessionTaskState : long { Running, Suspended, Canceling, Completed }
	public enum NSDocumentType : long { Unknown = -1, PlainText, RTF, RTFD, HTML, MacSimpleText, DocFormat, WordML, OfficeOpenXml, WebArchive, OpenDocument }
	[Flags] public enum NSStringDrawingOptions : long { UsesLineFragmentOrigin = 1, UsesFontLeading = 2, UsesDeviceMetrics = 8, TruncatesLastVisibleLine = 32 }
	public enum NSAppleEventDescriptorType : long { Record, List }
}

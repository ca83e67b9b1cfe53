// Stand-in for macOS's Foundation framework: the types and members the macOS code calls. Values live
// in managed memory (NSString holds a string, NSArray and NSDictionary their items, NSUserDefaults
// its values); nothing reaches a native runtime.
using System.Collections;
using System.Text;
using CoreGraphics;
using ObjCRuntime;

namespace Foundation
{
	public class NSString : NSObject, IComparable<NSString>
	{
		public static readonly NSString Empty = new NSString("");
		readonly string value;
		public NSString() { value = ""; }
		public NSString(string value) { this.value = value ?? ""; }
		public NSString ExpandTildeInPath() => new NSString(value.StartsWith("~") ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + value.Substring(1) : value);
		public NSString(IntPtr handle) : base(handle) { value = ""; }
		public NSString(NativeHandle handle) : base(handle) { value = ""; }
		public NSString(NSCoder coder) : base(coder) { value = ""; }
		public NSString(NSData data, NSStringEncoding encoding) { value = data == null ? "" : Encoding.UTF8.GetString(data.ToArray()); }
		protected NSString(NSObjectFlag t) : base(t) { value = ""; }
		public nint Length => value.Length;
		public override string ToString() => value;
		public override string Description => value;
		public override bool Equals(object obj) => obj is NSString s ? s.value == value : obj is string t && t == value;
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(NSString other) => string.CompareOrdinal(value, other?.value);
		public static bool operator ==(NSString a, NSString b) => a is null ? b is null : a.Equals(b);
		public static bool operator !=(NSString a, NSString b) => !(a == b);
		public static implicit operator string(NSString s) => s?.value;
		public static explicit operator NSString(string s) => s == null ? null : new NSString(s);
		public static IntPtr CreateNative(string str) => str == null ? IntPtr.Zero : new NSString(str).Retain().Handle;
		public static IntPtr CreateNative(string str, bool autorelease) => CreateNative(str);
		public static void ReleaseNative(IntPtr handle) { }
		public static string FromHandle(IntPtr handle) => (Runtime.GetNSObject(handle) as NSString)?.value;
		public static NSString FromData(NSData data, NSStringEncoding encoding) => data == null ? null : new NSString(Encoding.UTF8.GetString(data.ToArray()));
		public NSData Encode(NSStringEncoding enc, bool allowLossyConversion = false) => NSData.FromString(value);
		public NSComparisonResult Compare(NSString aString) => (NSComparisonResult)Math.Sign(string.CompareOrdinal(value, aString?.value));
		public NSComparisonResult Compare(NSString aString, NSStringCompareOptions mask) => mask.HasFlag(NSStringCompareOptions.CaseInsensitiveSearch) ? (NSComparisonResult)Math.Sign(string.Compare(value, aString?.value, StringComparison.OrdinalIgnoreCase)) : Compare(aString);
		public string CreateStringByAddingPercentEscapes(NSStringEncoding encoding) => string.Join("/", value.Split('/').Select(Uri.EscapeDataString));
		public NSString Replace(NSRange range, NSString newValue) => new NSString(value.Remove((int)range.Location, (int)range.Length).Insert((int)range.Location, newValue?.value ?? ""));
		public NSRange LineRangeForRange(NSRange range)
		{
			int start = (int)Math.Min(range.Location, value.Length);
			int s = start == 0 ? 0 : value.LastIndexOf('\n', start - 1) + 1;
			int e = value.IndexOf('\n', (int)Math.Min(start + range.Length, value.Length));
			e = e < 0 ? value.Length : e + 1;
			return new NSRange(s, e - s);
		}
		// Nothing is drawn here; a size is the text's length at the font's width.
		public CGSize StringSize(NSDictionary attributes) => NSAttributedString.TextSize(value, attributes);
		public CGSize StringSize(AppKit.NSStringAttributes attributes) => StringSize(attributes?.Dictionary);
		public CGRect BoundingRectWithSize(CGSize size, NSStringDrawingOptions options, NSDictionary attributes) => new CGRect(CGPoint.Empty, StringSize(attributes));
		public void DrawString(CGPoint point, NSDictionary attributes) { }
		public void DrawString(CGPoint point, AppKit.NSStringAttributes attributes) { }
		public void DrawString(CGRect rect, NSDictionary attributes) { }
		public void DrawInRect(CGRect rect, NSDictionary attributes) { }
		public void DrawInRect(CGRect rect, AppKit.NSStringAttributes attributes) { }
	}

	public class NSMutableString : NSString
	{
		public NSMutableString() { }
		public NSMutableString(string value) : base(value) { }
	}

	public enum NSStringEncoding : ulong { ASCIIStringEncoding = 1, UTF8 = 4, Unicode = 10 }
	[Flags] public enum NSStringCompareOptions : ulong { CaseInsensitiveSearch = 1, LiteralSearch = 2, BackwardsSearch = 4, NumericSearch = 64 }
	public enum NSComparisonResult : long { Ascending = -1, Same = 0, Descending = 1 }

	public struct NSRange
	{
		public static readonly nint NotFound = nint.MaxValue;
		public nint Location;
		public nint Length;
		public NSRange(nint start, nint len) { Location = start; Length = len; }
		public NSRange(int start, int len) { Location = start; Length = len; }
	}

	public class NSArray : NSObject, IEnumerable<NSObject>
	{
		internal readonly List<NSObject> items = new();
		public NSArray() { }
		public NSArray(IntPtr handle) : base(handle) { }
		public NSArray(NativeHandle handle) : base(handle) { }
		public NSArray(NSCoder coder) : base(coder) { }
		internal NSArray(IEnumerable<NSObject> values) { items.AddRange(values); }
		public nuint Count => (nuint)items.Count;
		public T GetItem<T>(nuint index) where T : class, INativeObject => items[(int)index] as T;
		public IntPtr ValueAt(nuint index) => items[(int)index]?.Handle ?? IntPtr.Zero;
		public NSObject this[nuint index] => items[(int)index];
		public IEnumerator<NSObject> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
		public static NSArray FromNSObjects(params NSObject[] items) => new NSArray(items ?? Array.Empty<NSObject>());
		public static NSArray FromNSObjects<T>(params T[] items) where T : NSObject => new NSArray(items ?? Array.Empty<T>());
		public static NSArray FromObjects(params object[] items) => new NSArray((items ?? Array.Empty<object>()).Select(FromObject));
		public static NSArray FromStrings(params string[] items) => new NSArray((items ?? Array.Empty<string>()).Select(s => (NSObject)new NSString(s)));
		public static NSArray FromStrings(IReadOnlyList<string> items) => FromStrings(items?.ToArray());
		public static NSArray FromIntPtrs(IntPtr[] vals) => new NSArray(vals.Select(Runtime.GetNSObject));
		public static NSArray FromIntPtrs(NativeHandle[] vals) => new NSArray(vals.Select(h => Runtime.GetNSObject(h)));
		public static T[] ArrayFromHandle<T>(IntPtr handle) where T : class, INativeObject => (Runtime.GetNSObject(handle) as NSArray)?.items.OfType<T>().ToArray();
		public static T[] FromArray<T>(NSArray weakArray) where T : NSObject => weakArray?.items.OfType<T>().ToArray();
	}

	public class NSMutableArray : NSArray
	{
		public NSMutableArray() { }
		public NSMutableArray(nuint capacity) { }
		public NSMutableArray(NSObject[] values) { items.AddRange(values); }
		public NSMutableArray(IntPtr handle) : base(handle) { }
		public void Add(NSObject obj) => items.Add(obj);
		public void Insert(NSObject obj, nint index) => items.Insert((int)index, obj);
		public void RemoveObject(nint index) => items.RemoveAt((int)index);
		public void RemoveAllObjects() => items.Clear();
		public void AddObjects(params NSObject[] objects) => items.AddRange(objects);
		public nuint IndexOf(NSObject obj) { var i = items.IndexOf(obj); return i < 0 ? nuint.MaxValue : (nuint)i; }
	}

	public class NSMutableArray<T> : NSMutableArray, IEnumerable<T> where T : class, INativeObject
	{
		public NSMutableArray() { }
		public NSMutableArray(params T[] values) { foreach (var v in values) items.Add(v as NSObject); }
		public void Add(T obj) => items.Add(obj as NSObject);
		public new T this[nuint index] => items[(int)index] as T;
		public new IEnumerator<T> GetEnumerator() => items.OfType<T>().GetEnumerator();
	}

	public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
	{
		internal readonly Dictionary<NSObject, NSObject> items = new();
		public NSDictionary() { }
		public NSDictionary(IntPtr handle) : base(handle) { }
		public NSDictionary(NativeHandle handle) : base(handle) { }
		public NSDictionary(NSCoder coder) : base(coder) { }
		public NSDictionary(NSObject key, NSObject value, params NSObject[] keysAndValues)
		{
			items[key] = value;
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2) items[keysAndValues[i]] = keysAndValues[i + 1];
		}
		public NSDictionary(object key, object value, params object[] keysAndValues)
			: this(FromObject(key), FromObject(value), keysAndValues.Select(FromObject).ToArray()) { }
		public nuint Count => (nuint)items.Count;
		public NSObject[] Keys => items.Keys.ToArray();
		public NSObject[] Values => items.Values.ToArray();
		public virtual NSObject this[NSObject key] { get => key != null && items.TryGetValue(key, out var v) ? v : null; set => items[key] = value; }
		public NSObject this[NSString key] { get => this[(NSObject)key]; set => this[(NSObject)key] = value; }
		public NSObject this[string key] { get => this[(NSObject)new NSString(key)]; set => this[(NSObject)new NSString(key)] = value; }
		public NSObject ObjectForKey(NSObject key) => this[key];
		public bool ContainsKey(NSObject key) => key != null && items.ContainsKey(key);
		public bool TryGetValue(NSObject key, out NSObject value) => items.TryGetValue(key, out value);
		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
		public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key) => new NSDictionary(key, obj);
		public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys)
		{
			var d = new NSDictionary();
			for (int i = 0; i < keys.Length; i++) d.items[keys[i]] = objects[i];
			return d;
		}
		public static NSDictionary FromObjectsAndKeys(object[] objects, object[] keys) => FromObjectsAndKeys(objects.Select(FromObject).ToArray(), keys.Select(FromObject).ToArray());
		public static NSDictionary FromDictionary(NSDictionary source) { var d = new NSDictionary(); foreach (var kv in source.items) d.items[kv.Key] = kv.Value; return d; }
		public static NSDictionary FromFile(string path) => null;
		public override NSObject MutableCopy() => new NSMutableDictionary(this);
	}

	public class NSDictionary<TKey, TValue> : NSDictionary where TKey : class, INativeObject where TValue : class, INativeObject
	{
		public NSDictionary() { }
		public NSDictionary(TKey key, TValue value) { items[key as NSObject] = value as NSObject; }
		public TValue this[TKey key] => base[key as NSObject] as TValue;
	}

	public class NSMutableDictionary : NSDictionary
	{
		public NSMutableDictionary() { }
		public NSMutableDictionary(IntPtr handle) : base(handle) { }
		public NSMutableDictionary(NSDictionary other) { foreach (var kv in other.items) items[kv.Key] = kv.Value; }
		public void Add(NSObject key, NSObject value) => items[key] = value;
		public void SetValueForKey(NSObject value, NSObject key) => items[key] = value;
		public void Remove(NSObject key) => items.Remove(key);
		public void RemoveAllKeys() => items.Clear();
		public new static NSMutableDictionary FromDictionary(NSDictionary source) { var d = new NSMutableDictionary(); foreach (var kv in source.items) d.items[kv.Key] = kv.Value; return d; }
	}

	public class NSMutableDictionary<TKey, TValue> : NSMutableDictionary where TKey : class, INativeObject where TValue : class, INativeObject
	{
		public void Add(TKey key, TValue value) => items[key as NSObject] = value as NSObject;
	}

	public class NSSet : NSObject, IEnumerable<NSObject>
	{
		internal readonly HashSet<NSObject> items = new();
		public NSSet() { }
		public NSSet(params NSObject[] objs) { foreach (var o in objs) items.Add(o); }
		public NSSet(params string[] strings) { foreach (var s in strings) items.Add(new NSString(s)); }
		public nuint Count => (nuint)items.Count;
		public bool Contains(NSObject obj) => items.Contains(obj);
		public T[] ToArray<T>() where T : class, INativeObject => items.OfType<T>().ToArray();
		public IEnumerator<NSObject> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
		public static NSSet MakeNSObjectSet<T>(T[] values) where T : class, INativeObject => new NSSet(values.OfType<NSObject>().ToArray());
	}

	public class NSSet<T> : NSSet, IEnumerable<T> where T : class, INativeObject
	{
		public NSSet(params T[] objs) : base(objs.OfType<NSObject>().ToArray()) { }
		public new IEnumerator<T> GetEnumerator() => items.OfType<T>().GetEnumerator();
	}

	public class NSMutableSet : NSSet
	{
		public NSMutableSet() { }
		public NSMutableSet(params NSObject[] objs) : base(objs) { }
		public void Add(NSObject obj) => items.Add(obj);
		public void Remove(NSObject obj) => items.Remove(obj);
		public void RemoveAll() => items.Clear();
		public void AddObjects(params NSObject[] objects) { foreach (var o in objects) items.Add(o); }
	}

	public class NSValue : NSObject
	{
		public NSValue() { }
		public NSValue(IntPtr handle) : base(handle) { }
		public CGRect CGRectValue { get; private set; }
		public CGPoint CGPointValue { get; private set; }
		public NSRange RangeValue { get; private set; }
		public static NSValue FromCGRect(CGRect rect) => new NSValue { CGRectValue = rect };
	}

	public class NSNumber : NSValue, IComparable<NSNumber>
	{
		readonly double value;
		public NSNumber() { }
		public NSNumber(IntPtr handle) : base(handle) { }
		public NSNumber(double value) { this.value = value; }
		public NSNumber(bool value) { this.value = value ? 1 : 0; }
		public NSNumber(int value) { this.value = value; }
		public NSNumber(long value) { this.value = value; }
		public NSNumber(float value) { this.value = value; }
		public bool BoolValue => value != 0;
		public int Int32Value => (int)value;
		public long Int64Value => (long)value;
		public uint UInt32Value => (uint)value;
		public nfloat NFloatValue => (nfloat)value;
		public float FloatValue => (float)value;
		public double DoubleValue => value;
		public string StringValue => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		public override string Description => StringValue;
		public override bool Equals(object obj) => obj is NSNumber n && n.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public int CompareTo(NSNumber other) => value.CompareTo(other?.value ?? 0);
		public static NSNumber FromBoolean(bool value) => new NSNumber(value);
		public static NSNumber FromInt32(int value) => new NSNumber(value);
		public static NSNumber FromInt64(long value) => new NSNumber(value);
		public static NSNumber FromLong(nint value) => new NSNumber((long)value);
		public static NSNumber FromNInt(nint value) => new NSNumber((long)value);
		public static NSNumber FromNFloat(nfloat value) => new NSNumber((double)value);
		public static NSNumber FromFloat(float value) => new NSNumber(value);
		public static NSNumber FromDouble(double value) => new NSNumber(value);
		public static implicit operator NSNumber(bool value) => new NSNumber(value);
		public static implicit operator NSNumber(int value) => new NSNumber(value);
		public static implicit operator NSNumber(long value) => new NSNumber(value);
		public static implicit operator NSNumber(double value) => new NSNumber(value);
		public static implicit operator NSNumber(float value) => new NSNumber(value);
		public static explicit operator bool(NSNumber n) => n.BoolValue;
		public static explicit operator int(NSNumber n) => n.Int32Value;
		public static explicit operator long(NSNumber n) => n.Int64Value;
		public static explicit operator double(NSNumber n) => n.DoubleValue;
		public static explicit operator float(NSNumber n) => n.FloatValue;
	}

	public sealed class NSNull : NSObject
	{
		public static readonly NSNull Null = new NSNull();
	}

	public class NSData : NSObject, IEnumerable<byte>
	{
		byte[] bytes = Array.Empty<byte>();
		public NSData() { }
		public NSData(IntPtr handle) : base(handle) { }
		public NSData(NSCoder coder) : base(coder) { }
		public nuint Length => (nuint)bytes.Length;
		public IntPtr Bytes => IntPtr.Zero;
		public byte[] ToArray() => (byte[])bytes.Clone();
		public Stream AsStream() => new MemoryStream(bytes, false);
		public override string ToString() => Encoding.UTF8.GetString(bytes);
		public IEnumerator<byte> GetEnumerator() => ((IEnumerable<byte>)bytes).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => bytes.GetEnumerator();
		public bool Save(string file, bool atomically) { File.WriteAllBytes(file, bytes); return true; }
		public bool Save(NSUrl url, bool atomically) => Save(url.Path, atomically);
		public static NSData FromArray(byte[] buffer) => new NSData { bytes = (byte[])buffer.Clone() };
		public static NSData FromString(string s) => new NSData { bytes = Encoding.UTF8.GetBytes(s ?? "") };
		public static NSData FromString(string s, NSStringEncoding encoding) => FromString(s);
		public static NSData FromStream(Stream stream) { using var ms = new MemoryStream(); stream.CopyTo(ms); return FromArray(ms.ToArray()); }
		public static NSData FromFile(string path) => File.Exists(path) ? FromArray(File.ReadAllBytes(path)) : null;
		public static NSData FromUrl(NSUrl url) => FromFile(url?.Path);
		public static unsafe NSData FromBytes(IntPtr bytes, nuint size) { var b = new byte[(int)size]; new ReadOnlySpan<byte>((void*)bytes, b.Length).CopyTo(b); return FromArray(b); }
		public static NSData FromBytesNoCopy(IntPtr bytes, nuint size) => FromBytes(bytes, size);
		public static NSData FromBytesNoCopy(IntPtr bytes, nuint size, bool freeWhenDone) => FromBytes(bytes, size);
	}

	public class NSMutableData : NSData { }

	public class NSDate : NSObject
	{
		static readonly DateTime reference = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public NSDate() { SecondsSinceReferenceDate = (DateTime.UtcNow - reference).TotalSeconds; }
		public NSDate(IntPtr handle) : base(handle) { }
		public double SecondsSinceReferenceDate { get; private set; }
		public double SecondsSinceNow => SecondsSinceReferenceDate - (DateTime.UtcNow - reference).TotalSeconds;
		public static NSDate Now => new NSDate();
		public NSDate AddSeconds(double secs) => FromTimeIntervalSinceReferenceDate(SecondsSinceReferenceDate + secs);
		public static NSDate DistantPast => FromTimeIntervalSinceReferenceDate(-63114076800);
		public static NSDate FromTimeIntervalSinceNow(double secs) => new NSDate { SecondsSinceReferenceDate = (DateTime.UtcNow - reference).TotalSeconds + secs };
		public static NSDate FromTimeIntervalSinceReferenceDate(double secs) => new NSDate { SecondsSinceReferenceDate = secs };
		public static explicit operator DateTime(NSDate d) => reference.AddSeconds(d.SecondsSinceReferenceDate);
		public static explicit operator NSDate(DateTime dt) => FromTimeIntervalSinceReferenceDate((dt.ToUniversalTime() - reference).TotalSeconds);
	}

	public class NSUuid : NSObject
	{
		readonly Guid guid;
		public NSUuid() { guid = Guid.NewGuid(); }
		public NSUuid(string str) { guid = Guid.Parse(str); }
		public NSUuid(byte[] bytes) { guid = new Guid(bytes); }
		public string AsString() => guid.ToString().ToUpperInvariant();
		public byte[] GetBytes() => guid.ToByteArray();
	}

	public class NSUrl : NSObject
	{
		readonly Uri uri;
		readonly string text;
		public NSUrl(string urlString) { text = urlString; Uri.TryCreate(urlString, UriKind.RelativeOrAbsolute, out uri); }
		public NSUrl(string path, bool isDir) : this(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri) { }
		public NSUrl(IntPtr handle) : base(handle) { }
		public string AbsoluteString => text;
		public NSUrl AbsoluteUrl => this;
		public string Path => uri is { IsAbsoluteUri: true } ? Uri.UnescapeDataString(uri.AbsolutePath) : text;
		public string RelativePath => Path;
		public string Host => uri is { IsAbsoluteUri: true } ? uri.Host : null;
		public string Scheme => uri is { IsAbsoluteUri: true } ? uri.Scheme : null;
		public NSNumber Port => uri is { IsAbsoluteUri: true } ? new NSNumber(uri.Port) : null;
		public string Query => uri is { IsAbsoluteUri: true } ? uri.Query.TrimStart('?') : null;
		public string Fragment => uri is { IsAbsoluteUri: true } ? uri.Fragment.TrimStart('#') : null;
		public string User => uri is { IsAbsoluteUri: true } ? uri.UserInfo.Split(':')[0] : null;
		public string LastPathComponent => System.IO.Path.GetFileName(Path);
		public NSUrl Append(string pathComponent, bool isDirectory) => new NSUrl(text.TrimEnd('/') + "/" + pathComponent);
		public override string Description => text;
		public override bool Equals(object obj) => obj is NSUrl u && u.text == text;
		public override int GetHashCode() => text?.GetHashCode() ?? 0;
		public static NSUrl FromString(string s) => s == null ? null : new NSUrl(s);
		public static NSUrl FromFilename(string path) => new NSUrl(path, false);
		public static NSUrl CreateFileUrl(string path, NSUrl relativeToUrl = null) => new NSUrl(path, false);
		public static NSUrl CreateFileUrl(string[] pathComponents) => new NSUrl(System.IO.Path.Combine(pathComponents), false);
		public static implicit operator Uri(NSUrl url) => url?.uri;
		public static implicit operator NSUrl(Uri uri) => uri == null ? null : new NSUrl(uri.OriginalString);
	}

	public class NSError : NSObject
	{
		public NSError() { }
		public NSError(IntPtr handle) : base(handle) { }
		public NSError(NSString domain, nint code, NSDictionary userInfo = null) { Domain = domain; Code = code; UserInfo = userInfo ?? new NSDictionary(); }
		public string Domain { get; }
		public nint Code { get; }
		public NSDictionary UserInfo { get; } = new NSDictionary();
		public string LocalizedDescription => (UserInfo[LocalizedDescriptionKey] as NSString) ?? $"{Domain} {Code}";
		public string LocalizedRecoverySuggestion => UserInfo[new NSString("NSLocalizedRecoverySuggestion")] as NSString;
		public string LocalizedFailureReason => UserInfo[new NSString("NSLocalizedFailureReason")] as NSString;
		public override string Description => LocalizedDescription;
		public static readonly NSString LocalizedDescriptionKey = new NSString("NSLocalizedDescription");
		public static readonly NSString OsStatusErrorDomain = new NSString("NSOSStatusErrorDomain");
		public static readonly NSString NSUrlErrorDomain = new NSString("NSURLErrorDomain");
		public static readonly NSString CocoaErrorDomain = new NSString("NSCocoaErrorDomain");
		public static NSError FromDomain(NSString domain, nint code) => new NSError(domain, code);
		public static NSError FromDomain(NSString domain, nint code, NSDictionary userInfo) => new NSError(domain, code, userInfo);
	}

	public class NSErrorException : Exception
	{
		public NSErrorException(NSError error) : base(error?.LocalizedDescription) { Error = error; }
		public NSError Error { get; }
	}

	public class NSException : NSObject
	{
		public NSException() { }
		public NSException(IntPtr handle) : base(handle) { }
		public NSException(string name, string reason, NSDictionary userInfo) { Name = name; Reason = reason; }
		public string Name { get; }
		public string Reason { get; }
		public string[] CallStackSymbols { get; } = Array.Empty<string>();
	}
}

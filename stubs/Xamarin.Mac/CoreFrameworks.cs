// Stand-in for macOS's smaller frameworks the code names: CoreGraphics' drawing types, CoreImage,
// CoreAnimation, CoreFoundation, CoreText, Security, IOSurface, MobileCoreServices and CoreServices' file-system event stream (which reports no events). Nothing is drawn
// or evaluated: objects keep what they were made with. An IOSurface owns plain memory.
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace CoreGraphics
{
	[Flags] public enum CGBitmapFlags : uint { None = 0, Last = 3, NoneSkipFirst = 6, ByteOrderDefault = 0, ByteOrder32Little = 2 << 12 }
	public enum CGImageAlphaInfo : uint { None = 0, PremultipliedLast = 1, NoneSkipFirst = 6 }
	public enum CGImageByteOrderInfo : uint { ByteOrderDefault = 0, ByteOrder32Little = 2 << 12 }
	public enum CGColorRenderingIntent { Default }

	public class CGColorSpace : NSObject
	{
		public static CGColorSpace CreateDeviceRGB() => new CGColorSpace();
	}

	public class CGColor : NSObject
	{
		public CGColor(nfloat red, nfloat green, nfloat blue) : this(red, green, blue, 1) { }
		public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new[] { red, green, blue, alpha }; }
		public nfloat[] Components { get; }
		public nfloat Alpha => Components[3];
	}

	public class CGDataProvider : NSObject
	{
		public CGDataProvider(NSData data) { Data = data; }
		public NSData Data { get; }
	}

	public class CGImage : NSObject
	{
		public CGImage(nint width, nint height, nint bitsPerComponent, nint bitsPerPixel, nint bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapFlags, CGDataProvider provider, nfloat[] decode, bool shouldInterpolate, CGColorRenderingIntent intent)
		{ Width = width; Height = height; BytesPerRow = bytesPerRow; ColorSpace = colorSpace; }
		public CGColorSpace ColorSpace { get; }
		public nint Width { get; }
		public nint Height { get; }
		public nint BytesPerRow { get; }
	}

	public class CGPath : NSObject
	{
		public void MoveToPoint(nfloat x, nfloat y) { }
		public void MoveToPoint(CGPoint point) { }
		public void AddLineToPoint(nfloat x, nfloat y) { }
		public void AddLineToPoint(CGPoint point) { }
		public void CloseSubpath() { }
	}

	public struct CGAffineTransform
	{
		public nfloat xx, yx, xy, yy, x0, y0;
		public static CGAffineTransform MakeScale(nfloat sx, nfloat sy) => new CGAffineTransform { xx = sx, yy = sy };
	}

	/// <summary>Nothing is drawn here: the calls change nothing.</summary>
	public class CGContext : NSObject
	{
		public void SaveState() { }
		public void RestoreState() { }
		public void ClipToRect(CGRect rect) { }
		public void FillRect(CGRect rect) { }
		public void DrawImage(CGRect rect, CGImage image) { }
		public void SetFillColor(CGColor color) { }
		public void SetFillColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { }
		public void SetStrokeColor(CGColor color) { }
	}

	public class CGBitmapContext : CGContext
	{
		public CGBitmapContext(IntPtr data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapInfo)
		{ Data = data; Width = width; Height = height; BytesPerRow = bytesPerRow; ColorSpace = colorSpace; }
		public CGBitmapContext(IntPtr data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGImageAlphaInfo bitmapInfo)
			: this(data, width, height, bitsPerComponent, bytesPerRow, colorSpace, (CGBitmapFlags)bitmapInfo) { }
		public IntPtr Data { get; }
		public nint Width { get; }
		public nint Height { get; }
		public nint BytesPerRow { get; }
		public CGColorSpace ColorSpace { get; }
		public CGImage ToImage() => new CGImage(Width, Height, 8, 32, BytesPerRow, ColorSpace, CGBitmapFlags.None, null, null, false, CGColorRenderingIntent.Default);
	}
}

namespace CoreImage
{
	public class CIImage : NSObject
	{
		public CGRect Extent { get; init; }
		public CIImage ImageByApplyingTransform(CGAffineTransform matrix) => new CIImage { Extent = Extent };
		public static CIImage FromCGImage(CGImage image) => new CIImage();
	}

	/// <summary>No image processing here: a filter's output is a new blank image.</summary>
	public class CIFilter : NSObject
	{
		public static CIFilter FromName(string name) => new CIFilter();
		public virtual void SetDefaults() { }
		public virtual CIImage OutputImage => new CIImage();
		public virtual CIImage InputImage { get; set; }
		// A filter's inputs are its key-value coding keys ("inputRadius", ...), as Core Image's: each keeps the value set
		// for it (inputImage is InputImage).
		readonly Dictionary<string, NSObject> inputs = new();
		public override NSObject ValueForKey(NSString key) => IsInput(key) ? inputs.GetValueOrDefault((string)key) : base.ValueForKey(key);
		public override void SetValueForKey(NSObject value, NSString key) { if (IsInput(key)) inputs[(string)key] = value; else base.SetValueForKey(value, key); }
		static bool IsInput(NSString key) => ((string)key).StartsWith("input") && (string)key != "inputImage";
		// The stand-in declares no inputs of its own: the image and the keys set so far.
		public virtual string[] InputKeys => inputs.Keys.Prepend("inputImage").ToArray();
	}

	public class CIColorControls : CIFilter
	{
		public float Saturation { get; set; } = 1;
		public float Brightness { get; set; }
		public float Contrast { get; set; } = 1;
	}

	public class CIQRCodeGenerator : CIFilter
	{
		public NSData Message { get; set; }
		public string CorrectionLevel { get; set; } = "M";
	}
}

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		public CGColor BackgroundColor { get; set; }
		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
		public nfloat CornerRadius { get; set; }
		public bool MasksToBounds { get; set; }
		public bool NeedsDisplayOnBoundsChange { get; set; }
		public NSObject Contents { get; set; }
		public CoreImage.CIFilter[] Filters { get; set; }
		public CoreImage.CIFilter[] BackgroundFilters { get; set; }
		public CALayer[] Sublayers { get; set; }
		public CGRect Frame { get; set; }
		public CGRect Bounds { get; set; }
		public float Opacity { get; set; } = 1;
		public bool Hidden { get; set; }
		public void SetNeedsDisplay() { }
	}

	public class CAGradientLayer : CALayer { }
	public class CAAnimation : NSObject { public double Duration { get; set; } }
	public class CAKeyFrameAnimation : CAAnimation
	{
		public CGPath Path { get; set; }
		public NSObject[] Values { get; set; }
	}

	public class CAMediaTimingFunction : NSObject
	{
		public CAMediaTimingFunction(string name) { Name = name; }
		public string Name { get; }
		public static readonly NSString Default = new NSString("default");
		public static readonly NSString Linear = new NSString("linear");
		public static CAMediaTimingFunction FromName(NSString name) => new CAMediaTimingFunction(name);
	}
}

namespace CoreFoundation
{
	public static class CFString
	{
		public static IntPtr CreateNative(string value) => NSString.CreateNative(value);
		public static void ReleaseNative(IntPtr handle) { }
		public static string FromHandle(IntPtr handle) => NSString.FromHandle(handle);
	}

	public class CFRunLoop : NSObject
	{
		public static CFRunLoop Current { get; } = new CFRunLoop();
		public static readonly NSString ModeDefault = new NSString("kCFRunLoopDefaultMode");
	}

	public static class CFNetworkConstants
	{
		public static readonly NSString kCFNetworkProxiesHTTPEnable = new NSString("HTTPEnable");
		public static readonly NSString kCFNetworkProxiesHTTPProxy = new NSString("HTTPProxy");
		public static readonly NSString kCFNetworkProxiesHTTPPort = new NSString("HTTPPort");
		public static readonly NSString kCFNetworkProxiesHTTPSEnable = new NSString("HTTPSEnable");
		public static readonly NSString kCFNetworkProxiesHTTPSProxy = new NSString("HTTPSProxy");
		public static readonly NSString kCFNetworkProxiesHTTPSPort = new NSString("HTTPSPort");
		public static readonly NSString kCFNetworkProxiesSOCKSEnable = new NSString("SOCKSEnable");
		public static readonly NSString kCFNetworkProxiesSOCKSProxy = new NSString("SOCKSProxy");
		public static readonly NSString kCFNetworkProxiesSOCKSPort = new NSString("SOCKSPort");
	}
}

namespace CoreText
{
	public class CTFont : NSObject
	{
		public CTFont(string name, nfloat size) { FamilyName = name; Size = size; }
		public string FamilyName { get; }
		public nfloat Size { get; }
	}

	public class CTStringAttributes
	{
		public CTFont Font { get; set; }
		public bool ForegroundColorFromContext { get; set; }
		public NSDictionary Dictionary { get; } = new NSDictionary();
	}
}

namespace Security
{
	public enum SecTrustResult { Invalid, Proceed, Confirm, Deny, Unspecified, RecoverableTrustFailure, FatalTrustFailure, ResultOtherError }
	public enum SecStatusCode { Success = 0, ItemNotFound = -25300 }
	public enum SecKind { InternetPassword, GenericPassword, Certificate, Key, Identity }

	public class SecCertificate : NSObject
	{
		public SecCertificate(X509Certificate2 certificate) { Certificate = certificate; }
		public SecCertificate(X509Certificate certificate) : this(new X509Certificate2(certificate)) { }
		public SecCertificate(NSData data) : this(X509CertificateLoader.LoadCertificate(data.ToArray())) { }
		public SecCertificate(IntPtr handle, bool owns) : base(handle) { }
		public X509Certificate2 Certificate { get; }
		public NSData DerData => Certificate == null ? null : NSData.FromArray(Certificate.RawData);
	}

	public class SecIdentity : NSObject
	{
		public SecIdentity(IntPtr handle) : base(handle) { }
		public SecIdentity(IntPtr handle, bool owns) : base(handle) { }
		public new NativeHandle Handle => base.Handle;
		public SecCertificate Certificate { get; set; }
	}

	public class SecPolicy : NSObject
	{
		public static SecPolicy CreateSslPolicy(bool server, string hostName) => new SecPolicy();
		public static SecPolicy CreateBasicX509Policy() => new SecPolicy();
	}

	/// <summary>No trust store is consulted here: a trust is never evaluated as proceeding.</summary>
	public class SecTrust : NSObject
	{
		readonly SecCertificate[] certificates;
		public SecTrust(SecCertificate certificate, SecPolicy policy) { certificates = new[] { certificate }; }
		public SecTrust(X509Certificate certificate, SecPolicy policy) : this(new SecCertificate(certificate), policy) { }
		public SecTrust(X509Certificate2 certificate, SecPolicy policy) : this(new SecCertificate(certificate), policy) { }
		public SecTrust(IntPtr handle, bool owns) : base(handle) { certificates = Array.Empty<SecCertificate>(); }
		public nint Count => certificates.Length;
		public SecCertificate this[nint index] => certificates[index];
		public void SetPolicy(SecPolicy policy) { }
		public SecStatusCode SetAnchorCertificates(SecCertificate[] certificates) => SecStatusCode.Success;
		public SecStatusCode SetAnchorCertificates(System.Security.Cryptography.X509Certificates.X509CertificateCollection certificates) => SecStatusCode.Success;
		public SecStatusCode SetAnchorCertificatesOnly(bool anchorCertificatesOnly) => SecStatusCode.Success;
		public SecTrustResult Evaluate() => SecTrustResult.RecoverableTrustFailure;
		public bool Evaluate(out NSError error) { error = null; return false; }
	}

	public class SecRecord
	{
		public SecRecord(SecKind kind) { Kind = kind; }
		public SecKind Kind { get; }
	}

	/// <summary>No keychain here: every query finds nothing.</summary>
	public static class SecKeyChain
	{
		public static INativeObject[] QueryAsReference(SecRecord query, int max, out SecStatusCode result) { result = SecStatusCode.ItemNotFound; return null; }
	}
}

namespace IOSurface
{
	[Flags] public enum IOSurfaceLockOptions : uint { ReadOnly = 1, AvoidSync = 2 }

	public class IOSurfaceOptions
	{
		public IOSurfaceOptions(NSDictionary dictionary) { Dictionary = dictionary; }
		public NSDictionary Dictionary { get; }
		internal int Get(string key) => (Dictionary?[key] as NSNumber)?.Int32Value ?? 0;
	}

	/// <summary>A surface of width x height elements in memory of its own, rows not padded.</summary>
	public class IOSurface : NSObject
	{
		public IOSurface(IOSurfaceOptions properties)
		{
			Width = properties.Get("IOSurfaceWidth");
			Height = properties.Get("IOSurfaceHeight");
			BytesPerElement = properties.Get("IOSurfaceBytesPerElement");
			BytesPerRow = Width * BytesPerElement;
			BaseAddress = Marshal.AllocHGlobal((nint)Math.Max(1, BytesPerRow * Height));
		}
		public nint Width { get; }
		public nint Height { get; }
		public nint BytesPerElement { get; }
		public nint BytesPerRow { get; }
		public IntPtr BaseAddress { get; private set; }
		public nint AllocationSize => BytesPerRow * Height;
		int useCount;
		public bool InUse => useCount > 0;
		public void IncrementUseCount() => Interlocked.Increment(ref useCount);
		public void DecrementUseCount() => Interlocked.Decrement(ref useCount);
		public int Lock(IOSurfaceLockOptions options, ref int seed) => 0;
		public int Unlock(IOSurfaceLockOptions options, ref int seed) => 0;
		public int Lock(IOSurfaceLockOptions options) => 0;
		public int Unlock(IOSurfaceLockOptions options) => 0;
		protected override void Dispose(bool disposing)
		{
			if (BaseAddress != IntPtr.Zero) { Marshal.FreeHGlobal(BaseAddress); BaseAddress = IntPtr.Zero; }
			base.Dispose(disposing);
		}
	}
}

namespace MobileCoreServices
{
	public static class UTType
	{
		public static readonly NSString TagClassNSPboardType = new NSString("com.apple.nspboard-type");
		public static readonly NSString Data = new NSString("public.data");
		public static string CreatePreferredIdentifier(string tagClass, string tag, string conformingToUti) => "dyn." + tag;
	}
}

namespace CoreServices
{
	using CoreFoundation;

	[Flags] public enum FSEventStreamCreateFlags : uint { None = 0, NoDefer = 2, WatchRoot = 4, FileEvents = 0x10 }

	public class FSEvent
	{
		public string Path { get; set; }
	}

	public class FSEventStreamEventsArgs : EventArgs
	{
		public FSEventStreamEventsArgs(FSEvent[] events) { Events = events; }
		public FSEvent[] Events { get; }
	}

	/// <summary>A file-system event stream over the given paths. The stand-in watches nothing, so Events is never raised.</summary>
	public class FSEventStream : IDisposable
	{
		public FSEventStream(string[] pathsToWatch, TimeSpan latency, FSEventStreamCreateFlags flags) { PathsToWatch = pathsToWatch; }
		public string[] PathsToWatch { get; }
		public event EventHandler<FSEventStreamEventsArgs> Events;
		public void ScheduleWithRunLoop(CFRunLoop runLoop, NSString runLoopMode) { }
		public bool Start() => true;
		public void Stop() { }
		public void Invalidate() { }
		public void Dispose() => Events = null;
	}
}

// Stand-in for macOS's AppKit drawing and system helpers: images, colours, fonts, paths, events,
// screens, the pasteboard, the workspace, layout constraints and text attributes. Nothing is drawn:
// these objects keep the values they were given.
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public class NSImage : NSObject
	{
		readonly List<NSImageRep> reps = new();
		public NSImage() { }
		public NSImage(IntPtr handle) : base(handle) { }
		public NSImage(NativeHandle handle) : base(handle) { }
		public NSImage(NSCoder coder) : base(coder) { }
		protected NSImage(NSObjectFlag t) : base(t) { }
		public NSImage(CGSize aSize) { Size = aSize; }
		public NSImage(CGImage cgImage, CGSize size) { CGImage = cgImage; Size = size; }
		public NSImage(NSData data) { Data = data; }
		public NSImage(string fileName) { Name = Path.GetFileNameWithoutExtension(fileName); if (File.Exists(fileName)) Data = NSData.FromFile(fileName); }
		public NSImage(NSUrl url) : this(url?.Path) { }
		NSData Data { get; }
		// The stand-in keeps the encoded bytes the image was made from.
		public virtual NSData AsTiff() => Data;
		public virtual CGSize Size { get; set; }
		public virtual string Name { get; private set; }
		public virtual bool Template { get; set; }
		public virtual CGImage CGImage { get; }
		public virtual NSImageRep[] Representations() => reps.ToArray();
		public virtual void AddRepresentation(NSImageRep imageRep) => reps.Add(imageRep);
		public virtual void AddRepresentations(NSImageRep[] imageReps) => reps.AddRange(imageReps);
		public virtual void LockFocus() { }
		public virtual void UnlockFocus() { }
		public virtual void Draw(CGRect dstSpacePortionRect, CGRect srcSpacePortionRect, NSCompositingOperation op, nfloat requestedAlpha, bool respectContextIsFlipped, NSDictionary hints) { }
		public virtual void Draw(CGRect rect) { }
		public virtual void Draw(CGPoint point, CGRect fromRect, NSCompositingOperation op, nfloat delta) { }
		public virtual void Draw(CGRect rect, CGRect fromRect, NSCompositingOperation op, nfloat delta) { }
		public virtual void DrawInRect(CGRect rect, CGRect fromRect, NSCompositingOperation op, nfloat delta) { }
		public virtual void DrawEtchedInRect(CGRect rect) { }
		static readonly Dictionary<string, NSImage> named = new();
		/// <summary>No image asset exists here: each name gets one blank image of that name.</summary>
		public static NSImage ImageNamed(string name) { if (name == null) return null; lock (named) return named.TryGetValue(name, out var i) ? i : named[name] = new NSImage { Name = name }; }
		public static NSImage ImageNamed(NSImageName name) => ImageNamed(name.ToString());
		public static NSImage GetSystemSymbol(string symbolName, string accessibilityDescription) => ImageNamed(symbolName);
		public static NSImage FromStream(Stream stream) { using var ms = new MemoryStream(); stream.CopyTo(ms); return new NSImage(NSData.FromArray(ms.ToArray())); }
		public static string[] ImageFileTypes => new[] { "png", "jpg", "jpeg", "gif", "tiff", "tif", "bmp", "icns", "ico", "pdf" };
	}

	public class NSImageRep : NSObject
	{
		public NSImageRep() { }
		public NSImageRep(IntPtr handle) : base(handle) { }
		public NSImageRep(NativeHandle handle) : base(handle) { }
		public NSImageRep(NSCoder coder) : base(coder) { }
		protected NSImageRep(NSObjectFlag t) : base(t) { }
		public virtual CGSize Size { get; set; }
		public virtual CGImage CGImage { get; set; }
	}

	public class NSBitmapImageRep : NSImageRep
	{
		public NSBitmapImageRep() { }
		public NSBitmapImageRep(IntPtr handle) : base(handle) { }
		public NSBitmapImageRep(NativeHandle handle) : base(handle) { }
		public NSBitmapImageRep(NSCoder coder) : base(coder) { }
		protected NSBitmapImageRep(NSObjectFlag t) : base(t) { }
		public NSBitmapImageRep(CGImage cgImage) { CGImage = cgImage; }
		public NSBitmapImageRep(NSData data) { TiffRepresentation = data; }
		public NSBitmapImageRep(IntPtr planes, nint width, nint height, nint bps, nint spp, bool alpha, bool isPlanar, string colorSpaceName, NSBitmapFormat bitmapFormat, nint rBytes, nint pBits) { Size = new CGSize(width, height); }
		public virtual NSData TiffRepresentation { get; }
		public virtual NSData RepresentationUsingTypeProperties(NSBitmapImageFileType storageType, NSDictionary properties) => TiffRepresentation;
		public virtual NSData RepresentationUsingTypeProperties(NSBitmapImageFileType storageType) => TiffRepresentation;
	}

	public class NSCIImageRep : NSImageRep
	{
		public NSCIImageRep() { }
		public NSCIImageRep(IntPtr handle) : base(handle) { }
		public NSCIImageRep(NativeHandle handle) : base(handle) { }
		public NSCIImageRep(NSCoder coder) : base(coder) { }
		protected NSCIImageRep(NSObjectFlag t) : base(t) { }
		public static NSCIImageRep FromCIImage(CoreImage.CIImage image) => new NSCIImageRep();
	}

	public class NSColor : NSObject
	{
		public NSColor() { }
		public NSColor(IntPtr handle) : base(handle) { }
		public NSColor(NativeHandle handle) : base(handle) { }
		public NSColor(NSCoder coder) : base(coder) { }
		protected NSColor(NSObjectFlag t) : base(t) { }
		NSColor(nfloat r, nfloat g, nfloat b, nfloat a, string name = null) { RedComponent = r; GreenComponent = g; BlueComponent = b; AlphaComponent = a; ColorNameComponent = name; }
		public virtual nfloat RedComponent { get; }
		public virtual nfloat GreenComponent { get; }
		public virtual nfloat BlueComponent { get; }
		public virtual nfloat AlphaComponent { get; } = 1;
		public virtual string ColorNameComponent { get; }
		public virtual CGColor CGColor => new CGColor(RedComponent, GreenComponent, BlueComponent, AlphaComponent);
		public virtual NSColor ColorWithAlphaComponent(nfloat alpha) => new NSColor(RedComponent, GreenComponent, BlueComponent, alpha);
		public virtual void Set() { }
		public virtual void SetFill() { }
		public virtual void SetStroke() { }
		public override bool Equals(object obj) => obj is NSColor c && c.RedComponent == RedComponent && c.GreenComponent == GreenComponent && c.BlueComponent == BlueComponent && c.AlphaComponent == AlphaComponent && c.ColorNameComponent == ColorNameComponent;
		public override int GetHashCode() => HashCode.Combine(RedComponent, GreenComponent, BlueComponent, AlphaComponent, ColorNameComponent);
		public static NSColor FromRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new NSColor(red, green, blue, alpha);
		public static NSColor FromRgb(nfloat red, nfloat green, nfloat blue) => new NSColor(red, green, blue, 1);
		public static NSColor FromRgba(int red, int green, int blue, int alpha) => new NSColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
		public static NSColor FromRgb(int red, int green, int blue) => FromRgba(red, green, blue, 255);
		public static NSColor FromCalibratedRgba(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new NSColor(red, green, blue, alpha);
		public static NSColor FromCalibratedWhite(nfloat white, nfloat alpha) => new NSColor(white, white, white, alpha);
		public static NSColor FromDeviceWhite(nfloat white, nfloat alpha) => new NSColor(white, white, white, alpha);
		public static NSColor FromPatternImage(NSImage image) => Named(nameof(FromPatternImage));
		public static NSColor FromName(string name) => Named(name);
		static NSColor Named(string name, nfloat? white = null) => new NSColor(white ?? 0.5f, white ?? 0.5f, white ?? 0.5f, 1, name);
		// Fixed colours and the system's named colours; a named colour keeps its name.
		public static NSColor Black => new NSColor(0, 0, 0, 1);
		public static NSColor White => new NSColor(1, 1, 1, 1);
		public static NSColor Clear => new NSColor(0, 0, 0, 0);
		public static NSColor Red => new NSColor(1, 0, 0, 1);
		public static NSColor Green => new NSColor(0, 1, 0, 1);
		public static NSColor Blue => new NSColor(0, 0, 1, 1);
		public static NSColor Orange => new NSColor(1, 0.5f, 0, 1);
		public static NSColor Yellow => new NSColor(1, 1, 0, 1);
		public static NSColor Gray => new NSColor(0.5f, 0.5f, 0.5f, 1);
		public static NSColor DarkGray => new NSColor(1 / 3f, 1 / 3f, 1 / 3f, 1);
		public static NSColor LightGray => new NSColor(2 / 3f, 2 / 3f, 2 / 3f, 1);
		public static NSColor SystemRed => Named(nameof(SystemRed));
		public static NSColor SystemRedColor => SystemRed;
		public static NSColor SystemGreen => Named(nameof(SystemGreen));
		public static NSColor SystemGreenColor => SystemGreen;
		public static NSColor SystemBlue => Named(nameof(SystemBlue));
		public static NSColor SystemBlueColor => SystemBlue;
		public static NSColor Label => Named(nameof(Label), 0);
		public static NSColor LabelColor => Label;
		public static NSColor SecondaryLabel => Named(nameof(SecondaryLabel), 0.3f);
		public static NSColor SecondaryLabelColor => SecondaryLabel;
		public static NSColor QuaternaryLabel => Named(nameof(QuaternaryLabel), 0.7f);
		public static NSColor Link => Named(nameof(Link));
		public static NSColor LinkColor => Link;
		public static NSColor Text => Named(nameof(Text), 0);
		public static NSColor TextBackground => Named(nameof(TextBackground), 1);
		public static NSColor ControlText => Named(nameof(ControlText), 0);
		public static NSColor DisabledControlText => Named(nameof(DisabledControlText), 0.7f);
		public static NSColor Control => Named(nameof(Control), 0.9f);
		public static NSColor ControlBackground => Named(nameof(ControlBackground), 1);
		public static NSColor ControlHighlight => Named(nameof(ControlHighlight), 0.9f);
		public static NSColor ControlShadow => Named(nameof(ControlShadow), 0.5f);
		public static NSColor ControlAccent => Named(nameof(ControlAccent));
		public static NSColor WindowBackground => Named(nameof(WindowBackground), 0.93f);
		public static NSColor UnderPageBackgroundColor => Named(nameof(UnderPageBackgroundColor), 0.5f);
		public static NSColor SelectedContentBackground => Named(nameof(SelectedContentBackground));
		public static NSColor SelectedContentBackgroundColor => SelectedContentBackground;
		public static NSColor AlternateSelectedControl => Named(nameof(AlternateSelectedControl));
		public static NSColor SelectedText => Named(nameof(SelectedText), 0);
		public static NSColor Grid => Named(nameof(Grid), 0.8f);
		public static NSColor Separator => Named(nameof(Separator), 0.8f);
		public static NSColor Highlight => Named(nameof(Highlight), 1);
	}

	[Flags] public enum NSBitmapFormat : ulong { AlphaFirst = 1, AlphaNonpremultiplied = 2, FloatingPointSamples = 4 }

	public class NSColorSpace : NSObject
	{
		public static NSColorSpace GenericGrayColorSpace { get; } = new NSColorSpace();
		public static NSString DeviceRGB { get; } = new NSString("NSDeviceRGBColorSpace");
	}

	public class NSFont : NSObject
	{
		NSFont(string name, nfloat size, bool bold = false) { FontName = FamilyName = name; PointSize = size; Bold = bold; }
		public NSFont(IntPtr handle) : base(handle) { }
		internal bool Bold { get; }
		public virtual string FontName { get; }
		public virtual string FamilyName { get; }
		public virtual string DisplayName => FontName;
		public virtual nfloat PointSize { get; }
		public virtual nfloat LineHeight => PointSize * 1.2f;
		public virtual nfloat CapHeight => PointSize * 0.7f;
		public virtual bool IsFixedPitch => FontName == "Menlo" || FontName == "Monaco" || FontName == "Courier";
		public virtual NSFontDescriptor FontDescriptor => new NSFontDescriptor(this);
		public virtual bool HasTraits(NSFontSymbolicTraits traits) => traits == NSFontSymbolicTraits.MonoSpaceTrait ? IsFixedPitch : false;
		public override bool Equals(object obj) => obj is NSFont f && f.FontName == FontName && f.PointSize == PointSize && f.Bold == Bold;
		public override int GetHashCode() => HashCode.Combine(FontName, PointSize, Bold);
		public static nfloat SystemFontSize => 13;
		public static nfloat SmallSystemFontSize => 11;
		public static nfloat LabelFontSize => 10;
		public static NSFont SystemFontOfSize(nfloat fontSize) => new NSFont(".AppleSystemUIFont", fontSize);
		public static NSFont SystemFontOfSize(nfloat fontSize, nfloat weight) => new NSFont(".AppleSystemUIFont", fontSize, weight >= NSFontWeight.Semibold);
		public static NSFont BoldSystemFontOfSize(nfloat fontSize) => new NSFont(".AppleSystemUIFont", fontSize, true);
		public static NSFont UserFixedPitchFontOfSize(nfloat fontSize) => new NSFont("Menlo", fontSize);
		public static NSFont FromFontName(string fontName, nfloat fontSize) => string.IsNullOrEmpty(fontName) ? null : new NSFont(fontName, fontSize);
	}

	public class NSFontDescriptor : NSObject
	{
		internal NSFontDescriptor(NSFont font) { Font = font; }
		internal NSFont Font { get; }
	}

	public static class NSFontWeight
	{
		public static readonly nfloat Medium = 0.23f;
		public static readonly nfloat Semibold = 0.3f;
	}

	public class NSFontManager : NSObject
	{
		public static NSFontManager SharedFontManager { get; } = new NSFontManager();
		public virtual NSObject WeakDelegate { get; set; }
		public virtual NSObject Target { get; set; }
		public virtual Selector Action { get; set; }
		public virtual NSFont SelectedFont { get; private set; }
		public virtual NSFontPanel FontPanel(bool create) => create ? NSFontPanel.SharedFontPanel : null;
		public virtual void SetSelectedFont(NSFont fontObj, bool isMultiple) => SelectedFont = fontObj;
		public virtual NSFont ConvertFont(NSFont fontObj) => fontObj;
		public virtual NSFont ConvertFont(NSFont fontObj, NSFontTraitMask trait) => trait.HasFlag(NSFontTraitMask.Bold) ? NSFont.BoldSystemFontOfSize(fontObj.PointSize) : fontObj;
		public virtual NSFont ConvertFont(NSFont fontObj, nfloat size) => NSFont.FromFontName(fontObj.FontName, size);
		public virtual NSFont ConvertWeight(bool increaseWeight, NSFont fontObj) => increaseWeight ? NSFont.BoldSystemFontOfSize(fontObj.PointSize) : NSFont.SystemFontOfSize(fontObj.PointSize);
	}

	public class NSGradient : NSObject
	{
		public NSGradient(NSColor startingColor, NSColor endingColor) { Colors = new[] { startingColor, endingColor }; }
		public NSGradient(NSColor[] colorArray) { Colors = colorArray; }
		public NSGradient(NSColor[] colorArray, double[] locations) : this(colorArray) { }
		public NSGradient(NSColor[] colorArray, double[] locations, NSColorSpace colorSpace) : this(colorArray) { }
		public NSGradient(NSColor[] colorArray, float[] locations, NSColorSpace colorSpace) : this(colorArray) { }
		public NSColor[] Colors { get; }
		public virtual void DrawInRect(CGRect rect, nfloat angle) { }
		public virtual void DrawInBezierPath(NSBezierPath path, nfloat angle) { }
	}

	[Flags] public enum NSGradientDrawingOptions : ulong { None = 0, BeforeStartingLocation = 1, AfterEndingLocation = 2 }

	public class NSShadow : NSObject
	{
		public virtual CGSize ShadowOffset { get; set; }
		public virtual nfloat ShadowBlurRadius { get; set; }
		public virtual NSColor ShadowColor { get; set; }
		public virtual void Set() { }
	}

	public class NSBezierPath : NSObject
	{
		readonly List<CGPoint> points = new();
		public NSBezierPath() { }
		public NSBezierPath(IntPtr handle) : base(handle) { }
		public NSBezierPath(NativeHandle handle) : base(handle) { }
		public NSBezierPath(NSCoder coder) : base(coder) { }
		protected NSBezierPath(NSObjectFlag t) : base(t) { }
		public virtual nfloat LineWidth { get; set; } = 1;
		public virtual bool IsEmpty => points.Count == 0;
		public virtual CGRect Bounds
		{
			get
			{
				if (points.Count == 0) return CGRect.Empty;
				nfloat x0 = points.Min(p => p.X), y0 = points.Min(p => p.Y), x1 = points.Max(p => p.X), y1 = points.Max(p => p.Y);
				return new CGRect(x0, y0, x1 - x0, y1 - y0);
			}
		}
		public virtual void MoveTo(CGPoint point) => points.Add(point);
		public virtual void LineTo(CGPoint point) => points.Add(point);
		public virtual void CurveTo(CGPoint endPoint, CGPoint controlPoint1, CGPoint controlPoint2) => points.Add(endPoint);
		public virtual void AppendPathWithRect(CGRect rect) { points.Add(rect.Location); points.Add(new CGPoint(rect.GetMaxX(), rect.GetMaxY())); }
		public virtual void ClosePath() { }
		public virtual bool Contains(CGPoint point) => Bounds.Contains(point);
		public virtual void Fill() { }
		public virtual void Stroke() { }
		public static nfloat DefaultLineWidth { get; set; } = 1;
		public static NSBezierPath FromRect(CGRect rect) { var p = new NSBezierPath(); p.AppendPathWithRect(rect); return p; }
		public static NSBezierPath FromOvalInRect(CGRect rect) => FromRect(rect);
		public static NSBezierPath FromRoundedRect(CGRect rect, nfloat xRadius, nfloat yRadius) => FromRect(rect);
		public static void FillRect(CGRect rect) { }
		public static void StrokeLine(CGPoint point1, CGPoint point2) { }
	}

	public enum NSLineCapStyle : ulong { Butt, Round, Square }
	public enum NSLineJoinStyle : ulong { Miter, Round, Bevel }

	public class NSAffineTransform : NSObject
	{
		public virtual void Translate(nfloat deltaX, nfloat deltaY) { }
		public virtual void Scale(nfloat scaleX, nfloat scaleY) { }
		public virtual void Scale(nfloat scale) { }
		public virtual void Concat() { }
		public virtual void Set() { }
	}

	public class NSGraphicsContext : NSObject
	{
		public static NSGraphicsContext CurrentContext { get; set; } = new NSGraphicsContext();
		public virtual CGContext CGContext { get; } = new CGContext();
		public virtual CGContext GetCGContext() => CGContext;
		public virtual void SaveGraphicsState() { }
		public virtual void RestoreGraphicsState() { }
	}

	public enum NSImageInterpolation : ulong { Default, None, Low, Medium, High }

	public class NSCursor : NSObject
	{
		public NSCursor() { }
		public NSCursor(IntPtr handle) : base(handle) { }
		public NSCursor(NSImage newImage, CGPoint aPoint) { Image = newImage; HotSpot = aPoint; }
		public virtual NSImage Image { get; }
		public virtual CGPoint HotSpot { get; }
		public static NSCursor CurrentCursor { get; private set; }
		public virtual void Set() => CurrentCursor = this;
		public virtual void Push() => Set();
		public virtual void Pop() { }
		public static void Hide() { }
		public static void Unhide() { }
		public static NSCursor ArrowCursor { get; } = new NSCursor();
		public static NSCursor IBeamCursor { get; } = new NSCursor();
		public static NSCursor PointingHandCursor { get; } = new NSCursor();
	}

	/// <summary>One screen of a fixed size: no display is attached here.</summary>
	public class NSScreen : NSObject
	{
		public static NSScreen MainScreen { get; } = new NSScreen();
		public static NSScreen[] Screens => new[] { MainScreen };
		public virtual CGRect Frame => new CGRect(0, 0, 1920, 1080);
		public virtual CGRect VisibleFrame => new CGRect(0, 0, 1920, 1055);
		public virtual nfloat BackingScaleFactor => 1;
		public virtual NSDictionary DeviceDescription => new NSDictionary();
	}

	public class NSEvent : NSObject
	{
		public NSEvent() { }
		public NSEvent(IntPtr handle) : base(handle) { }
		public virtual NSEventType Type { get; private set; }
		public virtual NSEventModifierMask ModifierFlags { get; private set; }
		public virtual CGPoint LocationInWindow { get; private set; }
		public virtual double Timestamp { get; private set; }
		public virtual NSWindow Window { get; private set; }
		public virtual nint WindowNumber { get; private set; }
		public virtual nint ClickCount { get; private set; }
		public virtual ushort KeyCode { get; private set; }
		public virtual string Characters { get; private set; } = "";
		public virtual string CharactersIgnoringModifiers { get; private set; } = "";
		public virtual bool IsARepeat { get; private set; }
		public virtual nfloat DeltaX { get; private set; }
		public virtual nfloat DeltaY { get; private set; }
		public virtual nfloat ScrollingDeltaY { get; private set; }
		public virtual bool HasPreciseScrollingDeltas { get; private set; }
		public virtual nfloat Magnification { get; private set; }
		public virtual nfloat Pressure { get; private set; }
		public virtual NSEventPhase Phase { get; private set; }
		public virtual NSEventPhase MomentumPhase { get; private set; }
		public static NSEventModifierMask CurrentModifierFlags => 0;
		public static NSEvent MouseEvent(NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, nint eNum, nint cNum, float pressure)
			=> new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, Timestamp = time, WindowNumber = wNum, ClickCount = cNum, Pressure = pressure };
	}

	[Flags] public enum NSEventPhase : ulong { None = 0, Began = 1, Stationary = 2, Changed = 4, Ended = 8, Cancelled = 16, MayBegin = 32 }

	public class NSTrackingArea : NSObject
	{
		public NSTrackingArea(CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo) { Rect = rect; Options = options; Owner = owner; UserInfo = userInfo; }
		public virtual CGRect Rect { get; }
		public virtual NSTrackingAreaOptions Options { get; }
		public virtual NSObject Owner { get; }
		public virtual NSDictionary UserInfo { get; }
	}

	/// <summary>A pasteboard in memory: what is written under a type is read back under that type.</summary>
	public class NSPasteboard : NSObject
	{
		readonly Dictionary<string, NSData> data = new();
		public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard();
		public static NSPasteboard FromName(string name) => new NSPasteboard();
		public static readonly NSString NSPasteboardTypeString = new NSString("public.utf8-plain-text");
		public static readonly NSString NSStringType = new NSString("NSStringPboardType");
		public virtual nint ChangeCount { get; private set; }
		public virtual string[] Types => data.Keys.Union(items.SelectMany(i => i.Types)).ToArray();
		public virtual nint DeclareTypes(string[] newTypes, NSObject newOwner) { data.Clear(); items.Clear(); foreach (var t in newTypes) data[t] = null; return ++ChangeCount; }
		public virtual nint ClearContents() { data.Clear(); items.Clear(); return ++ChangeCount; }
		public virtual bool SetDataForType(NSData data, string dataType) { this.data[dataType] = data; ChangeCount++; return true; }
		public virtual bool SetStringForType(string str, string dataType) => SetDataForType(NSData.FromString(str), dataType);
		public virtual NSData GetDataForType(string dataType) => data.TryGetValue(dataType, out var d) ? d : items.Select(i => i.GetDataForType(dataType)).FirstOrDefault(x => x != null);
		public virtual string GetStringForType(string dataType) => GetDataForType(dataType)?.ToString();
		readonly List<NSPasteboardItem> items = new();
		public virtual bool WriteObjects(INSPasteboardWriting[] objects)
		{
			foreach (var o in objects)
			{
				if (o is NSString s) SetStringForType(s, NSPasteboardTypeString);
				else if (o is NSPasteboardItem i) { i.Pasteboard = this; items.Add(i); ChangeCount++; }
			}
			return true;
		}
		public virtual NSPasteboardItem[] PasteboardItems => items.ToArray();
	}

	public interface INSPasteboardWriting : INativeObject { }
	public interface INSPasteboardItemDataProvider : INativeObject { }

	public class NSPasteboardItemDataProvider : NSObject, INSPasteboardItemDataProvider
	{
		public NSPasteboardItemDataProvider() { }
		public NSPasteboardItemDataProvider(IntPtr handle) : base(handle) { }
		protected NSPasteboardItemDataProvider(NSObjectFlag t) : base(t) { }
		public virtual void ProvideDataForType(NSPasteboard pasteboard, NSPasteboardItem item, string type) { }
		public virtual void FinishedWithDataProvider(NSPasteboard pasteboard) { }
	}
	/// <summary>An item's data by type; a type with a provider gets its data from it when first read.</summary>
	public class NSPasteboardItem : NSObject, INSPasteboardWriting
	{
		readonly Dictionary<string, NSData> data = new();
		readonly Dictionary<string, INSPasteboardItemDataProvider> providers = new();
		internal NSPasteboard Pasteboard { get; set; }
		public virtual string[] Types => data.Keys.Union(providers.Keys).ToArray();
		public virtual bool SetDataForType(NSData data, string type) { this.data[type] = data; return true; }
		public virtual bool SetStringForType(string str, string type) => SetDataForType(NSData.FromString(str), type);
		public virtual bool SetDataProviderForTypes(INSPasteboardItemDataProvider dataProvider, string[] types) { foreach (var t in types) providers[t] = dataProvider; return true; }
		public virtual NSData GetDataForType(string type)
		{
			if (!data.ContainsKey(type) && providers.TryGetValue(type, out var p)) (p as NSPasteboardItemDataProvider)?.ProvideDataForType(Pasteboard, this, type);
			return data.TryGetValue(type, out var d) ? d : null;
		}
		public virtual string GetStringForType(string type) => GetDataForType(type)?.ToString();
	}

	public static class NSPasteboardTypeExtensions
	{
		public static NSString GetConstant(this NSPasteboardType self) => self switch
		{
			NSPasteboardType.String => NSPasteboard.NSPasteboardTypeString,
			_ => new NSString("NSPasteboardType" + self),
		};
	}

	/// <summary>No other application or Finder here: nothing is opened and no icon exists.</summary>
	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();
		public virtual NSNotificationCenter NotificationCenter { get; } = new NSNotificationCenter();
		public virtual bool OpenFile(string fullPath) => false;
		public virtual bool OpenFile(string fullPath, string appName) => false;
		public virtual bool OpenUrl(NSUrl url) => false;
		public virtual bool SelectFile(string fullPath, string rootFullPath) => false;
		public virtual string FullPathForApplication(string appName) => null;
		public virtual NSUrl UrlForApplication(string bundleIdentifier) => null;
		public virtual NSUrl UrlForApplication(NSUrl url) => null;
		public virtual NSImage IconForFile(string fullPath) => NSImage.ImageNamed("file:" + Path.GetExtension(fullPath));
		public virtual NSImage IconForFileType(string fileType) => NSImage.ImageNamed("file:" + fileType);
		public virtual bool GetInfo(string fullPath, out string appName, out string fileType) { appName = null; fileType = Path.GetExtension(fullPath).TrimStart('.'); return false; }
	}

	public class NSRunningApplication : NSObject
	{
		public static NSRunningApplication CurrentApplication { get; } = new NSRunningApplication { ProcessIdentifier = Environment.ProcessId, BundleIdentifier = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name };
		public virtual int ProcessIdentifier { get; private set; }
		public virtual string BundleIdentifier { get; private set; }
		public virtual NSUrl BundleUrl => null;
		public virtual bool Active => true;
		public virtual bool Terminated => false;
		public virtual NSImage Icon => null;
		public virtual bool Activate(NSApplicationActivationOptions options) => true;
		public virtual bool Terminate() => false;
		public virtual bool Hide() => false;
		public virtual bool Unhide() => false;
		public static NSRunningApplication[] GetRunningApplications(string bundleIdentifier) => CurrentApplication.BundleIdentifier == bundleIdentifier ? new[] { CurrentApplication } : Array.Empty<NSRunningApplication>();
	}

	public class NSAppearance : NSObject
	{
		NSAppearance(string name) { Name = name; }
		public virtual string Name { get; }
		public static readonly NSString NameAqua = new NSString("NSAppearanceNameAqua");
		public static readonly NSString NameDarkAqua = new NSString("NSAppearanceNameDarkAqua");
		public static NSAppearance CurrentAppearance { get; set; } = new NSAppearance(NameAqua);
		public static NSAppearance GetAppearance(NSString name) => new NSAppearance(name);
	}

	public class NSAnimationContext : NSObject
	{
		public static NSAnimationContext CurrentContext { get; } = new NSAnimationContext();
		public virtual double Duration { get; set; }
		public virtual CoreAnimation.CAMediaTimingFunction TimingFunction { get; set; }
		public virtual Action CompletionHandler { get; set; }
		public static void BeginGrouping() { }
		/// <summary>Nothing animates here: the grouped changes are already applied, so the completion runs now.</summary>
		public static void EndGrouping() { var h = CurrentContext.CompletionHandler; CurrentContext.CompletionHandler = null; h?.Invoke(); }
		public static void RunAnimation(Action<NSAnimationContext> changes) => changes(CurrentContext);
		public static void RunAnimation(Action<NSAnimationContext> changes, Action completionHandler) { changes(CurrentContext); completionHandler?.Invoke(); }
	}

	public class NSSound : NSObject
	{
		NSSound(string name) { Name = name; }
		public virtual string Name { get; }
		public virtual bool Play() => false;
		public virtual bool Stop() => true;
		public virtual float Volume { get; set; } = 1;
		public static NSSound FromName(string name) => new NSSound(name);
	}

	public class NSSharingService : NSObject
	{
		public NSSharingService(string title, NSImage image, NSImage alternateImage, Action handler) { Title = title; Image = image; AlternateImage = alternateImage; Handler = handler; }
		public virtual string Title { get; }
		public virtual NSImage Image { get; }
		public virtual NSImage AlternateImage { get; }
		Action Handler { get; }
		public static NSSharingService[] SharingServicesForItems(NSObject[] items) => Array.Empty<NSSharingService>();
	}

	public class NSSharingServicePicker : NSObject
	{
		public NSSharingServicePicker(NSObject[] items) { Items = items; }
		public NSObject[] Items { get; }
		public virtual INSSharingServicePickerDelegate Delegate { get; set; }
		public virtual void ShowRelativeToRect(CGRect rect, NSView view, NSRectEdge preferredEdge) { }
	}

	public class NSLayoutConstraint : NSObject
	{
		NSLayoutConstraint() { }
		public virtual NSObject FirstItem { get; private set; }
		public virtual NSLayoutAttribute FirstAttribute { get; private set; }
		public virtual NSLayoutRelation Relation { get; private set; }
		public virtual NSObject SecondItem { get; private set; }
		public virtual NSLayoutAttribute SecondAttribute { get; private set; }
		public virtual nfloat Multiplier { get; private set; } = 1;
		public virtual nfloat Constant { get; set; }
		public virtual float Priority { get; set; } = 1000;
		public virtual bool Active { get; set; }
		public virtual string Identifier { get; set; }
		public virtual dynamic Animator => this;
		public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
			=> new NSLayoutConstraint { FirstItem = view1, FirstAttribute = attribute1, Relation = relation, SecondItem = view2, SecondAttribute = attribute2, Multiplier = multiplier, Constant = constant };
		public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, nfloat multiplier, nfloat constant)
			=> Create(view1, attribute1, relation, null, NSLayoutAttribute.NoAttribute, multiplier, constant);
		public static NSLayoutConstraint Create(NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation)
			=> Create(view1, attribute1, relation, null, NSLayoutAttribute.NoAttribute, 1, 0);
		/// <summary>The visual format language is not parsed here: no constraint comes of it.</summary>
		public static NSLayoutConstraint[] FromVisualFormat(string format, NSLayoutFormatOptions formatOptions, NSDictionary metrics, NSDictionary views) => Array.Empty<NSLayoutConstraint>();
		public static NSLayoutConstraint[] FromVisualFormat(string format, NSLayoutFormatOptions formatOptions, params object[] viewsAndMetrics) => Array.Empty<NSLayoutConstraint>();
		public static void ActivateConstraints(NSLayoutConstraint[] constraints) { foreach (var c in constraints) c.Active = true; }
	}

	public class NSLayoutAnchor<T> : NSObject where T : NSObject
	{
		internal NSLayoutAnchor(NSView item, NSLayoutAttribute attribute) { Item = item; Attribute = attribute; }
		internal NSView Item { get; }
		internal NSLayoutAttribute Attribute { get; }
		NSLayoutConstraint Make(NSLayoutRelation r, NSLayoutAnchor<T> anchor, nfloat constant) => NSLayoutConstraint.Create(Item, Attribute, r, anchor?.Item, anchor?.Attribute ?? NSLayoutAttribute.NoAttribute, 1, constant);
		public virtual NSLayoutConstraint ConstraintEqualTo(NSLayoutAnchor<T> anchor) => Make(NSLayoutRelation.Equal, anchor, 0);
		public virtual NSLayoutConstraint ConstraintEqualTo(NSLayoutAnchor<T> anchor, nfloat constant) => Make(NSLayoutRelation.Equal, anchor, constant);
		public virtual NSLayoutConstraint ConstraintLessThanOrEqualTo(NSLayoutAnchor<T> anchor) => Make(NSLayoutRelation.LessThanOrEqual, anchor, 0);
		public virtual NSLayoutConstraint ConstraintLessThanOrEqualTo(NSLayoutAnchor<T> anchor, nfloat constant) => Make(NSLayoutRelation.LessThanOrEqual, anchor, constant);
	}

	public class NSLayoutXAxisAnchor : NSLayoutAnchor<NSLayoutXAxisAnchor> { internal NSLayoutXAxisAnchor(NSView item, NSLayoutAttribute a) : base(item, a) { } }
	public class NSLayoutYAxisAnchor : NSLayoutAnchor<NSLayoutYAxisAnchor> { internal NSLayoutYAxisAnchor(NSView item, NSLayoutAttribute a) : base(item, a) { } }

	public class NSLayoutDimension : NSLayoutAnchor<NSLayoutDimension>
	{
		internal NSLayoutDimension(NSView item, NSLayoutAttribute a) : base(item, a) { }
		public virtual NSLayoutConstraint ConstraintEqualTo(nfloat constant) => NSLayoutConstraint.Create(Item, Attribute, NSLayoutRelation.Equal, 1, constant);
		public virtual NSLayoutConstraint ConstraintLessThanOrEqualTo(nfloat constant) => NSLayoutConstraint.Create(Item, Attribute, NSLayoutRelation.LessThanOrEqual, 1, constant);
		public virtual NSLayoutConstraint ConstraintEqualTo(NSLayoutDimension anchor, nfloat multiplier) => NSLayoutConstraint.Create(Item, Attribute, NSLayoutRelation.Equal, anchor.Item, anchor.Attribute, multiplier, 0);
	}

	public struct NSEdgeInsets
	{
		public nfloat Top, Left, Bottom, Right;
		public NSEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right) { Top = top; Left = left; Bottom = bottom; Right = right; }
	}

	public class NSParagraphStyle : NSObject
	{
		public static NSParagraphStyle Default => new NSMutableParagraphStyle();
		public static NSParagraphStyle DefaultParagraphStyle => Default;
		public virtual NSTextAlignment Alignment { get; set; }
		public virtual NSLineBreakMode LineBreakMode { get; set; }
		public virtual nfloat LineSpacing { get; set; }
		public virtual nfloat ParagraphSpacing { get; set; }
		public virtual nfloat MinimumLineHeight { get; set; }
		public virtual nfloat MaximumLineHeight { get; set; }
		public virtual nfloat HeadIndent { get; set; }
		public virtual nfloat FirstLineHeadIndent { get; set; }
		public virtual nfloat TailIndent { get; set; }
		public override NSObject MutableCopy() { var s = new NSMutableParagraphStyle(); s.SetParagraphStyle(this); return s; }
	}

	public class NSMutableParagraphStyle : NSParagraphStyle
	{
		public virtual void SetParagraphStyle(NSParagraphStyle obj)
		{
			Alignment = obj.Alignment; LineBreakMode = obj.LineBreakMode; LineSpacing = obj.LineSpacing; ParagraphSpacing = obj.ParagraphSpacing;
			MinimumLineHeight = obj.MinimumLineHeight; MaximumLineHeight = obj.MaximumLineHeight; HeadIndent = obj.HeadIndent; FirstLineHeadIndent = obj.FirstLineHeadIndent; TailIndent = obj.TailIndent;
		}
	}

	public class NSTextContainer : NSObject
	{
		public virtual CGSize ContainerSize { get; set; }
		public virtual bool WidthTracksTextView { get; set; } = true;
	}

	/// <summary>A text view's contents as an attributed string: edits go to the view's text.</summary>
	public class NSTextStorage : NSMutableAttributedString
	{
		readonly NSText owner;
		internal NSTextStorage(NSText owner) { this.owner = owner; }
		public override string Value => owner.Value;
		public override nint Length => owner.Value.Length;
		public override void Append(NSAttributedString attrString) => owner.Value += attrString?.Value;
		public override void SetString(NSAttributedString attrString) => owner.Value = attrString?.Value ?? "";
		public override void Replace(NSRange range, string value) => owner.Replace(range, value);
		public override void DeleteRange(NSRange range) => owner.Replace(range, "");
	}

	/// <summary>Text attributes by key: font, colours, paragraph style.</summary>
	public class NSStringAttributes : DictionaryContainer
	{
		public NSStringAttributes() { }
		public NSStringAttributes(NSDictionary dictionary) : base(dictionary) { }
		public NSFont Font { get => Get<NSFont>(NSStringAttributeKey.Font); set => Set(NSStringAttributeKey.Font, value); }
		public NSColor ForegroundColor { get => Get<NSColor>(NSStringAttributeKey.ForegroundColor); set => Set(NSStringAttributeKey.ForegroundColor, value); }
		public NSColor BackgroundColor { get => Get<NSColor>(NSStringAttributeKey.BackgroundColor); set => Set(NSStringAttributeKey.BackgroundColor, value); }
		public NSParagraphStyle ParagraphStyle { get => Get<NSParagraphStyle>(NSStringAttributeKey.ParagraphStyle); set => Set(NSStringAttributeKey.ParagraphStyle, value); }
		public NSNumber UnderlineStyle { get => Get<NSNumber>(NSStringAttributeKey.UnderlineStyle); set => Set(NSStringAttributeKey.UnderlineStyle, value); }
		public NSObject Link { get => Get<NSObject>(NSStringAttributeKey.Link); set => Set(NSStringAttributeKey.Link, value); }
		public NSShadow Shadow { get => Get<NSShadow>(NSStringAttributeKey.Shadow); set => Set(NSStringAttributeKey.Shadow, value); }
		public NSNumber BaselineOffset { get => Get<NSNumber>(NSStringAttributeKey.BaselineOffset); set => Set(NSStringAttributeKey.BaselineOffset, value); }
		public NSColor StrokeColor { get => Get<NSColor>(NSStringAttributeKey.StrokeColor); set => Set(NSStringAttributeKey.StrokeColor, value); }
		public NSNumber StrokeWidth { get => Get<NSNumber>(NSStringAttributeKey.StrokeWidth); set => Set(NSStringAttributeKey.StrokeWidth, value); }
	}

	public static class NSStringAttributeKey
	{
		public static readonly NSString Font = new NSString("NSFont");
		public static readonly NSString ForegroundColor = new NSString("NSColor");
		public static readonly NSString BackgroundColor = new NSString("NSBackgroundColor");
		public static readonly NSString ParagraphStyle = new NSString("NSParagraphStyle");
		public static readonly NSString UnderlineStyle = new NSString("NSUnderline");
		public static readonly NSString Link = new NSString("NSLink");
		public static readonly NSString Shadow = new NSString("NSShadow");
		public static readonly NSString BaselineOffset = new NSString("NSBaselineOffset");
		public static readonly NSString StrokeColor = new NSString("NSStrokeColor");
		public static readonly NSString StrokeWidth = new NSString("NSStrokeWidth");
	}

	/// <summary>String drawing: nothing is drawn; a size is the text's length at the font's width.</summary>
	public static class NSStringDrawing_NSAttributedString
	{
		public static void DrawInRect(NSAttributedString This, CGRect rect) { }
	}

	public class NSDraggingInfo : NSObject, INSDraggingInfo
	{
		public NSDraggingInfo() { }
		public NSDraggingInfo(IntPtr handle) : base(handle) { }
		public virtual NSPasteboard DraggingPasteboard { get; set; } = new NSPasteboard();
	}

	public interface INSDraggingInfo : INativeObject
	{
		NSPasteboard DraggingPasteboard { get; }
	}

	public class NSDraggingSession : NSObject
	{
	}

	public enum NSDraggingFormation : long { Default, None, Pile, List, Stack }
}

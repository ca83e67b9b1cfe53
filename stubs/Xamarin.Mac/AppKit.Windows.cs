// Stand-in for macOS's AppKit application, windows, view controllers, menus, toolbars, panels and
// controllers. No window server here: windows keep their settings, modal panels answer "cancelled",
// NSApplication.Main runs the delegate's launch methods and then the main run loop, and a nib's objects are made from the classes
// that read it (NibStandIn).
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public class NSApplication : NSResponder
	{
		public NSApplication() { }
		public NSApplication(IntPtr handle) : base(handle) { }
		public NSApplication(NativeHandle handle) : base(handle) { }
		public NSApplication(NSCoder coder) : base(coder) { }
		protected NSApplication(NSObjectFlag t) : base(t) { }
		static NSApplication shared;
		internal static readonly List<NSWindow> windows = new();
		public static NSApplication SharedApplication => shared ??= new NSApplication();
		public static readonly NSString DidResignActiveNotification = new NSString("NSApplicationDidResignActiveNotification");
		public static readonly NSString DidChangeScreenParametersNotification = new NSString("NSApplicationDidChangeScreenParametersNotification");
		public static readonly NSString WillTerminateNotification = new NSString("NSApplicationWillTerminateNotification");
		/// <summary>No window server to connect to here: points the bindings' libobjc at the runtime's stand-in
		/// (native/objc.c), and the Security and CoreFoundation frameworks at the keychain's (native/security.c), built
		/// beside this assembly.</summary>
		public static void Init()
		{
			if (initialized) return;
			initialized = true;
			System.Runtime.Loader.AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
				name.Contains("libobjc")
					? NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(NSApplication).Assembly.Location), "libobjc-standin.so"))
					: name.Contains("/Security.framework/") || name.Contains("/CoreFoundation.framework/")
					? NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(NSApplication).Assembly.Location), "libsecurity-standin.so"))
					: IntPtr.Zero;
		}
		static bool initialized;
		/// <summary>Runs the application on the thread that called it, which is the main thread from then on, and ends
		/// the process once Terminate has stopped it, as AppKit's does (it never returns). With no delegate set, the
		/// program's class registered as "AppDelegate" is made the delegate, as the main nib names it.</summary>
		public static void Main(string[] args)
		{
			var app = SharedApplication;
			app.Delegate ??= System.Reflection.Assembly.GetEntryAssembly()?.GetTypes()
				.Where(t => typeof(NSApplicationDelegate).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(RegisterAttribute), false).Cast<RegisterAttribute>().Any(a => a.Name == "AppDelegate"))
				.Select(t => (INSApplicationDelegate)Activator.CreateInstance(t)).FirstOrDefault();
			MainLoop.Start();
			app.Run();
			Environment.Exit(0);
		}
		/// <summary>The delegate's launch methods, then the main run loop (MainLoop: timers and the work sent to the main
		/// thread; no event arrives) until Terminate; Ctrl+C and SIGTERM quit through Terminate.</summary>
		public virtual void Run()
		{
			quitSignals ??= new[] { PosixSignal.SIGINT, PosixSignal.SIGTERM }
				.Select(s => PosixSignalRegistration.Create(s, c => { c.Cancel = true; MainLoop.Post(() => Terminate(this)); })).ToArray();
			var d = Delegate as NSApplicationDelegate;
			d?.WillFinishLaunching(new NSNotification(WillFinishLaunchingNotification, this));
			d?.DidFinishLaunching(new NSNotification(DidFinishLaunchingNotification, this));
			MainLoop.Run();
		}
		static PosixSignalRegistration[] quitSignals;
		static readonly NSString WillFinishLaunchingNotification = new NSString("NSApplicationWillFinishLaunchingNotification");
		static readonly NSString DidFinishLaunchingNotification = new NSString("NSApplicationDidFinishLaunchingNotification");
		public virtual INSApplicationDelegate Delegate { get; set; }
		public virtual NSMenu MainMenu { get; set; }
		public virtual NSMenu WindowsMenu { get; set; }
		public virtual NSMenu ServicesMenu { get; set; }
		// The application's icon, as the bundle gives it on macOS: here a blank 128x128 placeholder (no bundle, no art).
		public virtual NSImage ApplicationIconImage { get; set; } = new NSImage(new CGSize(128, 128));
		public virtual NSAppearance Appearance { get; set; }
		public virtual NSAppearance EffectiveAppearance => Appearance ?? NSAppearance.CurrentAppearance;
		public virtual NSApplicationPresentationOptions PresentationOptions { get; set; }
		public virtual NSApplicationActivationPolicy ActivationPolicy { get; set; }
		public virtual bool Active { get; private set; }
		public virtual bool Running => MainLoop.Running;
		public virtual NSWindow KeyWindow => windows.LastOrDefault(w => w.IsKeyWindow);
		public virtual NSWindow MainWindow => windows.LastOrDefault(w => w.IsMainWindow) ?? KeyWindow;
		public virtual NSWindow ModalWindow { get; private set; }
		public virtual NSEvent CurrentEvent => null;
		public virtual NSWindow[] Windows => windows.ToArray();
		public virtual NSWindow[] DangerousWindows => windows.ToArray();
		public virtual NSWindow[] GetOrderedWindows() => windows.ToArray();
		public virtual void ActivateIgnoringOtherApps(bool flag) => Active = true;
		public virtual void Activate() => Active = true;
		public virtual void Hide(NSObject sender) => Active = false;
		public virtual void Unhide(NSObject sender) { }
		/// <summary>The delegate's WillTerminate, then the main run loop stops (Main then ends the process).</summary>
		public virtual void Terminate(NSObject sender)
		{
			(Delegate as NSApplicationDelegate)?.WillTerminate(new NSNotification(WillTerminateNotification, this));
			MainLoop.Stop();
		}
		/// <summary>No modal loop can run: the window is shown and the session answers at once as stopped.</summary>
		public virtual nint RunModalForWindow(NSWindow theWindow) { ModalWindow = theWindow; theWindow?.MakeKeyAndOrderFront(this); ModalWindow = null; return (nint)NSModalResponse.Stop; }
		public virtual void StopModal() => ModalWindow = null;
		public virtual void StopModalWithCode(nint returnCode) => ModalWindow = null;
		public virtual void BeginSheet(NSWindow sheet, NSWindow docWindow) => docWindow?.BeginSheet(sheet, null);
		public virtual void EndSheet(NSWindow sheet) => sheet?.SheetParent?.EndSheet(sheet);
		public virtual void EndSheet(NSWindow sheet, nint returnCode) => sheet?.SheetParent?.EndSheet(sheet, (NSModalResponse)returnCode);
		public virtual void UpdateWindows() { }
		public virtual void SendEvent(NSEvent theEvent) { }
		public virtual NSEvent NextEvent(NSEventMask mask, NSDate expiration, NSString mode, bool deqFlag) => null;
		public virtual NSEvent NextEvent(NSEventMask mask, NSDate expiration, NSRunLoopMode mode, bool deqFlag) => null;
	}

	public enum NSAlertButtonReturn : long { First = 1000, Second = 1001, Third = 1002 }
	public enum NSModalResponse : long { Cancel = 0, OK = 1, Stop = -1000, Abort = -1001, Continue = -1002 }
	public enum NSRequestUserAttentionType : ulong { CriticalRequest = 0, InformationalRequest = 10 }
	public enum NSApplicationTerminateReply : ulong { Cancel, Now, Later }

	public class NSViewController : NSResponder
	{
		NSView view;
		public NSViewController() { }
		public NSViewController(IntPtr handle) : base(handle) { }
		public NSViewController(NativeHandle handle) : base(handle) { }
		public NSViewController(NSCoder coder) : base(coder) { }
		protected NSViewController(NSObjectFlag t) : base(t) { }
		public NSViewController(string nibNameOrNull, NSBundle nibBundleOrNull) { NibName = nibNameOrNull; NibBundle = nibBundleOrNull; }
		public virtual string NibName { get; }
		public virtual NSBundle NibBundle { get; }
		/// <summary>No nib exists here: the first read of View loads (LoadView) and then ViewDidLoad, as AppKit does.</summary>
		public virtual NSView View
		{
			get
			{
				if (view == null) { LoadView(); view ??= new NSView(); if (NibName != null && !outletsConnected) NibStandIn.ConnectOutlets(this, view); ViewDidLoad(); }
				return view;
			}
			set => view = value;
		}
		// Loading the nib joins the owner's outlets (and sends awakeFromNib) within loadView, as AppKit does, so a
		// LoadView override finds them after base.LoadView(). A controller with no nib name loads the nib named after its
		// class, as AppKit does (here: where it reads its view as a class of its own).
		bool outletsConnected;
		public virtual void LoadView()
		{
			if (view == null && NibStandIn.Instantiate<NSView>(this, NibName ?? GetType().Name) is { } top) view = top;
			if (view == null || outletsConnected) return;
			outletsConnected = true;
			NibStandIn.ConnectOutlets(this, view);
		}
		public virtual bool ViewLoaded => view != null;
		public virtual void ViewDidLoad() { }
		public virtual void ViewWillAppear() { }
		public virtual void ViewDidAppear() { }
		public virtual void ViewWillDisappear() { }
		public virtual void ViewDidDisappear() { }
		public virtual void ViewDidLayout() { }
		public virtual string Title { get; set; }
		public virtual NSObject RepresentedObject { get; set; }
		public virtual CGSize PreferredContentSize { get; set; }
		public virtual NSViewController ParentViewController { get; private set; }
		public virtual NSViewController PresentingViewController { get; private set; }
		readonly List<NSViewController> children = new();
		public virtual void AddChildViewController(NSViewController childViewController) { children.Add(childViewController); childViewController.ParentViewController = this; }
		public virtual void PresentViewControllerAsModalWindow(NSViewController viewController) { viewController.PresentingViewController = this; }
	}

	/// <summary>
	/// Stand-in for nib loading: no nib file exists here, so a nib's top object is made from the class its owner reads
	/// it as (a controller's View or Window redeclared with its own type), else from the class that bears the nib's name
	/// (as the macOS templates name them: MainWindow.xib holds a MainWindow), and its owner's outlets from their
	/// declared types; the objects aren't laid out, and actions and bindings aren't connected.
	/// </summary>
	static class NibStandIn
	{
		const System.Reflection.BindingFlags Members = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

		internal static T Instantiate<T>(NSObject owner, string nibName) where T : NSObject
		{
			var type = nibName == null ? null : owner.GetType().GetProperties(Members)
				.Where(p => p.Name == (typeof(T) == typeof(NSView) ? "View" : "Window") && p.PropertyType != typeof(T) && typeof(T).IsAssignableFrom(p.PropertyType) && Creatable(p.PropertyType))
				.Select(p => p.PropertyType).FirstOrDefault() ?? AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
				.FirstOrDefault(t => t.Name == nibName && typeof(T).IsAssignableFrom(t) && Creatable(t));
			if (type == null) return null;
			var top = (T)Create(type);
			ConnectOutlets(top, top as NSView);
			return top;
		}

		/// <summary>The views among them go into the nib's top view, in the order the owner declares them; then each
		/// object made, and the owner, get awakeFromNib.</summary>
		internal static void ConnectOutlets(NSObject owner, NSView top)
		{
			var made = new List<NSObject>();
			const System.Reflection.BindingFlags flags = Members | System.Reflection.BindingFlags.DeclaredOnly;
			for (var t = owner.GetType(); t != null && t != typeof(NSObject); t = t.BaseType)
				foreach (var outlet in t.GetProperties(flags).Where(p => p.IsDefined(typeof(OutletAttribute), false) && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
					if (outlet.GetValue(owner) == null && Creatable(outlet.PropertyType))
					{
						var o = outlet.PropertyType == owner.GetType() ? Plain(outlet.PropertyType) : Create(outlet.PropertyType);
						outlet.SetValue(owner, o);
						made.Add((NSObject)o);
						if (o is NSView v && top != null && v != top) top.AddSubview(v is NSTableView ? InScrollView(v) : v);
					}
			if (Contents.TryGetValue(owner.GetType().Name, out var contents)) contents(owner);
			foreach (var o in made) o.AwakeFromNib();
			owner.AwakeFromNib();
		}

		/// <summary>What a nib holds beyond its owner's outlets, by owner class: split view panes, tab view items (in the
		/// nib's order, which the code moves through by index), table columns that the owner's code reads, and the
		/// bindings it reads through.</summary>
		static readonly Dictionary<string, Action<NSObject>> Contents = new()
		{
			// Tree, scripts and details panes; the details' overview and execution logs tabs.
			["EmbeddedScriptDashboardViewController"] = owner => { Panes(owner, "splitView", 3); Tabs(owner, "detailsTab", 2); },
			// General, then the VPN type's settings and advanced views.
			["ConnectionVPNViewController"] = owner => Tabs(owner, "tabVPN", 3),
			// Source, template, delimiter and mappings pages; the template page's database and local tabs.
			["ImportGenericCsvViewController"] = owner =>
			{
				foreach (var tab in new[] { "sourceTab", "templateTab", "delimiterTab", "mappingsTab" }) Outlet<NSTabView>(owner, "tabView").Add(Outlet<NSTabViewItem>(owner, tab));
				foreach (var tab in new[] { "databaseTab", "localTab" }) Outlet<NSTabView>(owner, "templateTabView").Add(Outlet<NSTabViewItem>(owner, tab));
			},
			// The pwned-count column beside the one a table comes with.
			["PasswordAnalyzerReportViewController"] = owner => Outlet<NSTableView>(owner, "tvSessions").AddColumn(new NSTableColumn("PwnedCount")),
			// Local, shared and private vault tabs; each tab's list controller lists the owner's model of its play lists.
			["PlayListManagerViewController"] = owner =>
			{
				Tabs(owner, "tvPlayList", 3);
				foreach (var (list, model) in new[] { ("acLocalPlayLists", "localPlayListsModel"), ("acSharedPlayLists", "sharedPlayListsModel"), ("acPrivateVaultPlayLists", "privateVaultPlayListsModel") })
					Outlet<NSArrayController>(owner, list).Bind("contentArray", owner, model + ".content", null);
			},
			// The play lists to pick from: the array controller lists the owner's model.
			["PlayListSelectorViewController"] = owner => Outlet<NSArrayController>(owner, "acTypes").Bind("contentArray", owner, "typesModel.content", null),
			// The tabs' names: the tree controller lists the owner's model, the outline view shows it and gives it its selection.
			["SecurityManagementViewController"] = owner =>
			{
				Outlet<NSTreeController>(owner, "tcSecurityManagementTabs").Bind("contentArray", owner, "securityManagementTabsNameModel.content", null);
				Outlet<NSOutlineView>(owner, "ovSecurityManagementTabsNames").Bind("content", Outlet<NSTreeController>(owner, "tcSecurityManagementTabs"), "arrangedObjects", null);
			},
		};

		static T Outlet<T>(NSObject owner, string name) => (T)owner.GetType().GetProperty(name, Members).GetValue(owner);

		static void Panes(NSObject owner, string splitView, int count)
		{
			var split = Outlet<NSSplitView>(owner, splitView);
			while (split.ArrangedSubviews.Length < count) split.AddArrangedSubview(new NSView());
		}

		static void Tabs(NSObject owner, string tabView, int count)
		{
			var tabs = Outlet<NSTabView>(owner, tabView);
			while (tabs.Items.Length < count) tabs.Add(new NSTabViewItem());
		}

		/// <summary>A table sits in a scroll view, as Interface Builder puts it.</summary>
		static NSScrollView InScrollView(NSView table)
		{
			var scroll = new NSScrollView();
			scroll.AddSubview(scroll.ContentView);
			scroll.DocumentView = table;
			return scroll;
		}

		/// <summary>A nib's objects are decoded: through initWithCoder: where the class has it (else made bare, or
		/// wrapped from a new handle, as a managed peer is). A table comes with the
		/// one column Interface Builder gives it (an outline's being its outline column), a split view with its two panes.</summary>
		static object Create(Type t)
		{
			var o = DecodedFromCoder(t) ? Activator.CreateInstance(t, new NSCoder())
				: MadeBare(t) ? Activator.CreateInstance(t, true)
				: Activator.CreateInstance(t, NSObject.NewHandle());
			if (o is NSTableView table && table.TableColumns().Length == 0)
			{
				var column = new NSTableColumn();
				table.AddColumn(column);
				if (table is NSOutlineView outline) outline.OutlineTableColumn ??= column;
			}
			// A scroll view comes with the document view Interface Builder gives it.
			if (o is NSScrollView scroll && scroll.DocumentView == null) scroll.DocumentView = new NSView();
			// A split view comes with the two panes Interface Builder gives it.
			if (o is NSSplitView split && split.Subviews.Length == 0)
			{
				split.AddSubview(new NSView());
				split.AddSubview(new NSView());
			}
			return o;
		}

		/// <summary>An outlet of its owner's own class (a view whose nib holds its top view) is made without that class's
		/// constructors, which would load the nib again: only its stand-in base is constructed.</summary>
		static object Plain(Type t)
		{
			var o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			var b = t;
			while (b.Assembly != typeof(NSObject).Assembly) b = b.BaseType;
			b.GetConstructor(Members, Type.EmptyTypes).Invoke(o, null);
			return o;
		}

		static bool DecodedFromCoder(Type t) => t.GetConstructor(new[] { typeof(NSCoder) }) != null;

		static bool MadeBare(Type t) => t.GetConstructor(Members, Type.EmptyTypes) != null;

		static bool Creatable(Type t) => typeof(NSObject).IsAssignableFrom(t) && !t.IsAbstract && (DecodedFromCoder(t) || MadeBare(t) || t.GetConstructor(new[] { typeof(IntPtr) }) != null);
	}

	public class NSStoryboard : NSObject
	{
		public static NSStoryboard FromName(string name, NSBundle storyboardBundleOrNil) => new NSStoryboard();
	}

	public class NSTitlebarAccessoryViewController : NSViewController
	{
		public NSTitlebarAccessoryViewController() { }
		public NSTitlebarAccessoryViewController(IntPtr handle) : base(handle) { }
		public NSTitlebarAccessoryViewController(NativeHandle handle) : base(handle) { }
		public NSTitlebarAccessoryViewController(NSCoder coder) : base(coder) { }
		protected NSTitlebarAccessoryViewController(NSObjectFlag t) : base(t) { }
		public virtual NSLayoutAttribute LayoutAttribute { get; set; }
		public virtual bool IsHidden { get; set; }
	}

	public class NSWindow : NSResponder
	{
		NSView contentView;
		CGRect frame;
		public NSWindow() { }
		public NSWindow(IntPtr handle) : base(handle) { }
		public NSWindow(NativeHandle handle) : base(handle) { }
		public NSWindow(NSCoder coder) : base(coder) { }
		protected NSWindow(NSObjectFlag t) : base(t) { }
		public virtual nint WindowNumber => Handle;
		// The event the application is dispatching (macOS 10.10+ binding: a method).
		public virtual NSEvent CurrentEvent() => NSApplication.SharedApplication.CurrentEvent;
		public virtual void SelectNextTab(NSObject sender) { }
		public virtual void SelectPreviousTab(NSObject sender) { }
		public virtual NSDictionary Animations { get; set; }
		public virtual void RecalculateKeyViewLoop() { }
		public virtual nfloat ContentBorderThicknessForEdge(NSRectEdge edge) => 0;
		public NSWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation) { frame = contentRect; StyleMask = aStyle; }
		public NSWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation, NSScreen screen) : this(contentRect, aStyle, bufferingType, deferCreation) { }
		public static readonly NSString DidBecomeKeyNotification = new NSString("NSWindowDidBecomeKeyNotification");
		public static readonly NSString DidResignKeyNotification = new NSString("NSWindowDidResignKeyNotification");
		public static readonly NSString WillCloseNotification = new NSString("NSWindowWillCloseNotification");
		public static readonly NSString WillEnterFullScreenNotification = new NSString("NSWindowWillEnterFullScreenNotification");
		public static readonly NSString DidEnterFullScreenNotification = new NSString("NSWindowDidEnterFullScreenNotification");
		public static readonly NSString WillExitFullScreenNotification = new NSString("NSWindowWillExitFullScreenNotification");
		public static readonly NSString DidExitFullScreenNotification = new NSString("NSWindowDidExitFullScreenNotification");
		public static readonly NSString DidChangeOcclusionStateNotification = new NSString("NSWindowDidChangeOcclusionStateNotification");
		/// <summary>A window ordered onto the screen is visible (nothing covers it here).</summary>
		public virtual NSWindowOcclusionState OcclusionState => IsVisible ? NSWindowOcclusionState.Visible : 0;
		/// <summary>Posts the occlusion change, as the window server has the window shown or hidden.</summary>
		void Ordered(bool wasVisible) { if (wasVisible != IsVisible) NSNotificationCenter.DefaultCenter.PostNotification(new NSNotification(DidChangeOcclusionStateNotification, this)); }
		public event EventHandler WillClose;
		public event EventHandler DidBecomeKey;
		public event EventHandler DidResignKey;
		public event EventHandler DidResize;
		public virtual NSView ContentView { get => contentView ??= new NSView { window = this }; set { contentView = value; if (value != null) value.window = this; } }
		public virtual NSViewController ContentViewController { get; set; }
		public virtual CGRect Frame => frame;
		public virtual void SetFrame(CGRect frameRect, bool display) { frame = frameRect; DidResize?.Invoke(this, EventArgs.Empty); }
		public virtual void SetFrame(CGRect frameRect, bool display, bool animate) => SetFrame(frameRect, display);
		public virtual void SetFrameOrigin(CGPoint aPoint) => frame = new CGRect(aPoint, frame.Size);
		public virtual void SetContentSize(CGSize aSize) => frame = new CGRect(frame.Location, aSize);
		public virtual CGSize MinSize { get; set; }
		public virtual CGSize MaxSize { get; set; }
		public virtual CGRect ContentRectFor(CGRect frameRect) => frameRect;
		public virtual CGRect FrameRectFor(CGRect contentRect) => contentRect;
		public virtual CGRect ConvertRectToScreen(CGRect aRect) => aRect;
		public virtual NSScreen Screen => NSScreen.MainScreen;
		public virtual nfloat BackingScaleFactor => 1;
		public virtual string Title { get; set; } = "";
		public virtual NSWindowTitleVisibility TitleVisibility { get; set; }
		public virtual bool TitlebarAppearsTransparent { get; set; }
		public virtual bool ShowsToolbarButton { get; set; }
		public virtual bool Restorable { get; set; }
		public virtual string FrameAutosaveName { get; set; } = "";
		public virtual NSWindowStyle StyleMask { get; set; }
		public virtual NSWindowLevel Level { get; set; }
		public virtual NSWindowCollectionBehavior CollectionBehavior { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual nfloat AlphaValue { get; set; } = 1;
		public virtual bool IsOpaque { get; set; } = true;
		public virtual bool HasShadow { get; set; } = true;
		public virtual bool IgnoresMouseEvents { get; set; }
		public virtual bool AcceptsMouseMovedEvents { get; set; }
		public virtual bool HidesOnDeactivate { get; set; }
		public virtual bool ReleasedWhenClosed { get; set; } = true;
		public virtual bool MovableByWindowBackground { get; set; }
		public virtual bool IsMovable { get; set; } = true;
		public virtual bool IsVisible { get; set; }
		public virtual bool IsKeyWindow { get; private set; }
		public virtual bool IsMainWindow { get; private set; }
		public virtual bool IsMiniaturized { get; private set; }
		public virtual bool IsZoomed { get; private set; }
		public virtual bool IsSheet => SheetParent != null;
		public virtual NSWindow SheetParent { get; private set; }
		public virtual NSWindow AttachedSheet { get; private set; }
		public virtual NSWindow ParentWindow { get; set; }
		readonly List<NSWindow> childWindows = new();
		public virtual void AddChildWindow(NSWindow childWin, NSWindowOrderingMode place) { childWindows.Add(childWin); childWin.ParentWindow = this; }
		public virtual NSToolbar Toolbar { get; set; }
		public virtual NSWindowController WindowController { get; set; }
		public virtual INSWindowDelegate Delegate { get; set; }
		public virtual NSResponder FirstResponder { get; private set; }
		public virtual NSView InitialFirstResponder { get; set; }
		readonly List<NSTitlebarAccessoryViewController> accessories = new();
		public virtual void AddTitlebarAccessoryViewController(NSTitlebarAccessoryViewController childViewController) => accessories.Add(childViewController);
		public virtual dynamic Animator => this;
		public virtual void ResignMainWindow() => IsMainWindow = false;
		public virtual void VisualizeConstraints(NSLayoutConstraint[] constraints) { }
		public virtual CGPoint ConvertBaseToScreen(CGPoint aPoint) => aPoint;
		public virtual NSButton StandardWindowButton(NSWindowButton b) => new NSButton();
		public virtual bool MakeFirstResponder(NSResponder aResponder) { FirstResponder = aResponder; return true; }
		public virtual void MakeKeyAndOrderFront(NSObject sender) { OrderFront(sender); MakeKeyWindow(); }
		public virtual void MakeKeyWindow()
		{
			foreach (var w in NSApplication.windows) w.IsKeyWindow = false;
			IsKeyWindow = true;
			DidBecomeKey?.Invoke(this, EventArgs.Empty);
			NSNotificationCenter.DefaultCenter.PostNotification(new NSNotification(DidBecomeKeyNotification, this));
		}
		public virtual void OrderFront(NSObject sender) { var was = IsVisible; IsVisible = true; NSApplication.windows.Remove(this); NSApplication.windows.Add(this); Ordered(was); }
		public virtual void OrderFrontRegardless() => OrderFront(null);
		public virtual void OrderBack(NSObject sender) { var was = IsVisible; IsVisible = true; NSApplication.windows.Remove(this); NSApplication.windows.Insert(0, this); Ordered(was); }
		public virtual void OrderOut(NSObject sender) { var was = IsVisible; IsVisible = false; IsKeyWindow = false; NSApplication.windows.Remove(this); Ordered(was); }
		/// <summary>Out hides the window, any other place shows it; the stand-in keeps no order relative to the other window.</summary>
		public virtual void OrderWindow(NSWindowOrderingMode place, nint relativeTo) { if (place == NSWindowOrderingMode.Out) OrderOut(null); else OrderFront(null); }
		public virtual void Center() { }
		public virtual void Miniaturize(NSObject sender) => IsMiniaturized = true;
		public virtual void Deminiaturize(NSObject sender) => IsMiniaturized = false;
		public virtual void Zoom(NSObject sender) => IsZoomed = !IsZoomed;
		public virtual void ToggleFullScreen(NSObject sender) { }
		public virtual void Display() { }
		public virtual void DisplayIfNeeded() { }
		public virtual void Update() { }
		public virtual void InvalidateCursorRectsForView(NSView aView) { }
		public virtual void ResetCursorRects() { }
		public virtual void SendEvent(NSEvent theEvent) { }
		public virtual bool CanBecomeKeyWindow => true;
		public virtual void ResignKeyWindow() { IsKeyWindow = false; DidResignKey?.Invoke(this, EventArgs.Empty); }
		public virtual void Close()
		{
			if (!IsVisible && !NSApplication.windows.Contains(this) && closed) return;
			closed = true;
			WillClose?.Invoke(this, EventArgs.Empty);
			(Delegate as NSWindowDelegate)?.WillClose(new NSNotification(WillCloseNotification, this));
			OrderOut(null);
		}
		bool closed;
		public virtual void PerformClose(NSObject sender) { if ((Delegate as NSWindowDelegate)?.WindowShouldClose(this) ?? true) Close(); }
		/// <summary>No sheet is shown here: it stays attached until EndSheet, which calls the handler.</summary>
		public virtual void BeginSheet(NSWindow sheetWindow, Action<NSModalResponse> completionHandler) { AttachedSheet = sheetWindow; sheetWindow.SheetParent = this; sheetHandler = completionHandler; sheetWindow.IsVisible = true; }
		Action<NSModalResponse> sheetHandler;
		public virtual void EndSheet(NSWindow sheetWindow) => EndSheet(sheetWindow, NSModalResponse.Stop);
		public virtual void EndSheet(NSWindow sheetWindow, NSModalResponse returnCode)
		{
			if (AttachedSheet != sheetWindow) return;
			AttachedSheet = null;
			sheetWindow.SheetParent = null;
			sheetWindow.IsVisible = false;
			var h = sheetHandler; sheetHandler = null; h?.Invoke(returnCode);
		}
		public static class Notifications
		{
			public static NSObject ObserveDidBecomeKey(NSObject objectToObserve, EventHandler<NSNotificationEventArgs> handler) => NSNotificationCenter.DefaultCenter.AddObserver(DidBecomeKeyNotification, n => handler(null, new NSNotificationEventArgs(n)), objectToObserve);
			public static NSObject ObserveDidResignKey(NSObject objectToObserve, EventHandler<NSNotificationEventArgs> handler) => NSNotificationCenter.DefaultCenter.AddObserver(DidResignKeyNotification, n => handler(null, new NSNotificationEventArgs(n)), objectToObserve);
		}
	}

	public enum NSWindowTabbingMode : long { Automatic, Preferred, Disallowed }
	[Flags] public enum NSWindowOcclusionState : ulong { Visible = 1 << 1 }

	public class NSPanel : NSWindow
	{
		public NSPanel() { }
		public NSPanel(IntPtr handle) : base(handle) { }
		public NSPanel(NativeHandle handle) : base(handle) { }
		public NSPanel(NSCoder coder) : base(coder) { }
		protected NSPanel(NSObjectFlag t) : base(t) { }
		public NSPanel(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation) : base(contentRect, aStyle, bufferingType, deferCreation) { }
		public virtual bool FloatingPanel { get; set; }
		public virtual bool BecomesKeyOnlyIfNeeded { get; set; }
		public virtual bool WorksWhenModal { get; set; }
	}

	/// <summary>No file dialog is drawn here: the panel comes on screen as the key window (NSWindowDidBecomeKeyNotification),
	/// where the user may choose its Url; it then closes, answering OK once a file is chosen, else Cancel (sheets call back
	/// with that answer).</summary>
	public class NSSavePanel : NSPanel
	{
		public NSSavePanel() { }
		public NSSavePanel(IntPtr handle) : base(handle) { }
		public NSSavePanel(NativeHandle handle) : base(handle) { }
		public NSSavePanel(NSCoder coder) : base(coder) { }
		protected NSSavePanel(NSObjectFlag t) : base(t) { }
		public virtual NSUrl Url { get; set; }
		public virtual NSUrl DirectoryUrl { get; set; }
		public virtual string NameFieldStringValue { get; set; } = "";
		public virtual string NameFieldLabel { get; set; }
		public virtual string Prompt { get; set; }
		public virtual string Message { get; set; }
		public virtual string[] AllowedFileTypes { get; set; }
		public virtual bool AllowsOtherFileTypes { get; set; }
		public virtual bool CanCreateDirectories { get; set; }
		public virtual string Directory { get => DirectoryUrl?.Path; set => DirectoryUrl = value == null ? null : NSUrl.FromFilename(value); }
		public virtual NSView AccessoryView { get; set; }
		public new virtual INSOpenSavePanelDelegate Delegate { get; set; }
		public virtual nint RunModal()
		{
			Url = null;
			MakeKeyAndOrderFront(this);
			OrderOut(this);
			return (nint)(Url != null ? NSModalResponse.OK : NSModalResponse.Cancel);
		}
		public virtual nint RunModal(string directory, string fileName) => RunModal();
		public virtual void BeginSheet(NSWindow window, Action<nint> onComplete) => onComplete?.Invoke(RunModal());
		public virtual void Begin(Action<nint> onComplete) => onComplete?.Invoke(RunModal());
	}

	public class NSOpenPanel : NSSavePanel
	{
		public NSOpenPanel() { }
		public NSOpenPanel(IntPtr handle) : base(handle) { }
		public NSOpenPanel(NativeHandle handle) : base(handle) { }
		public NSOpenPanel(NSCoder coder) : base(coder) { }
		protected NSOpenPanel(NSObjectFlag t) : base(t) { }
		public virtual NSUrl[] Urls { get; set; } = Array.Empty<NSUrl>();
		public override NSUrl Url { get => Urls.FirstOrDefault(); set => Urls = value == null ? Array.Empty<NSUrl>() : new[] { value }; }
		public virtual string[] Filenames => Urls.Select(u => u.Path).ToArray();
		public virtual bool CanChooseFiles { get; set; } = true;
		public virtual bool CanChooseDirectories { get; set; }
		public virtual bool AllowsMultipleSelection { get; set; }
		public virtual bool ResolvesAliases { get; set; } = true;
	}

	public class NSFontPanel : NSPanel
	{
		public NSFontPanel() { }
		public NSFontPanel(IntPtr handle) : base(handle) { }
		public NSFontPanel(NativeHandle handle) : base(handle) { }
		public NSFontPanel(NSCoder coder) : base(coder) { }
		protected NSFontPanel(NSObjectFlag t) : base(t) { }
		static NSFontPanel shared;
		public static NSFontPanel SharedFontPanel => shared ??= new NSFontPanel();
	}

	public class NSColorPanel : NSPanel
	{
		public NSColorPanel() { }
		public NSColorPanel(IntPtr handle) : base(handle) { }
		public NSColorPanel(NativeHandle handle) : base(handle) { }
		public NSColorPanel(NSCoder coder) : base(coder) { }
		protected NSColorPanel(NSObjectFlag t) : base(t) { }
		static NSColorPanel shared;
		public static bool SharedColorPanelExists => shared != null;
		public static NSColorPanel SharedColorPanel => shared ??= new NSColorPanel();
		public virtual NSColor Color { get; set; }
	}

	public class NSWindowController : NSResponder
	{
		NSWindow window;
		public NSWindowController() { }
		public NSWindowController(IntPtr handle) : base(handle) { }
		public NSWindowController(NativeHandle handle) : base(handle) { }
		public NSWindowController(NSCoder coder) : base(coder) { }
		protected NSWindowController(NSObjectFlag t) : base(t) { }
		public NSWindowController(NSWindow window) { Window = window; }
		public NSWindowController(string windowNibName) { WindowNibName = windowNibName; }
		public NSWindowController(string windowNibName, NSObject owner) { WindowNibName = windowNibName; }
		public virtual string WindowNibName { get; }
		/// <summary>No nib exists here: the first read of Window runs LoadWindow then WindowDidLoad, as AppKit does.</summary>
		public virtual NSWindow Window
		{
			get { if (window == null && !loading) { loading = true; LoadWindow(); window ??= new NSWindow(); window.WindowController = this; if (WindowNibName != null) NibStandIn.ConnectOutlets(this, window.ContentView); WindowDidLoad(); loading = false; } return window; }
			set { window = value; if (value != null) value.WindowController = this; }
		}
		bool loading;
		public virtual NSViewController ContentViewController { get; set; }
		public virtual NSDocument Document { get; set; }
		public virtual void LoadWindow() => window ??= NibStandIn.Instantiate<NSWindow>(this, WindowNibName);
		public virtual void WindowDidLoad() { }
		public virtual void ShowWindow(NSObject sender) => Window.MakeKeyAndOrderFront(sender);
		public virtual void Close() => window?.Close();
	}

	public class NSAlert : NSObject
	{
		readonly List<NSButton> buttons = new();
		public NSAlert() { }
		public NSAlert(IntPtr handle) : base(handle) { }
		public virtual string MessageText { get; set; } = "";
		public virtual string InformativeText { get; set; } = "";
		public virtual NSAlertStyle AlertStyle { get; set; }
		public virtual NSImage Icon { get; set; }
		public virtual NSView AccessoryView { get; set; }
		public virtual bool ShowsSuppressionButton { get; set; }
		public virtual NSButton[] Buttons => buttons.ToArray();
		public virtual NSWindow Window { get; } = new NSPanel();
		public virtual NSButton AddButton(string title) { var b = new NSButton { Title = title, Tag = 1000 + buttons.Count }; buttons.Add(b); return b; }
		/// <summary>No alert can be shown here: it answers as if its first button was pressed.</summary>
		public virtual nint RunModal() => 1000;
		public virtual nint RunSheetModal(NSWindow window) => RunModal();
		public virtual void BeginSheet(NSWindow window) { }
		public virtual void BeginSheetForResponse(NSWindow window, Action<nint> onEnded) => onEnded?.Invoke(RunModal());
		public static NSAlert WithMessage(string message, string defaultButton, string alternateButton, string otherButton, string full)
		{
			var a = new NSAlert { MessageText = message, InformativeText = full ?? "" };
			foreach (var b in new[] { defaultButton, alternateButton, otherButton }) if (b != null) a.AddButton(b);
			return a;
		}
	}

	public class NSPopover : NSResponder
	{
		public NSPopover() { }
		public NSPopover(IntPtr handle) : base(handle) { }
		public NSPopover(NativeHandle handle) : base(handle) { }
		public NSPopover(NSCoder coder) : base(coder) { }
		protected NSPopover(NSObjectFlag t) : base(t) { }
		public event EventHandler DidClose;
		public event EventHandler WillClose;
		public event EventHandler DidShow;
		public virtual NSViewController ContentViewController { get; set; }
		public virtual CGSize ContentSize { get; set; }
		public virtual bool Animates { get; set; }
		public virtual NSPopoverBehavior Behavior { get; set; }
		public virtual NSAppearance Appearance { get; set; }
		public virtual INSPopoverDelegate Delegate { get; set; }
		public virtual bool Shown { get; private set; }
		public virtual void Show(CGRect relativeToRect, NSView positioningView, NSRectEdge preferredEdge) { Shown = true; DidShow?.Invoke(this, EventArgs.Empty); }
		public virtual void Close()
		{
			if (!Shown) return;
			WillClose?.Invoke(this, EventArgs.Empty);
			Shown = false;
			DidClose?.Invoke(this, EventArgs.Empty);
			(Delegate as NSPopoverDelegate)?.DidClose(new NSNotification(new NSString("NSPopoverDidCloseNotification"), this));
		}
		public virtual void PerformClose(NSObject sender) => Close();
	}

	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new();
		public NSMenu() { }
		public NSMenu(IntPtr handle) : base(handle) { }
		public NSMenu(NativeHandle handle) : base(handle) { }
		public NSMenu(NSCoder coder) : base(coder) { }
		protected NSMenu(NSObjectFlag t) : base(t) { }
		public NSMenu(string aTitle) { Title = aTitle; }
		public virtual string Title { get; set; } = "";
		public virtual INSMenuDelegate Delegate { get; set; }
		public virtual bool AutoEnablesItems { get; set; } = true;
		public virtual NSFont Font { get; set; }
		public virtual NSMenu Supermenu { get; internal set; }
		public virtual NSMenuItem[] Items { get => items.ToArray(); set { items.Clear(); foreach (var i in value) AddItem(i); } }
		public virtual nint Count => items.Count;
		public virtual void AddItem(NSMenuItem newItem) => InsertItem(newItem, items.Count);
		public virtual NSMenuItem AddItem(string title, Selector action, string charCode) { var i = new NSMenuItem(title, action, charCode); AddItem(i); return i; }
		public NSMenuItem AddItem(string title, Selector action = null) => AddItem(title, action, "");
		public virtual void InsertItem(NSMenuItem newItem, nint index) { newItem.Menu?.RemoveItem(newItem); items.Insert((int)index, newItem); newItem.Menu = this; }
		public virtual NSMenuItem InsertItem(string title, Selector action, string charCode, nint index) { var i = new NSMenuItem(title, action, charCode); InsertItem(i, index); return i; }
		public virtual void RemoveItem(NSMenuItem item) { if (items.Remove(item)) item.Menu = null; }
		public virtual void RemoveItemAt(nint index) => RemoveItem(items[(int)index]);
		public virtual void RemoveAllItems() { foreach (var i in items) i.Menu = null; items.Clear(); }
		public virtual NSMenuItem ItemAt(nint index) => index >= 0 && index < items.Count ? items[(int)index] : null;
		public virtual nint IndexOf(NSMenuItem item) => items.IndexOf(item);
		public virtual nint IndexOf(string title) => items.FindIndex(i => i.Title == title);
		public virtual nint IndexOfItem(NSMenu submenu) => items.FindIndex(i => i.Submenu == submenu);
		public virtual void SetSubmenu(NSMenu aMenu, NSMenuItem anItem) => anItem.Submenu = aMenu;
		public virtual void Update() { }
		public virtual void CancelTracking() { }
		public virtual bool PerformKeyEquivalent(NSEvent theEvent) => false;
		public virtual void PerformActionForItem(nint index) => items[(int)index].PerformAction();
		/// <summary>No menu can be tracked here: the menu is not shown and no item is chosen.</summary>
		public virtual bool PopUpMenu(NSMenuItem item, CGPoint location, NSView view) => false;
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem() { }
		public NSMenuItem(IntPtr handle) : base(handle) { }
		public NSMenuItem(NativeHandle handle) : base(handle) { }
		public NSMenuItem(NSCoder coder) : base(coder) { }
		protected NSMenuItem(NSObjectFlag t) : base(t) { }
		public NSMenuItem(string title) { Title = title; }
		public NSMenuItem(string title, EventHandler handler) : this(title) { Activated += handler; }
		public NSMenuItem(string title, string charCode) : this(title) { KeyEquivalent = charCode; }
		public NSMenuItem(string title, string charCode, EventHandler handler) : this(title, charCode) { Activated += handler; }
		public NSMenuItem(string title, Selector selectorAction, string charCode) : this(title, charCode) { Action = selectorAction; }
		public NSMenuItem(string title, string charCode, EventHandler handler, Func<NSMenuItem, bool> validator) : this(title, charCode, handler) { ValidateMenuItem = validator; }
		public static NSMenuItem SeparatorItem => new NSMenuItem { isSeparator = true };
		bool isSeparator;
		NSMenu submenu;
		public event EventHandler Activated;
		public Func<NSMenuItem, bool> ValidateMenuItem { get; set; }
		/// <summary>Runs the item as a click would: its Activated handlers, then Target's exported Action.</summary>
		public virtual void PerformAction()
		{
			Activated?.Invoke(this, EventArgs.Empty);
			if (Action != null) Target?.PerformSelector(Action, this, 0);
		}
		public virtual string Title { get; set; } = "";
		public virtual NSAttributedString AttributedTitle { get; set; }
		public virtual string Identifier { get; set; }
		public virtual nint Tag { get; set; }
		public virtual NSCellStateValue State { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Hidden { get; set; }
		public virtual bool Alternate { get; set; }
		public virtual nint IndentationLevel { get; set; }
		public virtual NSImage Image { get; set; }
		public virtual string KeyEquivalent { get; set; } = "";
		public virtual NSEventModifierMask KeyEquivalentModifierMask { get; set; }
		public virtual string ToolTip { get; set; }
		public virtual NSObject RepresentedObject { get; set; }
		public virtual NSView View { get; set; }
		public virtual Selector Action { get; set; }
		public virtual NSObject Target { get; set; }
		public virtual NSMenu Menu { get; internal set; }
		public virtual NSMenu Submenu { get => submenu; set { submenu = value; if (value != null) value.Supermenu = Menu; } }
		public virtual bool HasSubmenu => submenu != null;
		public virtual bool IsSeparatorItem => isSeparator;
	}

	public class NSToolbar : NSObject
	{
		readonly List<NSToolbarItem> items = new();
		public NSToolbar() { }
		public NSToolbar(IntPtr handle) : base(handle) { }
		public NSToolbar(NativeHandle handle) : base(handle) { }
		public NSToolbar(NSCoder coder) : base(coder) { }
		protected NSToolbar(NSObjectFlag t) : base(t) { }
		public NSToolbar(string identifier) { Identifier = identifier; }
		public virtual string Identifier { get; }
		public virtual INSToolbarDelegate Delegate { get; set; }
		public virtual NSToolbarItem[] Items => items.ToArray();
		public virtual NSToolbarItem[] VisibleItems => items.Where(i => !i.Hidden).ToArray();
		public virtual string SelectedItemIdentifier { get; set; }
		public virtual NSToolbarDisplayMode DisplayMode { get; set; }
		public virtual bool AllowsUserCustomization { get; set; }
		public virtual bool AutosavesConfiguration { get; set; }
		public virtual bool ShowsBaselineSeparator { get; set; }
		public virtual bool Visible { get; set; } = true;
		public virtual void InsertItem(string itemIdentifier, nint index)
		{
			var item = (Delegate as NSToolbarDelegate)?.WillInsertItem(this, itemIdentifier, true) ?? new NSToolbarItem(itemIdentifier);
			items.Insert((int)Math.Min(index, items.Count), item);
		}
		public virtual void RemoveItem(nint index) => items.RemoveAt((int)index);
		public virtual void ValidateVisibleItems() { }
	}

	public enum NSToolbarSizeMode : ulong { Default, Regular, Small }

	public class NSToolbarItem : NSObject
	{
		public NSToolbarItem() { }
		public NSToolbarItem(IntPtr handle) : base(handle) { }
		public NSToolbarItem(NativeHandle handle) : base(handle) { }
		public NSToolbarItem(NSCoder coder) : base(coder) { }
		protected NSToolbarItem(NSObjectFlag t) : base(t) { }
		public NSToolbarItem(string itemIdentifier) { Identifier = itemIdentifier; }
		public event EventHandler Activated;
		public virtual string Identifier { get; }
		public virtual string Label { get; set; } = "";
		public virtual string PaletteLabel { get; set; } = "";
		public virtual string ToolTip { get; set; }
		public virtual NSImage Image { get; set; }
		public virtual NSView View { get; set; }
		public virtual CGSize MinSize { get; set; }
		public virtual CGSize MaxSize { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Hidden { get; set; }
		public virtual bool Bordered { get; set; }
		public virtual nint Tag { get; set; }
		public virtual nint VisibilityPriority { get; set; }
		NSMenuItem menuFormRepresentation;
		/// <summary>Unless set, the item's label with its action, as AppKit makes it.</summary>
		public virtual NSMenuItem MenuFormRepresentation { get => menuFormRepresentation ??= new NSMenuItem(Label) { Action = Action, Target = Target }; set => menuFormRepresentation = value; }
		public virtual Selector Action { get; set; }
		public virtual NSObject Target { get; set; }
		public virtual NSToolbar Toolbar { get; internal set; }
		public virtual void Validate() { }
	}

	public class NSStatusBar : NSObject
	{
		public static NSStatusBar SystemStatusBar { get; } = new NSStatusBar();
		public virtual nfloat Thickness => 22;
		public virtual NSStatusItem CreateStatusItem(nfloat length) => new NSStatusItem { Length = length };
		public virtual NSStatusItem CreateStatusItem(NSStatusItemLength length) => CreateStatusItem((nfloat)(long)length);
		public virtual void RemoveStatusItem(NSStatusItem item) { }
	}

	public class NSStatusItem : NSObject
	{
		public virtual nfloat Length { get; set; }
		public virtual NSMenu Menu { get; set; }
		public virtual NSImage Image { get; set; }
		public virtual string Title { get; set; }
		public virtual string ToolTip { get; set; }
		public virtual bool Visible { get; set; } = true;
		public virtual NSStatusBarButton Button { get; } = new NSStatusBarButton();
	}

	public class NSStatusBarButton : NSButton { }

	public class NSDocument : NSObject
	{
		public NSDocument() { }
		public NSDocument(IntPtr handle) : base(handle) { }
		public NSDocument(NativeHandle handle) : base(handle) { }
		public NSDocument(NSCoder coder) : base(coder) { }
		protected NSDocument(NSObjectFlag t) : base(t) { }
		readonly List<NSWindowController> controllers = new();
		public virtual string WindowNibName => null;
		public virtual string FileType { get; set; }
		public virtual string DisplayName { get; set; }
		public virtual void MakeWindowControllers() { }
		public virtual void Close() { foreach (var c in controllers) c.Close(); }
		public virtual bool ReadFromUrl(NSUrl url, string typeName, out NSError outError) { outError = null; return false; }
	}

	public class NSDocumentController : NSObject
	{
		public NSDocumentController() { }
		public NSDocumentController(IntPtr handle) : base(handle) { }
		public NSDocumentController(NativeHandle handle) : base(handle) { }
		public NSDocumentController(NSCoder coder) : base(coder) { }
		protected NSDocumentController(NSObjectFlag t) : base(t) { }
		static NSDocumentController shared;
		public virtual nint MaximumRecentDocumentCount => 10;
		readonly List<NSUrl> recent = new();
	}

	public class NSTreeNode : NSObject
	{
		readonly List<NSTreeNode> children = new();
		public NSTreeNode() { }
		public NSTreeNode(IntPtr handle) : base(handle) { }
		public NSTreeNode(NativeHandle handle) : base(handle) { }
		public NSTreeNode(NSCoder coder) : base(coder) { }
		protected NSTreeNode(NSObjectFlag t) : base(t) { }
		public NSTreeNode(NSObject modelObject) { RepresentedObject = modelObject; }
		public virtual NSObject RepresentedObject { get; }
		public virtual NSTreeNode ParentNode { get; private set; }
		public virtual NSTreeNode[] Children => children.ToArray();
		public virtual NSMutableArray MutableChildNodes
		{
			get { var a = new NSMutableArray(); foreach (var c in children) a.Add(c); return a; }
		}
		public virtual void AddChild(NSTreeNode node) { children.Add(node); node.ParentNode = this; }
		internal void ClearChildren() => children.Clear();
		public virtual bool IsLeaf => children.Count == 0;
		public virtual NSIndexPath IndexPath
		{
			get
			{
				var path = new List<nuint>();
				for (var n = this; n.ParentNode != null; n = n.ParentNode) path.Insert(0, (nuint)n.ParentNode.children.IndexOf(n));
				return NSIndexPath.Create(path.ToArray());
			}
		}
		public virtual NSTreeNode DescendantNode(NSIndexPath indexPath)
		{
			var n = this;
			for (nint i = 0; i < indexPath.Length && n != null; i++) { var k = (int)indexPath.IndexAtPosition(i); n = k < n.children.Count ? n.children[k] : null; }
			return n;
		}
	}

	/// <summary>Holds its content and selection in memory; nothing is bound to views here.</summary>
	public class NSController : NSObject
	{
		public NSController() { }
		public NSController(IntPtr handle) : base(handle) { }
		public NSController(NativeHandle handle) : base(handle) { }
		public NSController(NSCoder coder) : base(coder) { }
		protected NSController(NSObjectFlag t) : base(t) { }
	}

	public class NSObjectController : NSController
	{
		public NSObjectController() { }
		public NSObjectController(IntPtr handle) : base(handle) { }
		public NSObjectController(NativeHandle handle) : base(handle) { }
		public NSObjectController(NSCoder coder) : base(coder) { }
		protected NSObjectController(NSObjectFlag t) : base(t) { }
		public NSObjectController(NSObject content) { Content = content; }
		public virtual NSObject Content { get; set; }
		public virtual NSObject[] SelectedObjects { get => Content == null ? Array.Empty<NSObject>() : new[] { Content }; set { } }
		public virtual NSObject Selection => Content;
		public virtual bool Editable { get; set; } = true;
		public virtual Type ObjectClass { get; set; }
		public virtual bool CanAdd => Editable;
		public virtual bool CanRemove => SelectedObjects.Length > 0;
		public virtual void AddObject(NSObject obj) => Content = obj;
		public virtual void RemoveObject(NSObject obj) { if (Content == obj) Content = null; }
	}

	public class NSArrayController : NSObjectController
	{
		NSIndexSet selection = new NSIndexSet();
		public NSArrayController() { }
		public NSArrayController(IntPtr handle) : base(handle) { }
		public NSArrayController(NativeHandle handle) : base(handle) { }
		public NSArrayController(NSCoder coder) : base(coder) { }
		protected NSArrayController(NSObjectFlag t) : base(t) { }
		public NSArrayController(NSObject content) : base(content) { }
		NSMutableArray Items => Content as NSMutableArray ?? (NSMutableArray)(Content = Content is NSArray a ? Copy(a) : new NSMutableArray());
		// The content bound ("contentArray", as a nib binds it) is read again at each use, as AppKit's controller follows
		// its observable.
		(NSObject observable, string keyPath) contentBinding;
		public override void Bind(NSString binding, NSObject observable, string keyPath, NSDictionary options)
		{
			if ((string)binding == "contentArray") contentBinding = (observable, keyPath);
			else base.Bind(binding, observable, keyPath, options);
		}
		public override NSObject Content { get => contentBinding.observable != null ? contentBinding.observable.ValueForKeyPath(new NSString(contentBinding.keyPath)) : base.Content; set => base.Content = value; }
		static NSMutableArray Copy(NSArray a) { var m = new NSMutableArray(); foreach (var o in a) m.Add(o); return m; }
		public virtual NSObject[] SortDescriptors { get; set; } = Array.Empty<NSObject>();
		public virtual NSPredicate FilterPredicate { get; set; }
		public virtual bool AvoidsEmptySelection { get; set; } = true;
		public virtual bool SelectsInsertedObjects { get; set; } = true;
		public virtual NSObject[] ArrangedObjects() => ArrangeObjects(Items.ToArray());
		public virtual NSObject[] ArrangeObjects(NSObject[] objects) => objects;
		public virtual void RearrangeObjects() { }
		public virtual NSIndexSet SelectionIndexes { get => selection; set => selection = value ?? new NSIndexSet(); }
		public virtual nuint SelectionIndex { get => selection.Count == 0 ? nuint.MaxValue : selection.FirstIndex; set => selection = value == nuint.MaxValue ? new NSIndexSet() : NSIndexSet.FromIndex((nint)value); }
		public override NSObject[] SelectedObjects { get { var arranged = ArrangedObjects(); return selection.Where(i => i < (nuint)arranged.Length).Select(i => arranged[(int)i]).ToArray(); } set => SetSelectedObjects(value ?? Array.Empty<NSObject>()); }
		public virtual bool SetSelectionIndex(nuint index) { SelectionIndex = index; return true; }
		public virtual bool SetSelectedObjects(NSObject[] objects) { var a = ArrangedObjects(); var s = new NSMutableIndexSet(); foreach (var o in objects) { var i = Array.IndexOf(a, o); if (i >= 0) s.Add((nuint)i); } selection = s; return true; }
		public virtual bool SelectNext(NSObject sender) => SetSelectionIndex(SelectionIndex + 1);
		public virtual bool SelectPrevious(NSObject sender) => SetSelectionIndex(SelectionIndex - 1);
		public override void AddObject(NSObject obj) { Items.Add(obj); if (SelectsInsertedObjects) SetSelectedObjects(new[] { obj }); }
		public virtual void AddObjects(NSArray objects) { foreach (var o in objects) Items.Add(o); }
		public virtual void Insert(NSObject aObject, nint index) { Items.Insert(aObject, index); if (SelectsInsertedObjects) SetSelectionIndex((nuint)index); }
		public override void RemoveObject(NSObject obj) { var a = Items; var i = a.items.IndexOf(obj); if (i >= 0) a.RemoveObject(i); selection = new NSIndexSet(); }
		public virtual void RemoveAt(nint index) { Items.RemoveObject(index); selection = new NSIndexSet(); }
		public virtual void Remove(NSIndexSet indexes) { foreach (var i in indexes.OrderByDescending(i => i)) Items.RemoveObject((nint)i); selection = new NSIndexSet(); }
		// The remove: action: takes out the selected objects.
		public virtual void Remove(NSObject sender) { foreach (var o in SelectedObjects) RemoveObject(o); }
		public virtual void Remove(NSObject[] objects) { foreach (var o in objects) RemoveObject(o); }
	}

	public class NSTreeController : NSObjectController
	{
		public NSTreeController() { }
		public NSTreeController(IntPtr handle) : base(handle) { }
		public NSTreeController(NativeHandle handle) : base(handle) { }
		public NSTreeController(NSCoder coder) : base(coder) { }
		protected NSTreeController(NSObjectFlag t) : base(t) { }
		NSMutableArray Roots => Content as NSMutableArray ?? (NSMutableArray)(Content = Content is NSArray a ? new NSMutableArray(a.ToArray()) : new NSMutableArray());
		// The content bound ("contentArray" or "content", as a nib binds it) is read again at each use, as AppKit's
		// controller follows its observable; each model object keeps its one node.
		(NSObject observable, string keyPath) contentBinding;
		readonly System.Runtime.CompilerServices.ConditionalWeakTable<NSObject, NSTreeNode> nodes = new();
		// The selection bound ("selectionIndexPaths", as a nib binds it) is written to its observable at each change;
		// with AvoidsEmptySelection, content that arrives while nothing is selected gets its first node selected.
		(NSObject observable, string keyPath) selectionBinding;
		NSIndexPath[] selectionIndexPaths = Array.Empty<NSIndexPath>();
		public override void Bind(NSString binding, NSObject observable, string keyPath, NSDictionary options)
		{
			if ((string)binding == "contentArray" || (string)binding == "content")
			{
				contentBinding = (observable, keyPath);
				var keys = keyPath.Split('.');
				var owner = keys.Length == 1 ? observable : observable.ValueForKeyPath(new NSString(string.Join(".", keys.SkipLast(1))));
				owner?.AddObserver(this, keys[^1], NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			}
			if ((string)binding == "selectionIndexPaths") selectionBinding = (observable, keyPath);
		}
		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (AvoidsEmptySelection && selectionIndexPaths.Length == 0 && Roots.Count > 0) SelectionIndexPaths = new[] { NSIndexPath.FromIndex(0) };
		}
		// Content set directly while nothing is selected gets its first node selected too, with AvoidsEmptySelection.
		public override NSObject Content
		{
			get => contentBinding.observable != null ? contentBinding.observable.ValueForKeyPath(new NSString(contentBinding.keyPath)) : base.Content;
			set { base.Content = value; if (AvoidsEmptySelection && selectionIndexPaths.Length == 0 && contentBinding.observable == null && value is NSArray { Count: > 0 }) SelectionIndexPaths = new[] { NSIndexPath.FromIndex(0) }; }
		}
		public virtual string ChildrenKeyPath { get; set; }
		public virtual string LeafKeyPath { get; set; }
		public virtual string CountKeyPath { get; set; }
		NSTreeNode Arranged(NSObject o)
		{
			var node = nodes.GetValue(o, x => new NSTreeNode(x));
			node.ClearChildren();
			if (ChildrenKeyPath != null && o.ValueForKeyPath(new NSString(ChildrenKeyPath)) is NSArray children)
				foreach (var child in children) node.AddChild(Arranged(child));
			return node;
		}
		public virtual NSObject[] SortDescriptors { get; set; } = Array.Empty<NSObject>();
		public virtual bool AvoidsEmptySelection { get; set; } = true;
		public virtual bool SelectsInsertedObjects { get; set; } = true;
		public virtual NSIndexPath[] SelectionIndexPaths
		{
			get => selectionIndexPaths;
			set
			{
				selectionIndexPaths = value ?? Array.Empty<NSIndexPath>();
				if (selectionBinding.observable == null) return;
				selectionBinding.observable.SetValueForKeyPath(NSArray.FromNSObjects(selectionIndexPaths), new NSString(selectionBinding.keyPath));
				var keys = selectionBinding.keyPath.Split('.');
				var owner = keys.Length == 1 ? selectionBinding.observable : selectionBinding.observable.ValueForKeyPath(new NSString(string.Join(".", keys.SkipLast(1))));
				owner?.DidChangeValue(keys[^1]);
			}
		}
		public virtual NSIndexPath SelectionIndexPath { get => SelectionIndexPaths.FirstOrDefault(); set => SelectionIndexPaths = value == null ? Array.Empty<NSIndexPath>() : new[] { value }; }
		public virtual NSTreeNode ArrangedObjects
		{
			get { var root = new NSTreeNode(); foreach (var o in Roots) root.AddChild(Arranged(o)); return root; }
		}
		public virtual NSTreeNode[] SelectedNodes => SelectionIndexPaths.Select(p => ArrangedObjects.DescendantNode(p)).Where(n => n != null).ToArray();
		public override NSObject[] SelectedObjects { get => SelectedNodes.Select(n => n.RepresentedObject).ToArray(); set { } }
		public virtual void RearrangeObjects() { }
		public override void AddObject(NSObject obj) => Roots.Add(obj);
		public virtual void InsertObject(NSObject obj, NSIndexPath indexPath) { if (indexPath.Length <= 1) Roots.Insert(obj, indexPath.Length == 0 ? 0 : (nint)indexPath.IndexAtPosition(0)); }
		public virtual void Remove(NSObject sender) { foreach (var p in SelectionIndexPaths.Where(p => p.Length == 1).OrderByDescending(p => p.IndexAtPosition(0))) Roots.RemoveObject((nint)p.IndexAtPosition(0)); SelectionIndexPaths = Array.Empty<NSIndexPath>(); }
	}
}

/*
 * Hosts an Avalonia control tree inside an AppKit view. The generic subclass finds a view for its
 * view model through ViewLocator and wraps it in an embeddable control root with base styles and
 * override resources. It takes the root's native macOS view, pins it to all four edges and starts
 * rendering. On each move to a window it subscribes again to that window's key notifications,
 * which keeps the nested view's IsActive in step. It passes engine changes to view models that
 * implement IEngine, and Release unhooks the events and disposes the root and native view.
 */
using System;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Managers;
using Avalonia.Controls.Embedding;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using System.Diagnostics.CodeAnalysis;
using AppKit;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Non-generic base, so code can hold any hosted view without knowing its view model type.
/// </summary>
public abstract class AvaloniaView : Client.BaseView
{
    protected AvaloniaView(ConnectionEngine engine) : base(engine)
    {
    }
}

public sealed class AvaloniaView<TViewModel> : AvaloniaView where TViewModel : class
{
	[SuppressMessage("Design", "CA1051:Do not declare visible instance fields", Justification = "By Design Avalonia")]
    private readonly EmbeddableControlRoot avaloniaControlRoot;
    private readonly NSView avaloniaNativeView;
    private readonly TViewModel avaloniaViewModel;
    /// <summary>
    /// Observer tokens for the window's become-key and resign-key notifications. Each move to a
    /// window replaces them, and Release disposes them.
    /// </summary>
    private IDisposable didBecomeKeyNotification;
    private IDisposable didResignKeyNotification;

    /// <summary>
    /// If the view model is null or no view is found, the constructor logs and returns early. The
    /// control root, native view and NestedAvaloniaView then stay null, and the null-conditional
    /// calls in Release allow for that.
    /// </summary>
    public AvaloniaView(TViewModel avaloniaViewModel, ConnectionEngine engine) : base(engine)
    {
        this.avaloniaViewModel = avaloniaViewModel;

        // Create the Avalonia view
        if (this.avaloniaViewModel != null && ViewLocator.GetViewForViewModel(this.avaloniaViewModel) is { } nestedView)
        {
            this.NestedAvaloniaView = nestedView;
        }
        else
        {
            LogManager.LogSilentError("Failed to create view for avaloniaViewModel", true);
            return;
        }
        
        // false before add AvaloniaView otherwise the constraints will be ignored
        TranslatesAutoresizingMaskIntoConstraints = false;
        DidMoveToWindow += ViewDidMoveToWindow;

        // Hook events
        if (global::Avalonia.Application.Current is { } app)
        {
            app.ActualThemeVariantChanged += Avalonia_OnActualThemeVariantChanged;
        }

        this.avaloniaControlRoot = new EmbeddableControlRoot();
        if (avaloniaControlRoot is { } topLevel)
        {
            // Must add the base styles
            IStyle controlsTheme = nestedView.WithOsStyles
                ? LoadStyles("avares://Daldevel.CynoNor/Assets/OSTheme/Styles.Global.axaml")
                : new FluentTheme();
            // The theme is the OS-style include when the nested view sets WithOsStyles, and a
            // Fluent theme otherwise.
            topLevel.Styles.Add(controlsTheme);
            
            var overrideResource =
                LoadResources("avares://Daldevel.CynoNor/Assets/ControlThemeOverride.axaml");
            // The override dictionary is merged into the root's resources, next to the theme added
            // above.
            topLevel.Resources.MergedDictionaries.Add(overrideResource);
        }
        avaloniaControlRoot.Content = NestedAvaloniaView;

        // Retrieve the native handle
        var platformHandle = avaloniaControlRoot.TryGetPlatformHandle();
        // Without a macOS top-level handle, nothing is added as a subview and rendering never
        // starts.
        if (platformHandle is not IMacOSTopLevelPlatformHandle macOSHandle)
        {
            LogManager.LogSilentError($"{nameof(platformHandle)} is not {typeof(IMacOSTopLevelPlatformHandle)}", true);
            return;
        }

        // Add native view
        if (ObjCRuntime.Runtime.GetNSObject(macOSHandle.NSView) is not NSView nsView)
        {
            LogManager.LogSilentError("Failed to extract native view from handle", true);
            return;
        }

        // Autoresizing is turned off so that only the edge constraints below size the native view.
        avaloniaNativeView = nsView;
        avaloniaNativeView.TranslatesAutoresizingMaskIntoConstraints = false;
        AddSubview(avaloniaNativeView);
        // Multiplier 1 and constant 0 on all four edges make the Avalonia surface fill this view
        // exactly.
        AddConstraints([
            NSLayoutConstraint.Create(avaloniaNativeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(avaloniaNativeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Right, 1, 0),
            NSLayoutConstraint.Create(avaloniaNativeView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(avaloniaNativeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Left, 1, 0)
        ]);
        // The background is set before Prepare and StartRendering, so the first rendered frame
        // already uses it.
        UpdateBackgroundColor();
        avaloniaControlRoot.Prepare();
        avaloniaControlRoot.StartRendering();
    }

    public BaseAvaloniaView<TViewModel> NestedAvaloniaView { get; }

    public TViewModel ViewModel => avaloniaViewModel;

    public override void OnEngineChanged()
    {
        base.OnEngineChanged();

        // Only view models that implement IEngine receive the new engine; any other view model is
        // left as is.
        if (avaloniaViewModel is IEngine engine)
        {
            engine.LoadEngine(this.Engine);
        }
    }

    public override bool Release()
    {
        // If the base refuses release, nothing here is torn down and false is returned.
        if (!base.Release())
            return false;

        if (Avalonia.Application.Current is { } app)
        {
            app.ActualThemeVariantChanged -= Avalonia_OnActualThemeVariantChanged;
        }

        avaloniaControlRoot?.Dispose();
        avaloniaNativeView?.Dispose();
        DidMoveToWindow -= ViewDidMoveToWindow;
        didBecomeKeyNotification?.Dispose();
        didResignKeyNotification?.Dispose();
        return true;
    }

    /// <summary>
    /// Builds a resource include with a "resm:" base URI for the assembly and the given avares URL
    /// as its source. For example, the defaults give the base
    /// "resm:Resources?assembly=Daldevel.CynoNor".
    /// </summary>
    private static ResourceInclude LoadResources(string url, string assembly = "Daldevel.CynoNor")
    {
        var uri = new Uri("resm:Resources?assembly=" + assembly);
        var loader = new ResourceInclude(uri) {Source = new Uri(url)};
        return loader;
    }

    private static StyleInclude LoadStyles(string url, string assembly = "Daldevel.CynoNor")
    {
        var uri = new Uri("resm:Styles?assembly=" + assembly);
        var loader = new StyleInclude(uri) {Source = new Uri(url)};
        return loader;
    }

    private void Avalonia_OnActualThemeVariantChanged(object sender, EventArgs e)
    {
        UpdateBackgroundColor();
    }

    /// <summary>
    /// The previous tokens are disposed first, so moving between windows does not leave extra
    /// subscriptions.
    /// </summary>
    private void ViewDidMoveToWindow()
    {
        didBecomeKeyNotification?.Dispose();
        didResignKeyNotification?.Dispose();
        didBecomeKeyNotification = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, Window, NSOperationQueue.CurrentQueue, WindowKeyStatusChanged);
        didResignKeyNotification = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidResignKeyNotification, Window, NSOperationQueue.CurrentQueue, WindowKeyStatusChanged);
    }

    private void WindowKeyStatusChanged(Foundation.NSNotification notification)
    {
        // IsActive is true only while the view has a window and that window is key. With no window
        // it is false.
        NestedAvaloniaView.IsActive = Window?.IsKeyWindow ?? false;
    }

    private void UpdateBackgroundColor()
    {
        // A transparency hint and a transparent brush are set every time, whatever the theme
        // variant.
        if (avaloniaControlRoot is { } topLevel)
        {
            topLevel.TransparencyLevelHint = [WindowTransparencyLevel.Transparent];
            topLevel.Background = Brushes.Transparent;
        }
    }
}

/*
 * Wraps a FreeRDP session's Avalonia content in a layered surface that adds a loading bar, a
 * connecting panel and an error banner. While attached to the visual tree, it listens to the
 * session's state events, the content's size changes and the host window's properties. State
 * changes are posted to the UI thread and mapped onto the overlays by RefreshState. Content size
 * is sent back to the session in device pixels. The window's full-screen state is mirrored to the
 * session and reset to false on detach.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Client.Views.Embedded;

/// <summary>
/// Client-owned Avalonia host for the direct FreeRDP adapter.
/// </summary>
public sealed class EmbeddedFreeRdpSessionView : UserControl
{
    private readonly Control connectingPanel;
    private readonly EmbeddedConnectingPanelViewModel connectingViewModel;
    private readonly Border errorBanner;
    private readonly TextBlock errorText;
    private readonly Daldevel.CynoNor.Controls.LoadingBar loadingBar;
    private readonly Control sessionContent;
    private readonly EmbeddedRDPView sessionView;
    /// <summary>
    /// Set only while attached and only when the top level is a Window; it is null otherwise.
    /// </summary>
    private Window? hostWindow;

    public EmbeddedFreeRdpSessionView(EmbeddedRDPView sessionView)
    {
        this.sessionView = sessionView;
        ClipToBounds = true;
        Focusable = true;
        loadingBar = new Daldevel.CynoNor.Controls.LoadingBar
        {
            IsIndeterminate = false,
        };
        connectingViewModel = new EmbeddedConnectingPanelViewModel();
        // The connecting panel is required, so a missing view registration fails construction
        // instead of leaving an empty overlay.
        connectingPanel = ViewLocator.GetViewForViewModel<EmbeddedConnectingPanelViewModel>(connectingViewModel)
            ?? throw new InvalidOperationException("No Avalonia view is registered for EmbeddedConnectingPanelViewModel.");
        errorText = new TextBlock
        {
            Margin = new global::Avalonia.Thickness(12),
            TextWrapping = global::Avalonia.Media.TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
        };
        errorText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("text-400"));
        var iconBar = new Border { Width = 5 };
        iconBar.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BannerErrorIcon"));
        var errorContent = new DockPanel();
        DockPanel.SetDock(iconBar, Dock.Left);
        errorContent.Children.Add(iconBar);
        errorContent.Children.Add(errorText);
        errorBanner = new Border
        {
            BorderThickness = new global::Avalonia.Thickness(1),
            CornerRadius = new global::Avalonia.CornerRadius(4),
            Child = errorContent,
            IsVisible = false,
            VerticalAlignment = VerticalAlignment.Top,
        };
        errorBanner.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BannerErrorBackground"));
        errorBanner.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("BannerErrorBorder"));
        var surface = new Grid();
        sessionContent = this.sessionView.AvaloniaSessionContent;
        // A control can have only one visual parent, so the session content is removed from any
        // previous Panel before joining this surface.
        if (sessionContent.Parent is Panel current)
        {
            current.Children.Remove(sessionContent);
        }

        surface.Children.Add(sessionContent);
        // Grid draws later children above earlier ones, so the connecting panel and then the error
        // banner overlay the session content.
        surface.Children.Add(connectingPanel);
        surface.Children.Add(errorBanner);
        loadingBar.VerticalAlignment = VerticalAlignment.Top;
        var layout = new Grid();
        layout.Children.Add(surface);
        // The loading bar is added after the surface and aligned to the top, so it sits over
        // everything.
        layout.Children.Add(loadingBar);
        Content = layout;
        AttachedToVisualTree += OnAttachedToVisualTree;
        DetachedFromVisualTree += OnDetachedFromVisualTree;
        GotFocus += OnGotFocus;
    }

    private void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        sessionView.DirectHostStateChanged += OnDirectHostStateChanged;
        sessionContent.SizeChanged += OnSessionContentSizeChanged;
        // Only a Window exposes WindowState; for other top levels hostWindow stays null and
        // full-screen is reported as false.
        hostWindow = TopLevel.GetTopLevel(this) as Window;
        if (hostWindow is not null)
        {
            hostWindow.PropertyChanged += OnHostWindowPropertyChanged;
        }

        UpdateHostFullScreenState();
        RefreshState();
        // The first allocation is deferred to Loaded priority rather than read during attachment,
        // when sessionContent may not have its bounds yet.
        global::Avalonia.Threading.Dispatcher.UIThread.Post(UpdateHostedAllocation, global::Avalonia.Threading.DispatcherPriority.Loaded);
    }

    private void OnDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        // Each subscription made on attach is undone here, so re-attaching does not subscribe
        // twice.
        sessionView.DirectHostStateChanged -= OnDirectHostStateChanged;
        sessionContent.SizeChanged -= OnSessionContentSizeChanged;
        if (hostWindow is not null)
        {
            hostWindow.PropertyChanged -= OnHostWindowPropertyChanged;
            hostWindow = null;
        }

        // With the window listener gone, the session is told it is no longer full-screen.
        sessionView.UpdateAvaloniaHostFullScreen(false);
    }

    private void OnDirectHostStateChanged()
    {
        // RefreshState touches controls, so it is posted to the UI thread instead of running on
        // whichever thread raises the event.
        global::Avalonia.Threading.Dispatcher.UIThread.Post(RefreshState);
    }

    private void OnGotFocus(object? sender, global::Avalonia.Interactivity.RoutedEventArgs e)
    {
        sessionView.FocusContent();
    }

    private void OnHostWindowPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property == Window.WindowStateProperty)
        {
            UpdateHostFullScreenState();
        }
    }

    private void OnSessionContentSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        UpdateHostedAllocation();
    }

    private void RefreshState()
    {
        // An error takes precedence: with a message present, the loading bar and connecting panel
        // hide even if the session still reports connecting, and the banner replaces the session
        // content.
        var hasError = !string.IsNullOrEmpty(sessionView.DirectHostErrorMessage);
        var isConnecting = sessionView.DirectHostIsConnecting && !hasError;
        loadingBar.IsIndeterminate = isConnecting;
        loadingBar.IsVisible = isConnecting;
        connectingViewModel.Caption = sessionView.DirectHostConnectingCaption;
        connectingViewModel.IsConnecting = isConnecting;
        connectingPanel.IsVisible = isConnecting;
        errorText.Text = sessionView.DirectHostErrorMessage;
        errorBanner.IsVisible = hasError;
        sessionContent.IsVisible = !hasError;
    }

    private void UpdateHostedAllocation()
    {
        // Bounds are in device-independent units; multiplying by RenderScaling and rounding up
        // gives device pixels, e.g. 800.4 x 600 at scale 1.25 gives 1001 x 750.
        var scale = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0;
        var width = (int)Math.Ceiling(sessionContent.Bounds.Width * scale);
        var height = (int)Math.Ceiling(sessionContent.Bounds.Height * scale);
        // Zero sizes, such as before the first layout or while hidden, are not sent to the
        // session.
        if (width > 0 && height > 0)
        {
            sessionView.UpdateAvaloniaHostedAllocation(width, height, scale);
        }
    }

    private void UpdateHostFullScreenState()
    {
        sessionView.UpdateAvaloniaHostFullScreen(hostWindow?.WindowState == WindowState.FullScreen);
    }
}

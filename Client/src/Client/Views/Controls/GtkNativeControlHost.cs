/*
 * Embeds a GTK widget in an Avalonia layout on X11 by moving it into a GTK Plug and handing the
 * plug's XID to Avalonia as the native handle. Keyboard focus crosses the embedding boundary
 * through XEmbed client messages and XSetInputFocus. Focus work is deferred through the Avalonia
 * dispatcher until the plug is registered, visible and viewable. focusRequested carries a pending
 * request across those deferrals, and xEmbedFocused records whether a focus-out is owed.
 * ReleaseContent and DestroyNativeControlCore together destroy the plug once both release is
 * requested and Avalonia has dropped the handle, whichever happens last.
 */
using System;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform;
using Avalonia.Threading;
using GLib;
using Gdk;
using Gtk;
using InputFocusChangedEventArgs = Avalonia.Input.FocusChangedEventArgs;
using InputNavigationMethod = Avalonia.Input.NavigationMethod;
using InputKeyModifiers = Avalonia.Input.KeyModifiers;

namespace Client.Views.Controls;

public sealed class GtkNativeControlHost : NativeControlHost
{
    /// <summary>
    /// X11 protocol values (ClientMessage event type, RevertToParent focus mode) and XEmbed message
    /// and detail codes, sent raw because the messages are built by hand below.
    /// </summary>
    private const int ClientMessage = 33;
    private const int RevertToParent = 2;
    private const nint XEmbedFocusCurrent = 0;
    private const nint XEmbedFocusIn = 4;
    private const nint XEmbedFocusOut = 5;
    private const nint XEmbedWindowActivate = 1;
    private const nint XEmbedWindowDeactivate = 2;

    private readonly Widget content;
    private readonly bool focusOnVisibility;
    private readonly IGtkNativeControlFocusSource? focusSource;
    private readonly Widget? focusTarget;
    /// <summary>
    /// Set when focus should be pushed into the native content at the next opportunity; cleared
    /// only by a successful TryFocusContent or by ReleaseContentFocus.
    /// </summary>
    private bool focusRequested;
    /// <summary>
    /// True between CreateNativeControlCore and DestroyNativeControlCore, i.e. while Avalonia holds
    /// the plug's XID.
    /// </summary>
    private bool nativeHandleRegistered;
    private Plug? plug;
    private bool releaseRequested;
    /// <summary>
    /// True after focus-in was sent to the plug, so ReleaseContentFocus knows a matching focus-out
    /// and deactivate are due.
    /// </summary>
    private bool xEmbedFocused;

    [DllImport("libgdk-3.so.0")]
    private static extern int gdk_window_is_viewable(IntPtr window);

    /// <summary>
    /// Push and pop bracket the raw X calls so X errors are collected by GDK; pop returns the error
    /// code, nonzero meaning a call failed.
    /// </summary>
    [DllImport("libgdk-3.so.0")]
    private static extern int gdk_x11_display_error_trap_pop(IntPtr display);

    [DllImport("libgdk-3.so.0")]
    private static extern void gdk_x11_display_error_trap_push(IntPtr display);

    [DllImport("libgdk-3.so.0")]
    private static extern IntPtr gdk_x11_display_get_xdisplay(IntPtr display);

    [DllImport("libgdk-3.so.0")]
    private static extern UIntPtr gdk_x11_window_get_xid(IntPtr window);

    /// <summary>
    /// onlyIfExists is passed as 0 below, so the atom is created if the server does not know it
    /// yet.
    /// </summary>
    [DllImport("libX11.so.6")]
    private static extern UIntPtr XInternAtom(
        IntPtr display,
        string atomName,
        int onlyIfExists);

    [DllImport("libX11.so.6")]
    private static extern int XSendEvent(
        IntPtr display,
        UIntPtr window,
        int propagate,
        IntPtr eventMask,
        ref XClientMessageEvent sendEvent);

    [DllImport("libX11.so.6")]
    private static extern int XSetInputFocus(
        IntPtr display,
        UIntPtr focus,
        int revertTo,
        UIntPtr time);

    /// <summary>
    /// A non-null focusTarget turns on focus-on-visibility: clicks on it request focus, and its
    /// mapping retries a pending request.
    /// </summary>
    public GtkNativeControlHost(Widget content, Widget? focusTarget = null)
    {
        this.content = content;
        focusOnVisibility = focusTarget is not null;
        this.focusTarget = focusTarget;
        focusRequested = focusOnVisibility;
        Focusable = true;
        this.content.SizeAllocated += OnContentSizeAllocated;
        if (focusTarget is not null)
        {
            focusTarget.ButtonPressEvent += OnFocusTargetButtonPressed;
            focusTarget.Mapped += OnFocusTargetMapped;
        }
    }

    /// <summary>
    /// Variant whose focus widget is resolved at focus time from focusSource.FocusTarget and whose
    /// FocusRequested event drives FocusContent.
    /// </summary>
    internal GtkNativeControlHost(
        Widget content,
        IGtkNativeControlFocusSource focusSource)
    {
        this.content = content;
        focusOnVisibility = true;
        this.focusSource = focusSource;
        focusRequested = true;
        Focusable = true;
        this.content.SizeAllocated += OnContentSizeAllocated;
        this.focusSource.FocusRequested += OnFocusRequested;
    }

    internal event Action<int, int>? NativeContentAllocated;

    /// <summary>
    /// Callable from any thread; off the UI thread it reposts itself at Input priority. When the
    /// host is not yet Avalonia-focused and Focus succeeds, it returns, because OnGotFocus calls
    /// FocusContent again with IsFocused now true. If the native step fails, the still-set
    /// focusRequested lets the queued RefreshContent retry.
    /// </summary>
    internal void FocusContent()
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(
                FocusContent,
                DispatcherPriority.Input);
            return;
        }

        focusRequested = true;
        if (!IsFocused && Focus(InputNavigationMethod.Unspecified, InputKeyModifiers.None))
        {
            return;
        }

        if (!TryFocusContent())
        {
            QueueContentRefresh();
        }
    }

    /// <summary>
    /// Focus is released while the content is still inside the plug, then the content is detached.
    /// The plug is destroyed here only if Avalonia no longer holds its handle; otherwise
    /// DestroyNativeControlCore does it.
    /// </summary>
    internal void ReleaseContent()
    {
        releaseRequested = true;
        ReleaseContentFocus();
        DetachContent();
        if (!nativeHandleRegistered)
        {
            DestroyPlug();
        }
    }

    internal bool TryGetNativeContentAllocation(out int width, out int height)
    {
        width = content.AllocatedWidth;
        height = content.AllocatedHeight;
        return plug is not null &&
            ReferenceEquals(content.Parent, plug) &&
            width > 0 &&
            height > 0;
    }

    /// <summary>
    /// The plug is created lazily with socket id 0, meaning unembedded until Avalonia reparents it
    /// by XID. The content is first removed from any other container, since a GTK widget has a
    /// single parent. On later calls the existing plug is reused and the content re-added if it was
    /// detached.
    /// </summary>
    protected override IPlatformHandle CreateNativeControlCore(
        IPlatformHandle parent)
    {
        nativeHandleRegistered = true;
        focusRequested |= focusOnVisibility;
        if (plug is null)
        {
            (content.Parent as Container)?.Remove(content);
            plug = new Plug(0);
            plug.Mapped += OnPlugMapped;
            plug.KeyPressEvent += OnPlugKeyPressed;
            plug.Add(content);
        }
        else if (!ReferenceEquals(content.Parent, plug))
        {
            (content.Parent as Container)?.Remove(content);
            plug.Add(content);
        }

        plug.ShowAll();
        QueueContentRefresh();
        return new PlatformHandle(
            new IntPtr((long)plug.Id),
            "XID");
    }

    /// <summary>
    /// Without a pending release the plug is only hidden, so a later CreateNativeControlCore can
    /// reuse the same plug and content.
    /// </summary>
    protected override void DestroyNativeControlCore(
        IPlatformHandle control)
    {
        ReleaseContentFocus();
        nativeHandleRegistered = false;
        if (releaseRequested)
        {
            DestroyPlug();
            return;
        }

        plug?.Hide();
    }

    protected override void OnGotFocus(InputFocusChangedEventArgs e)
    {
        base.OnGotFocus(e);
        FocusContent();
    }

    protected override void OnLostFocus(InputFocusChangedEventArgs e)
    {
        ReleaseContentFocus();
        base.OnLostFocus(e);
    }

    /// <summary>
    /// Shown again: focus is re-armed only for hosts built with a focus target or source, then a
    /// refresh is queued. Hidden: XEmbed focus is released.
    /// </summary>
    protected override void OnPropertyChanged(
        AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property != IsVisibleProperty &&
            change.Property.Name != "IsEffectivelyVisible")
        {
            return;
        }

        if (IsEffectivelyVisible)
        {
            focusRequested |= focusOnVisibility;
            QueueContentRefresh();
        }
        else
        {
            ReleaseContentFocus();
        }
    }

    /// <summary>
    /// Unhooks the handlers attached in the constructors and in CreateNativeControlCore.
    /// </summary>
    private void DestroyPlug()
    {
        if (plug is not null)
        {
            DetachContent();
            plug.Mapped -= OnPlugMapped;
            plug.KeyPressEvent -= OnPlugKeyPressed;
            plug.Destroy();
            plug.Dispose();
            plug = null;
        }

        content.SizeAllocated -= OnContentSizeAllocated;
        if (focusOnVisibility)
        {
            if (focusTarget is not null)
            {
                focusTarget.ButtonPressEvent -= OnFocusTargetButtonPressed;
                focusTarget.Mapped -= OnFocusTargetMapped;
            }

            if (focusSource is not null)
            {
                focusSource.FocusRequested -= OnFocusRequested;
            }
        }
    }

    private void DetachContent()
    {
        if (plug is not null && ReferenceEquals(content.Parent, plug))
        {
            plug.Remove(content);
        }
    }

    private void OnContentSizeAllocated(object? sender, SizeAllocatedArgs e)
    {
        if (plug is null ||
            !ReferenceEquals(content.Parent, plug) ||
            e.Allocation.Width <= 0 ||
            e.Allocation.Height <= 0)
        {
            return;
        }

        NativeContentAllocated?.Invoke(
            e.Allocation.Width,
            e.Allocation.Height);
    }

    private void OnFocusRequested(object? sender, EventArgs e)
    {
        FocusContent();
    }

    private void OnFocusTargetButtonPressed(
        object? sender,
        ButtonPressEventArgs e)
    {
        FocusContent();
    }

    /// <summary>
    /// TryFocusContent fails while the target's window is not viewable, so mapping is the moment a
    /// pending request can succeed.
    /// </summary>
    private void OnFocusTargetMapped(object? sender, EventArgs e)
    {
        if (focusRequested)
        {
            QueueContentRefresh();
        }
    }

    /// <summary>
    /// ConnectBefore runs the shortcut handler ahead of the plug's own key processing.
    /// </summary>
    [ConnectBefore]
    private void OnPlugKeyPressed(object? sender, KeyPressEventArgs e)
    {
        Client.Managers.ShortcutManager.HandleKeyPressed(e);
    }

    private void OnPlugMapped(object? sender, EventArgs e)
    {
        QueueContentRefresh();
    }

    /// <summary>
    /// Deferred at Render priority; RefreshContent re-checks every precondition when it finally
    /// runs, so stale or repeated posts are harmless.
    /// </summary>
    private void QueueContentRefresh()
    {
        Dispatcher.UIThread.Post(
            RefreshContent,
            DispatcherPriority.Render);
    }

    private void RefreshContent()
    {
        if (plug is null ||
            !nativeHandleRegistered ||
            releaseRequested ||
            !IsEffectivelyVisible ||
            !ReferenceEquals(content.Parent, plug))
        {
            return;
        }

        plug.ShowAll();
        content.QueueResize();
        content.QueueDraw();
        plug.QueueDraw();
        // Only a pending request triggers native focus here, so refreshes do not steal focus on
        // their own.
        if (focusRequested)
        {
            TryFocusContent();
        }
    }

    /// <summary>
    /// The pending request is cleared first, so no queued refresh re-focuses afterwards. Focus-out
    /// and deactivate are sent only if focus-in was sent and the plug window is still viewable and
    /// has an XID. The error-trap result is ignored, and xEmbedFocused ends false on every path.
    /// </summary>
    private void ReleaseContentFocus()
    {
        focusRequested = false;
        if (!xEmbedFocused ||
            plug is null ||
            !nativeHandleRegistered)
        {
            xEmbedFocused = false;
            return;
        }

        Gdk.Window? window = plug.Window;
        if (window is null || gdk_window_is_viewable(window.Handle) == 0)
        {
            xEmbedFocused = false;
            return;
        }

        UIntPtr plugWindow = gdk_x11_window_get_xid(window.Handle);
        IntPtr display = plug.Display.Handle;
        IntPtr xDisplay = gdk_x11_display_get_xdisplay(display);
        if (plugWindow == UIntPtr.Zero || xDisplay == IntPtr.Zero)
        {
            xEmbedFocused = false;
            return;
        }

        gdk_x11_display_error_trap_push(display);
        SendXEmbedMessage(
            xDisplay,
            plugWindow,
            XEmbedFocusOut,
            IntPtr.Zero);
        SendXEmbedMessage(
            xDisplay,
            plugWindow,
            XEmbedWindowDeactivate,
            IntPtr.Zero);
        gdk_x11_display_error_trap_pop(display);
        xEmbedFocused = false;
    }

    /// <summary>
    /// Builds a 32-bit-format _XEMBED client message: Data0 is the timestamp (left 0), Data1 the
    /// message, Data2 the detail. For example, focus-in sends Data1 = 4 and Data2 = 0. The event
    /// goes straight to the plug window with an empty mask.
    /// </summary>
    private void SendXEmbedMessage(
        IntPtr display,
        UIntPtr window,
        nint message,
        nint detail)
    {
        UIntPtr xembed = XInternAtom(display, "_XEMBED", 0);
        if (xembed == UIntPtr.Zero)
        {
            return;
        }

        XClientMessageEvent sendEvent = new XClientMessageEvent
        {
            Type = ClientMessage,
            Display = display,
            Window = window,
            MessageType = xembed,
            Format = 32,
            Data1 = message,
            Data2 = detail,
        };
        XSendEvent(display, window, 0, IntPtr.Zero, ref sendEvent);
    }

    /// <summary>
    /// The focus widget is chosen in order: the focus source's target, then the constructor's focus
    /// target, then the content itself. After the GTK-level GrabFocus, both it and the plug must be
    /// viewable. The plug's X window is then activated, given XEmbed focus-in and X input focus
    /// with time 0. Any trapped X error returns false and leaves the request pending.
    /// </summary>
    private bool TryFocusContent()
    {
        if (plug is null ||
            !nativeHandleRegistered ||
            !IsEffectivelyVisible ||
            !ReferenceEquals(content.Parent, plug))
        {
            return false;
        }

        Widget focusWidget = focusSource?.FocusTarget
            ?? focusTarget
            ?? content;
        focusWidget.GrabFocus();
        Gdk.Window? focusWindow = focusWidget.Window;
        Gdk.Window? plugWindow = plug.Window;
        if (focusWindow is null ||
            plugWindow is null ||
            gdk_window_is_viewable(focusWindow.Handle) == 0 ||
            gdk_window_is_viewable(plugWindow.Handle) == 0)
        {
            return false;
        }

        UIntPtr nativeWindow = gdk_x11_window_get_xid(plugWindow.Handle);
        if (nativeWindow == UIntPtr.Zero)
        {
            return false;
        }

        IntPtr display = plug.Display.Handle;
        IntPtr xDisplay = gdk_x11_display_get_xdisplay(display);
        if (xDisplay == IntPtr.Zero)
        {
            return false;
        }

        gdk_x11_display_error_trap_push(display);
        SendXEmbedMessage(
            xDisplay,
            nativeWindow,
            XEmbedWindowActivate,
            IntPtr.Zero);
        SendXEmbedMessage(
            xDisplay,
            nativeWindow,
            XEmbedFocusIn,
            XEmbedFocusCurrent);
        XSetInputFocus(
            xDisplay,
            nativeWindow,
            RevertToParent,
            UIntPtr.Zero);
        if (gdk_x11_display_error_trap_pop(display) != 0)
        {
            return false;
        }

        focusRequested = false;
        xEmbedFocused = true;
        return true;
    }

    /// <summary>
    /// Mirrors the Xlib client-message layout; nint matches C long on 64-bit Linux, so Data0 to
    /// Data4 are the five 32-format longs.
    /// </summary>
    private struct XClientMessageEvent
    {
        public int Type;
        public UIntPtr Serial;
        public int SendEvent;
        public IntPtr Display;
        public UIntPtr Window;
        public UIntPtr MessageType;
        public int Format;
        public nint Data0;
        public nint Data1;
        public nint Data2;
        public nint Data3;
        public nint Data4;
    }
}

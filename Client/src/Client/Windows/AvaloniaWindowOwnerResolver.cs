/*
 * Helpers for showing dialogs over Avalonia windows: picking the owner window, blocking input to
 * the owner chain, detaching Actipro bar controls from a window or visual tree, purging native
 * caches after a dialog closes, and making a GTK window transient for the Avalonia owner on X11.
 * GetOwner is the shared starting point. SetGtkTransientForAvaloniaOwner calls it and returns its
 * result on every path, whether or not the transient link was made.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ActiproSoftware.UI.Avalonia.Controls.Bars;
using ActiproSoftware.UI.Avalonia.Controls.Bars.Primitives;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform;
using Avalonia.VisualTree;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Options;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using GdkWindow = Gdk.Window;

namespace Client.Windows;

internal static class AvaloniaWindowOwnerResolver
{
    /// <summary>
    /// Assembly-qualified type name that binds the accessor below to the bars focus manager type.
    /// </summary>
    private const string ActiproBarsFocusManagerTypeName =
        "ActiproSoftware.UI.Avalonia.Controls.Bars.BarsFocusManager, " +
        "ActiproSoftware.Avalonia.Bars";

    /// <summary>
    /// GDK 3 native entry that wraps an existing X11 window id as a foreign GdkWindow on the given
    /// display.
    /// </summary>
    [DllImport("libgdk-3.so.0", EntryPoint = "gdk_x11_window_foreign_new_for_display")]
    private static extern IntPtr gdk_x11_window_foreign_new_for_display(
        IntPtr display,
        IntPtr xid);

    /// <summary>
    /// Reaches the static NotifyRootBarControlVisualParentChanged method through UnsafeAccessor.
    /// The manager parameter only names the target type, so callers pass null.
    /// </summary>
    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "NotifyRootBarControlVisualParentChanged")]
    private static extern void NotifyActiproRootBarControlVisualParentChanged(
        [UnsafeAccessorType(ActiproBarsFocusManagerTypeName)] object? manager,
        Control rootBarControl);

    /// <summary>
    /// The caller must dispose the returned scope to give pointer input back to the owner chain.
    /// </summary>
    internal static AvaloniaModalOwnerScope BlockModalOwnerChain(Window owner)
    {
        return new AvaloniaModalOwnerScope(owner);
    }

    /// <summary>
    /// Scans the lifetime's windows from last to first and returns the first one that is both
    /// visible and active. For example, with windows [Main, A, B] and A active, A is returned. If
    /// none qualifies, it falls back to the main window when that is visible, otherwise null.
    /// Outside a classic desktop lifetime it returns null.
    /// </summary>
    internal static Window? GetOwner()
    {
        var application = Application.Current;

        if (application?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime lifetime)
        {
            return null;
        }

        for (var i = lifetime.Windows.Count - 1; i >= 0; i--)
        {
            var window = lifetime.Windows[i];

            if (window.IsVisible && window.IsActive)
            {
                return window;
            }
        }

        var mainWindow = lifetime.MainWindow;

        return mainWindow is {IsVisible: true}
            ? mainWindow
            : null;
    }

    /// <summary>
    /// Clears the window's Content before notifying, but only when at least one root bar control
    /// was found. The Visual overload below only notifies.
    /// </summary>
    internal static void ReleaseActiproBars(Window window)
    {
        var rootBarControls = window.GetVisualDescendants()
            .OfType<IRootBarControl>()
            .ToArray();

        if (rootBarControls.Length == 0)
        {
            return;
        }

        window.Content = null;

        ReleaseActiproRootBarControls(rootBarControls);
    }

    internal static void ReleaseActiproBars(Visual root)
    {
        var rootBarControls = root.GetVisualDescendants().OfType<IRootBarControl>().ToArray();

        if (rootBarControls.Length == 0)
        {
            return;
        }

        ReleaseActiproRootBarControls(rootBarControls);
    }

    /// <summary>
    /// Fire-and-forget on the thread pool. A failed Skia purge is logged, and the forced, blocking,
    /// compacting collections still run. The second collection picks up objects whose finalizers
    /// ran during WaitForPendingFinalizers.
    /// </summary>
    internal static void ReleaseNativeCachesAfterDialogClose()
    {
        _ = Task.Run(static () =>
        {
            try
            {
                ImageHelper.PurgeSkiaCaches();
            }
            catch (Exception e)
            {
                IServiceExtensions.Instance.LogDebug(e);
            }

            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
            GC.WaitForPendingFinalizers();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
        });
    }

    internal static Window? SetGtkTransientForAvaloniaOwner(Gtk.Window window)
    {
        var owner = GetOwner();

        if (owner is null ||
            window.Window is null)
        {
            return owner;
        }

        // A transient parent that is already set to anything other than UIManager.MainWindow is
        // left as is.
        if (window.TransientFor is not null &&
            !ReferenceEquals(window.TransientFor, UIManager.MainWindow))
        {
            return owner;
        }

        // A missing or zero handle, or a handle whose descriptor is not X11 or XID, leaves the GTK
        // window untouched.
        var handle = owner.TryGetPlatformHandle();
        if (handle?.Handle == IntPtr.Zero ||
            handle?.HandleDescriptor is not ("X11" or "XID"))
        {
            return owner;
        }

        try
        {
            var foreignWindowHandle = gdk_x11_window_foreign_new_for_display(
                Gdk.Display.Default.Handle,
                handle!.Handle);

            if (foreignWindowHandle == IntPtr.Zero)
            {
                return owner;
            }

            // The wrapper is disposed at the end of the try block, after TransientFor is set.
            // ModalHint copies the GTK window's Modal flag.
            using var transientFor = new GdkWindow(foreignWindowHandle);
            window.Window.TransientFor = transientFor;
            window.Window.ModalHint = window.Modal;
        }
        catch (Exception e)
        {
            IServiceExtensions.Instance.LogDebug(e);
        }

        return owner;
    }

    /// <summary>
    /// An exception from the accessor, for example when the method cannot be bound, is logged at
    /// debug level and skips the remaining controls.
    /// </summary>
    private static void ReleaseActiproRootBarControls(IRootBarControl[] rootBarControls)
    {
        try
        {
            foreach (var rootBarControl in rootBarControls)
            {
                NotifyActiproRootBarControlVisualParentChanged(
                    manager: null,
                    (Control)rootBarControl);
            }
        }
        catch (Exception e)
        {
            IServiceExtensions.Instance.LogDebug(e);
        }
    }
}

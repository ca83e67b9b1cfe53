/*
 * Turns off hit testing on a dialog owner, every window up its Owner chain, and the desktop main
 * window if it is not already in that chain, so none of them take pointer input while the scope is
 * alive. Dispose puts back the IsHitTestVisible value each window had when the scope was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Controls.ApplicationLifetimes;

namespace Client.Windows;

internal sealed class AvaloniaModalOwnerScope : IDisposable
{
    /// <summary>
    /// Each window paired with the IsHitTestVisible value it had before the constructor cleared it.
    /// </summary>
    private readonly (Window Window, bool IsHitTestVisible)[] owners;
    
    private bool isDisposed;

    internal AvaloniaModalOwnerScope(Window owner)
    {
        var chain = new List<Window>();
        
        // The walk stops at the first owner that is null or is not a Window.
        for (Window? window = owner; window is not null; window = window.Owner as Window)
        {
            chain.Add(window);
        }

        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime &&
            lifetime.MainWindow is { } mainWindow &&
            !chain.Contains(mainWindow))
        {
            chain.Add(mainWindow);
        }

        this.owners = chain.Select(window => (window, window.IsHitTestVisible)).ToArray();

        foreach (var entry in this.owners)
        {
            entry.Window.IsHitTestVisible = false;
        }
    }

    public void Dispose()
    {
        // Only the first Dispose restores anything; later calls return at once.
        if (isDisposed)
        {
            return;
        }

        isDisposed = true;

        // Restores in reverse order of capture, main window first and the direct owner last.
        for (var i = owners.Length - 1; i >= 0; i--)
        {
            var (window, isHitTestVisible) = owners[i];

            window.IsHitTestVisible = isHitTestVisible;
        }
    }
}

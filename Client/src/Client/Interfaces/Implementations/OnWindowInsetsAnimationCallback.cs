/*
 * An insets listener that reports two visibilities each time window insets are dispatched to the
 * view. The keyboard (IME) visibility goes to a required listener, and the navigation-bar
 * visibility goes to an optional one. The insets are returned unchanged, so this listener does not
 * consume them. No earlier value is remembered, so listeners may receive the same visibility more
 * than once.
 */
using System;
using Java.Interop;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.View;
using Client.Listeners;

namespace Client.Interfaces.Implementations;

public class OnWindowInsetsAnimationCallback : Java.Lang.Object, IOnApplyWindowInsetsListener
{
    private readonly IOnKeyboardVisibilityChangedListener onKeyboardVisibilityChangedListener;
    private readonly IOnNavigationBarVisibilityChanged onNavigationVisibilityChangedListener;

    /// <summary>
    /// The navigation listener stays null here, and OnApplyWindowInsets skips it for that reason.
    /// </summary>
    public OnWindowInsetsAnimationCallback(IOnKeyboardVisibilityChangedListener onKeyboardVisibilityChangedListener)
    {
        this.onKeyboardVisibilityChangedListener = onKeyboardVisibilityChangedListener;
    }

    public OnWindowInsetsAnimationCallback(IOnKeyboardVisibilityChangedListener onKeyboardVisibilityChangedListener, IOnNavigationBarVisibilityChanged onNavigationVisibilityChangedListener)
    {
        this.onKeyboardVisibilityChangedListener = onKeyboardVisibilityChangedListener;
        this.onNavigationVisibilityChangedListener = onNavigationVisibilityChangedListener;
    }

    public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
    {
        // The keyboard listener has no null check, so both constructors need a non-null one.
        onKeyboardVisibilityChangedListener.OnKeyboardVisibilityChanged(insets.IsVisible(WindowInsetsCompat.Type.Ime()));
        onNavigationVisibilityChangedListener?.OnNavigationBarVisibilityChanged(insets.IsVisible(WindowInsetsCompat.Type.NavigationBars()));
        return insets;
    }
}

/*
 * Lets a C# IOnMenuProviderCallback be handed to AndroidX as an IMenuProvider. Deriving from
 * Java.Lang.Object gives it the Java peer that registration needs, and the callback fixed at
 * construction receives every menu call. OnMenuItemSelected returns the callback's bool, which
 * tells the menu host whether the selection was handled.
 */
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.View;
using Client.Listeners;

namespace Client.Interfaces.Implementations;

/// <summary>
/// Adapts AndroidX IMenuProvider to the app callback, forwarding each call unchanged.
/// </summary>
public class MenuProviderListener : Java.Lang.Object, IMenuProvider
{
    private readonly IOnMenuProviderCallback callback;

    public MenuProviderListener(IOnMenuProviderCallback onMenuProviderCallback)
    {
        callback = onMenuProviderCallback;
    }

    public void OnCreateMenu(IMenu p0, MenuInflater p1)
    {
        callback.OnCreateMenu(p0, p1);
    }

    public bool OnMenuItemSelected(IMenuItem p0)
    {
        return callback.OnMenuItemSelected(p0);
    }

    public void OnPrepareMenu(IMenu menu)
    {
        callback.OnPrepareMenu(menu);
    }

    public void OnMenuClosed(IMenu menu)
    {
        callback.OnMenuClosed(menu);
    }
}

using Android.Views;

namespace Client.Interfaces;

/// <summary>
/// Menu callbacks that are passed on from a host's menu provider.
/// </summary>
public interface IOnMenuProviderCallback
{
    public void OnCreateMenu(IMenu p0, MenuInflater p1);
    public bool OnMenuItemSelected(IMenuItem p0);
    public void OnPrepareMenu(IMenu menu);
    public void OnMenuClosed(IMenu menu);
}

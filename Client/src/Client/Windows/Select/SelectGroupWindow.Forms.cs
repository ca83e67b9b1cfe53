using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows.Select;

/// <summary>
/// The engine-less constructor of the other copy (SelectGroupWindow.2.cs), on the current UI engine.
/// </summary>
public partial class SelectGroupWindow
{
    public SelectGroupWindow(bool showVaultSelection = false, bool showSessionGroupOnly = false, bool showCredentialGroupOnly = false, bool showCurrentGroupButton = true)
        : this(EngineCurrencyManager.CurrentUIEngine, showVaultSelection, showSessionGroupOnly, showCredentialGroupOnly, showCurrentGroupButton)
    {
    }
}

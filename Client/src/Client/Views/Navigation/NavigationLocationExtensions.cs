/*
 * Maps stored location and position settings onto navigation layout choices, treating
 * NavBarPosition.None as Left before a position is converted to a dock placement.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Client.Views.Navigation;

internal static class NavigationLocationExtensions
{
    public static bool IsNavigationPanelTop(this RepositoryLocation location)
        => location is RepositoryLocation.Top or RepositoryLocation.Bottom;

    public static bool IsNavigationPanelTop(this DataSourceLocation location)
        => location is DataSourceLocation.Top or DataSourceLocation.Hidden;

    public static NavBarPosition ResolveEffective(this NavBarPosition position)
        => position == NavBarPosition.None
            ? NavBarPosition.Left
            : position;

    /// <summary>
    /// For example, None resolves to Left and maps to Left placement; any resolved value other than
    /// Top or Bottom also maps to Left.
    /// </summary>
    public static NavigationBarDockPlacement ToDockPlacement(this NavBarPosition position)
        => position.ResolveEffective() switch
        {
            NavBarPosition.Bottom => NavigationBarDockPlacement.Bottom,
            NavBarPosition.Top => NavigationBarDockPlacement.Top,
            _ => NavigationBarDockPlacement.Left,
        };
}

namespace Daldevel.MMTabBar;

/// <summary>
/// The enum that ApiDefinition.cs declares, as the binding generator copies it into the binding:
/// members numbered by position from zero.
/// </summary>
public enum MMTabBarTearOffStyle
{
    MMTabBarTearOffAlphaWindow,
    MMTabBarTearOffMiniwindow,
}

/*
 * Maps the UI service's current theme onto a dark or light palette. The theme-dependent colors are
 * recomputed from Theme on every read, so they follow a theme switch without any caching, while
 * the remaining colors are fixed.
 */
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class ThemeManager
{
    public static Color FormBackColor => Theme == WindowsUITheme.Dark
        ? Color.FromArgb(32, 32, 32)
        : Color.FromArgb(240, 240, 240);
    public static Color ForeColor => ColorBlack;
    public static Color InfoForeColor => Theme == WindowsUITheme.Dark
        ? ColorOrange
        : Color.FromArgb(56, 126, 196);
    public static Color TextForeColor => Theme == WindowsUITheme.Dark
        ? Color.WhiteSmoke
        : Color.Black;
    public static Color ColorBlack => Color.Black;
    public static Color ColorBlue => Theme == WindowsUITheme.Dark
        ? Color.FromArgb(56, 126, 196)
        : Color.Blue;
    public static Color ColorBrown => Color.Maroon;
    public static Color ColorGray => Color.Gray;
    public static Color ColorGreen => Color.Green;
    public static Color ColorOrange => Color.Orange;
    public static Color ColorRed => Color.Red;
    /// <summary>
    /// Any theme value other than Dark falls back to Light.
    /// </summary>
    public static WindowsUITheme Theme => Kernel.UIService.Theme == global::Daldevel.RemoteDesktopManager.Theme.Dark
        ? WindowsUITheme.Dark
        : WindowsUITheme.Light;
}

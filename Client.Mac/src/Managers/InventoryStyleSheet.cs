namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The inventory report's style sheets, by manifest resource name, for the light and the dark theme (as the
    /// reports name theirs; none of them ships here, so the report shows unstyled).
    /// </summary>
    internal static class InventoryStyleSheet
    {
        public const string CssLight = "Daldevel.RemoteDesktopManager.Resources.CSS.InventoryStyleSheet.css";

        public const string CssDark = "Daldevel.RemoteDesktopManager.Resources.CSS.black.InventoryStyleSheet.css";
    }
}

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The action names a feature event records (AnalyticsManager.AddFeatureEvent's action).
    /// </summary>
    public static class FeatureTypeMetadataAction
    {
        public const string Open = "Open";
    }
}

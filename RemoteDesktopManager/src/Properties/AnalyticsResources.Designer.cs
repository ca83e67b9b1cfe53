using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Strongly-typed access to AnalyticsResources.resx: the action names feature events record. The texts are
    /// not part of this source, so each entry's value is its own name.
    /// </summary>
    public class AnalyticsResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("Daldevel.RemoteDesktopManager.Properties.AnalyticsResources", typeof(AnalyticsResources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string Feature_VaultGlobal_List => ResourceManager.GetString(nameof(Feature_VaultGlobal_List), Culture);
    }
}

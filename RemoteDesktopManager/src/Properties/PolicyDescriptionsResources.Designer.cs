using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Strongly-typed access to PolicyDescriptionsResources.resx: the descriptions of the policies that disable an
    /// action. The texts are not part of this source, so each entry's value is its own name.
    /// </summary>
    public class PolicyDescriptionsResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("Daldevel.RemoteDesktopManager.Properties.PolicyDescriptionsResources", typeof(PolicyDescriptionsResources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string DisableCyberArkPasswordRetrieval => ResourceManager.GetString(nameof(DisableCyberArkPasswordRetrieval), Culture);
    }
}

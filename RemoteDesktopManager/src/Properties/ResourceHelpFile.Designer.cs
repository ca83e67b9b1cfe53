using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Strongly-typed access to ResourceHelpFile.resx: the help pages the settings pages open. The texts are not part of
    /// this source, so each entry's value is its own name.
    /// </summary>
    public class ResourceHelpFile
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("Daldevel.RemoteDesktopManager.Properties.ResourceHelpFile", typeof(ResourceHelpFile).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string CyberArkCredential_HelpFileName => ResourceManager.GetString(nameof(CyberArkCredential_HelpFileName), Culture);
    }
}

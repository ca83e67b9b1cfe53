using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Strongly-typed access to StringConstant.resx: nib names and format strings the macOS views read. The texts are not
    /// part of this source, so each entry's value is its own name.
    /// </summary>
    public class StringConstant
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("Daldevel.RemoteDesktopManager.Properties.StringConstant", typeof(StringConstant).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string FormatSilentParagraphWithSite => ResourceManager.GetString(nameof(FormatSilentParagraphWithSite), Culture);
        public static string NibSilentError => ResourceManager.GetString(nameof(NibSilentError), Culture);
    }
}

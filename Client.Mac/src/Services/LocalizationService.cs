using System.Globalization;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The localization service Kernel hands out: texts looked up by name in the application's resources through
    /// one LocalizationSource (also LocalizationSource.Default, which the enum lists read), enum values as
    /// "Type_Value", and the cultures the application runs in. A language chosen later takes effect at the next
    /// launch, so the launch's culture stays the initial one. It calls LocalizationManager nowhere
    /// (LocalizationManager hands on to it).
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        public LocalizationService()
        {
            Source = new LocalizationSource();
            Source.RegisterResourceManager(UIResources.ResourceManager);
            Source.RegisterResourceManager(BusinessResources.ResourceManager);
            Source.RegisterResourceManager(MsgResources.ResourceManager);
            LocalizationSource.Default = Source;
            InitialCultureInfo = CultureInfo.CurrentUICulture;
        }

        public string ServiceName => "LocalizationService";

        public LocalizationSource Source { get; }

        public CultureInfo InitialCultureInfo { get; }

        public CultureInfo OriginalCultureInfo => InitialCultureInfo;

        public CultureInfo TreeViewCultureInfo => CultureInfo.CurrentCulture;

        public string CurrentDateFormat => CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

        public string CurrentDateTimeFormat => CurrentDateFormat + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

        public string TwoLetterISOLanguageName => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        public bool IsFrench => TwoLetterISOLanguageName == "fr";

        // Texts by their own names; a name the resources lack reads as itself, as LocalizationSource gives it.
        public string CreatedByUnknown => Source.GetTranslation(nameof(CreatedByUnknown));

        public string UnableToConnectSonicWallVPN => Source.GetTranslation(nameof(UnableToConnectSonicWallVPN));

        public string UnableToDisconnectSonicWallVPN => Source.GetTranslation(nameof(UnableToDisconnectSonicWallVPN));

        public string UnableToOpenCommunicationSessionContinue => MsgResources.UnableToOpenCommunicationSessionContinue;

        public string UnableToOpenVPNContinue => MsgResources.UnableToOpenVPNContinue;

        public CultureInfo CreateCultureInfo(string language)
        {
            return string.IsNullOrEmpty(language) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(language);
        }

        /// <summary>
        /// The text of "Type_Value" (e.g. ConnectionType_RDPConfigured), else the value's name.
        /// </summary>
        public string GetEnumText<T>(T enumValue)
        {
            if (enumValue == null)
            {
                return string.Empty;
            }

            return Source.GetTranslationWithNull(enumValue.GetType().Name + "_" + enumValue) ?? enumValue.ToString();
        }

        public string GetUIText(string name, bool allowNull = false)
        {
            return Source.GetTranslationWithNull(name) ?? (allowNull ? null : name);
        }

        /// <summary>
        /// A business resource by name (log messages store the name), else the name itself.
        /// </summary>
        public string GetBusinessTextFromName(string name)
        {
            return string.IsNullOrEmpty(name) ? name : BusinessResources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture) ?? name;
        }

        public string GetYesNo(bool value)
        {
            return value ? UIResources.lblYes : UIResources.lblNo;
        }
    }
}

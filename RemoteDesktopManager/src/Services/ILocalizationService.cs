/*
 * Handles culture and text lookup. It exposes culture objects, date formats and the two-letter
 * language code. It returns localized text by name, enum value or yes/no flag, and it carries
 * several fixed message strings. allowNull on GetUIText defaults to false.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using System.Windows.Forms;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface ILocalizationService: IService
	{ 
        string CreatedByUnknown { get; }

        string CurrentDateFormat { get; }

        string CurrentDateTimeFormat { get; }

        CultureInfo InitialCultureInfo { get; }

        CultureInfo OriginalCultureInfo { get; }

        LocalizationSource Source { get; }

        CultureInfo TreeViewCultureInfo { get; }

        string TwoLetterISOLanguageName { get; }
        string UnableToConnectSonicWallVPN { get; }

        string UnableToDisconnectSonicWallVPN { get; }
        string UnableToOpenCommunicationSessionContinue { get; }

        string UnableToOpenVPNContinue { get; }

        bool IsFrench { get; }

        CultureInfo CreateCultureInfo(string language);

        /// <summary>
        /// Generic over any T, so callers can pass an enum value without casting it first.
        /// </summary>
        string GetEnumText<T>(T enumValue);

        string GetUIText(string name, bool allowNull = false);

        string GetYesNo(bool value);
        string GetBusinessTextFromName(string name);
        
    }
}

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's localization service, reached through BusinessManager.LocalizationService.
    /// </summary>
    public class BusinessLocalizationService
    {
    }
}

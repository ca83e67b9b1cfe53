namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's formatting service, reached through BusinessManager.FormatService.
    /// </summary>
    public class BusinessFormatService
    {
    }
}

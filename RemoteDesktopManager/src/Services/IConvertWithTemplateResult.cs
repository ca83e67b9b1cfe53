/*
 * Carries the choices made when converting an entry with a template: the chosen TemplateID, a
 * Canceled flag, Keep flags naming which of the entry's own values to retain, and flags for adding
 * or clearing sub-connections.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
   public interface IConvertWithTemplateResult
    {
        bool AddTemplateSubConnections { get; set; }
        bool Canceled { get; set; }
        bool ClearCurrentSubConnections { get; set; }
        bool KeepCredentials { get; set; }
        bool KeepCustomImage { get; set; }
        bool KeepDescription { get; set; }
        bool KeepEntryName { get; set; }
        bool KeepGroup { get; set; }
        bool KeepHost { get; set; }
        bool KeepInformation { get; set; }
        bool KeepPort { get; set; }
        bool KeepTags { get; set; }
        bool KeepVPN { get; set; }
        string TemplateID { get; set; }
    }
}

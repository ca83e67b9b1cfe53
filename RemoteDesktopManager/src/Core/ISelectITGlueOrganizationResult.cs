/*
 * Result of picking an IT Glue organization, with a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectITGlueOrganizationResult
    {
        bool Canceled { get; }
        ITGlueOrganization ITGlueOrganization { get; }
    }
}

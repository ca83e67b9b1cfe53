/*
 * Result of picking an IT Glue credential, with a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectITGlueEntryResult
    {
        bool Canceled { get; }
        ITGlueCredential ITGlueCredential { get; }
    }
}

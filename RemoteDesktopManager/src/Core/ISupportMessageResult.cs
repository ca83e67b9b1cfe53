/*
 * Support message outcome: email details, flags for sending data source info and diagnostics, and
 * a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISupportMessageResult
    {
        bool Canceled { get; }
        EmailInfo EmailInfo { get; }
        bool SendDataSourceInfo { get; }
        bool SendDiagnostic { get; }
    }
}

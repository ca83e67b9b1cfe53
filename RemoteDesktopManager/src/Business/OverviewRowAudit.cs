using System.Diagnostics.CodeAnalysis;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One audit row in the dashboard overview; the dates are stored as display strings.
    /// </summary>
    public class OverviewRowAudit : OverviewRow
    {
        public string Avatar;
        public string Date; // Audit Date
        public string DateAgo; // Audit DateAgo
        public string Name; // Audit name
    }
}

/*
 * Adds no behaviour; the constructor passes label, value, secure password, reveal flag and action
 * buttons straight to the base row.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewRowViewPassword : OverviewRowPassword
    {
        public OverviewRowViewPassword(string label, string value, System.Security.SecureString password, bool allowReveal, params ActionButton[] actionButtons) : base(label, value, password, allowReveal, actionButtons) { }
    }
}

/*
 * Extends session settings with a read-write flag that marks a session view-only.
 */
namespace Daldevel.Sessions
{
    public interface IViewOnlySessionSettings : ISessionSettings
    {
        bool IsViewOnly { get; set; }
    }
}

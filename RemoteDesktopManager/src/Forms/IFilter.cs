/*
 * Anything exposing the current filter text as read-only.
 */
namespace Daldevel.RemoteDesktopManager.Forms;

public interface IFilter
{
    string FilterText { get; }
}

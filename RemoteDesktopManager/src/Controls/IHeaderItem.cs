/*
 * An item with a name and a flag for showing its header.
 */
namespace Daldevel.RemoteDesktopManager.Controls
{
    public interface IHeaderItem
    {
        string Name { get; }

        bool ShowHeader { get; }
    }
}

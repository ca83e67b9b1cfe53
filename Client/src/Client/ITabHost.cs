/*
 * Contract for a host that adds view-controller tabs and removes them.
 */
namespace Client
{
    public interface ITabHost
    {
        void AddTab(BaseViewController view, bool atStart = false);

        void RemoveTab(BaseViewController view, bool batch = false);
    }
}

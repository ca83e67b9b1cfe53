/*
 * A filter that carries no text: FilterText is always null.
 */
using Daldevel.RemoteDesktopManager.Forms;

namespace Client
{
    public struct NullFilter : IFilter
    {
        public string FilterText => null;
    }
}

/*
 * Defines an overview row type for HTML documents that adds nothing to OverviewRow.
 */
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewRowHtmlDocument : OverviewRow
    {
        public OverviewRowHtmlDocument()
        {
        }
    }
}

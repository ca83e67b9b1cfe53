/*
 * Adapts a report descriptor into a flow-box list item. The item shows the descriptor's name and
 * large image with an empty description, and keeps the descriptor and its category on the item.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Controls
{
    public class ReportTypeItem: BaseFlowBoxListItem
    {
        public ReportTypeItem(ReportDescriptor reportDescriptor)
        {
            // A null descriptor makes the constructor return before any property is assigned.
            if (reportDescriptor is null)
            {
                return;
            }

            Name = reportDescriptor.Name;
            Description = string.Empty;
            Image = reportDescriptor.ImageLarge;

            ReportCategory = reportDescriptor.Category;
            ReportDescriptor = reportDescriptor;
        }

        public ReportCategory? ReportCategory { get; set; }
        public ReportDescriptor ReportDescriptor { get; set; }
    }
}

/*
 * Wraps a report descriptor as a flow-box list item, copying its name, large image and category,
 * and keeping the descriptor itself for later use.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Toolkit = Daldevel.Drawing;

namespace Client.Views.Controls
{
    public class ReportTypeItem : BaseFlowBoxListItem
    {
        public ReportTypeItem(ReportDescriptor reportDescriptor) 
        {
            // A null descriptor leaves the item unpopulated, with ReportDescriptor and
            // ReportCategory still null.
            if (reportDescriptor == null)
            {
                return;
            }
            
            this.Name = reportDescriptor.Name;
            this.Description = string.Empty;
            this.Image = reportDescriptor.ImageLarge.ToPixbuf();
            this.ReportCategory = reportDescriptor.Category;
            this.ReportDescriptor = reportDescriptor;
        }

        public ReportCategory? ReportCategory { get; set; }

        public ReportDescriptor ReportDescriptor { get; set; }
    }
}

/*
 * A flow-box list item that copies its image, name, group name (used as description) and DateSince
 * (used as extra label) from a SELROVIAConnectionDetail, and keeps that detail for later use.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Controls
{
    public class SELROVIAConnectionItem : BaseFlowBoxListItem
    {
        public SELROVIAConnectionItem(SELROVIAConnectionDetail connectionDetail)
        {
            this.ConnectionDetail = connectionDetail;
            this.Image = connectionDetail.Image;
            this.Name = connectionDetail.Name;
            this.Description = connectionDetail.GroupName;
            this.ExtraLabel = connectionDetail.DateSince;
        }

        public SELROVIAConnectionDetail ConnectionDetail { get; }
    }
}

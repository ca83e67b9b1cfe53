/*
 * List item for one SELROVIAConnectionDetail. It shows the detail's image, its name, its group
 * name as the description and DateSince as extra text, and it keeps the detail and its TreeIter as
 * read-only properties.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Controls
{
    public class SELROVIAConnectionItem : BaseFlowBoxListItem
    {
        public SELROVIAConnectionItem(SELROVIAConnectionDetail connectionDetail, TreeIter iter)
        {
            this.ConnectionDetail = connectionDetail;
            this.Iter = iter;

            Image = (Gdk.Pixbuf)connectionDetail.Image;

            Name = connectionDetail.Name;
            Description = connectionDetail.GroupName;
            ExtraLabel = connectionDetail.DateSince;

            CanFocus = true;
        }

        public SELROVIAConnectionDetail ConnectionDetail { get; }

        public TreeIter Iter { get; }
    }
}

using AppKit;
using Foundation;

namespace Client
{
    partial class SelectHuduEntryViewController
    {
        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSOutlineView ovHudu { get; set; }

        [Outlet]
        private NSTreeController tcHudu { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (ovHudu != null)
            {
                ovHudu.Dispose();
                ovHudu = null;
            }

            if (tcHudu != null)
            {
                tcHudu.Dispose();
                tcHudu = null;
            }
        }
    }
}

/*
 * Shows a synchronization result string in a non-editable text view below a header. When a
 * DialogHost exists, its Cancel button is hidden so only the remaining buttons are offered.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Client.Views.Messages
{
    public class SyncResultViewController : BaseViewController    
    {
        private readonly string result;

        /// <summary>
        /// No engine is passed to the base constructor, unlike the other dialogs that take a
        /// ConnectionEngine.
        /// </summary>
        public SyncResultViewController(string result)
        {
            this.result = result;
        }

        public override void LoadView()
        {
            base.LoadView();

            var grid = new UIGrid(Class.Name);
            var box = grid.CreateBox();
            var log = new UITextViewCell(400, 500, true) { NativeTextView = { Value = result , Editable = false} };
            box.CreateRow(log.Height, log);

            var headerView = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false, Title = UIResources.gbSyncResult, Image = ImageResources.GetSvgLargeImage("Synchronize", imagePaletteType: ImagePaletteType.AutoAdjust)};
            headerView.EmbedUnder(View);

            if (DialogHost != null)
                DialogHost.CancelButton.Hidden = true;
            
            // The preferred size is the grid's minimum with 75 extra points of height; the grid is
            // then embedded below the header view.
            var size = grid.GetMinimumSize();
            size.Height += 75;
            View.PreferredSize = size;
            grid.EmbedUnder(View, headerView, null);
        }
    }
}

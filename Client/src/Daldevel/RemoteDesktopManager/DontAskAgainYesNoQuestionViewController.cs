/*
 * Shows a yes/no question dialog with a header holding the title and icon, a wrapped message, and
 * a "don't ask again" checkbox. The checkbox goes to the dialog host as an extra control rather
 * than into this view. LoadView builds the layout and renames the host's OK and Cancel buttons to
 * Yes and No, so DialogHost must already be set when the view loads. Callers read DontAskAgain
 * once the dialog has closed.
 */
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class DontAskAgainYesNoQuestionViewController : BaseViewController
    {
        private readonly NSButton butDontAskAgain = new NSButton();
        private readonly Daldevel.Drawing.Image icon;
        private readonly string message;
        private readonly string title;

        public DontAskAgainYesNoQuestionViewController(string title, Daldevel.Drawing.Image icon, string message)
        {
            this.title = title;
            this.message = message;
            this.icon = icon;
        }

        /// <summary>
        /// The checkbox is never added to View; the host gets it only through this property and
        /// places it itself.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new[] {butDontAskAgain};
            }
        }

        [Export("dontAskAgain")]
        public bool DontAskAgain
        {
            get
            {
                // True only when the checkbox is checked, so it reads false when the switch is in
                // any other state.
                return butDontAskAgain.State == NSCellStateValue.On;
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            var grid = new UIGrid.UIGrid(this.Class.Name);
            var box = grid.CreateBox();

            var header = new HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Title = title;
            header.Image = icon;
            header.EmbedUnder(View);

            // The label is 300 wide and 50 high, matching the 50-high row it is placed in.
            var cell = new UIMultiLineLabelCell(message, 300, 50);
            box.CreateRow(50, cell);

            // The grid is anchored below the header, so the header has to be embedded into View
            // first.
            grid.EmbedUnder(View, header);
            var size = grid.GetMinimumSize(false, false);
            View.PreferredSize = new CoreGraphics.CGSize(size.Width, size.Height + 75);

            butDontAskAgain.SetButtonType(NSButtonType.Switch);
            butDontAskAgain.Title = UIResources.lblDontAskAgain;
            this.DialogHost.OKButton.Title = UIResources.lblYes;
            this.DialogHost.CancelButton.Title = UIResources.lblNo;
        }
    }
}

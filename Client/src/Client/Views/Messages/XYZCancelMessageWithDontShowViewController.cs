/*
 * Message dialog with an icon, a text and an optional don't-show-again checkbox, all taken from
 * XYZCancelSelectionParameters. The first one or two ButTexts entries relabel the OK and Cancel
 * buttons. DontShowAgain is a key-value-observed property bound to the checkbox, which the caller
 * can read after the dialog closes.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client.Views.Messages
{
    public class XYZCancelMessageWithDontShowViewController : BaseViewController
    {
        private bool dontShowAgain;
        private readonly XYZCancelSelectionParameters parameters;

        public XYZCancelMessageWithDontShowViewController(ConnectionEngine engine, XYZCancelSelectionParameters parameters) : base(engine)
        {
            this.parameters = parameters;
        }

        [Export("dontShowAgain")]
        public bool DontShowAgain
        {
            get => dontShowAgain;
            set
            {
                WillChangeValue("dontShowAgain");
                dontShowAgain = value;
                DidChangeValue("dontShowAgain");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            View.TranslatesAutoresizingMaskIntoConstraints = false;

            if (DialogHost != null)
            {
                // Only lengths 1 and 2 are handled: one text renames OK, and two rename OK then
                // Cancel. Any other count, including zero, keeps the default titles.
                if (parameters.ButTexts.Length == 1)
                    DialogHost.OKButton.Title = parameters.ButTexts[0];
                else if (parameters.ButTexts.Length == 2)
                {
                    DialogHost.OKButton.Title = parameters.ButTexts[0];
                    DialogHost.CancelButton.Title = parameters.ButTexts[1];
                }
            }

            var grid = new UIGrid(Class.Name);
            var box = grid.CreateBox();
            var img = new UIImageCell(ImageResources.GetSvgSmallImage(parameters.SvgName, imagePaletteType: ImagePaletteType.AutoAdjust),48, 48);
            var lbl = new UIMultiLineLabelCell(parameters.Message, 400, 100);
            box.CreateRow(100, img, lbl);
            
            var dontShowAgainButton = new UICheckBoxCell(UIResources.lblDontShowAgain);
            dontShowAgainButton.NativeButton.Bind("value", this, "self.dontShowAgain", null);
            // Only the button is hidden, so its row is still added to the grid.
            dontShowAgainButton.NativeButton.Hidden = !parameters.EnableDontShowAgain;
            // The 48-point spacer matches the 48-point icon, so the checkbox lines up under the
            // message text.
            box.CreateStandardRow(new UISpaceCell(48), dontShowAgainButton);

            grid.EmbedUnder(View);
            View.PreferredSize = grid.GetMinimumSize();
        }
    }
}

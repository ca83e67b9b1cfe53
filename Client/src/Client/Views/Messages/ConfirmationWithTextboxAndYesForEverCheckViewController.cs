/*
 * Confirmation dialog that warns about a multiline paste and lets the user edit the text before
 * confirming. EditableText is bound continuously to an editable text view. A Details button,
 * handed to the dialog host through AdditionalDialogControls, toggles that text row and recomputes
 * the preferred height. The disable-warning checkbox writes straight to the terminal option
 * WarnOnMultilinePaste and saves the options at once.
 */
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client.Views.Messages
{
    public class ConfirmationWithTextboxAndYesForEverCheckViewController : BaseViewController
    {
        UIRow detailsRow;
        string editableText;
        UIGrid grid;
        UITextViewCell txtDetails;
        /// <summary>
        /// Both buttons exist from construction, so AdditionalDialogControls can return them before
        /// LoadView configures them.
        /// </summary>
        NSButton butDetails = new NSButton();
        NSButton butDisableWarning = new NSButton();

        public ConfirmationWithTextboxAndYesForEverCheckViewController(ConnectionEngine engine, string text)
            : base(engine)
        {
            EditableText = text;
        }
        
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { butDetails, butDisableWarning };

        [Export("disableWarning")]
        public bool DisableWarning
        {
            // Any stored value other than Enabled, such as False, reads as true.
            get => OptionManager.Options.Terminal.WarnOnMultilinePaste != DefaultBoolean.Enabled;
            set
            {
                WillChangeValue("disableWarning");
                // Checking stores False and unchecking stores Enabled, so any other earlier value
                // is replaced on the first toggle.
                OptionManager.Options.Terminal.WarnOnMultilinePaste = value ? DefaultBoolean.False : DefaultBoolean.Enabled;
                DidChangeValue("disableWarning");

                // Saved on every change, so the checkbox takes effect even if the dialog is then
                // dismissed without confirming.
                OptionManager.SaveOptions();
            }
        }
        
        [Export("editableText")]
        public string EditableText
        {
            get => editableText;
            set
            {
                WillChangeValue("editableText");
                // Null becomes an empty string, so the getter never returns null.
                this.editableText = (value ?? string.Empty);
                DidChangeValue("editableText");
            }
        }
        
        

        public override void LoadView()
        {
            base.LoadView();

            View.TranslatesAutoresizingMaskIntoConstraints = false;

            butDetails.TranslatesAutoresizingMaskIntoConstraints = false;
            butDetails.Title = UIResources.lblDetails;
            butDetails.BezelStyle = NSBezelStyle.Rounded;
            butDetails.Activated += DetailsButton_Clicked;

            butDisableWarning.TranslatesAutoresizingMaskIntoConstraints = false;
            butDisableWarning.Title = UIResources.lblDisableThisWarning;
            butDisableWarning.SetButtonType(NSButtonType.Switch);
            butDisableWarning.Bind("value", this, "self.disableWarning", null);

            grid = BuildUIGrid();
            CGSize frameSize = grid.GetMinimumSize();
            // The frame takes the grid's minimum size before the grid is embedded; the preferred
            // width is then fixed at 640 and only the height follows the grid.
            View.SetFrameSize(frameSize);
            grid.EmbedUnder(View);

            View.PreferredSize = new CGSize(640, frameSize.Height);
        }

        UIGrid BuildUIGrid()
        {
            var uiGrid = new UIGrid(Class.Name);
            var box = uiGrid.CreateBox();

            var imgDetails = new UIImageCell(ImageResources.RibbonInformationLarge, 55);
            var lblDetails = new UIMultiLineLabelCell(MsgResources.YouAreAboutToPasteMultiline, 55) { TopPadding = 15 };
            box.CreateRow(60, imgDetails, lblDetails);

            txtDetails = new UITextViewCell(200);
            txtDetails.NativeTextView.Bind("value", this, "self.editableText", new BindingOptions { ContinuouslyUpdatesValue = true });
            txtDetails.NativeTextView.Editable = true;
            // The row is kept so the Details button can show or hide it later; its height is the
            // text view's height plus its top padding.
            detailsRow = box.CreateRow(txtDetails.Height + txtDetails.TopPadding, txtDetails);
            
            return uiGrid;
        }

        void DetailsButton_Clicked(object sender, System.EventArgs eventArgs)
        {
            // Only the preferred height is recomputed here; the width stays 640 and the frame set
            // in LoadView is left unchanged.
            detailsRow.Visible = !detailsRow.Visible;
            var frameSize = grid.GetMinimumSize();
            View.PreferredSize = new CGSize(640, frameSize.Height);
        }
    }
}

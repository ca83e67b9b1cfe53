/*
 * Builds a small view that asks for a verification code, made of a header with an optional image,
 * the caller's message as a label, and a text field. The text field is bound two-way to Code, the
 * view's only output. The constructor only stores its arguments, and LoadView builds the layout
 * from them.
 */
using Client;
using Client.Controls.Base;
using Daldevel.Drawing;
using Daldevel.UIGrid;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public class VerificationCodeViewController : BaseViewController
    {
        private readonly Image image;
        private readonly string message;
        private readonly string title;
        private string? code;

        public VerificationCodeViewController(string title, string message, NSImage? image = null)
        {
            this.title = title;
            this.message = message;
            this.image = image;
        }

        [Export("code")]
        public string? Code
        {
            get { return code; }
            private set
            {
                // Wrapping the write in Will and DidChangeValue lets key-value observers, the text
                // field binding among them, see changes made from code.
                WillChangeValue("code");
                code = value;
                DidChangeValue("code");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            View.TranslatesAutoresizingMaskIntoConstraints = false;

            HeaderView headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.lblVerificationCode
            };

            if (image is not null)
            {
                headerView.Image = image;
            }

            headerView.EmbedUnder(View);

            var uiGrid = new UIGrid.UIGrid(Class.Name);
            var uiBox = uiGrid.CreateBox();

            // A colon is appended to the message; e.g. "Enter code" is shown as "Enter code:".
            var col1 = new UIMultiLineLabelCell($"{message}:", 50);
            uiBox.CreateRow(col1.GetMinimumRowHeight(), col1);

            var textFieldCell = new UITextFieldCell(360f);
            // ContinuouslyUpdatesValue pushes each keystroke into Code instead of waiting until
            // editing ends.
            textFieldCell.NativeTextField.Bind("value", this, "self.code", new BindingOptions { ContinuouslyUpdatesValue = true });
            uiBox.CreateStandardRow(textFieldCell);

            uiGrid.EmbedUnder(View, headerView);
            // The minimum size is only known once the rows are created and the grid is embedded,
            // so the preferred size is set last.
            var minSize = uiGrid.GetMinimumSize();
            View.PreferredSize = new CGSize(minSize.Width, minSize.Height + 75);
        }
    }
}

/*
 * Collects a message title, a username and a password through text fields bound with continuous
 * updates. Every property setter raises key-value notifications and then re-evaluates whether OK
 * may be pressed, so the button tracks each keystroke. OnBeforeOKClick repeats the same
 * all-fields-filled check as a final guard. LoadView builds a fixed-height header with the grid of
 * three rows under it.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    public class SecureMessagePasswordAttachmentViewController : BaseViewController
    {
        public SecureMessagePasswordAttachmentViewController(ConnectionEngine engine) : base(engine)
        {
        }

        [Export("messageTitle")]
        public string MessageTitle
        {
            get => this.messageTitle;
            set
            {
                this.WillChangeValue("messageTitle");
                this.messageTitle = value;
                this.DidChangeValue("messageTitle");

                // Re-evaluating on every change keeps the OK button's enabled state in step with
                // all three fields.
                this.EnableOkButton();
            }
        }

        [Export("password")]
        public string Password
        {
            get => this.password;
            set
            {
                this.WillChangeValue("password");
                this.password = value;
                this.DidChangeValue("password");

                this.EnableOkButton();
            }
        }

        [Export("username")]
        public string Username
        {
            get => this.username;
            set
            {
                this.WillChangeValue("username");
                this.username = value;
                this.DidChangeValue("username");

                this.EnableOkButton();
            }
        }

        private string messageTitle;
        private string password;
        private string username;
        
        public override void LoadView()
        {
            base.LoadView();
            // ContinuouslyUpdatesValue pushes each keystroke into the properties, so
            // EnableOkButton runs while typing rather than only when a field loses focus.
            BindingOptions bindingOptions = new BindingOptions() { ContinuouslyUpdatesValue = true };

            UIGrid.UIGrid grid = new UIGrid.UIGrid(this.Class.Name);

            HeaderView headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.lblCredential,
                Image = ImageResources.RibbonCredentialsLarge
            };

            // The header is fixed at 75 points high; the preferred height below adds the same 75
            // to the grid's size.
            headerView.AddConstraint(NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 75.0f));

            this.View.AddConstraints(
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1.0f, 0.0f));

            headerView.EmbedUnder(this.View);

            UIBox mainBox = grid.CreateBox(false);

            UITextFieldCell titleFieldCell = new UITextFieldCell(200);
            // This binds to messageTitle, which the OK checks read as well.
            titleFieldCell.NativeTextField.Bind("value", this, "self.messageTitle", bindingOptions);

            mainBox.CreateStandardRow(
                new UILabelCell(UIResources.lblTitle, 150, true),
                titleFieldCell
            );

            UITextFieldCell userNameFieldCell = new UITextFieldCell(200);
            userNameFieldCell.NativeTextField.Bind("value", this, "self.username", bindingOptions);

            mainBox.CreateStandardRow(
                new UILabelCell(UIResources.lblUserName, 150, true),
                userNameFieldCell
            );

            UIPasswordViewCell passwordCell = new UIPasswordViewCell(this.Engine, 200);
            // The password field is bound like the others, and both the option and the toggle
            // buttons are shown on it.
            passwordCell.NativePasswordView.TextField.Bind("value", this, "self.password", bindingOptions);
            passwordCell.NativePasswordView.ShowOptionButton = true;
            passwordCell.NativePasswordView.ShowToggleButton = true;

            mainBox.CreateStandardRow(
                new UILabelCell(UIResources.lblPassword, 150, true),
                passwordCell
            );

            grid.EmbedUnder(this.View, headerView, null);

            
            CGSize popoverSize = grid.GetMinimumSize(false, false);
        
            // The size is the grid's minimum plus 10 points of width and the header's 75 points of
            // height.
            this.View.PreferredSize = new CGSize(popoverSize.Width + 10, popoverSize.Height + 75);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Any one empty field blocks OK with a single message, even if the button was enabled
            // through some other path.
            if (string.IsNullOrEmpty(this.MessageTitle) || string.IsNullOrEmpty(this.Username) || string.IsNullOrEmpty(this.Password))
            {
                UIService.ShowErrorMessage(MsgResources.YouMustFillAllFieldsBeforeContinuing);
                return false;
            }

            return true;
        }

        private void EnableOkButton()
        {
            // The button can only be updated once a dialog host exists; before that, setter calls
            // return without effect.
            if (this.DialogHost == null)
                return;

            this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.MessageTitle) &&
                !string.IsNullOrEmpty(this.Username) &&
                !string.IsNullOrEmpty(this.Password);
        }
  
    }
}

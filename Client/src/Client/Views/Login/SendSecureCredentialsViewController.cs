/*
 * Dialog content that collects a title, a user name and a password. Each text field is bound with
 * continuous updates to a key-value-observed property. Every keystroke therefore runs the matching
 * setter, which raises the change notifications and then calls SetControlStates. SetControlStates
 * enables the dialog's OK button only when all three values are non-empty.
 */
using AppKit;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client.Views.Login
{
    public class SendSecureCredentialsViewController : BaseViewController
    {
        private string password;
        private string title;
        private string username;

        public SendSecureCredentialsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        [Export("password")]
        public string Password
        {
            get => password;
            set
            {
                // The key must match the Export name and the binding path self.password, or bound
                // controls are not notified of the change.
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
                // Runs after the new value is stored, so the OK button check sees it.
                SetControlStates();
            }
        }

        [Export("title")]
        public string Title
        {
            get => title;
            set
            {
                WillChangeValue("title");
                title = value;
                DidChangeValue("title");
                SetControlStates();
            }
        }

        [Export("username")]
        public string Username
        {
            get => username;
            set
            {
                WillChangeValue("username");
                username = value;
                DidChangeValue("username");
                SetControlStates();
            }
        }

        public override void LoadView()
        {
            base.LoadView();
            var grid = new UIGrid(Class.Name);
            var box = grid.CreateBox();
            
            var headerView = new HeaderView { TranslatesAutoresizingMaskIntoConstraints = false, Title = UIResources.gbSecureMessagePasswordAttachment, Image = ImageResources.RibbonCredentialsLarge};
            headerView.EmbedUnder(View);

            // ContinuouslyUpdatesValue pushes each keystroke to the property, not only the final
            // value when editing ends, so the OK button follows typing.
            var options = new BindingOptions { ContinuouslyUpdatesValue = true };

            var txtTitle = new UITextFieldCell(300);
            txtTitle.NativeTextField.Bind("value", this, "self.title", options);
            box.CreateStandardRow(new UILabelCell(UIResources.lblTitle, 150, true), txtTitle);

            var txtUsername = new UITextFieldCell(300);
            txtUsername.NativeTextField.Bind("value", this, "self.username", options);
            box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150, true), txtUsername);

            var txtPwd = new UIPasswordViewCell(Engine, 300);
            txtPwd.NativePasswordView.TextField.Bind("value", this, "self.password", options);
            txtPwd.NativePasswordView.ShowOptionButton = true;
            txtPwd.NativePasswordView.ShowToggleButton = true;

            box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, 150, true), txtPwd);
            
            // The preferred size is the grid's minimum with 75 points of extra height; the grid is
            // then embedded below the header view.
            var size = grid.GetMinimumSize();
            size.Height += 75;
            View.PreferredSize = size;
            grid.EmbedUnder(View, headerView, null);

            // Run once at load, so the OK button starts disabled while any field is still null.
            SetControlStates();
        }

        private void SetControlStates()
        {
            // Without a DialogHost nothing happens. Null or empty counts as missing, but
            // whitespace-only text counts as filled.
            if (DialogHost != null)
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
        }
    }
}

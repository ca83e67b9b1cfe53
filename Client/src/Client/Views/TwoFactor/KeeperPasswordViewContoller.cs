/*
 * Asks for a Keeper password as one step of a Keeper authentication flow, shown in a dialog. The
 * password field is bound continuously to the KVO-compliant Password property. An observer on
 * "password" enables the OK button only while the field is non-empty. OK passes the password to
 * PasswordStep.VerifyPassword: success closes the dialog, a Keeper API error reveals a hidden red
 * "invalid code" row, and any other error shows a warning alert. Release detaches the OK handler
 * that LoadView attached.
 */
using System;
using Avalonia.Threading;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Daldevel.UIGrid;
using KeeperSecurity.Authentication.Sync;
using ObjCRuntime;

namespace Client.Views.TwoFactor
{
    using BaseView = global::Client.BaseView;

    public class KeeperPasswordViewContoller : BaseViewController
    {
        /// <summary>
        /// Set only by the engine constructor; the handle and coder constructors leave it null.
        /// </summary>
        readonly PasswordStep passwordStep;
        readonly HeaderView headerView = new HeaderView();
        private UIRow invalidCodeRow;
        private string password;
        private UIPasswordViewCell txtPassword;

        #region cTor

        public KeeperPasswordViewContoller(NativeHandle handle) : base(handle){}

        public KeeperPasswordViewContoller(NSCoder coder) : base(coder){}

        public KeeperPasswordViewContoller(ConnectionEngine engine, PasswordStep passwordStep) : base(engine, string.Empty, NSBundle.MainBundle)
        {
            this.passwordStep = passwordStep;
        }

        #endregion

        [Export("labelText")]
        public string LabelText => UIResources.lblPassword;

        [Export("password")]
        public string Password
        {
            get
            {
                return password;
            }
            private set
            {
                // Manual change notifications let observers of "password", including the
                // StartObserving callback, see assignments made through this setter.
                this.WillChangeValue("password");
                this.password = value;
                this.DidChangeValue("password");
            }
        }

        public override void LoadView()
        {
            // These are starting dimensions only; PreferredSize is recomputed below from the
            // grid's minimum size.
            PreferredContentSize = new CGSize(420, 150);

            View = new BaseView(new CGRect(new CGPoint(0, 0), new CGSize(420, 150)));
            View.TranslatesAutoresizingMaskIntoConstraints = false;

            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Image = ImageResources.CredentialKeeperLarge;
            headerView.Title = UIResources.gbKeeperPassword;
            View.AddSubview(headerView);
            // The header keeps a fixed height of 75 and is pinned to the left, top and right
            // edges. The same 75 is added back when computing PreferredSize.
            headerView.AddConstraint(NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 75));
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0)
            });

            UIGrid uibox = new UIGrid(Class.Name);
            UIBox mainBox = uibox.CreateBox(false);

            var lblVerificationCode = new UILabelCell(UIResources.lblPassword, 90, true);
            
            lblVerificationCode.NativeLabel.Bind("value", this, "labelText");

            txtPassword = new UIPasswordViewCell(Engine, 200);
            // ContinuouslyUpdatesValue pushes each keystroke into Password, so the OK button state
            // follows typing rather than waiting for editing to end.
            txtPassword.NativePasswordView.TextField.Bind("value", this, "password", new BindingOptions() { ContinuouslyUpdatesValue = true });

            txtPassword.NativePasswordView.ShowOptionButton = false;
            txtPassword.NativePasswordView.ShowToggleButton = true;

            mainBox.CreateStandardRow(lblVerificationCode, txtPassword);

            var lblInvalidCodeMessage = new UILabelCell(UIResources.lblInvalidCode, false)
            {
                TopPadding = 3
            };
            lblInvalidCodeMessage.NativeLabel.Alignment = NSTextAlignment.Left;
            lblInvalidCodeMessage.NativeLabel.TextColor = NSColor.SystemRed;
            
            // The 90-wide spacer lines the message up under the input column, matching the 90-wide
            // label above. The row stays hidden until a verification fails.
            invalidCodeRow = mainBox.CreateCheckboxRow(new UISpaceCell(90), lblInvalidCodeMessage);

            uibox.EmbedUnder(View, headerView);

            var minSize = uibox.GetMinimumSize(false, false);

            View.PreferredSize = new CGSize(minSize.Width, minSize.Height + 75);

            DialogHost.OKButton.Title = UIResources.butOk;
            // This subscription is removed in Release. Without that, the host's button would keep
            // calling into this controller.
            DialogHost.OKButton.Activated += ButOk_Click;
            invalidCodeRow.Visible = false;

            // The Initial option calls SetControlStates immediately, so OK starts disabled while
            // the password is empty.
            ObservingHandler.StartObserving(this, "password", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, SetControlStates);
        }

        public override bool Release()
        {
            // If the base release declines, the OK handler stays attached.
            if (!base.Release())
            {
                return false;
            }

            DialogHost.OKButton.Activated -= ButOk_Click;

            return true;
        }

        /// <summary>
        /// async void: exceptions not caught here would be lost, so all are caught. Only
        /// KeeperApiException shows the invalid-password row; others show an alert with the message.
        /// </summary>
        private async void ButOk_Click(object sender, EventArgs e)
        {
            try
            {
                await passwordStep.VerifyPassword(Password);

                // The dialog closes only when VerifyPassword completes without throwing.
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
            catch (KeeperSecurity.Authentication.KeeperApiException)
            {
                // The error row is shown through the UI dispatcher. Nothing in this controller
                // hides it again on a later attempt.
                Dispatcher.UIThread.Invoke(() =>
                {
                    invalidCodeRow.Visible = true;
                });
            }
            catch (Exception ex)
            {
                Dispatcher.UIThread.Invoke(() =>
                {
                    // The exception message becomes the alert text, and RunModal blocks until the
                    // user dismisses it.
                    var alert = new NSAlert { AlertStyle = NSAlertStyle.Warning, MessageText = ex.Message };
                    alert.RunModal();
                });
            }
        }

        private void SetControlStates()
        {
            // The observer can fire before a host or its OK button exists, so both are checked
            // first.
            if (DialogHost != null && DialogHost.OKButton != null)
            {
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Password);
            }
        }
    }
}

/*
 * Lets the user authorize a Google account for a Google Workspace connection. Validation signs in
 * through GoogleWorkspaceManager using a loopback redirect address, then stores the returned
 * refresh token and the account email on the connection; clearing empties the token.
 * SetControlState derives everything shown from whether a refresh token is present: the status
 * text bound to accountStatus and which of the validate or clear rows is visible. It therefore
 * runs after each button and once the view is built.
 */
using System;
using System.Net;
using AppKit;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using Microsoft.Win32;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(GoogleWorkspaceConnectionTypeDescriptor))]
    public class GoogleWorkspaceConnectionSettingsViewController : BaseSettingsViewController
    {
        public GoogleWorkspaceConnectionSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        public GoogleWorkspaceConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public GoogleWorkspaceConnectionSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
        }

        /// <summary>
        /// Wrapped in Will/DidChangeValue so the label bound to "accountStatus" refreshes whenever
        /// SetControlState assigns it.
        /// </summary>
        [Export("accountStatus")]
        string AccountStatus
        {
            get => accountStatus;
            set
            {
                WillChangeValue("accountStatus");
                accountStatus = value;
                DidChangeValue("accountStatus");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            UIGrid uiGrid = new UIGrid(Class.Name);

            var uibox0 = uiGrid.CreateBox();

            UILabelCell accountStatusCell = new UILabelCell(UIResources.lblAccountStatus, LABEL_LENGTH, true);
            UILabelCell accountStatusCellValue = new UILabelCell("", TEXTFIELD_LENGTH, false);
            accountStatusCellValue.NativeLabel.Bind("value", this, "accountStatus", null);
            accountStatusCellValue.NativeLabel.Alignment = NSTextAlignment.Left;
            accountStatusCellValue.NativeLabel.TextColor = NSColor.Link;
            uibox0.CreateStandardRow(accountStatusCell, accountStatusCellValue);

            UIButtonCell butValidate = new UIButtonCell(UIResources.lblValidate, 150f, false);
            butValidate.Activated += butValidate_Activated;
            butValidateRow = uibox0.CreateStandardRow(new UISpaceCell(LABEL_LENGTH), butValidate);

            UIButtonCell butClear = new UIButtonCell(UIResources.lblClearValidation, 150f, false);
            butClear.Activated += butClear_Activated;
            butClearRow = uibox0.CreateStandardRow(new UISpaceCell(LABEL_LENGTH), butClear);

            uiGrid.EmbedUnder(View, null, null);

            // Must come after both rows are created, since it sets their visibility.
            SetControlState();
        }

        void butClear_Activated(object sender, EventArgs e)
        {
            // Only the token is emptied; the stored email stays but is no longer shown, because
            // the status text uses it only when a token exists.
            ConnectionModel.Connection.GoogleWorkspace.RefreshToken = String.Empty;
            SetControlState();
        }

        void butValidate_Activated(object sender, EventArgs e)
        {
            ValidateGoogleAccount();
            SetControlState();
        }

        void SetControlState()
        {
            // Example: with a token and an email stored, the status is the validated message
            // formatted with that email and only the clear row shows; with an empty token, the
            // not-validated message and only the validate row show.
            bool connected = !String.IsNullOrEmpty(ConnectionModel.Connection.GoogleWorkspace.RefreshToken);
            AccountStatus = connected ? String.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, ConnectionModel.Connection.GoogleWorkspace.Email) : MsgResources.TheAccountNotValidatedYet;
            butValidateRow.Visible = !connected;
            butClearRow.Visible = connected;
        }

        void ValidateGoogleAccount()
        {
            string htmlLocalHost = string.Format("http://{0}:{1}/", IPAddress.Loopback, GoogleWorkspaceManager.GenerateUnusedPort());
            string verifier = GoogleDriveManager.GenerateBase64url(32);
            string state = GoogleDriveManager.GenerateBase64url(32);

            //Reset value so it doesn't try to use it to login
            ConnectionModel.Connection.GoogleWorkspace.RefreshToken = string.Empty;

            //Login to google
            var (connectedService, refreshToken) = GoogleWorkspaceManager.Login(ConnectionModel.Connection.GoogleWorkspace.RefreshToken, htmlLocalHost, state, verifier);
            // Whatever token Login returns replaces the emptied one; SetControlState, called right
            // after by the validate handler, treats any non-empty token as validated.
            ConnectionModel.Connection.GoogleWorkspace.RefreshToken = refreshToken;

            //Get the account email and keep it on the entry
            string email = GoogleWorkspaceManager.GetEmail(connectedService);
            ConnectionModel.Connection.GoogleWorkspace.Email = email;
        }

        #region Members

        private const int LABEL_LENGTH = 200;
        private const int TEXTFIELD_LENGTH = 500;
        private string accountStatus;
        private UIRow butClearRow, butValidateRow;

        #endregion
    }
}

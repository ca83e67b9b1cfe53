/*
 * Asks the user to confirm a connection with a one-time code. On view load it creates a random
 * six-digit code and sends it with the connection through the data source, by the chosen approval
 * type. It also shows a message that depends on that type. OK succeeds only when the typed code,
 * trimmed of spaces, equals the sent one; otherwise an error is shown and the dialog stays open.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionApprovalConfirmationPromptViewController : BaseViewController
    {
        private readonly ConnectionApprovalConfirmationType approvalType;
        /// <summary>
        /// Bound to the code field through the "code" key; OnBeforeOKClick trims it in place.
        /// </summary>
        string code;
        private readonly Connection currentConnection;
        string info;
        /// <summary>
        /// Code created in LoadView and compared with the user's entry in OnBeforeOKClick.
        /// </summary>
        string sentCode;

        public ConnectionApprovalConfirmationPromptViewController(ConnectionEngine engine, ConnectionApprovalConfirmationType approvalType, Connection currentConnection) : base(engine)
        {
            this.approvalType = approvalType;
            this.currentConnection = currentConnection;
        }

        [Export ("code")]
        string Code
        {
            get
            {
                return code;
            }
            set
            {
                WillChangeValue ("code");
                code = value;
                DidChangeValue ("code");
            }
        }

        [Export ("info")]
        string Info
        {
            get
            {
                return info;
            }
            set
            {
                WillChangeValue ("info");
                info = value;
                DidChangeValue ("info");
            }
        }

        public override void LoadView ()
        {
            base.LoadView ();

            var headerView = new Client.HeaderView ();

            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.EmbedUnder (this.View);

            var uiGrid = this.BuildUIGrid ();
            uiGrid.EmbedUnder (this.View, headerView, null);

            var contentSize = uiGrid.GetMinimumSize (false, false);
            this.View.PreferredSize = new CGSize (contentSize.Width, contentSize.Height + 75);

            headerView.Image = ImageResources.DashboardTwoFactorLarge;
            headerView.Title = UIResources.gbConnectionApprovalConfirmation +  " - "  + this.currentConnection.Name;
            // GetInt32's upper bound is exclusive, so values run from 0 to 999999, and "D6"
            // zero-pads them; for example, 4821 becomes "004821". Each load of the view makes and
            // sends a new code.
            sentCode = RandomNumberGenerator.GetInt32 (0, 1000000).ToString ("D6");

            ConnectionManager.DataSource.SendConnectionApprovalConfirmationRequest (approvalType,sentCode ,currentConnection);

            // Email gets the email message; any other type gets the push-message text.
            Info = approvalType == ConnectionApprovalConfirmationType.Email ? MsgResources.AValidationCodeWasSentToYourEmailAddress : MsgResources.APushMessageWillBeSentToYourDaldevelWorkspace;
        }

        public override bool OnBeforeOKClick ()
        {
            if (!base.OnBeforeOKClick ())
            {
                return false;
            }

            // Null becomes empty and only space characters are trimmed from both ends, so " 004821
            // " matches "004821". The comparison is an exact, case-sensitive string match.
            this.Code = (this.Code ?? string.Empty).Trim (' ');

            if (this.Code != this.sentCode)
            {
                UIManager.ShowErrorMessage (MsgResources.InvalidConfirmationCode);
                return false;
            }

            return true;
        }

        Daldevel.UIGrid.UIGrid BuildUIGrid ()
        {
            // Continuous updates copy each keystroke into Code.
            var bindingPasswordOptions = new BindingOptions () { ContinuouslyUpdatesValue = true };
            var uiGrid = new Daldevel.UIGrid.UIGrid (this.Class.Name);

            var info = uiGrid.CreateBox (false);

            var lblCode = new UILabelCell (UIResources.lblCode, 100, true);

            var tboCode = new UIPasswordViewCell (this.Engine, 250);
            // nameof(code) yields "code", the exported key of the Code property.
            tboCode.NativePasswordView.TextField.Bind ("value", this, nameof (code), bindingPasswordOptions);
            tboCode.NativePasswordView.ShowToggleButton = true;
            tboCode.NativePasswordView.ShowOptionButton = false;

            info.CreateStandardRow (new UICell [] { lblCode, tboCode});

            var lblInfo = new UIMultiLineLabelCell (string.Empty, 250, 50);
            // The label shows Info through the "info" key, so setting Info in LoadView updates it.
            lblInfo.NativeLabel.Bind ("value", this, "info", null);

            // The space cell is as wide as the code label, so the message lines up under the
            // password field.
            info.CreateRow (50, new UICell [] { new UISpaceCell(100), lblInfo });

            return uiGrid;
        }
    }
}

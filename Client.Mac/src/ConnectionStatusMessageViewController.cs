/*
 * Controller for a dialog that shows a header and an editable message text. `Message` and
 * `HeaderImage` raise key-value change notifications so nib bindings stay in sync. `Initialize`
 * builds one extra push button and hands it to the dialog through `AdditionalDialogControls`.
 * Clicking that button appends a line with the current user's name and date to `Message`.
 * `AwakeFromNib` fills the header outlet with a fixed title and image.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionStatusMessageViewController")]
    public partial class ConnectionStatusMessageViewController : BaseViewController
    {
        private HeaderView _headerView;
        private NSImage _headerImage;
        private string _message;

        /// <summary>
        /// Created with the controller, not loaded from the nib, so it is configured in code in
        /// `Initialize`; clicking it appends the user/date line.
        /// </summary>
        private readonly NSButton _addNullButton = new NSButton();

        /// <summary>
        /// Returns a fresh one-element array on each call, but it always wraps the same button
        /// instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new[] {_addNullButton}; }
        }

        public ConnectionStatusMessageViewController (IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionStatusMessageViewController (NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named "ConnectionStatusMessageView" from the main bundle.
        /// </summary>
        public ConnectionStatusMessageViewController () : base("ConnectionStatusMessageView", NSBundle.MainBundle)
        {
        }
        
        [Outlet]
        private HeaderView headerView {
            get { return this._headerView; }
            set { this._headerView = value; }
        }

        void ReleaseDesignerOutlets ()
        {
            if (this.headerView != null) {
                this.headerView.Dispose ();
                this.headerView = null;
            }
        }

        [Export("headerImage")]
        public NSImage HeaderImage
        {
            get { return _headerImage; }
            set
            {
                // The Will/Did pair tells key-value observers, such as nib bindings on
                // "headerImage", to re-read the value; setting the field alone would leave bound
                // controls stale.
                WillChangeValue("headerImage");
                _headerImage = value;
                DidChangeValue("headerImage");
            }
        }

        [Export("message")]
        public string Message
        {
            get { return _message; }
            set
            {
                WillChangeValue("message");
                _message = value;
                DidChangeValue("message");
            }
        }
        
        public new ConnectionStatusMessageView View
        {
            get
            {
                return (ConnectionStatusMessageView) base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Runs after the nib has connected outlets, so `headerView` is set here; reading it
            // earlier would give null.
            headerView.Title = Properties.UIResources.FrmConnectionStatusMessage_WizardTitle;
            headerView.Image = Managers.ImageResources.RibbonPlayListLarge;
        }

        protected override void Initialize() 
        {
            base.Initialize();

            this._addNullButton.Title = Properties.UIResources.butAddUserDate;
            this._addNullButton.BezelStyle = NSBezelStyle.Rounded;
            this._addNullButton.Bordered = true;
            this._addNullButton.Font = NSFont.SystemFontOfSize(13);
            this._addNullButton.SetButtonType(NSButtonType.MomentaryPushIn);

            // The handler is attached once, during initialization; attaching it again would append
            // the line twice per click.
            this._addNullButton.Activated += this.OnAddNullButtonActivated;
        }

        /// <summary>
        /// Adds a line with the current user's name and today's date under the message; nothing without a known user.
        /// </summary>
        private void OnAddNullButtonActivated(object sender, EventArgs e)
        {
            var userID = Managers.SecurityManager.UserInfoID;
            if (userID == null)
            {
                return;
            }

            // Uses the `Message` setter, so the change notification fires and the bound text
            // control refreshes; for example, a message "Down" becomes "Down", a newline, then
            // "<user name> : <formatted date>".
            Message += Environment.NewLine + Managers.UserManager.GetUserNameByUserInfoID(userID.Value) + " : " + Managers.FormatManager.FormatDate(DateTime.Now);
        }
    }
}

/*
 * Drives a note dialog for connection logs whose view binds to title, message and enableMessage.
 * The dialog host's OK button is enabled only while the message is non-empty. Every message change
 * re-runs that check. AwakeFromNib runs it once for the initial state, fills the header text and
 * image, and supplies a default title when none was set. ReadOnly turns the dialog into a viewer
 * for an existing comment.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogNoteViewController")]
    public class ConnectionLogNoteViewController : BaseViewController
    {
        string _message;
        string _title;
        /// <summary>
        /// Starts true, so the message stays editable unless ReadOnly is called.
        /// </summary>
        bool _enableMessage = true;

        #region Constructor
        public ConnectionLogNoteViewController(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public ConnectionLogNoteViewController(NSCoder coder) : base(coder)
        {
        }
        public ConnectionLogNoteViewController() : base("ConnectionLogNoteView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Outlets
        [Outlet] HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
        #endregion

        #region Properties
        [Export("enableMessage")]
        public bool EnableMessage
        {
            get { return _enableMessage; }
            set { WillChangeValue("enableMessage"); _enableMessage = value; DidChangeValue("enableMessage"); }
        }

        [Export("message")]
        public string Message
        {
            get { return _message; }
            // The check runs after the change notification; for example, setting "" disables OK
            // and setting "x" enables it.
            set { WillChangeValue("message"); _message = value; DidChangeValue("message"); ValidateOK(); }
        }

        [Export("title")]
        public string Title
        {
            get { return _title; }
            set { WillChangeValue("title"); _title = value; DidChangeValue("title"); }
        }

        new public ConnectionLogNoteView View => (ConnectionLogNoteView)base.View;
        #endregion

        #region Methods
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmConnectionLogNote_WizardTitle;
            headerView.Image = ImageResources.RibbonNoteLarge;

            ValidateOK();
            // A title set before the view awoke, such as the one ReadOnly assigns, is kept.
            if (Title == null)
                Title = UIResources.FrmConnectionLogNote_WizardTitle;
        }

        public void ReadOnly()
        {
            EnableMessage = false;
            Title = UIResources.lblViewEntryComment;
        }

        void ValidateOK()
        {
            // With no host there is no button yet; AwakeFromNib repeats the check so the initial
            // state is applied.
            if (DialogHost == null)
                return;

            DialogHost.OKButton.Enabled = !String.IsNullOrEmpty(Message);
        }
        #endregion
  }
}

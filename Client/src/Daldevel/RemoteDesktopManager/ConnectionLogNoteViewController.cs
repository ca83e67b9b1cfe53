/*
 * Runs a note dialog whose message, title and message-editable flag are exposed under the
 * key-value keys "message", "title" and "enableMessage", so bound controls follow them. The OK
 * button of the hosting dialog is enabled only while the message is non-empty, rechecked when the
 * view loads and on every message change. ReadOnly switches the dialog to viewing an existing
 * comment.
 */
using System;

using Foundation;
using AppKit;
using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogNoteViewController")]
    public class ConnectionLogNoteViewController : BaseViewController
    {
        #region Constructors

        public ConnectionLogNoteViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionLogNoteViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionLogNoteViewController() : base("ConnectionLogNoteViewController", NSBundle.MainBundle)
        {
        }

        #endregion Constructors

        #region Fields

        [Outlet]
        private HeaderView headerView { get; set; }

        private string message;
        private string title;

        /// <summary>
        /// Editing starts enabled; only ReadOnly turns it off.
        /// </summary>
        private bool enableMessage = true;

        #endregion Fields

        #region Overrides

        /// <summary>
        /// Disposes the designer-connected header and clears the reference so it is not used after
        /// release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        [Export("enableMessage")]
        public bool EnableMessage
        {
            set
            {
                // The Will/DidChangeValue pair must name the same key as the Export attribute, or
                // bound controls won't see the new value.
                this.WillChangeValue("enableMessage");
                enableMessage = value;
                this.DidChangeValue("enableMessage");
            }
            get
            {
                return enableMessage;
            }
        }

        [Export("message")]
        public string Message
        {
            set
            {
                this.WillChangeValue("message");
                message = value;
                this.DidChangeValue("message");
                // Rechecked on every assignment, so setting "" disables OK and setting "x" enables
                // it.
                UpdateOKButtonState();
            }
            get
            {
                return message;
            }
        }

        [Export("title")]
        public string Title
        {
            set
            {
                this.WillChangeValue("title");
                title = value;
                this.DidChangeValue("title");
            }
            get => title;
        }

        public new ConnectionLogNoteView View => (ConnectionLogNoteView)base.View;

        #endregion

        #region AwakeFromNib

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The OK state is checked here as well, because a message assigned before the dialog
            // host existed had nothing to update.
            headerView.Title = UIResources.FrmConnectionLogNote_WizardTitle;
            headerView.Image = ImageResources.RibbonNoteLarge;
            UpdateOKButtonState();
            // A title set earlier, for example by ReadOnly, is kept; only a missing one gets the
            // default.
            if (Title == null)
                Title = UIResources.FrmConnectionLogNote_WizardTitle;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes the message non-editable and shows the view-comment caption instead of the wizard
        /// title.
        /// </summary>
        public void ReadOnly()
        {
            EnableMessage = false;
            Title = UIResources.lblViewEntryComment;
        }

        private void UpdateOKButtonState()
        {
            // Without a dialog host there is no OK button, so the check is skipped and
            // AwakeFromNib runs it again later.
            if (DialogHost == null)
                return;

            DialogHost.OKButton.Enabled = !String.IsNullOrEmpty(Message);
        }

        #endregion
    }
}

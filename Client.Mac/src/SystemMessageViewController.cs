using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    #region Class SystemMessageViewController

    /// <summary>
    /// Controller for the system notice dialog; it hides the host's Cancel button and adds a "don't
    /// show again" check box beside the dialog buttons.
    /// </summary>
    [Register("SystemMessageViewController")]
    public class SystemMessageViewController : BaseViewController
    {
        private bool __mycanEditMessage;
        private bool __mydontShowMessageAgain;
        private string __mymessage;
        private readonly NSButton btnDoNotShowAgain = new NSButton();

        /// <summary>
        /// Returns the check box created in the constructor, so the dialog host places that same
        /// instance beside its own buttons.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new NSControl[] { this.btnDoNotShowAgain }; }
        }

        #region Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Bound to the check box's "value" binding in AwakeFromNib, so setting this to true checks
        /// the check box, and ticking the check box sets this to true.
        /// </summary>
        [Export("dontShowMessageAgain")]
        public bool DontShowMessageAgain
        {
            get { return this.__mydontShowMessageAgain; }
            set
            {
                // The Will/DidChangeValue pair around the field write is what notifies the Cocoa
                // bindings; assigning the field alone would leave bound controls stale.
                this.WillChangeValue("dontShowMessageAgain");
                this.__mydontShowMessageAgain = value;
                this.DidChangeValue("dontShowMessageAgain");
            }
        }

        /// <summary>
        /// The message.
        /// </summary>
        [Export("message")]
        public string Message
        {
            get { return this.__mymessage; }
            set
            {
                // canEditMessage is true only while the new message is being published, so
                // anything bound to it sees editing allowed during that one change and disallowed
                // afterwards.
                this.canEditMessage = true;
                this.WillChangeValue("message");
                this.__mymessage = value;
                this.DidChangeValue("message");
                this.canEditMessage = false;
            }
        }

        public new SystemMessageView View
        {
            get { return (SystemMessageView) base.View; }
        }

        /// <summary>
        /// Private, but exported so the nib's bindings can observe it by key path.
        /// </summary>
        [Export("canEditMessage")]
        private bool canEditMessage
        {
            get { return this.__mycanEditMessage; }
            set
            {
                this.WillChangeValue("canEditMessage");
                this.__mycanEditMessage = value;
                this.DidChangeValue("canEditMessage");
            }
        }

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public SystemMessageViewController(IntPtr handle) : base (handle)
        {
            // Note: this .ctor is called when the object is constructed from a nib-file
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SystemMessageViewController(NSCoder coder) : base (coder)
        {
            // Note: this .ctor is called when the object is constructed from a nib-file
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemMessageViewController"/> class.
        /// </summary>
        public SystemMessageViewController() : base("SystemMessageViewController", NSBundle.MainBundle)
        {
            // Switch type makes this a check box, and its title comes from the localized
            // resources.
            this.btnDoNotShowAgain.BezelStyle = NSBezelStyle.RoundRect;
            this.btnDoNotShowAgain.SetButtonType(NSButtonType.Switch);
            this.btnDoNotShowAgain.Title = UIResources.lblDontShowAgain;
        }
        
        #endregion
        
        #region Base Overrides

        /// <summary>
        /// Awakes from nib.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // DialogHost may be null when the view is not shown inside a dialog host, so the
            // Cancel button is only hidden when a host exists.
            if (this.DialogHost != null)
            {
                this.DialogHost.CancelButton.Hidden = true;
            }

            this.headerView.Title = UIResources.FrmSystemMessage_WizardTitle;

            // The binding targets "dontShowMessageAgain", the exported key, not the C# property
            // name.
            this.btnDoNotShowAgain.Bind("value".ToNSString(), this, "dontShowMessageAgain", null);
        }

        #endregion
    }

    #endregion
}

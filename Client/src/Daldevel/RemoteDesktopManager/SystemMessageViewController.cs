/*
 * Shows a system message in a dialog with a "don't show again" check box. The message, the check
 * box state and an edit flag are key-value observable properties that the nib and the check box
 * bind to. The check box is passed to the dialog host as an extra control, and AwakeFromNib hides
 * the host's Cancel button and sets the header title.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager {

    [Register("SystemMessageViewController")]
    public
    class SystemMessageViewController: BaseViewController {
        #region variables
        private bool _CanEditMessage;
        private bool _DontShowMessageAgain;
        private string _Message;

        /// <summary>
        /// Created with the object, but given its switch style and title only in the parameterless
        /// constructor.
        /// </summary>
        private readonly NSButton _DontShowMessageAgainCheckBox = new NSButton();
        #endregion

        #region outlets
        [Outlet]
        private HeaderView headerView { get; set; }

        private void ReleaseDesignerOutlets() {
            if(headerView != null) {
                headerView.Dispose();
                headerView = null;
            }
        }
        #endregion

        #region constructors
        public SystemMessageViewController(IntPtr handle):
        base(handle) {}
        [Export ("initWithCoder:")]
        public SystemMessageViewController(NSCoder coder) : base(coder) {}
        public SystemMessageViewController():
        base(nameof(SystemMessageViewController), NSBundle.MainBundle) {
            _DontShowMessageAgainCheckBox.BezelStyle = NSBezelStyle.RoundRect;
            _DontShowMessageAgainCheckBox.SetButtonType(NSButtonType.Switch);
            _DontShowMessageAgainCheckBox.Title = UIResources.lblDontShowAgain;
        }
        #endregion

        #region properties
        /// <summary>
        /// Each read returns a new array holding the same check box instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] {_DontShowMessageAgainCheckBox};
        [Export("dontShowMessageAgain")]
        public bool DontShowMessageAgain {
            get => _DontShowMessageAgain;
            set {
                this.WillChangeValue("dontShowMessageAgain");
                _DontShowMessageAgain = value;
                this.DidChangeValue("dontShowMessageAgain");
            }
        }

        [Export("message")]
        public string Message {
            get => _Message;
            set {
                // canEditMessage is true only while the new message is being published and goes
                // back to false right after, so bindings on it see true only during the update.
                canEditMessage = true;
                this.WillChangeValue("message");
                _Message = value;
                this.DidChangeValue("message");
                canEditMessage = false;
            }
        }
        /// <summary>
        /// Exported under this key so the nib can bind to it, though it is private in C#.
        /// </summary>
        [Export("canEditMessage")]
        private bool canEditMessage {
            get => _CanEditMessage;
            set {
                this.WillChangeValue("canEditMessage");
                _CanEditMessage = value;
                this.DidChangeValue("canEditMessage");
            }
        }

        public SystemMessageView View => (SystemMessageView)base.View;
        #endregion

        #region method override
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // With no dialog host, the Cancel button step is skipped.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
            }

            headerView.Title = UIResources.FrmSystemMessage_WizardTitle;
            // Binding the check box value to dontShowMessageAgain links it to the property, so the
            // property can be read after the dialog closes.
            _DontShowMessageAgainCheckBox.Bind("value", this, "dontShowMessageAgain", null);
        }
        #endregion
    }
}

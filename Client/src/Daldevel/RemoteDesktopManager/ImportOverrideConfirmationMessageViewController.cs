/*
 * Asks whether imported items should override existing ones and records the user's answer in
 * Action for the caller to read. The constructor stores the message and an optional image. Unless
 * only one element is involved, it also builds an extra Cancel button, which is published through
 * AdditionalDialogControls. AwakeFromNib relabels the host's buttons, and each click handler maps
 * its button to one OverrideMessageAction value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ImportOverrideConfirmationMessageViewController : BaseViewController
    {
        #region Variables

        private string _message;
        private OverrideMessageAction _action;
        private bool _onlyOneElement;
        /// <summary>
        /// Defaults to the application's large icon converted to NSImage; a non-null image passed
        /// to the constructor replaces it.
        /// </summary>
        private NSImage _image = (NSImage)ApplicationManager.Descriptor.ApplicationLarge;
        /// <summary>
        /// Created for every instance, but configured and published only when OnlyOneElement is
        /// false at construction.
        /// </summary>
        private readonly NSButton _btnCancel = new NSButton();
        /// <summary>
        /// Empty by default, so single-element dialogs add no extra controls.
        /// </summary>
        private IEnumerable<NSControl> _additionalControls = Enumerable.Empty<NSControl>();

        #endregion

        #region Constructors

        public ImportOverrideConfirmationMessageViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportOverrideConfirmationMessageViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Order matters: OnlyOneElement is set before the early return. For example,
        /// onlyOneElement=true returns before CreateCancelButton, so AdditionalDialogControls stays
        /// empty.
        /// </summary>
        public ImportOverrideConfirmationMessageViewController(string message,  Drawing.Image image = null, bool onlyOneElement=false) : base("ImportOverrideConfirmationMessageView", NSBundle.MainBundle)
        {
            _message = message;
            OnlyOneElement = onlyOneElement;
            if (image != null)
                _image = (NSImage)image;
            if (OnlyOneElement)
                return;

            CreateCancelButton();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stays at the enum's default until a click handler sets it. OK gives Yes, Other gives
        /// YesForAll, the host's Cancel gives No, and the extra Cancel button gives Cancel.
        /// </summary>
        public OverrideMessageAction Action
        {
            get { return _action; }
            private set { _action = value; }
        }

        /// <summary>
        /// Exposed to key-value coding under the key message; the setter wraps the change in
        /// will/did notifications.
        /// </summary>
        [Export("message")]
        private string NSMessage
        {
            get { return _message; }
            set
            {
                WillChangeValue("NSMessage");
                _message = value;
                DidChangeValue("NSMessage");
            }
        }

        [Export("image")]
        private NSImage NSImage
        {
            get { return _image; }
            set
            {
                WillChangeValue("NSImage");
                _image = value;
                DidChangeValue("NSImage");
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return _additionalControls; }
        }

        /// <summary>
        /// AwakeFromNib reads this again. Changing it after construction therefore affects the Yes
        /// to all button, but not whether the extra Cancel button exists.
        /// </summary>
        public bool OnlyOneElement
        {
            get { return _onlyOneElement; }
            set { _onlyOneElement = value; }
        }

        public new ImportOverrideConfirmationMessageView View
        {
            get { return (ImportOverrideConfirmationMessageView)base.View; }
        }

        #endregion


        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Without a host there are no buttons to relabel. The host's own OK and Cancel buttons
            // become Yes and No.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butYes;
                DialogHost.CancelButton.Title = UIResources.butNo;

                // The host's third button is shown only for multi-element imports, where it
                // answers Yes to all.
                if (!OnlyOneElement)
                {
                    DialogHost.OtherButtonVisible = true;
                    DialogHost.OtherButton.Title = UIResources.butYesToAll;
                }
            }
        }

        public override bool OnBeforeOKClick()
        {
            // When the base class rejects the click, Action is left unchanged.
            if (!base.OnBeforeOKClick())
                return false;

            Action = OverrideMessageAction.Yes;
            return true;
        }

        public override bool OnBeforeOtherClick()
        {
            if (!base.OnBeforeOtherClick())
                return false;

            Action = OverrideMessageAction.YesForAll;
            return true;
        }

        /// <summary>
        /// Handler for the extra Cancel button. It records Cancel, which is distinct from No, and
        /// closes the host itself with a Cancel result.
        /// </summary>
        public void butCancelClick(object sender, EventArgs e)
        {
            Action = OverrideMessageAction.Cancel;
            if (DialogHost != null)
                DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
        }

        /// <summary>
        /// The host's Cancel button is titled No, so it maps to No rather than Cancel.
        /// </summary>
        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
                return false;

            Action = OverrideMessageAction.No;
            return true;
        }

        /// <summary>
        /// Styles the button as a standard rounded push button and wires it to butCancelClick.
        /// Assigning the array publishes it through AdditionalDialogControls.
        /// </summary>
        private void CreateCancelButton()
        {
            _btnCancel.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnCancel.Title = UIResources.butCancel;
            _btnCancel.BezelStyle = NSBezelStyle.Rounded;
            _btnCancel.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _btnCancel.Activated += butCancelClick;


            _additionalControls = new NSButton[] { _btnCancel };
        }
        #endregion
    }
}

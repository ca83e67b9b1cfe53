/*
 * Runs the dialog shown when an item clashes with an existing name, turning the host dialog's
 * three buttons into Replace, Stop and Skip. The name constructor formats the message and decides
 * whether the Apply to all check box appears; AwakeFromNib then relabels the buttons and binds the
 * check box to ApplyToAll. Each button hook records its FileMovingAction only when the base hook
 * allows the click, and the result is read through Action and ApplyToAll.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SkipStopReplaceViewController")]
    public class SkipStopReplaceViewController : BaseViewController
    {
        private bool _applyToAll;
        /// <summary>
        /// Holds the enum's default value until one of the button hooks sets it.
        /// </summary>
        private FileMovingAction _action;
        private string _message;
        /// <summary>
        /// Created in code and handed to the host through AdditionalDialogControls rather than
        /// coming from the nib.
        /// </summary>
        private readonly NSButton chkApplyToAll = new NSButton();

        public SkipStopReplaceViewController(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public SkipStopReplaceViewController(NSCoder coder) : base(coder) { }

        public SkipStopReplaceViewController(string name, bool showApplyToAll) : base("SkipStopReplaceViewController", NSBundle.MainBundle)
        {
            // Assigned through the property so key-value observers of message are notified.
            message = string.Format(UIResources.lblAnItemNamedXAlreadyExistsInThisLocation, name);
            chkApplyToAll.Hidden = !showApplyToAll;
        }

        public FileMovingAction Action => _action;

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { chkApplyToAll };

        [Export("applyToAll")]
        public bool ApplyToAll
        {
            get
            {
                return _applyToAll;
            }
            set
            {
                // WillChangeValue and DidChangeValue bracket the write so the check-box binding
                // and other observers of applyToAll see the new value.
                WillChangeValue("applyToAll");
                _applyToAll = value;
                DidChangeValue("applyToAll");
            }
        }

        public new SkipStopReplaceView View => (SkipStopReplaceView)base.View;

        [Export("message")]
        private string message
        {
            get
            {
                return _message;
            }
            set
            {
                WillChangeValue("message");
                _message = value;
                DidChangeValue("message");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Button titles are changed only when a dialog host exists; otherwise the host's
            // default titles stay.
            if (DialogHost != null)
            {
                DialogHost.OtherButtonVisible = true;
                DialogHost.OKButton.Title = UIResources.butReplace;
                DialogHost.OtherButton.Title = UIResources.butStop;
                DialogHost.CancelButton.Title = UIResources.butSkip;
            }

            chkApplyToAll.SetButtonType(NSButtonType.Switch);
            chkApplyToAll.Title = UIResources.lblApplyToAll;
            // Bindings work both ways, so toggling the box writes back through the exported
            // applyToAll property.
            chkApplyToAll.Bind(new NSString("value"), this, "applyToAll", ObjectHelper.NSDictionaryEmpty);
        }

        public override bool OnBeforeOKClick()
        {
            // When the base hook vetoes the click, Action keeps its previous value; the same holds
            // for the Stop and Skip hooks.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            _action = FileMovingAction.Replace;
            return true;
        }

        public override bool OnBeforeOtherClick()
        {
            if (!base.OnBeforeOtherClick())
            {
                return false;
            }

            _action = FileMovingAction.Stop;
            return true;
        }

        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }

            _action = FileMovingAction.Skip;
            return true;
        }
    }
}

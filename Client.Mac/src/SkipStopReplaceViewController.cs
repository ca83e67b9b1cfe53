/*
 * A dialog asking what to do when an item with the same name already exists. The host's OK, Other
 * and Cancel buttons are relabelled Replace, Stop and Skip, and each one's pre-click hook stores
 * the matching FileMovingAction, which callers read from Action. An apply-to-all checkbox is built
 * in code and passed to the host through AdditionalDialogControls, and its state is bound to
 * ApplyToAll. The message property is exported so the interface file can bind to it.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Client;
    using Foundation;
    using RemoteDesktopManager.Properties;
    using System;
    using System.Collections.Generic;

    [Register("SkipStopReplaceView")]
    public class SkipStopReplaceView : BaseView
    {
        public SkipStopReplaceView(IntPtr handle) : base(handle) {  }
        
        [Export("initWithCoder:")]
        public SkipStopReplaceView(NSCoder coder) : base(coder) { }
    }

    [Register("SkipStopReplaceViewController")]
    public class SkipStopReplaceViewController : BaseViewController
    {
        public SkipStopReplaceViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public SkipStopReplaceViewController(NSCoder coder) : base(coder) { }

        public SkipStopReplaceViewController(string name, bool showApplyToAll) : base("SkipStopReplaceViewController", NSBundle.MainBundle)
        {
            // Goes through the message setter, so key-value observers get the formatted text.
            message = string.Format(UIResources.lblAnItemNamedXAlreadyExistsInThisLocation, name);
            // The cbApplyToAll field initializer has already run, so the button exists here,
            // before AwakeFromNib.
            cbApplyToAll.Hidden = !showApplyToAll;
        }

        [Export("applyToAll")]
        public bool ApplyToAll
        {
            get => _applyToAll;
            set
            {
                // The Will/Did pair notifies key-value observers such as the checkbox binding of
                // the new value.
                WillChangeValue("applyToAll");
                _applyToAll = value;
                DidChangeValue("applyToAll");
            }
        }

        /// <summary>
        /// Holds the enum's default value until one of the three click hooks runs.
        /// </summary>
        public FileMovingAction Action => action;

        [Export("message")]
        private string message
        {
            get => _message;
            set
            {
                WillChangeValue("message");
                _message = value;
                DidChangeValue("message");
            }
        }

        /// <summary>
        /// Builds a new array on each access, always holding the same checkbox instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] {cbApplyToAll};

        public SkipStopReplaceView View => (SkipStopReplaceView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                DialogHost.OtherButtonVisible = true;
                DialogHost.OKButton.Title = UIResources.butReplace;
                DialogHost.OtherButton.Title = UIResources.butStop;
                DialogHost.CancelButton.Title = UIResources.butSkip;
            }
            
            // The switch button type draws the button as a checkbox.
            cbApplyToAll.SetButtonType(NSButtonType.Switch);
            cbApplyToAll.Title = UIResources.lblApplyToAll;

            // Binds the checkbox's value to the exported applyToAll key, so ticking it updates
            // ApplyToAll through its setter.
            cbApplyToAll.Bind("value", this, "applyToAll", ObjectHelper.NSDictionaryEmpty);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Runs only when the base hook allows the click; a refused click leaves Action
            // unchanged.
            action = FileMovingAction.Replace;

            return true;
        }

        public override bool OnBeforeOtherClick()
        {
            if (!base.OnBeforeOtherClick())
                return false;

            action = FileMovingAction.Stop;

            return true;
        }

        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
                return false;

            action = FileMovingAction.Skip;

            return true;
        }

        private bool _applyToAll;
        private FileMovingAction action;
        private string _message;
        private readonly NSButton cbApplyToAll = new NSButton();
    }
}

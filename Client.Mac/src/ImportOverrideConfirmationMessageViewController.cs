/*
 * Asks whether an item being imported should replace an existing one and stores the answer in
 * Action for the caller to read after the dialog closes. AwakeFromNib retitles the host's OK,
 * Cancel and Other buttons from the butYes, butNo and butYesToAll resources. Their before-click
 * hooks record Override, SkipAll and OverrideAll. When OnlyOneElement is false, the code
 * constructor also builds an extra Cancel button that records Skip and exposes it through
 * AdditionalDialogControls. Message and image are exported with key-value observing notifications
 * so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using MarkdownSharp;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportOverrideConfirmationMessageViewController")]
	public class ImportOverrideConfirmationMessageViewController : Client.BaseViewController
	{
        /// <summary>
        /// Native-handle constructor: no message is set and OnlyOneElement stays false, so
        /// AwakeFromNib shows the Other button but no extra Cancel button exists.
        /// </summary>
        public ImportOverrideConfirmationMessageViewController(IntPtr handle) : base (handle)
		{
            CancelButton = new NSButton();
            additionalDialogControls = Enumerable.Empty<NSControl>();
        }

        /// <summary>
        /// Builds the dialog from code. A null image keeps the application icon; a single element
        /// gets no extra Cancel button.
        /// </summary>
        public ImportOverrideConfirmationMessageViewController(string message, Daldevel.Drawing.Image image = null, bool onlyOneElement = false) : base("ImportOverrideConfirmationMessageView", NSBundle.MainBundle)
        {
            // CancelButton is readonly, so every constructor creates it. AdditionalDialogControls
            // starts as an empty sequence rather than null.
            CancelButton = new NSButton();
            additionalDialogControls = Enumerable.Empty<NSControl>();
            this.message = message;
            OnlyOneElement = onlyOneElement;
            if (image != null)
            {
                this.image = image.ToNSImage();
            }

            // The extra Cancel button is decided only here. Changing OnlyOneElement later affects
            // just the Other button shown in AwakeFromNib.
            if (!OnlyOneElement)
            {
                InitializeCancelButton();
            }
        }

        /// <summary>
        /// WillChangeValue and DidChangeValue around the assignment raise key-value observing
        /// notifications, so anything bound to "image" updates. The message property below follows
        /// the same pattern.
        /// </summary>
        [Export("image")]
        private NSImage ImageProperty
        {
            get
            {
                return image;
            }
            set
            {
                WillChangeValue("image");
                image = value;
                DidChangeValue("image");
            }
        }
        [Export("message")]
        private string MessageProperty
        {
            get
            {
                return message;
            }
            set
            {
                WillChangeValue("message");
                message = value;
                DidChangeValue("message");
            }
        }

        [Export("initWithCoder:")]
        public ImportOverrideConfirmationMessageViewController (NSCoder coder) : base (coder)
        {
            CancelButton = new NSButton();
            additionalDialogControls = Enumerable.Empty<NSControl>();
        }

        void ReleaseDesignerOutlets()
        {
        }

        private string message = null;
        /// <summary>
        /// Keeps the enum's default value until one of the click handlers below records a choice.
        /// </summary>
        public OverrideMessageAction Action { get; private set; }
        readonly NSButton CancelButton;
        IEnumerable<NSControl> additionalDialogControls;
        public override IEnumerable<NSControl> AdditionalDialogControls => additionalDialogControls;
        public bool OnlyOneElement { get; set; }
        
        /// <summary>
        /// Field initializers run before constructor bodies, so this icon is already in place when
        /// the code constructor decides whether to replace it.
        /// </summary>
        NSImage image = ApplicationManager.Descriptor.ApplicationLarge.ToNSImage();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Properties.UIResources.butYes;
                DialogHost.CancelButton.Title = Properties.UIResources.butNo;


                if (!OnlyOneElement)
                {
                    DialogHost.OtherButtonVisible = true;
                    DialogHost.OtherButton.Title = Properties.UIResources.butYesToAll;
                }
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast; a view of another class would throw
        /// InvalidCastException.
        /// </summary>
        public new ImportOverrideConfirmationMessageView View => (ImportOverrideConfirmationMessageView)base.View;


        /// <summary>
        /// When the base vetoes the click, false is returned and Action is left unchanged. The
        /// Other and Cancel hooks follow the same rule.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            Action = OverrideMessageAction.Override;
            return true;
        }

        public override bool OnBeforeOtherClick()
        {
            if (!base.OnBeforeOtherClick())
            {
                return false;
            }

            Action = OverrideMessageAction.OverrideAll;
            return true;
        }

        /// <summary>
        /// Handles the code-built Cancel button. It records Skip for this element only and closes
        /// the host itself with DialogResult.Cancel, whereas the host's own cancel path records
        /// SkipAll.
        /// </summary>
        public void butCancelClick(object sender, EventArgs e)
        {
            Action = OverrideMessageAction.Skip;

            if (DialogHost != null)
            {
                DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
            }
        }

        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }

            Action = OverrideMessageAction.SkipAll;
            return true;
        }

        /// <summary>
        /// Makes a rounded push button in the system font and sets it as the single entry of
        /// AdditionalDialogControls, replacing the empty default.
        /// </summary>
        void InitializeCancelButton()
        {
            CancelButton.SetButtonType(NSButtonType.MomentaryPushIn);
            CancelButton.Title = Properties.UIResources.butCancel;
            CancelButton.BezelStyle = NSBezelStyle.Rounded;
            CancelButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            CancelButton.Activated += butCancelClick;
            additionalDialogControls = new[] { CancelButton };
        }
    }
}

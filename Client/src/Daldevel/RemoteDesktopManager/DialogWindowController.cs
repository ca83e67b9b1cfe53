/*
 * Hosts a content view controller in a dialog window or sheet, with a footer panel holding OK,
 * Cancel, an optional Other button and any extra controls the content supplies. AwakeFromNib
 * embeds the content view, applies its window options, lays out the footer with Auto Layout and
 * subscribes to preferred-size changes. Those changes resize the window around the content while
 * keeping its horizontal centre and top edge in place. Button clicks first ask the matching
 * Before…Click callback, then record a DialogResult and go through CloseModal, which raises
 * SheetWillEnd, unsubscribes, detaches the content view and ends the sheet before the base close.
 * A nested window delegate relays close requests through DialogShouldClose, raises DialogWillClose
 * and, for sheets, resizes once on the first update.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DialogWindowController : BaseWindowController, IDialogHost
    {
        /// <summary>
        /// The button that closed the dialog.
        /// </summary>
        System.Windows.Forms.DialogResult dialogResult;

        /// <summary>
        /// True when the dialog is shown as a sheet; it decides whether CloseModal ends a sheet,
        /// whether the window resizes when shown, and whether the delegate resizes on its first
        /// update.
        /// </summary>
        private readonly bool isSheet;
        /// <summary>
        /// Backing delegate for DialogWillClose, raised from the window delegate's WillClose
        /// through Window_WillClose.
        /// </summary>
        private event Action dialogWillClose;
        /// <summary>
        /// Width constraints for OK and Cancel are rebuilt on each preferred-size change; the
        /// previous one is kept here so it can be removed before the new one is added.
        /// </summary>
        private NSLayoutConstraint okButtonWidthConstraint;
        private NSLayoutConstraint cancelButtonWidthConstraint;

        public DialogWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DialogWindowController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The content controller is stored before the interface loads, because AwakeFromNib embeds
        /// its view and reads its options.
        /// </summary>
        public DialogWindowController(BaseViewController contentController, bool isSheet = false) : base("DialogWindow")
        {
            this.isSheet = isSheet;
            ContentController = contentController;
        }

        public event Action DialogWillClose {
            add {
                dialogWillClose += value;
            }
            remove {
                dialogWillClose -= value;
            }
        }

        public event Action SheetWillEnd;

        /// <summary>
        /// Raised when the window's close button is pressed; a handler that sets ShouldClose to
        /// false keeps the window open.
        /// </summary>
        public event EventHandler<ShouldCloseEventArgs> DialogShouldClose;

        public class ShouldCloseEventArgs : EventArgs
        {
            public bool ShouldClose { get; set; } = true;
        }

        /// <summary>
        /// Optional gates checked by the Cancel, OK and Other click handlers; returning false
        /// leaves the dialog open and the result unchanged.
        /// </summary>
        public Func<bool> BeforeCancelClick { private get; set; }

        public Func<bool> BeforeOKClick {private get; set;}

        public Func<bool> BeforeOtherClick {private get; set;}

        public NSButton CancelButton => butDefaultCancel;

        public NSButton OKButton => butDefaultOK;

        public NSButton OtherButton => butDefaultOther;

        public bool OtherButtonVisible {
            get {
                if(OtherButton == null) {
                    return false;
                }

                // Reported visible only when both outlet constraints are non-zero and the button
                // is not hidden.
                return otherButtonWidthConstraint.Constant > 0 && otherButtonPositionConstraint.Constant > 0 && !OtherButton.Hidden;
            }
            set {
                if(OtherButton == null) {
                    return;
                }

                // Showing gives the button its intrinsic width plus 30 points of padding and a
                // 12-point gap; a 60-point title yields a 90-point slot, while hiding collapses
                // both to zero so neighbouring buttons close up.
                otherButtonWidthConstraint.Constant = value ? OtherButton.IntrinsicContentSize.Width + 30 : 0;
                otherButtonPositionConstraint.Constant = value ? 12 : 0;
                OtherButton.Hidden = !value;
            }
        }

        internal BaseViewController ContentController { get; private set; }

        public override void AwakeFromNib()
        {
            // Subscribed here so the first show of a non-sheet dialog runs the recentring size
            // pass.
            OnWindowShown += DialogWindowController_OnWindowShown;
            // The delegate keeps a reference to this controller and is detached again in Release.
            Window.Delegate = new WindowDelegate(this);
            Window.Title = string.IsNullOrEmpty(ContentController.Title) ? string.Empty : ContentController.Title;

            vwContent.AddSubview(ContentController.View);
            ContentController.View.ResetConstraintsForEmbedding(vwContent);

            ContentController.View.PreferredSizeChanged += View_PreferredSizeChanged;
            ContentController.ConfigureDialog();

            // Extra controls are laid out only after the content view is embedded and
            // ConfigureDialog has run.
            SetupButtonPanel(ContentController.AdditionalDialogControls.ToArray());

            // The window options the content controller asks for.
            boxControlPanel.Hidden = ContentController.HideFooter;
            if (!ContentController.CanResize) {
                // Clearing just the Resizable bit leaves the other style flags intact.
                Window.StyleMask &= ~NSWindowStyle.Resizable;
            }
            Window.StandardWindowButton(NSWindowButton.CloseButton).Hidden = !ContentController.CloseButtonVisible;
            Window.StandardWindowButton(NSWindowButton.MiniaturizeButton).Hidden = !ContentController.MiniaturizeButtonVisible;

            base.AwakeFromNib();
        }

        public void Close()
        {
            // Closing without a button records DialogResult.None.
            Close(System.Windows.Forms.DialogResult.None);
        }

        public void Close(System.Windows.Forms.DialogResult result)
        {
            dialogResult = result;
            // The content controller is passed as sender in place of a button.
            CloseModal(ContentController);
        }

        public override bool Release()
        {
            if(!base.Release()) {
                return false;
            }

            // The delegate is cleared only on the main thread and only after the base release
            // succeeds; otherwise it stays attached.
            if(NSThread.IsMain && Window != null) {
                Window.Delegate = null;
            }

            return true;
        }

        protected override void CloseModal(NSObject sender)
        {
            // Raised before any teardown, while the content view is still in the window.
            SheetWillEnd?.Invoke();

            OnWindowShown -= DialogWindowController_OnWindowShown;
            // Unsubscribing first keeps later size notifications from resizing a window that is
            // closing.
            ContentController.View.PreferredSizeChanged -= View_PreferredSizeChanged;

            //We need to remove so view state is saved properly
            ContentController.View.RemoveFromSuperview();

            // A sheet must be ended explicitly to detach from its parent; a plain dialog goes
            // straight to the base close.
            if (isSheet) {
                NSApplication.SharedApplication.EndSheet(Window);
            }

            base.CloseModal(sender);
        }

        void SetupButtonPanel(NSControl[] controls)
        {
            boxControlPanel.TranslatesAutoresizingMaskIntoConstraints = false;
            // All existing panel constraints are dropped, so a repeated call starts from an empty
            // layout.
            boxControlPanel.RemoveConstraints(boxControlPanel.Constraints);

            var viewDictionary = new Dictionary<NSString, NSView>();
            var metricsDictionary = new Dictionary<NSString, NSNumber>();

            //Build visual format string
            var visualFormatForControls = "H:|-12-";

            // For two controls this builds H:|-12-[c0]-12-[c1]-(>=0)-|: 12 points from the leading
            // edge, 12 between controls, and a flexible trailing gap that keeps the row
            // left-aligned.
            for(int i = 0; i < controls.Length; ++i) {
                var control = controls[i];

                control.TranslatesAutoresizingMaskIntoConstraints = false;
                // Buttons get 30 points of horizontal padding; other controls get none.
                var buttonMargin = control is NSButton ? 30 : 0;

                // Every control except an editable or selectable text field is sized to its
                // intrinsic width plus the margin and 32 points high; input fields keep their
                // frame.
                if(!(control is NSTextField tfControl) || (!tfControl.Editable && !tfControl.Selectable)) {
                    // Padding for buttons
                    control.SetFrameSize(new CGSize(control.IntrinsicContentSize.Width + buttonMargin, 32));                
                } 

                boxControlPanel.AddSubview(control);
                // Each control is centred vertically in the panel.
                boxControlPanel.AddConstraint(
                    NSLayoutConstraint.Create(
                        control,
                        NSLayoutAttribute.CenterY,
                        NSLayoutRelation.Equal,
                        boxControlPanel,
                        NSLayoutAttribute.CenterY,
                        1,
                        0
                ));

                //Add to metric dictionary
                var metricsKey = "c" + i.ToString();
                // The keys c0, c1 and so on name the controls in the visual format, and each
                // control's width is recorded under the same key.
                viewDictionary.Add(metricsKey.ToNSString(), control);
                metricsDictionary.Add(metricsKey.ToNSString(), new NSNumber(control.Frame.Width));

                //Add to format
                visualFormatForControls += String.Format("{0}[{1}]", (i > 0) ? "-12-" : string.Empty, metricsKey);
            }

            //Add spacer view to force control to left (See. NSLayoutFormatAlignAllLastBaseline)
            var spacer = new NSView(ObjectHelper.NSZeroRect) { TranslatesAutoresizingMaskIntoConstraints = false };
            boxControlPanel.AddSubview(spacer);
            viewDictionary.Add((NSString)"spacer", spacer );

            //Add spcer to end
            visualFormatForControls += "-(>=0)-|";

            //Add layout
            boxControlPanel.AddConstraints(NSLayoutConstraint.FromVisualFormat(visualFormatForControls, NSLayoutFormatOptions.None, NSDictionary.FromObjectsAndKeys(metricsDictionary.Values.ToArray(), metricsDictionary.Keys.ToArray()), NSDictionary.FromObjectsAndKeys(viewDictionary.Values.ToArray(), viewDictionary.Keys.ToArray())));
        }

        [Export("changeFont:")]
        void ChangeFont(NSObject sender)
        {
            // changeFont: arrives from the font panel through the responder chain and is forwarded
            // only if the content controller implements it.
            var act = Selectors.ChangeFont;

            if (ContentController != null && ContentController.RespondsToSelector(act)) {
                // Runs on the current thread and waits until it finishes.
                ContentController.PerformSelector(act, NSThread.Current, sender, true);
            }
        }

        void View_PreferredSizeChanged(CGSize obj)
        {
            View_PreferredSizeChanged(obj, true);
        }

        void View_PreferredSizeChanged(CGSize obj, bool animate)
        {
            // A zero preferred size falls back to 640 by 480.
            if (obj == CGSize.Empty) {
                obj = new CGSize(640, 480);
            }

            //Add the needed space to present the window chrome
            var windowSize = new CGSize(obj.Width + WindowChromeSize.Width, obj.Height + boxControlPanel.Frame.Height + WindowChromeSize.Height );
            // The new size adds the chrome in both directions plus the footer height; X keeps the
            // centre, so a window at X 100 and width 800 resized to 600 moves to X 100 + (800 -
            // 600) / 2 = 200.
            var centeredFrameX = Window.Frame.X + (Window.Frame.Width - windowSize.Width) / 2.0f;
            // Frames start at the bottom-left, so adding the height difference keeps the top edge
            // fixed: Y 200 and height 500 shrinking to 400 gives Y 300.
            var yDelta = Window.Frame.Y + (Window.Frame.Height  - windowSize.Height);
            Window.SetFrame(new CGRect(centeredFrameX, yDelta, windowSize.Width, windowSize.Height), true, animate);

            // Removing the old constraint first prevents each call from stacking another fixed
            // width on the button.
            if (okButtonWidthConstraint != null) {
                OKButton.RemoveConstraint(okButtonWidthConstraint);
            }
            okButtonWidthConstraint = NSLayoutConstraint.Create(OKButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, OKButton.IntrinsicContentSize.Width + 30);
            OKButton.AddConstraint(okButtonWidthConstraint);

            // Re-applies the Other width from its current title and leaves its gap constraint
            // alone.
            if (OtherButtonVisible) {
                otherButtonWidthConstraint.Constant = OtherButton.IntrinsicContentSize.Width + 30; 
            } else {
                otherButtonWidthConstraint.Constant = 0;
            }

            if (cancelButtonWidthConstraint != null) {
                CancelButton.RemoveConstraint(cancelButtonWidthConstraint);
            }
            cancelButtonWidthConstraint = NSLayoutConstraint.Create(CancelButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, CancelButton.IntrinsicContentSize.Width + 30);
            CancelButton.AddConstraint(cancelButtonWidthConstraint);
        }

        void Window_WillClose(object sender, EventArgs e)
        {
            dialogWillClose?.Invoke();
        }

        void DialogWindowController_OnWindowShown(object sender, EventArgs e)
        {
            // Sheets are resized by the window delegate instead.
            if (!isSheet) {
                //The preferred size is not calculated out of Awake, we must wait the window to be shown to recenter
                View_PreferredSizeChanged(ContentController.View.PreferredSize, false);
            }
        }

        partial void butDefaultCancel_Click(NSObject sender)
        {
            try {
                if (BeforeCancelClick != null && !BeforeCancelClick()) {
                    return;
                }

                dialogResult = System.Windows.Forms.DialogResult.Cancel;
                // The Cancel button itself is passed as sender.
                CloseModal(sender);
            } catch (Exception ex) {
                Managers.LogManager.HandleException(ex);
            }
        }

        partial void butDefaultOK_Click(NSObject sender)
        {
            try {
                // Moving first responder to the button ends any text edit in progress, so the
                // edited value is committed before BeforeOKClick runs.
                Window.MakeFirstResponder(sender as NSControl);

                if (BeforeOKClick != null && !BeforeOKClick()) {
                    return;
                }

                dialogResult = System.Windows.Forms.DialogResult.OK;
                CloseModal(sender);
            } catch (Exception ex) {
                Managers.LogManager.HandleException(ex);
            }
        }

        partial void butDefaultOther_Click(NSObject sender)
        {
            try {
                Window.MakeFirstResponder(sender as NSControl);

                if (BeforeOtherClick != null && !BeforeOtherClick()) {
                    return;
                }

                dialogResult = System.Windows.Forms.DialogResult.OK;
                CloseModal(sender);
            } catch (Exception ex) {
                Managers.LogManager.HandleException(ex);
            }
        }

        private class WindowDelegate : NSWindowDelegate
        {
            private readonly DialogWindowController parent;
            /// <summary>
            /// Set after the first DidUpdate, so the resize runs only once for this delegate's
            /// lifetime.
            /// </summary>
            private bool firstDidUpdate = false;

            public WindowDelegate(DialogWindowController parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// DidUpdate fires repeatedly; only sheets act on it, and only the first call resizes.
            /// </summary>
            public override void DidUpdate(NSNotification notification)
            {
                //Centered sheet don't handle changes
                if (parent.isSheet) {
                    WindowDelegate_DidUpdate();
                }
            }

            public override bool WindowShouldClose(NSObject sender)
            {
                var args = new ShouldCloseEventArgs();
                // ShouldClose defaults to true, so the window closes when no handler is attached.
                parent.DialogShouldClose?.Invoke(parent, args);
                return args.ShouldClose;
            }

            public override void WillClose(NSNotification notification)
            {
                // Raises DialogWillClose through the parent.
                parent.Window_WillClose(notification.Object, EventArgs.Empty);
            }

            void WindowDelegate_DidUpdate()
            {
                if(!firstDidUpdate) {

                    //This should be called only once after each margin update.
                    //Window content margin chnage but DidUpdate is called more than once
                    parent.View_PreferredSizeChanged(parent.ContentController.View.PreferredSize, false);
                }

                firstDidUpdate = true;
            }
        }
    }
}

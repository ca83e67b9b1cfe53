/*
 * Builds the clipboard preferences page: a checkbox, a numeric field and a stepper, all bound
 * through the Clipboard key path to two properties that read and write one signed delay on the
 * model. The sign of Model.ClearClipboardDelay carries the on/off state and its size carries the
 * delay, so the checkbox and the delay controls edit the same number. LoadView lays the controls
 * out in one grid row and embeds the grid in a fixed-size view.
 */
using CoreGraphics;
using Daldevel.UIGrid;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    public class ClipboardUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        #region Constructors

        public ClipboardUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public ClipboardUserInterfacePreferencesViewController()
            : base()
        {
        }

        #endregion Constructors

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

        /// <summary>
        /// The clear delay option as the page binds it: a negative delay keeps its length while clearing is
        /// off; turned on without a delay it takes the field's least, 10 seconds.
        /// </summary>
        [Export("Clipboard")]
        public ClipboardUserInterfacePreferencesViewController Clipboard => this;

        [Export("ClearClipboardEnabled")]
        public bool ClearClipboardEnabled
        {
            // Only a strictly positive delay counts as enabled, so a stored 0 reads as off.
            get => Model.ClearClipboardDelay > 0;
            set
            {
                // The checkbox changes the delay number, so observers of ClearClipboardDelay are
                // told; the field and stepper bound to it refresh. Example: stored -30, checking
                // gives 30; stored 0, checking gives 10.
                WillChangeValue("ClearClipboardDelay");
                Model.ClearClipboardDelay = value ? System.Math.Max(Model.AbsoluteClearClipboardDelay, 10) : -Model.AbsoluteClearClipboardDelay;
                DidChangeValue("ClearClipboardDelay");
            }
        }

        [Export("ClearClipboardDelay")]
        public int ClearClipboardDelay
        {
            get => Model.AbsoluteClearClipboardDelay;
            // Keeps the current on/off sign: typing 45 while off stores -45, so the length
            // survives until clearing is turned back on.
            set => Model.ClearClipboardDelay = ClearClipboardEnabled ? value : -value;
        }

        public override void LoadView()
        {
            UIGrid.UIGrid grid = new UIGrid.UIGrid("clipboardGridView");
            UIBox box = grid.CreateBox(UIResources.gbClipboard);

            UICheckBoxCell chkClearClipboard = new UICheckBoxCell(UIResources.lblClearClipboardDelay, 250f)
            {
                TopPadding = 9f
            };
            // Binds the checkbox's value to the enabled flag; toggling it runs the enabled setter
            // above.
            chkClearClipboard.NativeButton.Bind("value", this, "Clipboard.ClearClipboardEnabled", null);

            // Accepts 10 to 300, the same bounds as the stepper below.
            var numField = new UINumFieldCell(60f, 10, 300)
            {
                RightPadding = 1,
            };
            // ContinuouslyUpdatesValue pushes each edit to the model as it is typed, not only when
            // editing ends.
            numField.NativeTextField.Bind("value", this, "Clipboard.ClearClipboardDelay", new NSObjectExtensions.BindingOptions()
            {
                ContinuouslyUpdatesValue = true,
                ValueTransformer = new NullToZeroTransformer()
            });
            // Disables the field while clearing is off, so only the checkbox can change the sign.
            numField.NativeTextField.Bind("enabled", this, "Clipboard.ClearClipboardEnabled", null);

            UIStepperCell stepper = new UIStepperCell(10, 300);
            stepper.NativeStepper.Bind("value", this, "Clipboard.ClearClipboardDelay", null);
            stepper.NativeStepper.Bind("enabled", this, "Clipboard.ClearClipboardEnabled", null);

            UIRow row = box.CreateStandardRow(chkClearClipboard, numField, stepper);

            View = new BaseView(new CGRect(0, 0, 410, 200));

            grid.EmbedUnder(View);
        }

        protected override void Initialize()
        {
            // Uses the same resource caption as the group box for the page title.
            Title = UIResources.gbClipboard;
            
            base.Initialize();
        }
    }
}
